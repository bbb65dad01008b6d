/*
 * Shows the groups of duplicate contacts found by the wizard in a custom list, and lets the user
 * open a contact, merge one group, dismiss groups or schedule a merge of everything selected.
 * Events from the list (title click, merge click, dismiss, selection change) come to handlers
 * here, which call DisplayContact, MergeSelectedGroup or UpdateNextButton. The Next button leads
 * to MergeAll, which sets MergeAllScheduled and closes the form rather than merging here. Merging
 * reads and temporarily changes shared wizard state in Wizard.fp (mode, progress mode, cancel
 * flag, found groups) and restores it afterwards. A debug context menu, shown only when the debug
 * button is enabled in options, toggles the list's drawing and filtering flags.
 */
namespace DuplicateRemover
{
    using JaldaRel.Licensing.Wrapper;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Wizard page built on CtlWizardBase, whose buttons are reached through GetWizardButton and
    /// whose clicks arrive in OnWizardButtonClick.
    /// </summary>
    internal class FormMergeContacts : CtlWizardBase
    {
        /// <summary>
        /// Prefix for the context strings passed to Globals.Log.
        /// </summary>
        private const string dbgMODULENAME = "FormMergeContacts";
        /// <summary>
        /// Screen rectangle the form centers on in OnLoad; an empty rectangle makes OnLoad call
        /// CenterToParent instead.
        /// </summary>
        private Rectangle m_rcParent;
        /// <summary>
        /// Set by DisplayContact after it disables the form, so that the next OnDeactivate
        /// re-enables it once and clears the flag.
        /// </summary>
        private bool m_bEnableOnDeactivate;
        /// <summary>
        /// Designer container that owns mnuDebug; Dispose releases it.
        /// </summary>
        private IContainer components;
        private CtlContactsDuplicates lbContacts;
        private Label lblTop;
        /// <summary>
        /// Hidden control whose dictionary supplies this form's localized strings, looked up by key
        /// such as "FormCaption", "btnMergeAll" and "MsgOpenError".
        /// </summary>
        private CLangControl lang;
        /// <summary>
        /// Built in InitializeComponent and shown at the cursor by mnuDebug_Show when the debug
        /// wizard button is clicked.
        /// </summary>
        private ContextMenuStrip mnuDebug;
        private ToolStripMenuItem mnuDebugSelectAll;
        private ToolStripMenuItem mnuDebugUnselectAll;
        private ToolStripMenuItem mnuDebugAction;
        private ToolStripMenuItem mnuDebugMergeAllSelected;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem mnuDebugShow;
        private ToolStripMenuItem mnuDebugShowKilledItems;
        private ToolStripMenuItem mnuDebugShowDismissedGroups;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripMenuItem mnuDebugShowRefresh;
        private ToolStripMenuItem visiblePropsToolStripMenuItem;
        private ToolStripMenuItem maxPhonesToolStripMenuItem;
        private ToolStripMenuItem mnuDebugVisiblePhones5;
        private ToolStripMenuItem mnuDebugVisiblePhonesAll;
        private ToolStripMenuItem orderToolStripMenuItem;
        private ToolStripMenuItem mnuDebugPropsVertical;
        private ToolStripMenuItem mnuDebugPropsHorizontal;
        private ToolStripMenuItem sizeToolStripMenuItem;
        private ToolStripMenuItem mnuDebugVisibleProps3x2;
        private ToolStripSeparator toolStripSeparator7;
        private ToolStripMenuItem mnuDebugVisibleProps4x2;
        private ToolStripMenuItem mnuDebugVisibleProps4x3;
        private ToolStripSeparator toolStripSeparator4;
        private ToolStripMenuItem mnuDebugVisibleProps5x2;
        private ToolStripMenuItem mnuDebugVisibleProps5x3;
        private ToolStripMenuItem mnuDebugVisibleProps5x4;
        private ToolStripSeparator toolStripSeparator5;
        private ToolStripMenuItem mnuDebugVisibleProps10x2;
        private ToolStripMenuItem mnuDebugVisibleProps10x3;
        private ToolStripMenuItem mnuDebugVisibleProps10x4;
        private ToolStripMenuItem mnuDebugShowGrid;
        private ToolStripMenuItem mnuDebugShowFocusRect;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripMenuItem mnuDebugShowModifiedResult;
        private ToolStripSeparator toolStripSeparator6;
        private ToolStripMenuItem mnuDebugShowSkippedItems;
        private ToolStripSeparator toolStripSeparator8;
        private ToolStripMenuItem mnuDebugCustomDoubleBuffer;

        /// <summary>
        /// Passes an empty rectangle, so OnLoad falls back to CenterToParent.
        /// </summary>
        public FormMergeContacts() : this(new Rectangle())
        {
        }

        public FormMergeContacts(Rectangle rcParent)
        {
            this.MergeAllScheduled = false;
            this.components = null;
            this.m_bEnableOnDeactivate = false;
            this.InitializeComponent();
            // Outside the designer, a 3D border is used when the OS major version is 6 or higher
            // and visual styles are on; otherwise a single-line border.
            if (!base.DesignMode)
            {
                if ((Environment.OSVersion.Version.Major >= 6) && Application.RenderWithVisualStyles)
                {
                    this.lbContacts.BorderStyle = BorderStyle.Fixed3D;
                }
                else
                {
                    this.lbContacts.BorderStyle = BorderStyle.FixedSingle;
                }
            }
            // The back buttons stay hidden, and the caption and debug text are cleared before
            // LocalizeForm; the values assigned after it are the final ones.
            base.GetWizardButton(EWizardButton.wbBackClassic).Text = "";
            base.GetWizardButton(EWizardButton.wbBackClassic).Visible = false;
            base.GetWizardButton(EWizardButton.wbBackVista).Visible = false;
            base.GetWizardButton(EWizardButton.wbDebug).Text = "";
            base.GetWizardButton(EWizardButton.wbDebug).Visible = false;
            base.Text = "";
            Globals.Lang.LocalizeForm(this);
            // mapLang is static, so every CtlContactsDuplicates list shares this form's
            // dictionary.
            CtlContactsDuplicates.mapLang = this.lang.GetDictionary();
            // The caption comes from the "FormCaption" entry, with each "{PN}" replaced by the
            // product name.
            base.Text = this.lang["FormCaption"].Replace("{PN}", Globals.Lang["LID_PRODUCT_NAME"]);
            base.GetWizardButton(EWizardButton.wbDebug).Text = "Debug";
            base.GetWizardButton(EWizardButton.wbDebug).Visible = Globals.Options.DebugButton;
            // The Activate button is shown only while GetRest returns nonzero; the same test puts
            // the buy prompt in front of every merge.
            base.GetWizardButton(EWizardButton.wbActivate).Visible = ((Globals.Lib.GetRest()) != 0);
            this.UpdateTheme();
            this.m_rcParent = rcParent;
            // Scaling runs before UpdateNextButton(true), so the Next button width is measured at
            // the final scale.
            this.ScaleWizard();
            this.UpdateNextButton(true);
            // A saved size is used only if both sides reach MinimumSize (800x600); for example, a
            // saved 1024x500 is ignored because 500 is below 600.
            Size size = Globals.Options.FormMergeContactsSize;
            if (size.Width >= this.MinimumSize.Width)
            {
                if (size.Height >= this.MinimumSize.Height)
                {
                    base.Size = size;
                }
            }
            // The scale factor is set before InitGroups builds the list.
            this.lbContacts.InitScaleFactor(WinApi.PrimaryDPIScaleFactor);
            this.lbContacts.InitGroups();
        }

        /// <summary>
        /// True only after MergeAll(true) has passed its checks and is about to close the form; the
        /// constructor and OnLoad reset it to false.
        /// </summary>
        public bool MergeAllScheduled
        {
            get;
            private set;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Opens a contact in its own window and returns OK on success, Cancel for one specific COM
        /// error from Display, or Abort after any other failure. The form stays disabled while the
        /// contact is open; the finally block and OnDeactivate both re-enable it.
        /// </summary>
        private System.Windows.Forms.DialogResult DisplayContact(string sEntryID, string sStoreID)
        {
            Redemption.RDOContactItem rdoContact = null;
            // Marks the call in progress: 1 while looking up the item, 2 while displaying it, 0
            // between steps, so the catch can tell which call failed.
            int stage = 0;
            try
            {
                stage = 1;
                // Item lookup by entry and store ID through the wizard's shared Redemption
                // session.
                rdoContact = (Redemption.RDOContactItem)Wizard.fp.RdoSession.GetMessageFromID(sEntryID, sStoreID, Type.Missing);
                stage = 0;
                // The form is disabled before Display and m_bEnableOnDeactivate is set, so losing
                // activation to the contact window enables it again.
                this.Enabled = false;
                this.m_bEnableOnDeactivate = true;
                stage = 2;
                // Passes this form's window handle to Display.
                rdoContact.Display(true, this.Handle);
                stage = 0;
                return DialogResult.OK;
            }
            catch (Exception e)
            {
                switch (stage)
                {
                    case 1:
                        Globals.Log.Error("FormMergeContacts.DisplayContact", e, "RdoSession.GetMessageFromID");
                        MessageBox.Show(
                            this.lang["MsgOpenError"],
                            Globals.Lang["LID_TITLE"],
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Exclamation);
                        break;

                    case 2:
                        COMException ce = e as COMException;
                        // This specific COM error code from Display returns Cancel with no log
                        // entry or message box.
                        if ((ce != null) && (ce.ErrorCode == -2147221229))
                        {
                            return DialogResult.Cancel;
                        }
                        Globals.Log.Error("FormMergeContacts.DisplayContact", e, "RdoContact.Display");
                        MessageBox.Show(
                            this.lang["MsgDisplayError"],
                            Globals.Lang["LID_TITLE"],
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Exclamation);
                        break;

                    // Reached only when stage is 0, so the assert records that no staged call was
                    // running.
                    default:
                        Globals.Log.Error("FormMergeContacts.DisplayContact", e, "Other");
                        Globals.Log.Assert(stage == 0, "FormMergeContacts.DisplayContact", "eStage != " + stage);
                        break;
                }
                return DialogResult.Abort;
            }
            finally
            {
                // Runs on every path: the COM object is released and the form is re-enabled if it
                // is still disabled.
                Globals.ReleaseCOM(rdoContact, true);
                if (!this.Enabled)
                {
                    this.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Designer layout: it creates the list and wires its four events to the handlers below,
        /// places the hidden lang control, and builds the debug menu tree with its click handlers.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormMergeContacts));
            this.lbContacts = new DuplicateRemover.CtlContactsDuplicates();
            this.lblTop = new System.Windows.Forms.Label();
            this.lang = new DuplicateRemover.CLangControl();
            this.mnuDebug = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mnuDebugSelectAll = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuDebugUnselectAll = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuDebugAction = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuDebugMergeAllSelected = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuDebugShow = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuDebugShowKilledItems = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuDebugShowSkippedItems = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuDebugShowDismissedGroups = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuDebugShowModifiedResult = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuDebugShowGrid = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuDebugShowFocusRect = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuDebugShowRefresh = new System.Windows.Forms.ToolStripMenuItem();
            this.visiblePropsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.sizeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuDebugVisibleProps3x2 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuDebugVisibleProps4x2 = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuDebugVisibleProps4x3 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuDebugVisibleProps5x2 = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuDebugVisibleProps5x3 = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuDebugVisibleProps5x4 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuDebugVisibleProps10x2 = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuDebugVisibleProps10x3 = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuDebugVisibleProps10x4 = new System.Windows.Forms.ToolStripMenuItem();
            this.maxPhonesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuDebugVisiblePhones5 = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuDebugVisiblePhonesAll = new System.Windows.Forms.ToolStripMenuItem();
            this.orderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuDebugPropsVertical = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuDebugPropsHorizontal = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuDebugCustomDoubleBuffer = new System.Windows.Forms.ToolStripMenuItem();
            this.panContent.SuspendLayout();
            this.mnuDebug.SuspendLayout();
            this.SuspendLayout();
            // 
            // panContent
            // 
            this.panContent.Controls.Add(this.lang);
            this.panContent.Controls.Add(this.lblTop);
            this.panContent.Controls.Add(this.lbContacts);
            this.panContent.Size = new System.Drawing.Size(784, 472);
            // 
            // panBottom
            // 
            this.panBottom.Location = new System.Drawing.Point(0, 506);
            this.panBottom.Size = new System.Drawing.Size(784, 55);
            // 
            // ctlBorder
            // 
            this.ctlBorder.Location = new System.Drawing.Point(0, 504);
            this.ctlBorder.Size = new System.Drawing.Size(784, 2);
            // 
            // lbContacts
            // 
            this.lbContacts.AutoFocus = true;
            this.lbContacts.CustomDrawDoubleBuffered = true;
            this.lbContacts.dbgShowDismissedGroups = false;
            this.lbContacts.dbgShowFocusRect = false;
            this.lbContacts.dbgShowGrid = false;
            this.lbContacts.dbgShowKilledDuplicates = false;
            this.lbContacts.dbgShowSkippedItems = false;
            this.lbContacts.Font = new System.Drawing.Font("Segoe UI", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lbContacts.FontHeader = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lbContacts.FormattingEnabled = true;
            this.lbContacts.IntegralHeight = false;
            this.lbContacts.ItemHeight = 20;
            this.lbContacts.Location = new System.Drawing.Point(16, 42);
            this.lbContacts.Margin = new System.Windows.Forms.Padding(3, 3, 16, 16);
            this.lbContacts.Name = "lbContacts";
            this.lbContacts.PropsOrder = DuplicateRemover.CtlContactsDuplicates.EPropsOrder.Vertical;
            this.lbContacts.Size = new System.Drawing.Size(698, 383);
            this.lbContacts.TabIndex = 1;
            this.lbContacts.ClickTitle += new DuplicateRemover.CtlContactsDuplicates.ClickTitleEventHandler(this.lbContacts_ClickTitle);
            this.lbContacts.ClickMerge += new DuplicateRemover.CtlContactsDuplicates.GroupEventHandler(this.lbContacts_ClickMerge);
            this.lbContacts.GroupDismissed += new DuplicateRemover.CtlContactsDuplicates.GroupEventHandler(this.lbContacts_GroupDismissed);
            this.lbContacts.GroupSelectionChanged += new DuplicateRemover.CtlContactsDuplicates.GroupEventHandler(this.lbContacts_GroupSelectionChanged);
            // 
            // lblTop
            // 
            this.lblTop.AutoSize = true;
            this.lblTop.Location = new System.Drawing.Point(13, 12);
            this.lblTop.Name = "lblTop";
            this.lblTop.Size = new System.Drawing.Size(544, 21);
            this.lblTop.TabIndex = 2;
            this.lblTop.Text = "Select Contacts to merge. Dismiss contacts if you do not want to merge them.";
            // 
            // lang
            // 
            this.lang.BackColor = System.Drawing.Color.White;
            this.lang.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lang.Location = new System.Drawing.Point(116, 70);
            this.lang.Name = "lang";
            this.lang.Size = new System.Drawing.Size(646, 355);
            this.lang.TabIndex = 5;
            this.lang.TextOffset = new System.Drawing.Point(0, 0);
            this.lang.UnparsedTexts = ((System.Collections.Generic.List<string>)(resources.GetObject("lang.UnparsedTexts")));
            this.lang.Visible = false;
            // 
            // mnuDebug
            // 
            this.mnuDebug.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuDebugSelectAll,
            this.mnuDebugUnselectAll,
            this.toolStripSeparator1,
            this.mnuDebugAction,
            this.mnuDebugShow,
            this.visiblePropsToolStripMenuItem,
            this.toolStripSeparator8,
            this.mnuDebugCustomDoubleBuffer});
            this.mnuDebug.Name = "mnuDebug";
            this.mnuDebug.Size = new System.Drawing.Size(244, 148);
            // 
            // mnuDebugSelectAll
            // 
            this.mnuDebugSelectAll.Name = "mnuDebugSelectAll";
            this.mnuDebugSelectAll.Size = new System.Drawing.Size(243, 22);
            this.mnuDebugSelectAll.Text = "Select All";
            this.mnuDebugSelectAll.Click += new System.EventHandler(this.mnuDebugSelectAll_Click);
            // 
            // mnuDebugUnselectAll
            // 
            this.mnuDebugUnselectAll.Name = "mnuDebugUnselectAll";
            this.mnuDebugUnselectAll.Size = new System.Drawing.Size(243, 22);
            this.mnuDebugUnselectAll.Text = "Unselect All";
            this.mnuDebugUnselectAll.Click += new System.EventHandler(this.mnuDebugUnselectAll_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(240, 6);
            // 
            // mnuDebugAction
            // 
            this.mnuDebugAction.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuDebugMergeAllSelected});
            this.mnuDebugAction.Name = "mnuDebugAction";
            this.mnuDebugAction.Size = new System.Drawing.Size(243, 22);
            this.mnuDebugAction.Text = "Action";
            // 
            // mnuDebugMergeAllSelected
            // 
            this.mnuDebugMergeAllSelected.Name = "mnuDebugMergeAllSelected";
            this.mnuDebugMergeAllSelected.Size = new System.Drawing.Size(197, 22);
            this.mnuDebugMergeAllSelected.Text = "Merge All Seleted ( {0} )";
            this.mnuDebugMergeAllSelected.Click += new System.EventHandler(this.mnuDebugMergeAllSelected_Click);
            // 
            // mnuDebugShow
            // 
            this.mnuDebugShow.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuDebugShowKilledItems,
            this.mnuDebugShowSkippedItems,
            this.mnuDebugShowDismissedGroups,
            this.toolStripSeparator2,
            this.mnuDebugShowModifiedResult,
            this.toolStripSeparator6,
            this.mnuDebugShowGrid,
            this.mnuDebugShowFocusRect,
            this.toolStripSeparator3,
            this.mnuDebugShowRefresh});
            this.mnuDebugShow.Name = "mnuDebugShow";
            this.mnuDebugShow.Size = new System.Drawing.Size(243, 22);
            this.mnuDebugShow.Text = "Show";
            // 
            // mnuDebugShowKilledItems
            // 
            this.mnuDebugShowKilledItems.CheckOnClick = true;
            this.mnuDebugShowKilledItems.Name = "mnuDebugShowKilledItems";
            this.mnuDebugShowKilledItems.Size = new System.Drawing.Size(168, 22);
            this.mnuDebugShowKilledItems.Text = "Killed Items";
            this.mnuDebugShowKilledItems.Click += new System.EventHandler(this.mnuDebugShowKilledItems_Click);
            // 
            // mnuDebugShowSkippedItems
            // 
            this.mnuDebugShowSkippedItems.CheckOnClick = true;
            this.mnuDebugShowSkippedItems.Name = "mnuDebugShowSkippedItems";
            this.mnuDebugShowSkippedItems.Size = new System.Drawing.Size(168, 22);
            this.mnuDebugShowSkippedItems.Text = "Skipped Items";
            this.mnuDebugShowSkippedItems.Click += new System.EventHandler(this.mnuDebugShowSkippedItems_Click);
            // 
            // mnuDebugShowDismissedGroups
            // 
            this.mnuDebugShowDismissedGroups.CheckOnClick = true;
            this.mnuDebugShowDismissedGroups.Name = "mnuDebugShowDismissedGroups";
            this.mnuDebugShowDismissedGroups.Size = new System.Drawing.Size(168, 22);
            this.mnuDebugShowDismissedGroups.Text = "Dismissed Groups";
            this.mnuDebugShowDismissedGroups.Click += new System.EventHandler(this.mnuDebugShowDismissedGroups_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(165, 6);
            // 
            // mnuDebugShowModifiedResult
            // 
            this.mnuDebugShowModifiedResult.CheckOnClick = true;
            this.mnuDebugShowModifiedResult.Name = "mnuDebugShowModifiedResult";
            this.mnuDebugShowModifiedResult.Size = new System.Drawing.Size(168, 22);
            this.mnuDebugShowModifiedResult.Text = "Modified Result";
            this.mnuDebugShowModifiedResult.Click += new System.EventHandler(this.mnuDebugShowModifiedResult_Click);
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            this.toolStripSeparator6.Size = new System.Drawing.Size(165, 6);
            // 
            // mnuDebugShowGrid
            // 
            this.mnuDebugShowGrid.CheckOnClick = true;
            this.mnuDebugShowGrid.Name = "mnuDebugShowGrid";
            this.mnuDebugShowGrid.Size = new System.Drawing.Size(168, 22);
            this.mnuDebugShowGrid.Text = "Grid";
            this.mnuDebugShowGrid.Click += new System.EventHandler(this.mnuDebugShowGrid_Click);
            // 
            // mnuDebugShowFocusRect
            // 
            this.mnuDebugShowFocusRect.CheckOnClick = true;
            this.mnuDebugShowFocusRect.Name = "mnuDebugShowFocusRect";
            this.mnuDebugShowFocusRect.Size = new System.Drawing.Size(168, 22);
            this.mnuDebugShowFocusRect.Text = "Focus Rect";
            this.mnuDebugShowFocusRect.Click += new System.EventHandler(this.mnuDebugShowFocusRect_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(165, 6);
            // 
            // mnuDebugShowRefresh
            // 
            this.mnuDebugShowRefresh.Name = "mnuDebugShowRefresh";
            this.mnuDebugShowRefresh.Size = new System.Drawing.Size(168, 22);
            this.mnuDebugShowRefresh.Text = "Refresh";
            this.mnuDebugShowRefresh.Click += new System.EventHandler(this.mnuDebugShowRefresh_Click);
            // 
            // visiblePropsToolStripMenuItem
            // 
            this.visiblePropsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.sizeToolStripMenuItem,
            this.maxPhonesToolStripMenuItem,
            this.orderToolStripMenuItem});
            this.visiblePropsToolStripMenuItem.Name = "visiblePropsToolStripMenuItem";
            this.visiblePropsToolStripMenuItem.Size = new System.Drawing.Size(243, 22);
            this.visiblePropsToolStripMenuItem.Text = "Display Props";
            // 
            // sizeToolStripMenuItem
            // 
            this.sizeToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuDebugVisibleProps3x2,
            this.toolStripSeparator7,
            this.mnuDebugVisibleProps4x2,
            this.mnuDebugVisibleProps4x3,
            this.toolStripSeparator4,
            this.mnuDebugVisibleProps5x2,
            this.mnuDebugVisibleProps5x3,
            this.mnuDebugVisibleProps5x4,
            this.toolStripSeparator5,
            this.mnuDebugVisibleProps10x2,
            this.mnuDebugVisibleProps10x3,
            this.mnuDebugVisibleProps10x4});
            this.sizeToolStripMenuItem.Name = "sizeToolStripMenuItem";
            this.sizeToolStripMenuItem.Size = new System.Drawing.Size(138, 22);
            this.sizeToolStripMenuItem.Text = "Grid";
            // 
            // mnuDebugVisibleProps3x2
            // 
            this.mnuDebugVisibleProps3x2.Name = "mnuDebugVisibleProps3x2";
            this.mnuDebugVisibleProps3x2.Size = new System.Drawing.Size(103, 22);
            this.mnuDebugVisibleProps3x2.Text = "3 x 2";
            this.mnuDebugVisibleProps3x2.Click += new System.EventHandler(this.mnuDebugVisibleProps3x2_Click);
            // 
            // toolStripSeparator7
            // 
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            this.toolStripSeparator7.Size = new System.Drawing.Size(100, 6);
            // 
            // mnuDebugVisibleProps4x2
            // 
            this.mnuDebugVisibleProps4x2.Name = "mnuDebugVisibleProps4x2";
            this.mnuDebugVisibleProps4x2.Size = new System.Drawing.Size(103, 22);
            this.mnuDebugVisibleProps4x2.Text = "4 x 2";
            this.mnuDebugVisibleProps4x2.Click += new System.EventHandler(this.mnuDebugVisibleProps4x2_Click);
            // 
            // mnuDebugVisibleProps4x3
            // 
            this.mnuDebugVisibleProps4x3.Name = "mnuDebugVisibleProps4x3";
            this.mnuDebugVisibleProps4x3.Size = new System.Drawing.Size(103, 22);
            this.mnuDebugVisibleProps4x3.Text = "4 x 3";
            this.mnuDebugVisibleProps4x3.Click += new System.EventHandler(this.mnuDebugVisibleProps4x3_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(100, 6);
            // 
            // mnuDebugVisibleProps5x2
            // 
            this.mnuDebugVisibleProps5x2.Name = "mnuDebugVisibleProps5x2";
            this.mnuDebugVisibleProps5x2.Size = new System.Drawing.Size(103, 22);
            this.mnuDebugVisibleProps5x2.Text = "5 x 2";
            this.mnuDebugVisibleProps5x2.Click += new System.EventHandler(this.mnuDebugVisibleProps5x2_Click);
            // 
            // mnuDebugVisibleProps5x3
            // 
            this.mnuDebugVisibleProps5x3.Name = "mnuDebugVisibleProps5x3";
            this.mnuDebugVisibleProps5x3.Size = new System.Drawing.Size(103, 22);
            this.mnuDebugVisibleProps5x3.Text = "5 x 3";
            this.mnuDebugVisibleProps5x3.Click += new System.EventHandler(this.mnuDebugVisibleProps5x3_Click);
            // 
            // mnuDebugVisibleProps5x4
            // 
            this.mnuDebugVisibleProps5x4.Name = "mnuDebugVisibleProps5x4";
            this.mnuDebugVisibleProps5x4.Size = new System.Drawing.Size(103, 22);
            this.mnuDebugVisibleProps5x4.Text = "5 x 4";
            this.mnuDebugVisibleProps5x4.Click += new System.EventHandler(this.mnuDebugVisibleProps5x4_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            this.toolStripSeparator5.Size = new System.Drawing.Size(100, 6);
            // 
            // mnuDebugVisibleProps10x2
            // 
            this.mnuDebugVisibleProps10x2.Name = "mnuDebugVisibleProps10x2";
            this.mnuDebugVisibleProps10x2.Size = new System.Drawing.Size(103, 22);
            this.mnuDebugVisibleProps10x2.Text = "10 x 2";
            this.mnuDebugVisibleProps10x2.Click += new System.EventHandler(this.mnuDebugVisibleProps10x2_Click);
            // 
            // mnuDebugVisibleProps10x3
            // 
            this.mnuDebugVisibleProps10x3.Name = "mnuDebugVisibleProps10x3";
            this.mnuDebugVisibleProps10x3.Size = new System.Drawing.Size(103, 22);
            this.mnuDebugVisibleProps10x3.Text = "10 x 3";
            this.mnuDebugVisibleProps10x3.Click += new System.EventHandler(this.mnuDebugVisibleProps10x3_Click);
            // 
            // mnuDebugVisibleProps10x4
            // 
            this.mnuDebugVisibleProps10x4.Name = "mnuDebugVisibleProps10x4";
            this.mnuDebugVisibleProps10x4.Size = new System.Drawing.Size(103, 22);
            this.mnuDebugVisibleProps10x4.Text = "10 x 4";
            this.mnuDebugVisibleProps10x4.Click += new System.EventHandler(this.mnuDebugVisibleProps10x4_Click);
            // 
            // maxPhonesToolStripMenuItem
            // 
            this.maxPhonesToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuDebugVisiblePhones5,
            this.mnuDebugVisiblePhonesAll});
            this.maxPhonesToolStripMenuItem.Name = "maxPhonesToolStripMenuItem";
            this.maxPhonesToolStripMenuItem.Size = new System.Drawing.Size(138, 22);
            this.maxPhonesToolStripMenuItem.Text = "Max Phones";
            // 
            // mnuDebugVisiblePhones5
            // 
            this.mnuDebugVisiblePhones5.Name = "mnuDebugVisiblePhones5";
            this.mnuDebugVisiblePhones5.Size = new System.Drawing.Size(88, 22);
            this.mnuDebugVisiblePhones5.Text = "5";
            this.mnuDebugVisiblePhones5.Click += new System.EventHandler(this.mnuDebugVisiblePhones5_Click);
            // 
            // mnuDebugVisiblePhonesAll
            // 
            this.mnuDebugVisiblePhonesAll.Name = "mnuDebugVisiblePhonesAll";
            this.mnuDebugVisiblePhonesAll.Size = new System.Drawing.Size(88, 22);
            this.mnuDebugVisiblePhonesAll.Text = "All";
            this.mnuDebugVisiblePhonesAll.Click += new System.EventHandler(this.mnuDebugVisiblePhonesAll_Click);
            // 
            // orderToolStripMenuItem
            // 
            this.orderToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuDebugPropsVertical,
            this.mnuDebugPropsHorizontal});
            this.orderToolStripMenuItem.Name = "orderToolStripMenuItem";
            this.orderToolStripMenuItem.Size = new System.Drawing.Size(138, 22);
            this.orderToolStripMenuItem.Text = "Order";
            // 
            // mnuDebugPropsVertical
            // 
            this.mnuDebugPropsVertical.Name = "mnuDebugPropsVertical";
            this.mnuDebugPropsVertical.Size = new System.Drawing.Size(129, 22);
            this.mnuDebugPropsVertical.Text = "Vertical";
            this.mnuDebugPropsVertical.Click += new System.EventHandler(this.mnuDebugPropsVertical_Click);
            // 
            // mnuDebugPropsHorizontal
            // 
            this.mnuDebugPropsHorizontal.Name = "mnuDebugPropsHorizontal";
            this.mnuDebugPropsHorizontal.Size = new System.Drawing.Size(129, 22);
            this.mnuDebugPropsHorizontal.Text = "Horizontal";
            this.mnuDebugPropsHorizontal.Click += new System.EventHandler(this.mnuDebugPropsHorizontal_Click);
            // 
            // toolStripSeparator8
            // 
            this.toolStripSeparator8.Name = "toolStripSeparator8";
            this.toolStripSeparator8.Size = new System.Drawing.Size(240, 6);
            // 
            // mnuDebugCustomDoubleBuffer
            // 
            this.mnuDebugCustomDoubleBuffer.CheckOnClick = true;
            this.mnuDebugCustomDoubleBuffer.Name = "mnuDebugCustomDoubleBuffer";
            this.mnuDebugCustomDoubleBuffer.Size = new System.Drawing.Size(243, 22);
            this.mnuDebugCustomDoubleBuffer.Text = "Use double buffer to draw items";
            this.mnuDebugCustomDoubleBuffer.Click += new System.EventHandler(this.mnuDebugCustomDoubleBuffer_Click);
            // 
            // FormMergeContacts
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 21F);
            this.ClientSize = new System.Drawing.Size(784, 561);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
            this.Location = new System.Drawing.Point(0, 0);
            this.MaximizeBox = true;
            this.MinimumSize = new System.Drawing.Size(800, 600);
            this.Name = "FormMergeContacts";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Controls.SetChildIndex(this.panBottom, 0);
            this.Controls.SetChildIndex(this.ctlBorder, 0);
            this.Controls.SetChildIndex(this.panContent, 0);
            this.panContent.ResumeLayout(false);
            this.panContent.PerformLayout();
            this.mnuDebug.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Once closed, the owner window, if any, is activated so focus goes back to it.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            if (this.Owner != null)
            {
                this.Owner.Activate();
            }
        }

        /// <summary>
        /// Undoes the disabling done in DisplayContact the first time the form loses activation
        /// after it.
        /// </summary>
        protected override void OnDeactivate(EventArgs e)
        {
            base.OnDeactivate(e);
            if (this.m_bEnableOnDeactivate)
            {
                this.m_bEnableOnDeactivate = false;
                if (!this.Enabled)
                {
                    this.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Clears MergeAllScheduled on every load and lays the form out before centering it, so the
        /// final size is used for centering.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            this.MergeAllScheduled = false;
            this.UpdateLayout();
            if (this.m_rcParent.IsEmpty)
            {
                this.CenterToParent();
            }
            else
            {
                WinApi.CenterOn(this.Handle, this.m_rcParent);
            }
        }

        /// <summary>
        /// Keeps the list filling panContent apart from its left and top offset and its right and
        /// bottom margins; with panContent at 784x472, Left 16, Top 42 and margins of 16, the list
        /// becomes 752x414.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Guards against a resize before InitializeComponent has assigned lbContacts.
            if (this.lbContacts != null)
            {
                System.Drawing.Size size = new Size(
                    this.panContent.Size.Width - this.lbContacts.Left - this.lbContacts.Margin.Right,
                    this.panContent.Size.Height - this.lbContacts.Top - this.lbContacts.Margin.Bottom);
                if (this.lbContacts.Size != size)
                {
                    this.lbContacts.Size = size;
                }
            }
        }

        /// <summary>
        /// Exceptions from any button action are logged with the button's name and are not
        /// rethrown.
        /// </summary>
        protected override void OnWizardButtonClick(EWizardButton eBtn)
        {
            try
            {
                switch (eBtn)
                {
                    case EWizardButton.wbDebug:
                        this.mnuDebug_Show();
                        break;

                    case EWizardButton.wbHelp:
                        Globals.Lib.ShowContextHelp("Remove_Duplicates_with_Duplicate_Remover.htm");
                        break;

                    // After activation the Activate button is shown or hidden again by the same
                    // GetRest test, and the layout is redone for the changed button row.
                    case EWizardButton.wbActivate:
                        Globals.Lib.Activate();
                        base.GetWizardButton(EWizardButton.wbActivate).Visible = ((Globals.Lib.GetRest()) != 0);
                        this.UpdateLayout();
                        break;

                    // Next merges nothing here: MergeAll(true) marks the merge as scheduled and
                    // closes the form.
                    case EWizardButton.wbNext:
                        this.MergeAll(true);
                        break;

                    default:
                        break;
                }

            }
            catch (Exception ex)
            {
                Globals.Log.Error(dbgMODULENAME + ".OnWizardButtonClick", ex, eBtn.ToString());
            }
        }

        /// <summary>
        /// The size is saved only while the window is in Normal state, so maximized or minimized
        /// bounds are never stored.
        /// </summary>
        protected override void OnWizardClosing(object sender, FormClosingEventArgs e)
        {
            if (this.WindowState == FormWindowState.Normal)
            {
                Globals.Options.FormMergeContactsSize = this.Size;
            }
        }

        /// <summary>
        /// A null group makes MergeSelectedGroup work on all found groups.
        /// </summary>
        private void MergeSelectedGroups()
        {
            this.MergeSelectedGroup(null);
        }

        /// <summary>
        /// Merges one group, or all groups when group is null, inside a modal progress form. It
        /// sets conflict mode only when there are conflicts and restores the saved wizard mode and
        /// progress state afterwards. The list is refreshed only in the all-groups case.
        /// </summary>
        private void MergeSelectedGroup(CFoundGroup group)
        {
            bool bAll = group == null;
            // Under the GetRest restriction, nothing is merged unless ShowBuyFullVersion returns
            // true.
            if ((((Globals.Lib.GetRest()) != 0) && !CForms.ShowBuyFullVersion(FormMergeContacts.BuyOnlineUtmSource, FormMergeContacts.BuyOnlineUtmMedium, false, false)))
            {
                return;
            }
            // Processing strategy begin
            Wizard.fp.Progress_nMode = EProgressMode.epmProcessing;
            // The progress mode is switched to processing here, and the finally below always sets
            // it back to searching.
            try
            {
                FormCustomProgress frmProgress = new FormCustomProgress(this, -1);
                // An empty key selects the whole-collection path in the Run handler below.
                string sGroupKey = (group == null) ? string.Empty : group.Key;
                frmProgress.Run += (c, e) =>
                    {
                        bool bSetMode = false;
                        // The current wizard mode is saved so the finally can restore it; it is
                        // restored only if bSetMode changed it.
                        EWizardMode eSavedMode = Wizard.fp.nMode;
                        try
                        {
                            if (string.IsNullOrEmpty(sGroupKey))
                            {
                                // If any group has conflicts, the wizard runs in MergeConflicts
                                // mode while processing.
                                bSetMode = Wizard.fp.oFoundGroups.HasConflicts();
                            }
                            else
                            {
                                bSetMode = group.Duplicates.HasConflicts();
                            }
                            if (bSetMode)
                            {
                                Wizard.fp.nMode = EWizardMode.MergeConflicts;
                            }
                            if (!string.IsNullOrEmpty(sGroupKey))
                            {
                                Wizard.DR.ProcessGroup(frmProgress, sGroupKey);
                            }
                            else
                            {
                                Wizard.DR.Process(frmProgress);
                            }
                            // The conflict count in the stats is recomputed over all groups, even
                            // when only one group was processed.
                            Wizard.fp.Stats.Conflicts_ = Wizard.fp.oFoundGroups.ConflictsCount();
                            // Unselected items are skipped only when the run was not cancelled.
                            if (!Wizard.fp.Progress_bCancelling)
                            {
                                if (string.IsNullOrEmpty(sGroupKey))
                                {
                                    Wizard.fp.oFoundGroups.SkipUnselected();
                                }
                                else
                                {
                                    group.SkipUnselected();
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Globals.Log.Error(dbgMODULENAME + ".MergeGroup.Run", ex);
                            return;
                        }
                        finally
                        {
                            if (bSetMode)
                            {
                                Wizard.fp.nMode = eSavedMode;
                            }
                        }
                    };
                // The Run handler is attached before ShowDialog, and the progress form is disposed
                // once the dialog returns.
                frmProgress.ShowDialog(this);
                frmProgress.Dispose();
                // Processing strategy end
            }
            catch (Exception ex)
            {
                Globals.Log.Error(dbgMODULENAME + ".MergeGroup", ex);
            }
            finally
            {
                // Clears the cancel flag so the next run does not start out cancelled, then
                // updates the Next button to match the new selection counts.
                Wizard.fp.Progress_nMode = EProgressMode.epmSearching;
                Wizard.fp.Progress_bCancelling = false;
                if (bAll)
                {
                    this.lbContacts.RefreshAfterMergeAll();
                }
                this.UpdateNextButton();
            }
        }

        /// <summary>
        /// Checks the license and the Next button state. With bIgnoreSelection true it schedules
        /// the merge and closes; with false it merges the selected groups at once.
        /// </summary>
        private void MergeAll(bool bIgnoreSelection = true)
        {
            if (((Globals.Lib.GetRest()) != 0) && !CForms.ShowBuyFullVersion(FormMergeContacts.BuyOnlineUtmSource, FormMergeContacts.BuyOnlineUtmMedium, false, false))
            {
                return;
            }
            try
            {
                // The button state is recomputed first, so a Next button that was enabled by
                // mistake cannot start a merge with zero selectable groups.
                this.UpdateNextButton();
                if (!this.GetWizardButton(EWizardButton.wbNext).Enabled)
                {
                    Globals.Log.Assert(false, dbgMODULENAME + ".MergeAll", "MergeAll.Enabled");
                    return;
                }
                if (!bIgnoreSelection)
                {
                    this.MergeSelectedGroups();
                }
                else
                {
                    this.MergeAllScheduled = true;
                    this.Close();
                }
            }
            catch (Exception ex)
            {
                Globals.Log.Error(dbgMODULENAME + ".MergeAll", ex);
            }
        }

        /// <summary>
        /// The Next button text is the "btnMergeAll" format filled with the count from
        /// Selectable4ProcessingCount(true); the button is enabled only when that count is above 0.
        /// With no found groups the count is 0 and the button is disabled.
        /// </summary>
        private void UpdateNextButton(bool bResize = false)
        {
            ButtonBase btnNext = this.GetWizardButton(EWizardButton.wbNext);
            string sFormat = this.lang["btnMergeAll"];
            int nTotalSelected = (Wizard.fp.oFoundGroups == null) ? 0 : Wizard.fp.oFoundGroups.Selectable4ProcessingCount(true);
            string sText = string.Format(sFormat, nTotalSelected);
            bool bEnabled = nTotalSelected > 0;
            if (bResize)
            {
                int requiredWidth = 0;
                // When resizing, the width is measured with 16 leading spaces and a count of 999,
                // then AutoSize is turned off and that width is kept, so later counts do not
                // resize the button.
                btnNext.Text = new String(' ', 16) + string.Format(sFormat, 999);
                btnNext.AutoSize = true;
                requiredWidth = btnNext.Width;
                btnNext.AutoSize = false;
                btnNext.Width = requiredWidth;
            }
            // Text and Enabled are set only when they change.
            if (btnNext.Text != sText)
            {
                btnNext.Text = sText;
            }
            if (btnNext.Enabled != bEnabled)
            {
                btnNext.Enabled = bEnabled;
            }
        }


        #region Buy Online Variables
        /// <summary>
        /// Tracking values passed to ShowBuyFullVersion by both merge paths.
        /// </summary>
        public static EBuyOnlineUtmSource BuyOnlineUtmSource
        {
            get { return EBuyOnlineUtmSource._1stwizardstep; }
        }

        public static EBuyOnlineUtmMedium BuyOnlineUtmMedium
        {
            get { return EBuyOnlineUtmMedium._1stwizardstep_button; }
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// The merge button on one group merges just that group at once, inside this form.
        /// </summary>
        private void lbContacts_ClickMerge(object sender, CFoundGroup group)
        {
            this.MergeSelectedGroup(group);
        }

        /// <summary>
        /// Opens the clicked contact and asks the list to refresh the item whatever DisplayContact
        /// returned; a null item only triggers an assert.
        /// </summary>
        private void lbContacts_ClickTitle(object sender, CFoundItem item, out bool bRefreshItem)
        {
            bRefreshItem = false;
            if (item == null)
            {
                Globals.Log.Assert(false, dbgMODULENAME + ".lbContacts.OnClickTitle", "0");
            }
            else
            {
                this.DisplayContact(item.EntryID, item.StoreID);
                bRefreshItem = true;
            }
        }

        /// <summary>
        /// The Next count is recomputed, and the form closes when no list items remain, with
        /// MergeAllScheduled still false.
        /// </summary>
        private void lbContacts_GroupDismissed(object sender, CFoundGroup group)
        {
            this.UpdateNextButton();
            if (this.lbContacts.Items.Count == 0)
            {
                this.Close();
            }
        }

        /// <summary>
        /// A change in selection only updates the Next button text and enabled state.
        /// </summary>
        private void lbContacts_GroupSelectionChanged(object sender, CFoundGroup group)
        {
            this.UpdateNextButton();
        }

        #region MergeAll Debug Context Menu

        /// <summary>
        /// Syncs every check mark with the list's current settings before showing the menu at the
        /// cursor. Its merge count comes from Selected4ProcessingCount, while the Next button uses
        /// Selectable4ProcessingCount.
        /// </summary>
        private void mnuDebug_Show()
        {
            int nTotalSelected = Wizard.fp.oFoundGroups == null ? 0 : Wizard.fp.oFoundGroups.Selected4ProcessingCount(true);
            this.mnuDebugMergeAllSelected.Text = string.Format(@"Merge All Selected ({0})", nTotalSelected);
            this.mnuDebugMergeAllSelected.Enabled = nTotalSelected > 0;
            // Show submenu
            this.mnuDebugShowKilledItems.Checked = this.lbContacts.dbgShowKilledDuplicates;
            this.mnuDebugShowSkippedItems.Checked = this.lbContacts.dbgShowSkippedItems;
            this.mnuDebugShowDismissedGroups.Checked = this.lbContacts.dbgShowDismissedGroups;
            this.mnuDebugShowGrid.Checked = this.lbContacts.dbgShowGrid;
            this.mnuDebugShowFocusRect.Checked = this.lbContacts.dbgShowFocusRect;
            this.mnuDebugShowModifiedResult.Checked = CtlContactsDuplicates.dbgShowModifiedResult;
            // Display submenu
            Size szCGrid = this.lbContacts.GetPropsCells();
            // GetPropsCells returns rows as Height and columns as Width, so the "3 x 2" item is
            // checked for Height 3 and Width 2.
            this.mnuDebugVisibleProps3x2.Checked = szCGrid.Height == 3 && szCGrid.Width == 2;
            this.mnuDebugVisibleProps4x2.Checked = szCGrid.Height == 4 && szCGrid.Width == 2;
            this.mnuDebugVisibleProps4x3.Checked = szCGrid.Height == 4 && szCGrid.Width == 3;
            this.mnuDebugVisibleProps5x2.Checked = szCGrid.Height == 5 && szCGrid.Width == 2;
            this.mnuDebugVisibleProps5x3.Checked = szCGrid.Height == 5 && szCGrid.Width == 3;
            this.mnuDebugVisibleProps5x4.Checked = szCGrid.Height == 5 && szCGrid.Width == 4;
            this.mnuDebugVisibleProps10x2.Checked = szCGrid.Height == 10 && szCGrid.Width == 2;
            this.mnuDebugVisibleProps10x3.Checked = szCGrid.Height == 10 && szCGrid.Width == 3;
            this.mnuDebugVisibleProps10x4.Checked = szCGrid.Height == 10 && szCGrid.Width == 4;
            this.mnuDebugVisiblePhones5.Checked = this.lbContacts.MaxPhoneProps == 5;
            // "All" is checked for any limit of 19 or more, and "5" only for exactly 5.
            this.mnuDebugVisiblePhonesAll.Checked = this.lbContacts.MaxPhoneProps >= 19;
            this.mnuDebugPropsVertical.Checked = this.lbContacts.PropsOrder == CtlContactsDuplicates.EPropsOrder.Vertical;
            this.mnuDebugPropsHorizontal.Checked = this.lbContacts.PropsOrder == CtlContactsDuplicates.EPropsOrder.Horizontal;
            this.mnuDebugCustomDoubleBuffer.Checked = this.lbContacts.CustomDrawDoubleBuffered;
            this.mnuDebug.Show(WinApi.GetCursorPos());
        }

        /// <summary>
        /// Changes selection on all groups and only repaints the list, without updating the Next
        /// button.
        /// </summary>
        private void mnuDebugSelectAll_Click(object sender, EventArgs e)
        {
            Wizard.fp.oFoundGroups.SelectAll(true);
            this.lbContacts.Invalidate();
        }

        private void mnuDebugUnselectAll_Click(object sender, EventArgs e)
        {
            Wizard.fp.oFoundGroups.SelectAll(false);
            this.lbContacts.Invalidate();
        }

        /// <summary>
        /// Merges the selected groups at once, inside this form, without scheduling or closing.
        /// </summary>
        private void mnuDebugMergeAllSelected_Click(object sender, EventArgs e)
        {
            this.MergeSelectedGroups();
        }

        /// <summary>
        /// This handler and the other filter toggles call RefreshGroups, while the grid,
        /// focus-rectangle, order and double-buffer toggles only call Invalidate.
        /// </summary>
        private void mnuDebugShowKilledItems_Click(object sender, EventArgs e)
        {
            this.lbContacts.dbgShowKilledDuplicates = this.mnuDebugShowKilledItems.Checked;
            this.lbContacts.RefreshGroups();
        }

        private void mnuDebugShowSkippedItems_Click(object sender, EventArgs e)
        {
            this.lbContacts.dbgShowSkippedItems = this.mnuDebugShowSkippedItems.Checked;
            this.lbContacts.RefreshGroups();
        }

        private void mnuDebugShowDismissedGroups_Click(object sender, EventArgs e)
        {
            this.lbContacts.dbgShowDismissedGroups = this.mnuDebugShowDismissedGroups.Checked;
            this.lbContacts.RefreshGroups();
        }

        private void mnuDebugShowRefresh_Click(object sender, EventArgs e)
        {
            this.lbContacts.RefreshGroups();
        }

        /// <summary>
        /// SetPropsCells takes rows, then columns, matching the menu label "3 x 2".
        /// </summary>
        private void mnuDebugVisibleProps3x2_Click(object sender, EventArgs e)
        {
            this.lbContacts.SetPropsCells(3, 2);
        }

        private void mnuDebugVisibleProps4x2_Click(object sender, EventArgs e)
        {
            this.lbContacts.SetPropsCells(4, 2);
        }

        private void mnuDebugVisibleProps4x3_Click(object sender, EventArgs e)
        {
            this.lbContacts.SetPropsCells(4, 3);
        }

        private void mnuDebugVisibleProps5x2_Click(object sender, EventArgs e)
        {
            this.lbContacts.SetPropsCells(5, 2);
        }

        private void mnuDebugVisibleProps5x3_Click(object sender, EventArgs e)
        {
            this.lbContacts.SetPropsCells(5, 3);
        }

        private void mnuDebugVisibleProps5x4_Click(object sender, EventArgs e)
        {
            this.lbContacts.SetPropsCells(5, 4);
        }

        private void mnuDebugVisibleProps10x2_Click(object sender, EventArgs e)
        {
            this.lbContacts.SetPropsCells(10, 2);
        }

        private void mnuDebugVisibleProps10x3_Click(object sender, EventArgs e)
        {
            this.lbContacts.SetPropsCells(10, 3);
        }

        private void mnuDebugVisibleProps10x4_Click(object sender, EventArgs e)
        {
            this.lbContacts.SetPropsCells(10, 4);
        }

        /// <summary>
        /// Keeps the current grid and sets the phone limit to 5.
        /// </summary>
        private void mnuDebugVisiblePhones5_Click(object sender, EventArgs e)
        {
            this.lbContacts.SetPropsCells(this.lbContacts.GetPropsCells().Height, this.lbContacts.GetPropsCells().Width, 5);
        }

        /// <summary>
        /// Keeps the current grid and sets the phone limit to 19, the value the "All" check in
        /// mnuDebug_Show tests for.
        /// </summary>
        private void mnuDebugVisiblePhonesAll_Click(object sender, EventArgs e)
        {
            this.lbContacts.SetPropsCells(this.lbContacts.GetPropsCells().Height, this.lbContacts.GetPropsCells().Width, 19);
        }

        private void mnuDebugPropsVertical_Click(object sender, EventArgs e)
        {
            this.lbContacts.PropsOrder = CtlContactsDuplicates.EPropsOrder.Vertical;
            this.lbContacts.Invalidate();
        }

        private void mnuDebugPropsHorizontal_Click(object sender, EventArgs e)
        {
            this.lbContacts.PropsOrder = CtlContactsDuplicates.EPropsOrder.Horizontal;
            this.lbContacts.Invalidate();
        }

        private void mnuDebugShowGrid_Click(object sender, EventArgs e)
        {
            this.lbContacts.dbgShowGrid = this.mnuDebugShowGrid.Checked;
            this.lbContacts.Invalidate();
        }

        private void mnuDebugShowFocusRect_Click(object sender, EventArgs e)
        {
            this.lbContacts.dbgShowFocusRect = this.mnuDebugShowFocusRect.Checked;
            this.lbContacts.Invalidate();
        }

        /// <summary>
        /// dbgShowModifiedResult is static, so the setting applies to every list, not only
        /// lbContacts.
        /// </summary>
        private void mnuDebugShowModifiedResult_Click(object sender, EventArgs e)
        {
            CtlContactsDuplicates.dbgShowModifiedResult = this.mnuDebugShowModifiedResult.Checked;
            this.lbContacts.RefreshGroups();
        }

        /// <summary>
        /// Switches the list between custom double-buffered drawing and direct drawing, then
        /// repaints.
        /// </summary>
        private void mnuDebugCustomDoubleBuffer_Click(object sender, EventArgs e)
        {
            this.lbContacts.CustomDrawDoubleBuffered = this.mnuDebugCustomDoubleBuffer.Checked;
            this.lbContacts.Invalidate();
        }

        #endregion

        #endregion
    }
}
