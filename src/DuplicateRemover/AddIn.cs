using System;
using System.Windows.Forms;
using Redemption;

namespace DuplicateRemover
{
	/// <summary>
	/// The add-in class the host (Outlook) calls: OnConnection with the host's mail session,
	/// Exec for the host's commands ("wizard", "mergeselected", "debug"), OnDisconnection.
	/// A command runs later on FormDummy's timer; LastWindowClosed tells the host when the
	/// last window opened by its commands has closed.
	/// </summary>
	public class AddIn
	{
		private const string dbgMODULENAME = "AddIn";

		private RDOSession m_session;
		private bool m_bDebugOpen;
		private bool m_bPending;

		/// <summary>Raised when no window opened by a command is open any more.</summary>
		public event EventHandler LastWindowClosed;

		/// <summary>True while a command is pending or one of its windows is open.</summary>
		public bool HasOpenWindows
		{
			get { return m_bPending || m_bDebugOpen || Wizard.IsRunning; }
		}

		/// <summary>Sets up Globals (sOptionsFilename: settings file, null = default) and keeps the session.</summary>
		public void OnConnection(RDOSession session, string sOptionsFilename = null)
		{
			m_session = session;
			Globals.Init(sOptionsFilename);
			Globals.Sessions.AddSession(session);
			Wizard.RunWizardDone += Wizard_RunWizardDone;
		}

		/// <returns>false for an unknown command or when not connected</returns>
		public bool Exec(string command, string[] selectedEntryIDs)
		{
			if (m_session == null || Globals.frmDummy == null)
				return false;
			if (command != "wizard" && command != "mergeselected" && command != "debug")
			{
				Globals.Log.Assert(false, dbgMODULENAME + ".Exec", command);
				return false;
			}
			m_bPending = true;
			Globals.frmDummy.ExecRibbonControl(() => ExecRibbonControl(command, selectedEntryIDs));
			return true;
		}

		private void ExecRibbonControl(string command, string[] selectedEntryIDs)
		{
			m_bPending = false;
			try
			{
				switch (command)
				{
					case "wizard":
						Wizard.RunWizardEx(m_session, EWizardMode.Normal, EWizard.FormWizard2, null, null, rdoDefaultFolders.olFolderContacts);
						break;
					case "mergeselected":
						// One group, no results page to return to: FormMergeSimilars closes the run itself with EWizard.FormWizard.
						Wizard.RunWizardEx(m_session, EWizardMode.SimilarContactsSel, EWizard.FormWizard, selectedEntryIDs, null, rdoDefaultFolders.olFolderContacts);
						break;
					case "debug":
						m_bDebugOpen = true;
						try
						{
							using (FormDebug frm = new FormDebug(m_session))
								frm.ShowDialog();
						}
						finally
						{
							m_bDebugOpen = false;
						}
						break;
				}
			}
			catch (Exception ex)
			{
				Globals.Log.Error(dbgMODULENAME + ".ExecRibbonControl", ex, command);
			}
			CheckLastWindowClosed();
		}

		private void Wizard_RunWizardDone(object sender, EventArgs e)
		{
			CheckLastWindowClosed();
		}

		private void CheckLastWindowClosed()
		{
			if (HasOpenWindows)
				return;
			EventHandler ev = LastWindowClosed;
			if (ev != null)
				ev(this, EventArgs.Empty);
		}

		/// <summary>Closes the windows still open, saves the settings and lets go of the session (the host's).</summary>
		public void OnDisconnection()
		{
			Wizard.RunWizardDone -= Wizard_RunWizardDone;
			try
			{
				Form frm;
				while ((frm = Wizard.GetActiveWizardForm()) != null && !frm.IsDisposed)
				{
					frm.Close();
					if (!frm.IsDisposed && frm.Visible)
						break;
				}
			}
			catch (Exception ex)
			{
				Globals.Log.Error(dbgMODULENAME + ".OnDisconnection", ex);
			}
			Globals.Done();
			m_session = null;
		}
	}
}
