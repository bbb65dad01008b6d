/*
 * Runs one long wizard job on this page and then moves to the results page. Entering the page
 * picks the job from the wizard mode and the progress mode, then starts a short timer. The timer's
 * first tick runs the job synchronously on the UI thread. The engine objects (DR, JC, SC) report
 * back through the IWizardProgress methods, which redraw the bar and pump window messages, so
 * clicks on Cancel and attempts to close the window still reach the page mid-job. Cancelling only
 * raises the shared flag Wizard.fp.Progress_bCancelling. m_bBusy marks the running job and decides
 * whether Cancel and window closing are intercepted.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DuplicateRemover
{
	/// <summary>
	/// "progress": runs the long job of the step it is entered for, with a progress bar and
	/// Cancel, then shows the results page. Normal mode: the duplicate search (Progress_nMode
	/// not epmSearching on entry) or the removal (epmSearching on entry); SimilarContacts: the
	/// first similar search, then FormMergeSimilars takes over; JunkContacts: deleting the marked
	/// junk contacts.
	/// </summary>
	internal class CtlWizard2PageProgress : CtlWizardPageBase, IWizardProgress
	{
		private const string dbgMODULENAME = "CtlWizard2PageProgress";

		private CLangControl lang;
		private Label lblTop;
		private CtlFolder ctlFolder;
		private ProgressBar pbProgress;
		private Label lblProgress;
		private Timer tmrRun;

		private enum EJob { Search, Process, Similars, Junks }

		/// <summary>
		/// Chosen again on every page entry and read by the timer tick and by TitleKey; its enum
		/// name is also part of the title text key.
		/// </summary>
		private EJob m_eJob;
		/// <summary>
		/// True only while tmrRun_Tick is running a job; Cancel clicks and window closing are
		/// intercepted only then.
		/// </summary>
		private bool m_bBusy;
		/// <summary>
		/// Time of the last message pump, used by Progress_OnChange to pump at most about every 100
		/// ms; MinValue makes the first change pump at once.
		/// </summary>
		private DateTime m_dtLastDoEvents = DateTime.MinValue;
		/// <summary>
		/// Cancel button props saved on entry and restored on leave, since Cancel disables the
		/// button during the job.
		/// </summary>
		private CtlWizardBase.TWizardButtonProps m_propsCancel;

		public CtlWizard2PageProgress(CtlWizardBase wizard, string key)
			: base(wizard, key)
		{
			InitializeComponent();
		}

		/// <summary>The results page of the wizard this page is in.</summary>
		protected string DoneKey
		{
			// FormWizard's results page has the key "finish"; any other wizard's has the key
			// "done".
			get { return (m_wizard is FormWizard) ? "finish" : "done"; }
		}

		//*********************************************************************
		//*** Page hooks

		public override void OnPageEnter()
		{
			try
			{
				// Similar and junk modes always run their own job. In normal mode, epmSearching is
				// still set from a finished search, so this entry runs the removal; any other
				// value runs the search.
				m_eJob = Wizard.fp.nMode == EWizardMode.SimilarContacts ? EJob.Similars
					: Wizard.fp.nMode == EWizardMode.JunkContacts ? EJob.Junks
					: Wizard.fp.Progress_nMode == EProgressMode.epmSearching ? EJob.Process : EJob.Search;
				m_wizard.Text = lang["FormCaption"].Replace("{PN}", Globals.Lang["LID_PRODUCT_NAME"]);
				// Saved before any change to the buttons so that OnPageLeave can put Cancel back
				// as it was.
				m_propsCancel = m_wizard.GetWizardButtonProps(EWizardButton.wbCancel);
				// Back and Next stay disabled for the whole job; only Cancel is usable.
				m_wizard.GetWizardButton(EWizardButton.wbNext).Enabled = false;
				m_wizard.GetWizardButton(EWizardButton.wbBack).Enabled = false;
				m_wizard.GetWizardButton(EWizardButton.wbCancel).Enabled = true;
				// For example, EJob.Process shows the text "Title_Process".
				lblTop.Text = lang[TitleKey()];
				lblProgress.Text = "";
				pbProgress.Value = 0;
				// With no folder, the folder box shows an empty path and item type -1.
				ctlFolder.FolderPath = Wizard.fp.oFolder == null ? "" : Globals.GetFolderPath(Wizard.fp.oFolder, true);
				ctlFolder.ItemType = Wizard.fp.oFolder == null ? -1 : (int)Globals.GetDefaultItemType(Wizard.fp.oFolder);
			}
			catch (Exception ex)
			{
				// A failure while preparing the page is only logged; the job still starts below.
				Globals.Log.Error(dbgMODULENAME + ".OnPageEnter", ex);
			}
			// The work starts once the page is shown.
			tmrRun.Enabled = true;
		}

		public override void OnPageLeave(bool bWizardClosing)
		{
			// Stops a tick that is still pending, so leaving before the job began never runs it.
			tmrRun.Enabled = false;
			// When the whole wizard is closing, the buttons are left as they are.
			if (!bWizardClosing)
			{
				m_wizard.GetWizardButton(EWizardButton.wbNext).Enabled = true;
				m_wizard.GetWizardButton(EWizardButton.wbCancel).Enabled = true;
				// Without saved props (no entry since the last leave), only the Enabled states are
				// reset.
				if (m_propsCancel != null)
					m_wizard.SetWizardButtonProps(EWizardButton.wbCancel, m_propsCancel);
				m_propsCancel = null;
				m_wizard.UpdateLayout();
			}
		}

		public override bool OnWizardButtonClick(EWizardButton nBtn)
		{
			switch (nBtn)
			{
				// While a job runs, Cancel is consumed here and only requests cancellation;
				// otherwise false is returned.
				case EWizardButton.wbCancel:
					if (!m_bBusy)
						return false;
					Cancel();
					return true;
				case EWizardButton.wbBack:
				// Back and Next are consumed and do nothing on this page.
				case EWizardButton.wbNext:
					return true;
				default:
					return false;
			}
		}

		public override void OnWizardClosing(object sender, FormClosingEventArgs e)
		{
			// While the job runs the window stays; closing it cancels the job.
			if (m_bBusy)
			{
				e.Cancel = true;
				Cancel();
			}
		}

		private void Cancel()
		{
			// This flag is the only signal sent to the running job; the page itself keeps waiting
			// for the job's call to return.
			Wizard.fp.Progress_bCancelling = true;
			// Disabled so that a second click cannot repeat the request, and the label shows that
			// cancelling is under way.
			m_wizard.GetWizardButton(EWizardButton.wbCancel).Enabled = false;
			lblProgress.Text = lang["Cancelling"];
		}

		private string TitleKey()
		{
			// For example, EJob.Junks gives "Title_Junks", which is one of the texts in lang.
			return "Title_" + m_eJob.ToString();
		}

		//*********************************************************************
		//*** The job

		private void tmrRun_Tick(object sender, EventArgs e)
		{
			// The timer is one-shot. It is switched off first because the job pumps messages, and
			// a live timer could then start the job a second time.
			tmrRun.Enabled = false;
			m_bBusy = true;
			bool bHandedOver = false;
			try
			{
				// Cleared so that a cancel request from an earlier run cannot stop this one.
				Wizard.fp.Progress_bCancelling = false;
				switch (m_eJob)
				{
					case EJob.Similars:
						bHandedOver = RunSimilarSearch();
						break;
					case EJob.Junks:
						// The progress mode is set before Progress_Init, so Progress_OnChange
						// reads the processing counters and not the search ones.
						Wizard.fp.Progress_nMode = EProgressMode.epmProcessing;
						Progress_Init();
						Wizard.JC.DeleteMarked(this);
						break;
					case EJob.Process:
						Wizard.fp.Progress_nMode = EProgressMode.epmProcessing;
						Progress_Init();
						Wizard.DR.Process(this);
						Wizard.Tools.PostProcessStats();
						break;
					default:
						// Setting epmSearching here is what makes the next entry of this page run
						// the removal.
						Wizard.fp.Progress_nMode = EProgressMode.epmSearching;
						Progress_Init();
						Wizard.DR.Search(this);
						break;
				}
			}
			catch (Exception ex)
			{
				// Failures are logged with the wizard mode; the page still goes on to the results
				// page below.
				Globals.Log.Error(dbgMODULENAME + ".tmrRun_Tick", ex, Wizard.fp.nMode.ToString());
			}
			// Cleared before leaving, so that the closing and Cancel hooks no longer block.
			m_bBusy = false;
			// The results page is skipped when the similar search handed over to the merge window,
			// or when the page was disposed or left while the job was pumping messages.
			if (!bHandedOver && !IsDisposed && m_wizard.CurrentPage == this)
				m_wizard.ShowNextPage(DoneKey, true);
		}

		/// <returns>true when FormMergeSimilars took over (this window is closed)</returns>
		private bool RunSimilarSearch()
		{
			Wizard.fp.Progress_nMode = EProgressMode.epmSearching;
			// Results of an earlier search are dropped, so the count checked below counts only
			// this search.
			Wizard.fp.sc.oFoundSimilars.Clear();
			Progress_Init();
			bool bOk = Wizard.SC.SearchNext(this, true);
			// The merge window opens only after a successful, uncancelled search that found at
			// least two entries; any other outcome falls through to the results page.
			if (bOk && !Wizard.fp.Progress_bCancelling && Wizard.fp.sc.oFoundSimilars.Count >= 2)
			{
				// The wizard's bounds are taken before it closes and passed to
				// ShowFormMergeSimilars.
				Rectangle rcWizard = new Rectangle(m_wizard.Location, m_wizard.Size);
				m_bBusy = false;	// the job is over: this window may close now
				if (m_wizard is FormWizard2)
					((FormWizard2)m_wizard).CloseWizard(false);
				else if (m_wizard is FormWizard)
					((FormWizard)m_wizard).CloseWizard(false);
				Globals.frmDummy.ShowFormMergeSimilars(rcWizard);
				return true;
			}
			// Nothing (more) to merge: the results page shows the similar step as done.
			Wizard.fp.Progress_nMode = EProgressMode.epmDone;
			// The similar-search statistics are recorded before SearchDone ends the search.
			Wizard.Tools.PostSimilarStats();
			Wizard.SC.SearchDone();
			return false;
		}

		//*********************************************************************
		//*** IWizardProgress

		public void Progress_Init()
		{
			// Resets the bar to a 0..100 percent scale for a new phase. DoEvents repaints before
			// the engine starts its work.
			lblTop.Text = lang[TitleKey()];
			pbProgress.Minimum = 0;
			pbProgress.Maximum = 100;
			pbProgress.Value = 0;
			// A pending cancel request keeps its "Cancelling" text across the reset.
			lblProgress.Text = Wizard.fp.Progress_bCancelling ? lang["Cancelling"] : "";
			Application.DoEvents();
		}

		public void Progress_OnChange()
		{
			// The progress mode decides which counter pair is shown.
			bool bSearching = Wizard.fp.Progress_nMode == EProgressMode.epmSearching;
			int nCur = bSearching ? Wizard.fp.Progress_SearchCur : Wizard.fp.Progress_ProcessCur;
			int nMax = bSearching ? Wizard.fp.Progress_SearchMax : Wizard.fp.Progress_ProcessMax;
			// Clamps the current count to 0..nMax and scales it to a percentage in long
			// arithmetic, so large counts cannot overflow. For example, 37 of 150 gives 3700 / 150
			// = 24. With nMax 0 the bar stays at 0.
			int nValue = nMax > 0 ? (int)(Math.Min(Math.Max(nCur, 0), nMax) * 100L / nMax) : 0;
			// Assigned only on change, to avoid needless repaints.
			if (pbProgress.Value != nValue)
				pbProgress.Value = nValue;
			// While cancelling, the label keeps its "Cancelling" text instead of the count.
			if (!Wizard.fp.Progress_bCancelling)
				lblProgress.Text = nMax > 0 ? lang["Count"].Replace("%CUR%", nCur.ToString()).Replace("%MAX%", nMax.ToString()) : "";
			// Keep the window alive even when the engine does not pump itself.
			if ((DateTime.Now - m_dtLastDoEvents).TotalMilliseconds > 100)
				Progress_DoEvents(0);
		}

		/// <summary>
		/// Records the time for the throttle in Progress_OnChange. For nWaitMs &gt; 0 it also
		/// sleeps that long and pumps again, so input that arrived during the wait is handled.
		/// </summary>
		public void Progress_DoEvents(int nWaitMs)
		{
			m_dtLastDoEvents = DateTime.Now;
			Application.DoEvents();
			if (nWaitMs > 0)
			{
				System.Threading.Thread.Sleep(nWaitMs);
				Application.DoEvents();
			}
		}

		//*********************************************************************

		private void InitializeComponent()
		{
			lang = new CLangControl();
			lblTop = new Label();
			ctlFolder = new CtlFolder();
			pbProgress = new ProgressBar();
			lblProgress = new Label();
			tmrRun = new Timer();
			SuspendLayout();

			lang.Name = "lang";
			lang.Visible = false;
			lang.UnparsedTexts = new List<string>()
			{
				"FormCaption={PN}",
				"Title_Search=Searching for duplicates in the folder:",
				"Title_Process=Removing the duplicates in the folder:",
				"Title_Similars=Searching for similar contacts in the folder:",
				"Title_Junks=Deleting the marked junk contacts in the folder:",
				"Count=%CUR% of %MAX%",
				"Cancelling=Cancelling...",
			};

			lblTop.AutoSize = true;
			lblTop.Location = new Point(26, 41);
			lblTop.Name = "lblTop";
			lblTop.Text = "";

			ctlFolder.BackColor = SystemColors.Window;
			ctlFolder.Location = new Point(64, 90);
			ctlFolder.Name = "ctlFolder";
			ctlFolder.Size = new Size(656, 54);
			ctlFolder.TabStop = false;

			pbProgress.Location = new Point(64, 190);
			pbProgress.Name = "pbProgress";
			pbProgress.Size = new Size(656, 24);
			pbProgress.Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right;

			lblProgress.AutoSize = true;
			lblProgress.Location = new Point(60, 224);
			lblProgress.Name = "lblProgress";
			lblProgress.Text = "";

			tmrRun.Interval = 10;
			tmrRun.Tick += new EventHandler(tmrRun_Tick);

			AutoScaleMode = AutoScaleMode.None;
			BackColor = SystemColors.Window;
			Controls.Add(lang);
			Controls.Add(lblTop);
			Controls.Add(ctlFolder);
			Controls.Add(pbProgress);
			Controls.Add(lblProgress);
			Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
			Name = "CtlWizard2PageProgress";
			Size = new Size(784, 472);
			ResumeLayout(false);
			PerformLayout();
		}

		/// <summary>
		/// The timer is not a child control, so it is disposed here; the controls in Controls are
		/// disposed by the base class.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
				tmrRun.Dispose();
			base.Dispose(disposing);
		}
	}
}
