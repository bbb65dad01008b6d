/*
 * A debug dialog that edits global options, shows individual product forms with demo data, and
 * inspects the contact bases of the profile behind the given RDO session. FormDebug_Load fills
 * every control from Globals.Options and Globals.Lang while m_bFormIsLoading is set, so the change
 * handlers it triggers do not write values back. Most options are stored as soon as a control
 * changes. Log levels, Fetch_MaxSeconds and the chosen debug form are stored only in
 * FormDebug_FormClosing. The contact base controls share one flow: selecting, loading, syncing or
 * resetting a base ends in UpdateCBOs and EnableDisable, and UpdateCBOs refills the five field
 * lists through btnRestrict_Click.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using JaldaRel.IO;
using Redemption;

namespace DuplicateRemover
{
    internal partial class FormDebug : Form
    {
        private const string dbgMODULENAME = "FromDebug";
        /// <summary>
        /// Set to true for the whole of FormDebug_Load. Most option handlers check it so that
        /// setting Checked or SelectedIndex during setup does not store values back into
        /// Globals.Options or Globals.Lang. cboLang, cboBases and the button handlers do not check
        /// it.
        /// </summary>
        private bool m_bFormIsLoading;
        /// <summary>
        /// Session passed in by the caller. It supplies the profile name for the bases, and it is
        /// passed to the wizards, the folder picker and Wizard.fp in the form demos.
        /// </summary>
        private RDOSession m_rdoSession;
        /// <summary>
        /// The contact bases for the session's profile. Every contact base control reads and
        /// changes the current database through m_Bases.db.
        /// </summary>
        private ContactBases m_Bases;

        /// <summary>
        /// Fetches the bases before InitializeComponent, so m_Bases is already set when the Load
        /// handler runs.
        /// </summary>
        public FormDebug(RDOSession rdoSession)
        {
            m_rdoSession = rdoSession;
            m_Bases      = Globals.Sessions.GetBases(m_rdoSession.ProfileName, true);

            InitializeComponent();

            // Hidden at startup; its click handler only closes the dialog.
            btnRestoreFB.Visible = false;

            // The title is built from the localized product name, replacing the fixed text set by
            // the designer.
            Text = Globals.Lang["LID_PRODUCT_NAME"]+" - DEBUG";
        }

        //_____________________________________
        private void FormDebug_Load(object sender, EventArgs e)
        {
            // avoid change "Options" upon initialization (must not to be new Options each call)
            m_bFormIsLoading = true;
            // General Options
            chkDebugButton.Checked               = Globals.Options.DebugButton;
            // These assignments fire CheckedChanged, but the handlers return at once while
            // m_bFormIsLoading is true.
            chkPostEvents2GoogleAnalytics.Checked= Globals.Options.PostEvents2GoogleAnalytics;
            chkLangDebugTexts.Checked            = Globals.Lang.DebugTexts;

            // The item position is used as the Log.ELevel value, both here and in
            // FormDebug_FormClosing, so the order of these four items must match the enum.
            cboLogLevel.Items.Add("None");
            cboLogLevel.Items.Add("Min");
            cboLogLevel.Items.Add("Average");
            cboLogLevel.Items.Add("Full");
            // Index 0 is selected first as a fallback. If the stored level is outside 0..3,
            // setting SelectedIndex throws and the empty catch leaves "None" selected.
            cboLogLevel.SelectedIndex = 0;
            try {
                cboLogLevel.SelectedIndex = (int)Globals.Options.LogLevel;
            } catch {}

            // Here the index is the CL_ExtraLogLevel number itself: "None" is 0, then 1 and 2. A
            // stored 5 throws in the try below and leaves index 0.
            cboCLExtraLogLevel.Items.Add("None");
            cboCLExtraLogLevel.Items.Add("1");
            cboCLExtraLogLevel.Items.Add("2");
            cboCLExtraLogLevel.SelectedIndex = 0;
            try {
                cboCLExtraLogLevel.SelectedIndex = Globals.Options.CL_ExtraLogLevel;
            } catch {}

            // The index is cast straight to and from EWizardModalMode, so these items must stay in
            // the enum's order.
            cboWizardModalMode.Items.Add("Modeless");
            cboWizardModalMode.Items.Add("Modal");
            cboWizardModalMode.Items.Add("ModalExceptFinish");
            cboWizardModalMode.SelectedIndex = (int)Globals.Options.WizardModalMode;

            // CboItem pairs each caption with its enum value, so this list does not depend on the
            // numeric order of EWizardsSwitching.
            cboWizardsSwitching.Items.Add(new CboItem("Disabled",     (int)EWizardsSwitching.Disabled));
            cboWizardsSwitching.Items.Add(new CboItem("OnPickFolder", (int)EWizardsSwitching.OnPickFolder));
            cboWizardsSwitching.Items.Add(new CboItem("OnNext",       (int)EWizardsSwitching.OnNext));
            // If the stored value is in no item, FindByValue returns its default index 0, which
            // selects "Disabled".
            cboWizardsSwitching.SelectedIndex = CboItem.FindByValue(cboWizardsSwitching.Items, (int)Globals.Options.WizardsSwitching);

            // Each item's text is the language file name, and cboLang_SelectedIndexChanged joins
            // it to AppPath. The entry whose LangID equals the current language is selected, and
            // if none matches nothing is selected.
            List<CLang.TLang> lstLangs = CLang.GetAvailableLangs(Globals.AppPath);
            foreach (CLang.TLang lang in lstLangs) {
                int item = cboLang.Items.Add(lang.sNameExt);
                if (lang.sLangID == Globals.Lang.LangID) {
                    // This fires cboLang_SelectedIndexChanged during Load. That handler returns
                    // early only when the built path equals the current language file name.
                    cboLang.SelectedIndex = item;
                }
            }

            // Forms
            cboForm.Items.Add("FormWizard");
            // Each text here is also a case label in btnShowForm_Click, so both must be edited
            // together.
            cboForm.Items.Add("FormWizard2");
            cboForm.Items.Add("FormFreeVersionWarning");
            cboForm.Items.Add("Lib4Team.ShowLimits(LID_FREE_LIMITS)");
            cboForm.Items.Add("FormMergeWarning");
            cboForm.Items.Add("FormContactBase");
            cboForm.Items.Add("FormEditJunks (Editable, Wizard1)");
            cboForm.Items.Add("FormEditJunks (ReadOnly, Wizard1)");
            cboForm.Items.Add("FormEditJunks (Editable, Wizard2)");
            cboForm.Items.Add("FormEditJunks (ReadOnly, Wizard2)");
            cboForm.Items.Add("FormMergeSimilars (Wizard1)");
            cboForm.Items.Add("FormMergeSimilars (Wizard2)");
            cboForm.Items.Add("FormMergeContacts");
            cboForm.Items.Add("FormCustomProgress(SearchSimilars)");
            cboForm.Items.Add("FormCustomProgress(MergeSimilars)");
            cboForm.Items.Add("FormCustomProgress(SaveDirtyJunks)");
            cboForm.Items.Add("FormMsgbox(SkippedSimilarsQuestion)");
            cboForm.Items.Add("FormMsgbox(SkippedEmptiesQuestion)");
            cboForm.Items.Add("FormMsgbox(EditedJunksNote)");
            cboForm.Items.Add("FormMsgbox(SuggestedStageQuestion)");
            cboForm.Items.Add("FormPickFolder");
            cboForm.Items.Add("Lib4Team.About");
            cboForm.Items.Add("FormDeleteJunkWarning");
            // Index 0 is selected first. FindStringExact returns -1 if the stored name is not in
            // the list, and that clears the selection. Show Form then reaches the default branch
            // with a null item.
            cboForm.SelectedIndex = 0;
            try {
                cboForm.SelectedIndex = cboForm.FindStringExact(Globals.Options.DebugFromName, 0);
            } catch {}

            // Dump Form Mode
            cboDumpForm.Items.Add("off");
            cboDumpForm.Items.Add("all props");
            cboDumpForm.Items.Add("only texts");
            cboDumpForm.Items.Add("only not empty texts");
            cboDumpForm.SelectedIndex = 0;
            try {
                cboDumpForm.SelectedIndex = (int)Globals.Lang.DumpFormMode;
            } catch {}

            // ContactBase
            txtFetchMaxSeconds.Text = Globals.Options.Fetch_MaxSeconds.ToString();

            // Each field box gets its own custom source with SuggestAppend. btnRestrict_Click
            // later replaces each collection with the values from the database.
            cboFirstName.AutoCompleteCustomSource = new AutoCompleteStringCollection();
            cboFirstName.AutoCompleteSource       = AutoCompleteSource.CustomSource;
            cboFirstName.AutoCompleteMode         = AutoCompleteMode.SuggestAppend;
            cboLastName.AutoCompleteCustomSource  = new AutoCompleteStringCollection();
            cboLastName.AutoCompleteSource        = AutoCompleteSource.CustomSource;
            cboLastName.AutoCompleteMode          = AutoCompleteMode.SuggestAppend;
            cboEmail.AutoCompleteCustomSource     = new AutoCompleteStringCollection();
            cboEmail.AutoCompleteSource           = AutoCompleteSource.CustomSource;
            cboEmail.AutoCompleteMode             = AutoCompleteMode.SuggestAppend;
            cboCompany.AutoCompleteCustomSource   = new AutoCompleteStringCollection();
            cboCompany.AutoCompleteSource         = AutoCompleteSource.CustomSource;
            cboCompany.AutoCompleteMode           = AutoCompleteMode.SuggestAppend;
            cboPhone.AutoCompleteCustomSource     = new AutoCompleteStringCollection();
            cboPhone.AutoCompleteSource           = AutoCompleteSource.CustomSource;
            cboPhone.AutoCompleteMode             = AutoCompleteMode.SuggestAppend;

            // Load contactbases and prepare listbox for the bases
            m_Bases.EnsureAllDB();
            // EnsureAllDB runs before the loop so that Count covers every store. Item i of
            // cboBases corresponds to m_Bases.Item(i), which cboBases_SelectedIndexChanged relies
            // on.
            for (int i=0; i<m_Bases.Count; i++) {
                cboBases.Items.Add(m_Bases.Item(i).GetStoreDisplayName());
                if (m_Bases.Item(i).IsDefaultStore()) {
                    // Selecting the default store fires cboBases_SelectedIndexChanged now, which
                    // makes that store's database current and fills the field lists.
                    cboBases.SelectedIndex = i;
                }
            }

            // Runs even when no default store was found, so the labels and lists show whatever
            // database m_Bases holds as current.
            UpdateCBOs();
            EnableDisable();
            // From here on, control changes are stored into the options.
            m_bFormIsLoading = false;
        }
        //_____________________________________
        private void cboWizardModalMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!m_bFormIsLoading) {
                // The index becomes the enum value directly. For example, index 2
                // ("ModalExceptFinish") stores the EWizardModalMode member whose value is 2.
                Globals.Options.WizardModalMode = (EWizardModalMode)cboWizardModalMode.SelectedIndex;
            }
        }
        //_____________________________________
        private void cboWizardsSwitching_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!m_bFormIsLoading) {
                // SelectedItem is always a CboItem here, so its Value is the enum number.
                Globals.Options.WizardsSwitching = (EWizardsSwitching)((CboItem)cboWizardsSwitching.SelectedItem).Value;
            }
        }
        //_____________________________________
        private void chkDebugButton_CheckedChanged(object sender, EventArgs e)
        {
            if (!m_bFormIsLoading) {
                Globals.Options.DebugButton = chkDebugButton.Checked;
            }
        }
        //_____________________________________
        private void chkPostEvents2GoogleAnalytics_CheckedChanged(object sender, EventArgs e)
        {
            if (!m_bFormIsLoading) {
                Globals.Options.PostEvents2GoogleAnalytics = chkPostEvents2GoogleAnalytics.Checked;
            }
        }
        //_____________________________________
        private void chkLangDebugTexts_CheckedChanged(object sender, EventArgs e)
        {
            if (!m_bFormIsLoading) {
                // The new marking only shows after the main form re-localizes. The
                // null-conditional call skips that when no FormMain instance exists.
                Globals.Lang.DebugTexts = chkLangDebugTexts.Checked;
                FormMain.Instance?.Localize();
            }
        }
        //_____________________________________
        private void btnClose_Click(object sender, EventArgs e)
        {
            // Closing runs FormDebug_FormClosing, which stores the log levels, fetch seconds and
            // selected form name.
            Close();
        }
        //_____________________________________
        private void btnShowForm_Click(object sender, EventArgs e)
        {
            // Switches on the exact item text added in FormDebug_Load. A null selection falls
            // through to the default assertion.
            switch ((string)cboForm.SelectedItem) {
            case "FormWizard":
                // Both wizard entries use the same call and differ only in wizard type and default
                // folder: Inbox here, Contacts below.
                Wizard.RunWizardEx(m_rdoSession, EWizardMode.Normal, EWizard.FormWizard,  null, null, rdoDefaultFolders.olFolderInbox);
                break;
            case "FormWizard2":
                Wizard.RunWizardEx(m_rdoSession, EWizardMode.Normal, EWizard.FormWizard2, null, null, rdoDefaultFolders.olFolderContacts);
                break;
            case "FormFreeVersionWarning":
                // The same call as the ShowLimits entry, which differs only in its last argument.
                CForms.ShowBuyFullVersion(EBuyOnlineUtmSource._1stwizardstep, EBuyOnlineUtmMedium._1stwizardstep_button, true, false);
                break;
            case "Lib4Team.ShowLimits(LID_FREE_LIMITS)":
                CForms.ShowBuyFullVersion(EBuyOnlineUtmSource._1stwizardstep, EBuyOnlineUtmMedium._1stwizardstep_button, true, true);
                break;
            case "FormMergeWarning":
                var frmMergeWarning = new FormMergeWarning();
                frmMergeWarning.ShowDialog(this);
                break;
            case "FormContactBase":
                var frmContactBase = new FormContactBase(m_Bases.db, 30);
                // The debug flag is set before ShowDialog so the form sees it while it opens.
                frmContactBase.m_bDebugShowForm = true;
                frmContactBase.ShowDialog(this);
                break;

            // FormEditJunks reads the shared Wizard.fp, so its wizard type, session and bases are
            // set before the dialog opens. The session and bases are set back to null once it
            // closes.
            case "FormEditJunks (ReadOnly, Wizard1)": {
                Wizard.fp.eWizard   = EWizard.FormWizard;
                Wizard.fp.RdoSession= m_rdoSession;
                Wizard.fp.Bases     = m_Bases;
                // The read-only demos pass true to Debug_GetDemoList, while the editable demos use
                // the default argument.
                var frm = new FormEditJunks(JunkContact.Debug_GetDemoList(true), bReadOnly:true);
                frm.ShowDialog(this);
                Wizard.fp.RdoSession= null;
                Wizard.fp.Bases     = null;
                break;
            }
            case "FormEditJunks (Editable, Wizard1)": {
                Wizard.fp.eWizard   = EWizard.FormWizard;
                Wizard.fp.RdoSession= m_rdoSession;
                Wizard.fp.Bases     = m_Bases;
                var frm = new FormEditJunks(JunkContact.Debug_GetDemoList(), bReadOnly:false);
                frm.ShowDialog(this);
                Wizard.fp.RdoSession= null;
                Wizard.fp.Bases     = null;
                break;
            }
            case "FormEditJunks (ReadOnly, Wizard2)": {
                Wizard.fp.eWizard   = EWizard.FormWizard2;
                Wizard.fp.RdoSession= m_rdoSession;
                Wizard.fp.Bases     = m_Bases;
                var frm = new FormEditJunks(JunkContact.Debug_GetDemoList(true), bReadOnly:true);
                frm.ShowDialog(this);
                Wizard.fp.RdoSession= null;
                Wizard.fp.Bases     = null;
                break;
            }
            case "FormEditJunks (Editable, Wizard2)": {
                Wizard.fp.eWizard   = EWizard.FormWizard2;
                Wizard.fp.RdoSession= m_rdoSession;
                Wizard.fp.Bases     = m_Bases;
                var frm = new FormEditJunks(JunkContact.Debug_GetDemoList(), bReadOnly:false);
                frm.ShowDialog(this);
                Wizard.fp.RdoSession= null;
                Wizard.fp.Bases     = null;
                break;
            }
            case "FormMergeSimilars (Wizard1)":
            case "FormMergeSimilars (Wizard2)":
                // This replaces Wizard.fp with a fresh TFP, discarding earlier state. The wizard
                // type is chosen by comparing the selected text, so both case labels share one
                // body.
                Wizard.fp = new Wizard.TFP() { eWizard=((string)cboForm.SelectedItem=="FormMergeSimilars (Wizard1)")?EWizard.FormWizard:EWizard.FormWizard2,
                                      nMode   = EWizardMode.SimilarContacts,
                                      RdoSession= m_rdoSession,
                                      Bases   = m_Bases,
                                     };
                // Four demo contacts are built in the same store. The first is added with
                // AddSearchByItem and marked as OriginalIndex 0, and the others with AddItem. They
                // vary by letter case and name length, and only the first and third are selected.
                Wizard.fp.sc.oFoundSimilars = new PreviewContactList();
                {
                    var itm = new PreviewContact("EntryID1", "StoreID");
                    itm.FirstName = "First";
                    itm.LastName  = "Last";
                    // FilledProps is computed after the names are set, so it counts the names just
                    // assigned.
                    itm.FilledProps = itm.DebugCountFilledProps();
                    itm.Selected  = true;
                    Wizard.fp.sc.oFoundSimilars.AddSearchByItem(itm);
                    Wizard.fp.sc.oFoundSimilars.OriginalIndex = 0;
                }
                {
                    var itm = new PreviewContact("EntryID2", "StoreID");
                    itm.FirstName = "fIrSt";
                    itm.LastName  = "lAsT";
                    itm.FilledProps = itm.DebugCountFilledProps();
                    itm.Selected  = false;
                    Wizard.fp.sc.oFoundSimilars.AddItem(itm);
                }
                {
                    var itm = new PreviewContact("EntryID3", "StoreID");
                    itm.FirstName = "<very long first name>";
                    itm.MiddleName= "<very long middle name>";
                    itm.LastName  = "<very long last name>";
                    itm.FilledProps = itm.DebugCountFilledProps();
                    itm.Selected  = true;
                    Wizard.fp.sc.oFoundSimilars.AddItem(itm);
                }
                {
                    var itm = new PreviewContact("EntryID4", "StoreID");
                    itm.FirstName = "<VERY long first name>";
                    itm.MiddleName= "<VERY long middle name>";
                    itm.LastName  = "<VERY long last name>";
                    itm.FilledProps = itm.DebugCountFilledProps();
                    itm.Selected  = false;
                    Wizard.fp.sc.oFoundSimilars.AddItem(itm);
                }
                // The window bounds of this dialog are passed to the form's constructor.
                var frmMergeSimilars = new FormMergeSimilars(new Rectangle(this.Location, this.Size));
                frmMergeSimilars.ShowDialog(this);
                // Only the session and bases are cleared; the demo list stays in Wizard.fp.sc.
                Wizard.fp.RdoSession= null;
                Wizard.fp.Bases     = null;
                break;
            case "FormMergeContacts":
                System.Windows.Forms.MessageBox.Show("not implemented; run Wizard2", "Show FormMergeContacts");
            break;
            case "FormCustomProgress(SearchSimilars)":
                // The progress demos set the mode in Wizard.fp before creating the form.
                // FormCustomProgress_OnRun is attached before ShowDialog so the Run event is
                // handled.
                Wizard.fp.nMode = EWizardMode.SimilarContacts;
                Wizard.fp.Progress_nMode = EProgressMode.epmSearching;
                {
                    var frm = new FormCustomProgress(this, 1);
                    frm.Run += FormCustomProgress_OnRun;
                    frm.ShowDialog(this);
                }
                break;
            case "FormCustomProgress(MergeSimilars)":
                Wizard.fp.nMode = EWizardMode.SimilarContacts;
                Wizard.fp.Progress_nMode = EProgressMode.epmProcessing;
                {
                    var frm = new FormCustomProgress(this, 1);
                    frm.Run += FormCustomProgress_OnRun;
                    frm.ShowDialog(this);
                }
                break;
            case "FormCustomProgress(SaveDirtyJunks)":
                Wizard.fp.nMode = EWizardMode.JunkContacts;
                Wizard.fp.Progress_nMode = EProgressMode.epmProcessing;
                {
                    var frm = new FormCustomProgress(this, 1);
                    frm.Run += FormCustomProgress_OnRun;
                    frm.ShowDialog(this);
                }
                break;
            case "FormMsgbox(SkippedSimilarsQuestion)":
                FormMsgbox.ShowSkippedSimilarsQuestion(true);
                break;
            case "FormMsgbox(SkippedEmptiesQuestion)":
                FormMsgbox.ShowEmptyContactsQuestion(true);
                break;
            case "FormMsgbox(EditedJunksNote)":
                FormMsgbox.ShowEditedJunksNote(true);
                break;
            case "FormMsgbox(SuggestedStageQuestion)":
                FormMsgbox.ShowSuggestedStageQuestion(bDemoMode:true);
                break;
            case "FormPickFolder": {
                // Every allow flag and every restrict flag is combined, so the demo picker is
                // opened with the full flag set.
                var ePickFolderFlags = PickFolder4Team.EPickFolderFlags.pffAllowMails
                                     | PickFolder4Team.EPickFolderFlags.pffAllowAppointments
                                     | PickFolder4Team.EPickFolderFlags.pffAllowContacts
                                     | PickFolder4Team.EPickFolderFlags.pffAllowTasks
                                     | PickFolder4Team.EPickFolderFlags.pffAllowJournals
                                     | PickFolder4Team.EPickFolderFlags.pffAllowNotes
                                     | PickFolder4Team.EPickFolderFlags.pffAllowPosts
                                     | PickFolder4Team.EPickFolderFlags.pffAllowDistLists
                                     | PickFolder4Team.EPickFolderFlags.pffRestrictMails
                                     | PickFolder4Team.EPickFolderFlags.pffRestrictAppointments
                                     | PickFolder4Team.EPickFolderFlags.pffRestrictContacts
                                     | PickFolder4Team.EPickFolderFlags.pffRestrictTasks
                                     | PickFolder4Team.EPickFolderFlags.pffRestrictJournals
                                     | PickFolder4Team.EPickFolderFlags.pffRestrictNotes
                                     | PickFolder4Team.EPickFolderFlags.pffRestrictPosts
                                     | PickFolder4Team.EPickFolderFlags.pffRestrictDistLists;
                // Both folders start as null so the release calls after the try see null for any
                // folder that was never fetched.
                RDOFolder oContacts     = null;
                RDOFolder oCurrentFolder= null;
                try {
                    oContacts = m_rdoSession.GetDefaultFolder(rdoDefaultFolders.olFolderContacts);
                    oCurrentFolder = Globals.PickFolder(m_rdoSession, oContacts, this.Handle, ePickFolderFlags);
                    if (oCurrentFolder != null) {
                        // Shows the path only when a folder came back; a null result shows
                        // nothing.
                        System.Windows.Forms.MessageBox.Show(Globals.GetFolderPath(oCurrentFolder));
                    }
                } catch (Exception ex) {
                    System.Windows.Forms.MessageBox.Show(ex.ToString(), "Error");
                }
                // The release calls follow the try/catch, so they run both after success and after
                // a caught exception.
                Globals.ReleaseCOM(oContacts,      bHard:true);
                Globals.ReleaseCOM(oCurrentFolder, bHard:true);
                break;
            }
            case "Lib4Team.About":
                Globals.Lib.ShowAbout();
                break;
            case "FormDeleteJunkWarning":
                CForms.ShowDeleteJunkWarning(true);
                break;
            default:
                // Reached for a null selection or for a list item that has no case label, and
                // reports the selected text.
                Globals.Log.Assert(false, "FormDebug.btnShowForm_Click", (string)cboForm.SelectedItem);
                break;
            }
        }
        //_____________________________________
        private void FormCustomProgress_OnRun(object sender, EventArgs e)
        {
            // The sender is the progress form, used through IWizardProgress. Both counters run
            // from 0 to 5000 with a 1 ms sleep per step, so a full run takes at least about 5
            // seconds.
            IWizardProgress iProgress = (IWizardProgress)sender;
            Wizard.fp.Progress_SearchCur = 0;
            Wizard.fp.Progress_SearchMax = 5000;
            Wizard.fp.Progress_ProcessCur= 0;
            Wizard.fp.Progress_ProcessMax= 5000;
            // The cancel flag is cleared before the loop so a cancel left over from an earlier run
            // does not end this one at once.
            Wizard.fp.Progress_bCancelling= false;
            iProgress.Progress_Init();
            for (int i=1; i<=5000; i++) {
                System.Threading.Thread.Sleep(1);
                Wizard.fp.Progress_SearchCur = i;
                Wizard.fp.Progress_ProcessCur= i;
                iProgress.Progress_OnChange();
                // Progress_DoEvents lets the progress form handle input during the loop. A cancel
                // there sets Progress_bCancelling, which the check below uses to stop early.
                iProgress.Progress_DoEvents(0);
                if (Wizard.fp.Progress_bCancelling) {
                    break;
                }
            }
        }
        //_____________________________________
        private void cboDumpForm_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!m_bFormIsLoading) {
                // The old mode is captured before the new one is stored. The message then appears
                // only when dumping goes from off to on, and not when switching between two
                // non-off modes.
                bool bDumpWasOff = Globals.Lang.DumpFormMode == CLang.EDumpForm.dumpNull;
                Globals.Lang.DumpFormMode = (CLang.EDumpForm)cboDumpForm.SelectedIndex;
                if (bDumpWasOff && Globals.Lang.DumpFormMode != CLang.EDumpForm.dumpNull) {
                    System.Windows.Forms.MessageBox.Show("The forms will be dumped when they will appear.\nTo folder = "+Globals.LogFolder, "Debug");
                }
            }
        }
        //_____________________________________
        private void btnOpenLogFolder_Click(object sender, EventArgs e)
        {
            // The trailing backslash is appended to the log folder path before it is passed to
            // ShellExecute.
            Globals.ShellExecute(Globals.LogFolder+"\\");
        }
        //_____________________________________
        private void FormDebug_FormClosing(object sender, FormClosingEventArgs e)
        {
            try {

                // SelectedIndex is cast back to Log.ELevel. This matches the item order set up in
                // FormDebug_Load.
                Log.ELevel newLogLevel= (Log.ELevel)cboLogLevel.SelectedIndex;
                int        newCLLevel = cboCLExtraLogLevel.SelectedIndex;
                // Set when either level changed, so logging is reconfigured at most once, with
                // both new values together.
                bool       bRestart   = false;

                if (newLogLevel != Globals.Options.LogLevel) {
                    Globals.Options.LogLevel = newLogLevel;
                    bRestart = true;
                }
                if (newCLLevel != Globals.Options.CL_ExtraLogLevel) {
                    Globals.Options.CL_ExtraLogLevel = newCLLevel;
                    bRestart = true;
                }

                // restart log & CL_TimoutLog
                if (bRestart) {
                    // The compare library gets the new levels first, and then the application log
                    // reloads its level.
                    Globals.CompareLib.ConfigLogEx((int)newLogLevel, newCLLevel);
                    Globals.Log.Level_Reload();
                }

                int lSeconds = 0;
                // Only a non-negative integer is stored. For example, "abc" or "-5" leaves
                // Fetch_MaxSeconds unchanged.
                if (Int32.TryParse(txtFetchMaxSeconds.Text, out lSeconds) && lSeconds>=0) {
                    Globals.Options.Fetch_MaxSeconds = lSeconds;
                }

                // The item text is stored so FormDebug_Load can select the same entry next time
                // with FindStringExact.
                if (Globals.Options.DebugFromName != cboForm.Text) {
                    Globals.Options.DebugFromName = cboForm.Text;
                }

            } catch (Exception ex) {
                // Any failure is logged, and the form still closes because e.Cancel is never set.
                Globals.Log.Error("FormDebug_FormClosing", ex);
            }
        }
        //_____________________________________
        private void btnLoadBase_Click(object sender, EventArgs e)
        {
            btnLoadBase.Enabled = false;

            // The TimingStart/TimingEnd pair logs how long ContactBases.Load took.
            Globals.Log.TimingStart();
            m_Bases.Load();
            Globals.Log.TimingEnd("", "ContactBases.Load");

            btnLoadBase.Enabled = true;
            // The store list is rebuilt after loading in the same way as in FormDebug_Load.
            // Selecting the default store again fires cboBases_SelectedIndexChanged.
            m_Bases.EnsureAllDB();

            cboBases.Items.Clear();
            for (int i=0; i<m_Bases.Count; i++) {
                cboBases.Items.Add(m_Bases.Item(i).GetStoreDisplayName());
                if (m_Bases.Item(i).IsDefaultStore()) {
                    cboBases.SelectedIndex = i;
                }
            }

            UpdateCBOs();
            EnableDisable();
        }
        //_____________________________________
        private void btnSyncBase_Click(object sender, EventArgs e)
        {
            int iSeconds = 0;
            // The text box value is stored before syncing so the sync can use it. Invalid or
            // negative text keeps the previous value.
            if (Int32.TryParse(txtFetchMaxSeconds.Text, out iSeconds) && iSeconds>=0) {
                Globals.Options.Fetch_MaxSeconds = iSeconds;
            }
            // The button is disabled for the duration of the synchronous call and enabled again
            // afterward.
            btnSyncBase.Enabled = false;
            // The normal sync passes false and -1; the force button below passes true and 0.
            m_Bases.db.Sync(null, false, -1);
            btnSyncBase.Enabled = true;

            UpdateCBOs();
            EnableDisable();
        }
        //_____________________________________
        private void btnSyncBaseForce_Click(object sender, EventArgs e)
        {
            btnSyncBaseForce.Enabled = false;
            m_Bases.db.Sync(null, true, 0);
            btnSyncBaseForce.Enabled = true;

            UpdateCBOs();
            EnableDisable();
        }
        //_____________________________________
        private void btnSaveBase_Click(object sender, EventArgs e)
        {
            btnSaveBase.Enabled = false;
            m_Bases.Save();
            btnSaveBase.Enabled = true;
            EnableDisable();
        }
        //_____________________________________
        private void UpdateCBOs()
        {
            // The count shown comes from the current database.
            lblContactCount.Text  = "Contacts: "+m_Bases.db.ContactCount().ToString();
            // Clearing all five texts before btnRestrict_Click means no field filters the others,
            // so each list is refilled with every value in the database.
            cboFirstName.Text     = "";
            cboLastName.Text      = "";
            cboEmail.Text         = "";
            cboCompany.Text       = "";
            cboPhone.Text         = "";

            btnRestrict_Click(this, new EventArgs());
        }
        //_____________________________________
        private void EnableDisable()
        {
            // Load is possible only if the bases file exists, Save only if the bases are not
            // empty, and Reset only if the current database is not empty.
            btnLoadBase.Enabled     = System.IO.File.Exists(m_Bases.Filename);
            btnSaveBase.Enabled     = !m_Bases.IsEmpty();
            btnResetBase.Enabled    = !m_Bases.db.IsEmpty();
        }
        //_____________________________________
        private void cbo_FillListFromCustomSource(ComboBox cbo)
        {
            // We need to fill dropdown list, because when combobox.Text = "" all strings shows
            AutoCompleteStringCollection coll = cbo.AutoCompleteCustomSource;
            // Items are rebuilt from the new collection so the dropdown also lists every value.
            // The old items are dropped first.
            cbo.Items.Clear();
            foreach (string sz in coll) {
                cbo.Items.Add(sz);
            }
        }
        //_____________________________________
        private void btnRestrict_Click(object sender, EventArgs e)
        {
            // All five texts are read before any source is replaced, so every query uses the
            // values the user had typed.
            string sFirstName = cboFirstName.Text;
            string sLastName  = cboLastName.Text;
            string sEmail     = cboEmail.Text;
            string sCompany   = cboCompany.Text;
            string sPhone     = cboPhone.Text;
            System.Windows.Forms.Application.DoEvents(); // bad style, but this is a debug dialog...

            // The button stays disabled while the five queries run.
            btnRestrict.Enabled = false;
            // Each list is filtered by the other four fields, not by its own text. For example,
            // with "Smith" in Last Name, First Name offers only names found with that last name,
            // while Last Name still lists every last name that matches the other fields.
            cboFirstName.AutoCompleteCustomSource = m_Bases.db.FirstNames(sLastName, sEmail, sCompany, sPhone);
            // The label shows how many values the filtered list holds.
            lblFirstName.Text = "First Name ("+cboFirstName.AutoCompleteCustomSource.Count+")";
            cboLastName.AutoCompleteCustomSource  = m_Bases.db.LastNames(sFirstName, sEmail, sCompany, sPhone);
            lblLastName.Text = "Last Name ("+cboLastName.AutoCompleteCustomSource.Count+")";
            cboEmail.AutoCompleteCustomSource     = m_Bases.db.Emails(sFirstName, sLastName, sCompany, sPhone);
            lblEmail.Text = "Email ("+cboEmail.AutoCompleteCustomSource.Count+")";
            cboCompany.AutoCompleteCustomSource   = m_Bases.db.Companies(sFirstName, sLastName, sEmail, sPhone);
            lblCompany.Text = "Company ("+cboCompany.AutoCompleteCustomSource.Count+")";
            cboPhone.AutoCompleteCustomSource     = m_Bases.db.Phones(sFirstName, sLastName, sEmail, sCompany);
            lblPhone.Text = "Phone ("+cboPhone.AutoCompleteCustomSource.Count+")";

            cbo_FillListFromCustomSource(cboFirstName);
            cbo_FillListFromCustomSource(cboLastName);
            cbo_FillListFromCustomSource(cboEmail);
            cbo_FillListFromCustomSource(cboCompany);
            cbo_FillListFromCustomSource(cboPhone);
            btnRestrict.Enabled = true;
        }
        //_____________________________________
        private void btnFind_Click(object sender, EventArgs e)
        {
            string sFirstName = cboFirstName.Text;
            string sLastName  = cboLastName.Text;
            string sEmail     = cboEmail.Text;
            string sCompany   = cboCompany.Text;
            string sPhone     = cboPhone.Text;
            bool bMatchFirst;
            bool bMatchLast;
            bool bMatchEmail;
            bool bMatchCompany;
            bool bMatchPhone;

            // Find may rewrite the five strings through ref. A result of 0 means no contact was
            // found.
            int idx = m_Bases.db.Find(ref sFirstName, ref sLastName, ref sEmail, ref sCompany, ref sPhone, out bMatchFirst, out bMatchLast, out bMatchEmail, out bMatchCompany, out bMatchPhone);
            if (idx == 0) {
                System.Windows.Forms.MessageBox.Show("No contacts found");
            } else {
                // Only fields reported as matched are written back, so the other boxes keep what
                // the user typed.
                if (bMatchFirst)   cboFirstName.Text = sFirstName;
                if (bMatchLast)    cboLastName.Text  = sLastName;
                if (bMatchEmail)   cboEmail.Text     = sEmail;
                if (bMatchCompany) cboCompany.Text   = sCompany;
                if (bMatchPhone)   cboPhone.Text     = sPhone;
            }
        }
        //_____________________________________
        private void btnClear_Click(object sender, EventArgs e)
        {
            cboFirstName.Text  = "";
            cboLastName.Text   = "";
            cboEmail.Text      = "";
            cboCompany.Text    = "";
            cboPhone.Text      = "";
            // Clearing and then restricting with empty filters repopulates all five lists
            // unfiltered.
            btnRestrict_Click(sender, e);
        }
        //_____________________________________
        private void btnResetBase_Click(object sender, EventArgs e)
        {
            // Only the current database is cleared; the others in m_Bases are left alone.
            m_Bases.db.Clear();

            UpdateCBOs();
            EnableDisable();
        }
        //_____________________________________
        private void cboBases_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The combo index is used as the base index, relying on cboBases being filled in
            // m_Bases order. This also runs during Load and after Load Bases.
            m_Bases.SetCurrentDB(m_Bases.Item(cboBases.SelectedIndex).StoreID);

            UpdateCBOs();
            EnableDisable();
        }
        //_____________________________________
        private void btnActiveExplorerReferenceCount_Click(object sender, EventArgs e)
        {
        }
        //_____________________________________
        private void btnGCCollect_Click(object sender, EventArgs e)
        {
            GC.Collect();
        }
        //_____________________________________
        private void btnPackLogs_Click(object sender, EventArgs e)
        {
            string packedFilename = "";
            int    packedFiles;
            try {
                // The return value is the number of packed logs: 0 means none, and a negative
                // value means failure. An exception is shown and ends the handler before that
                // check.
                packedFiles = Globals.Lib.CompressLogs(ref packedFilename, true, null);
            } catch (Exception ex) {
                System.Windows.Forms.MessageBox.Show(ex.ToString(), "ERROR");
                return;
            }
            if (packedFiles == 0) {
                System.Windows.Forms.MessageBox.Show("No files compressed");
            } else if (packedFiles<0) {
                System.Windows.Forms.MessageBox.Show("Failed!");
            } else {
                System.Windows.Forms.MessageBox.Show("Packed "+packedFiles+" logs");
            }
        }
        //_____________________________________
        private void cboLang_SelectedIndexChanged(object sender, EventArgs e)
        {
            string sLangFilename_Prev = Globals.Lang.Filename;
            // The path is built from AppPath and the item text, which is the language file name
            // added in FormDebug_Load.
            string sLangFilename_New  = Globals.AppPath+'\\'+(string)cboLang.SelectedItem;
            // The case-insensitive comparison skips reloading when the same file is picked again,
            // including the selection made during Load.
            if (String.Compare(sLangFilename_Prev, sLangFilename_New, true) == 0) {
                return;
            }

            CLang oLang = new CLang();
            // A file that fails to load is reported, and the current language stays active.
            if (!oLang.Init(sLangFilename_New, "DuplicateRemover", true)) {
                System.Windows.Forms.MessageBox.Show("Bad lang file \""+sLangFilename_New+"\"");
                return;
            }
            Globals.Lang = oLang;
            // The new CLang starts with its own settings, so the checkbox state is copied over to
            // keep debug marking consistent.
            Globals.Lang.DebugTexts = chkLangDebugTexts.Checked;

            Globals.Options.LangID       = oLang.LangID;
            // Only the file name is stored, not the full path; the path is rebuilt from AppPath.
            Globals.Options.LangFilename = System.IO.Path.GetFileName(oLang.Filename);

            FormMain.Instance?.Localize();
        }
        //_____________________________________
        private void btnRestoreFB_Click(object sender, EventArgs ea)
        {
            Close();
        }

        private void btnShowDPI_Click(object sender, EventArgs e)
        {
            // Shows the DPI value that WinApi reports for the primary screen.
            MessageBox.Show(WinApi.PrimaryDPI.ToString(), "PrimaryScreen.DPI");
        }

        //_____________________________________
        private class CboItem
        {
            /// <summary>
            /// A combo item that pairs a caption with an int value. ToString returns the caption,
            /// so the ComboBox displays it, and a null caption displays as empty.
            /// </summary>
            public string Text  { get; private set; }
            public int    Value { get; private set; }

            public CboItem(string Text, int Value)
            {
                this.Text  = Text;
                this.Value = Value;
            }

            public override string ToString()
            {
                return Text ?? string.Empty;
            }

            /// <summary>
            /// Scans the items in order and returns the index of the first whose Value matches.
            /// Every item must be a CboItem or the cast throws. If nothing matches it returns
            /// nDefIndex. For example, the OnNext value gives index 2 in the switching list.
            /// </summary>
            public static int FindByValue(ComboBox.ObjectCollection colItems, int Value, int nDefIndex = 0)
            {
                for (int i=0; i<colItems.Count; i++) {
                    CboItem item = (CboItem)colItems[i];
                    if (item.Value == Value) {
                        return i;
                    }
                }
                return nDefIndex;
            }
        }
    }
}
