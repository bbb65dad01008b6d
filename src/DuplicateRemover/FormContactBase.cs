using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace DuplicateRemover
{
	/// <summary>
	/// Progress window for indexing the contacts of one store (ContactBase.Sync_), with a time limit. Once shown
	/// it runs db.Sync_(this, sFirstFolderID); Sync_ calls OnProgress per folder/item and stops when IsCancelled()
	/// is true. ShowDialog returns OK when the sync ran to the end, Cancel after Cancel or when the time limit
	/// (nMaxSeconds; 0 = none) was reached. The window stays invisible for the first half second so a quick sync
	/// does not flash it; m_bDebugShowForm shows it at once and keeps it open at the end until it is closed.
	/// </summary>
	internal class FormContactBase : Form
	{
		private const string dbgMODULENAME = "FormContactBase";
		private const int nShowDelayMs = 500;

		public bool m_bDebugShowForm = false;

		private ContactBase m_db;
		private int m_nMaxSeconds;
		private string m_sFirstFolderID;
		private bool m_bCancelled = false;
		private bool m_bTimeout = false;
		private bool m_bRunning = false;
		private Stopwatch m_swElapsed = new Stopwatch();
		private Stopwatch m_swRedraw = new Stopwatch();

		private Label lblAction;
		private ProgressBar pbProgress;
		private Label lblStatus;
		private Button btnCancel;

		public FormContactBase(ContactBase db, int nMaxSeconds, string sFirstFolderID = null)
		{
			m_db = db;
			m_nMaxSeconds = nMaxSeconds;
			m_sFirstFolderID = sFirstFolderID;

			SuspendLayout();
			lblAction = new Label();
			lblAction.Name = "lblAction";
			lblAction.AutoEllipsis = true;
			lblAction.Location = new Point(16, 14);
			lblAction.Size = new Size(388, 24);
			lblAction.Text = "Reading contacts...";
			pbProgress = new ProgressBar();
			pbProgress.Name = "pbProgress";
			pbProgress.Location = new Point(16, 42);
			pbProgress.Size = new Size(388, 22);
			pbProgress.Style = ProgressBarStyle.Marquee;
			lblStatus = new Label();
			lblStatus.Name = "lblStatus";
			lblStatus.AutoEllipsis = true;
			lblStatus.Location = new Point(16, 76);
			lblStatus.Size = new Size(280, 22);
			btnCancel = new Button();
			btnCancel.Name = "btnCancel";
			btnCancel.Text = "Cancel";
			btnCancel.Location = new Point(308, 72);
			btnCancel.Size = new Size(96, 30);
			btnCancel.UseVisualStyleBackColor = true;
			btnCancel.Click += new EventHandler(btnCancel_Click);
			Controls.Add(lblAction);
			Controls.Add(pbProgress);
			Controls.Add(lblStatus);
			Controls.Add(btnCancel);
			CancelButton = btnCancel;
			btnCancel.DialogResult = DialogResult.None;

			AutoScaleMode = AutoScaleMode.None;
			Font = new Font("Segoe UI", 10F, FontStyle.Regular, GraphicsUnit.Point);
			ClientSize = new Size(420, 116);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowIcon = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Name = "FormContactBase";
			Text = "{PN}";
			ResumeLayout(false);

			Globals.Lang.LocalizeForm(this);
			Text = (Text ?? string.Empty).Replace("{PN}", Globals.Lang["LID_PRODUCT_NAME"]);
			Scale(WinApi.PrimaryDPIScaleFactor);
		}

		/// <summary>True after Cancel, or once OnProgress found the time limit exceeded. It stays true.</summary>
		public bool IsCancelled()
		{
			return m_bCancelled || m_bTimeout;
		}

		/// <summary>Checks the time limit, refreshes the window at most every 100 ms and pumps messages.</summary>
		public void OnProgress()
		{
			try
			{
				if (m_nMaxSeconds > 0 && m_swElapsed.Elapsed.TotalSeconds > m_nMaxSeconds && !m_bTimeout)
				{
					m_bTimeout = true;
					Globals.Log.Info(dbgMODULENAME + ".OnProgress", "time limit of " + m_nMaxSeconds + " s reached");
				}
				if (m_swRedraw.IsRunning && m_swRedraw.ElapsedMilliseconds < 100) return;
				m_swRedraw.Restart();
				if (Opacity < 1 && m_swElapsed.ElapsedMilliseconds >= nShowDelayMs) Opacity = 1;
				lblStatus.Text = StatusText();
				Application.DoEvents();
			}
			catch (Exception ex)
			{
				Globals.Log.Error(dbgMODULENAME + ".OnProgress", ex);
			}
		}

		private string StatusText()
		{
			return (m_db == null ? 0 : m_db.ContactCount()) + " contacts, " + (int)m_swElapsed.Elapsed.TotalSeconds + " s";
		}

		protected override void OnLoad(EventArgs e)
		{
			if (!m_bDebugShowForm) Opacity = 0;
			if (m_db != null) lblAction.Text = "Reading contacts: " + m_db.GetStoreDisplayName();
			base.OnLoad(e);
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			BeginInvoke(new MethodInvoker(OnRun));
		}

		private void OnRun()
		{
			m_bRunning = true;
			m_swElapsed.Start();
			try
			{
				if (m_db == null) m_bCancelled = true;
				else m_db.Sync_(this, m_sFirstFolderID);
			}
			catch (Exception ex)
			{
				Globals.Log.Error(dbgMODULENAME + ".OnRun", ex);
				m_bCancelled = true;
			}
			finally
			{
				m_bRunning = false;
				m_swElapsed.Stop();
			}
			DialogResult dr = IsCancelled() ? DialogResult.Cancel : DialogResult.OK;
			if (m_bDebugShowForm)
			{
				// Debug preview: show the result and wait for the user.
				pbProgress.Style = ProgressBarStyle.Blocks;
				pbProgress.Value = pbProgress.Maximum;
				lblAction.Text = m_bTimeout ? "Time limit reached." : m_bCancelled ? "Cancelled." : "Done.";
				lblStatus.Text = StatusText();
				btnCancel.Text = "Close";
				btnCancel.Enabled = true;
				btnCancel.DialogResult = dr;
				return;
			}
			DialogResult = dr;
			Close();
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			if (!m_bRunning) return;
			m_bCancelled = true;
			btnCancel.Enabled = false;
			lblAction.Text = "Cancelling...";
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			// While Sync_ runs, closing only asks it to stop.
			if (m_bRunning)
			{
				e.Cancel = true;
				m_bCancelled = true;
			}
			base.OnFormClosing(e);
		}
	}
}
