/*
 * Pages of FormWizard. The welcome page shows the folder the wizard was started on and lets the
 * user pick another one. It turns the chosen folder into a profile and hands that profile to
 * Wizard.DR.Init before showing "progress". The progress, finish and junks pages reuse the
 * FormWizard2 pages unchanged; the shared progress page finds the "finish" key through DoneKey.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Redemption;
using PickFolder4Team;

namespace DuplicateRemover
{
	/// <summary>
	/// "welcome" of FormWizard (the wizard for any supported folder): keeps the folder it was
	/// given, lets the user choose another of any supported type, builds the profile; Next goes
	/// to "progress".
	/// </summary>
	internal class CtlWizardPageWelcome : CtlWizardPageBase
	{
		private const string dbgMODULENAME = "CtlWizardPageWelcome";

		private CLangControl lang;
		private Label lblTop;
		private CtlFolder ctlFolder;
		private LinkLabel lnkSetFolder;
		/// <summary>
		/// Built by SetFolder for a supported folder and null otherwise; Next goes on only with a
		/// profile that DR.Init accepts.
		/// </summary>
		private CProfile m_profile;
		/// <summary>
		/// Next button props saved on entry, because this page restyles the button; they are
		/// restored on leave.
		/// </summary>
		private CtlWizardBase.TWizardButtonProps m_propsNext;

		public CtlWizardPageWelcome(CtlWizardBase wizard, string key)
			: base(wizard, key)
		{
			InitializeComponent();
		}

		public override void OnPageEnter()
		{
			try
			{
				m_wizard.Text = lang["FormCaption"].Replace("{PN}", Globals.Lang["LID_PRODUCT_NAME"]);
				m_propsNext = m_wizard.GetWizardButtonProps(EWizardButton.wbNext);
				ButtonBase btnNext = m_wizard.GetWizardButton(EWizardButton.wbNext);
				// A bold font and auto-size make Next the prominent start button; the padding
				// spaces below widen it further.
				btnNext.Font = new Font(btnNext.Font, FontStyle.Bold);
				btnNext.AutoSize = true;
				btnNext.Text = "  " + lang["btnNext"] + "  ";
				m_wizard.UpdateLayout();
				SetFolder(Wizard.fp.oFolder);
			}
			catch (Exception ex)
			{
				Globals.Log.Error(dbgMODULENAME + ".OnPageEnter", ex);
			}
		}

		public override void OnPageLeave(bool bWizardClosing)
		{
			// Restored only once, and not while the wizard is closing.
			if (!bWizardClosing && m_propsNext != null)
			{
				m_wizard.SetWizardButtonProps(EWizardButton.wbNext, m_propsNext);
				m_propsNext = null;
				m_wizard.UpdateLayout();
			}
		}

		public override bool OnWizardButtonClick(EWizardButton nBtn)
		{
			if (nBtn != EWizardButton.wbNext)
				return false;
			try
			{
				// A missing or unsupported folder makes the user pick one first; if the pick fails
				// or is cancelled, the page stays.
				if (!Globals.SupportedFolder(Wizard.fp.oFolder) && !PickFolder())
					return true;
				// No profile, or a rejected one, also keeps this page without a message.
				if (m_profile != null && Wizard.DR.Init(m_profile))
				{
					// epmNone makes the progress page run the search and not the removal.
					Wizard.fp.Progress_nMode = EProgressMode.epmNone;
					m_wizard.ShowNextPage("progress", true);
				}
			}
			catch (Exception ex)
			{
				Globals.Log.Error(dbgMODULENAME + ".OnWizardButtonClick", ex, nBtn.ToString());
			}
			// Next is always consumed here, whether or not the page changed.
			return true;
		}

		private void SetFolder(RDOFolder oFolder)
		{
			// The profile is rebuilt on every folder change, so it always matches the folder
			// shown.
			m_profile = Globals.SupportedFolder(oFolder) ? Globals.ProfileTemplates.CreateFolderProfile(oFolder) : null;
			ctlFolder.FolderPath = oFolder == null ? "" : Globals.GetFolderPath(oFolder, true);
			ctlFolder.ItemType = oFolder == null ? -1 : (int)Globals.GetDefaultItemType(oFolder);
		}

		/// <summary>Any supported folder type may be chosen.</summary>
		private bool PickFolder()
		{
			try
			{
				RDOFolder oFolder = Globals.PickFolder(Wizard.fp.RdoSession, Wizard.fp.oFolder, m_wizard.Handle, ((EPickFolderFlags)6356736) | ((EPickFolderFlags)255));
				// A null result is treated as no choice, and the current folder stays.
				if (oFolder == null)
					return false;
				// The previous folder object is released before the new one replaces it in
				// Wizard.fp.
				Globals.ReleaseCOM(Wizard.fp.oFolder);
				Wizard.fp.oFolder = oFolder;
				SetFolder(oFolder);
				return true;
			}
			catch (Exception ex)
			{
				Globals.Log.Error(dbgMODULENAME + ".PickFolder", ex);
			}
			return false;
		}

		private void lnkSetFolder_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			PickFolder();
		}

		private void InitializeComponent()
		{
			lang = new CLangControl();
			lblTop = new Label();
			ctlFolder = new CtlFolder();
			lnkSetFolder = new LinkLabel();
			SuspendLayout();

			lang.Name = "lang";
			lang.Visible = false;
			lang.UnparsedTexts = new List<string>()
			{
				"FormCaption={PN}",
				"btnNext=Start",
			};

			lblTop.AutoSize = true;
			lblTop.Location = new Point(26, 41);
			lblTop.Name = "lblTop";
			lblTop.Text = "Select where do you want to remove duplicates:";

			ctlFolder.BackColor = SystemColors.Window;
			ctlFolder.Location = new Point(64, 100);
			ctlFolder.Name = "ctlFolder";
			ctlFolder.Size = new Size(656, 54);
			ctlFolder.TabStop = false;

			lnkSetFolder.AutoSize = true;
			lnkSetFolder.Location = new Point(118, 160);
			lnkSetFolder.Name = "lnkSetFolder";
			lnkSetFolder.Text = "Select another folder";
			lnkSetFolder.LinkClicked += new LinkLabelLinkClickedEventHandler(lnkSetFolder_LinkClicked);

			AutoScaleMode = AutoScaleMode.None;
			BackColor = SystemColors.Window;
			Controls.Add(lang);
			Controls.Add(lblTop);
			Controls.Add(ctlFolder);
			Controls.Add(lnkSetFolder);
			Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
			Name = "CtlWizardPageWelcome";
			Size = new Size(784, 472);
			ResumeLayout(false);
			PerformLayout();
		}
	}

	/// <summary>FormWizard's "progress": the same job as FormWizard2's, ending on "finish".</summary>
	internal class CtlWizardPageProgress : CtlWizard2PageProgress
	{
		public CtlWizardPageProgress(CtlWizardBase wizard, string key) : base(wizard, key) { }
	}

	/// <summary>FormWizard's "finish": CtlWizard2PageDone is its newer form.</summary>
	internal class CtlWizardPageFinish : CtlWizard2PageDone
	{
		public CtlWizardPageFinish(CtlWizardBase wizard, string key) : base(wizard, key) { }
	}

	/// <summary>FormWizard's "junks": the same page as FormWizard2's.</summary>
	internal class CtlWizardPageJunks : CtlWizard2PageJunks
	{
		public CtlWizardPageJunks(CtlWizardBase wizard, string key) : base(wizard, key) { }
	}
}
