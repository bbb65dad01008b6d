using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace DuplicateRemover
{
	/// <summary>
	/// Modal progress window. Once shown it raises Run (sender = this form) and closes itself when the handler
	/// returns (DialogResult Cancel after a cancel, else OK). The bar follows Wizard.fp.Progress_SearchCur/Max
	/// while searching and Progress_ProcessCur/Max while processing. Cancel, Esc and the title-bar close set
	/// Wizard.fp.Progress_bCancelling; the window stays until the handler returns.
	/// </summary>
	internal class FormCustomProgress : Form, IWizardProgress
	{
		private const string dbgMODULENAME = "FormCustomProgress";

		public event EventHandler Run;

		private Label lblAction;
		private ProgressBar pbProgress;
		private Label lblCount;
		private Button btnCancel;
		private int m_nStyle;
		private bool m_bRunning = false;
		private Stopwatch m_swRedraw = new Stopwatch();

		/// <summary>
		/// n: -1 is the normal window; a positive n also shows the "current / maximum" counter under the bar (the
		/// FormDebug previews pass 1). The owner is given again to ShowDialog by every caller.
		/// </summary>
		public FormCustomProgress(IWin32Window owner, int n)
		{
			m_nStyle = n;
			SuspendLayout();
			lblAction = new Label();
			lblAction.Name = "lblAction";
			lblAction.AutoEllipsis = true;
			lblAction.Location = new Point(16, 14);
			lblAction.Size = new Size(388, 24);
			pbProgress = new ProgressBar();
			pbProgress.Name = "pbProgress";
			pbProgress.Location = new Point(16, 42);
			pbProgress.Size = new Size(388, 22);
			pbProgress.Minimum = 0;
			pbProgress.Maximum = 100;
			lblCount = new Label();
			lblCount.Name = "lblCount";
			lblCount.Location = new Point(16, 70);
			lblCount.Size = new Size(270, 22);
			lblCount.Visible = m_nStyle > 0;
			btnCancel = new Button();
			btnCancel.Name = "btnCancel";
			btnCancel.Text = "Cancel";
			btnCancel.Location = new Point(308, 72);
			btnCancel.Size = new Size(96, 30);
			btnCancel.UseVisualStyleBackColor = true;
			btnCancel.Click += new EventHandler(btnCancel_Click);
			Controls.Add(lblAction);
			Controls.Add(pbProgress);
			Controls.Add(lblCount);
			Controls.Add(btnCancel);
			CancelButton = btnCancel;
			btnCancel.DialogResult = DialogResult.None;

			AutoScaleMode = AutoScaleMode.None;
			Font = new Font("Segoe UI", 10F, FontStyle.Regular, GraphicsUnit.Point);
			ClientSize = new Size(420, 116);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			ControlBox = true;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowIcon = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Name = "FormCustomProgress";
			Text = "{PN}";
			ResumeLayout(false);

			Globals.Lang.LocalizeForm(this);
			Text = (Text ?? string.Empty).Replace("{PN}", Globals.Lang["LID_PRODUCT_NAME"]);
			Scale(WinApi.PrimaryDPIScaleFactor);
			Progress_Init_();
		}

		#region IWizardProgress
		void IWizardProgress.Progress_Init() { Progress_Init_(); }
		void IWizardProgress.Progress_OnChange() { Progress_OnChange_(false); }
		void IWizardProgress.Progress_DoEvents(int nWaitMs)
		{
			Application.DoEvents();
			if (nWaitMs > 0)
			{
				Stopwatch sw = Stopwatch.StartNew();
				while (sw.ElapsedMilliseconds < nWaitMs)
				{
					System.Threading.Thread.Sleep(Math.Min(10, nWaitMs));
					Application.DoEvents();
				}
			}
		}
		#endregion IWizardProgress

		/// <summary>
		/// Resets the bar and the action text for Wizard.fp.nMode and Progress_nMode. Used again when one window
		/// runs a second phase (merge, then search).
		/// </summary>
		private void Progress_Init_()
		{
			try
			{
				var fp = Wizard.fp;
				lblAction.Text = ActionText(fp.nMode, fp.Progress_nMode);
				btnCancel.Enabled = !fp.Progress_bCancelling;
				pbProgress.Value = 0;
				lblCount.Text = "";
				m_swRedraw.Reset();
				Progress_OnChange_(true);
			}
			catch (Exception ex)
			{
				Globals.Log.Error(dbgMODULENAME + ".Progress_Init", ex);
			}
		}

		// Repaints at most every 50 ms unless forced, so tight engine loops are not slowed down by drawing.
		private void Progress_OnChange_(bool bForce)
		{
			try
			{
				if (!bForce && m_swRedraw.IsRunning && m_swRedraw.ElapsedMilliseconds < 50) return;
				m_swRedraw.Restart();
				var fp = Wizard.fp;
				bool bProcessing = fp.Progress_nMode == EProgressMode.epmProcessing;
				int nCur = bProcessing ? fp.Progress_ProcessCur : fp.Progress_SearchCur;
				int nMax = bProcessing ? fp.Progress_ProcessMax : fp.Progress_SearchMax;
				if (nMax <= 0) { nMax = 1; nCur = 0; }
				nCur = Math.Max(0, Math.Min(nCur, nMax));
				pbProgress.Maximum = nMax;
				pbProgress.Value = nCur;
				if (m_nStyle > 0) lblCount.Text = nCur + " / " + nMax;
				if (IsHandleCreated) Update();
			}
			catch (Exception ex)
			{
				Globals.Log.Error(dbgMODULENAME + ".Progress_OnChange", ex);
			}
		}

		private static string ActionText(EWizardMode eMode, EProgressMode eProgress)
		{
			bool bProcessing = eProgress == EProgressMode.epmProcessing;
			switch (eMode)
			{
			case EWizardMode.SimilarContacts:
			case EWizardMode.SimilarContactsSel:
				return bProcessing ? Txt("LID_PROGRESS_MERGING_SIMILARS", "Merging similar contacts...") : Txt("LID_PROGRESS_SEARCHING_SIMILARS", "Searching for similar contacts...");
			case EWizardMode.JunkContacts:
				return bProcessing ? Txt("LID_PROGRESS_SAVING_JUNKS", "Saving junk contacts...") : Txt("LID_PROGRESS_SEARCHING_JUNKS", "Searching for junk contacts...");
			default:
				return bProcessing ? Txt("LID_PROGRESS_PROCESSING_DUPS", "Processing duplicates...") : Txt("LID_PROGRESS_SEARCHING_DUPS", "Searching for duplicates...");
			}
		}

		private void Cancel()
		{
			Wizard.fp.Progress_bCancelling = true;
			btnCancel.Enabled = false;
			lblAction.Text = Txt("LID_PROGRESS_CANCELLING", "Cancelling...");
		}

		/// <summary>The text of the language file; sEnglish when it has none.</summary>
		private static string Txt(string sKey, string sEnglish)
		{
			string s = Globals.Lang[sKey];
			return s == sKey ? sEnglish : s;
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			if (m_bRunning) Cancel();
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			BeginInvoke(new MethodInvoker(OnRun));
		}

		// Runs the work once per showing, then closes the window.
		private void OnRun()
		{
			if (m_bRunning) return;
			m_bRunning = true;
			try
			{
				Progress_OnChange_(true);
				if (Run != null) Run(this, EventArgs.Empty);
			}
			catch (Exception ex)
			{
				Globals.Log.Error(dbgMODULENAME + ".OnRun", ex);
			}
			finally
			{
				m_bRunning = false;
				DialogResult = Wizard.fp.Progress_bCancelling ? DialogResult.Cancel : DialogResult.OK;
				Close();
			}
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			// While the handler runs, closing only asks it to stop.
			if (m_bRunning)
			{
				e.Cancel = true;
				Cancel();
			}
			base.OnFormClosing(e);
		}
	}
}
