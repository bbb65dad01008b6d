/*
 * Debug context menu, constructor and control layout for the form that reviews and merges one
 * group of similar contacts at a time. mnuDebug_Show copies the current state into the menu check
 * marks and opens the menu at the cursor. The click handlers write back into fields that the list
 * rendering, the preview and the group search read. The auto-action items loop over SkipGroup or
 * MergeGroup until the closing handler sets m_bClosing. The constructor builds the controls,
 * localizes them, restores the saved size and splitter, and then loads the first group through
 * InitGroup.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;

using Wizard = DuplicateRemover.Globals.fWizard;

namespace DuplicateRemover
{
	internal partial class FormMergeSimilars : CtlWizardBase
	{
		#region Debug
		private ContextMenuStrip mnuDebug;
		private ToolStripMenuItem mnuDebugCustomDrawCbo;
		private ToolStripMenuItem mnuDebugDeleteItems;
		private ToolStripSeparator mnuDebugSep1;
		private ToolStripMenuItem mnuDebugShrinkByPixel;
		private ToolStripMenuItem mnuDebugShowPropNames;
		private ToolStripMenuItem mnuDebugContactTT;
		private ToolStripMenuItem mnuDebugShowTTOff;
		private ToolStripMenuItem mnuDebugShowTTOn;
		private ToolStripMenuItem mnuDebugShowTTOnReason;
		private ToolStripMenuItem mnuDebugOpenContactByRClick;
		private ToolStripMenuItem mnuDebugSkipSameGroups;

		private ToolStripMenuItem menuDebugAutoAction;
		private ToolStripMenuItem menuDebugAutoSkip;
		private ToolStripMenuItem menuDebugAutoMerge;
		private ToolStripMenuItem menuDebugAutoSkipSuggested;
		private Panel panBackupFolder;
		private CheckBoxFB ctlBackupFolder;
		private ToolStripMenuItem mnuDebugBackupFolder;

		private bool m_bShowPropNames;
		/// <summary>
		/// With lbContacts.ShowTooltips this gives three tooltip states: off, on, and on with the
		/// similarity reason, which is passed to list rendering.
		/// </summary>
		private bool m_bShowTTReason;
		private bool m_bOpenContactByRightClick;
		/// <summary>
		/// Set when a contact window is opened, so the Deactivate handler enables the form again.
		/// </summary>
		private bool m_bEnableOnDeactivate;

		/// <summary>
		/// Check marks are set from live state on every open, because the handlers below can change
		/// that state without touching the menu.
		/// </summary>
		private void mnuDebug_Show()
		{
			mnuDebugDeleteItems.Checked = !Wizard.fp.Debug_bLeaveDuplicates;
			mnuDebugCustomDrawCbo.Visible = false;
			mnuDebugShowPropNames.Checked = m_bShowPropNames;

			mnuDebugShowTTOff.Checked = !lbContacts.ShowTooltips;
			mnuDebugShowTTOn.Checked = (lbContacts.ShowTooltips && !m_bShowTTReason);
			mnuDebugShowTTOnReason.Checked = (lbContacts.ShowTooltips && m_bShowTTReason);

			mnuDebugOpenContactByRClick.Checked = m_bOpenContactByRightClick;
			mnuDebugSkipSameGroups.Checked = m_bSkipSameGroups;

			mnuDebugBackupFolder.Visible = false;

			mnuDebug.Show(WinApi.GetCursorPos());
		}

		private void mnuDebugDeleteItems_Click(object sender, EventArgs e)
		{
			// CheckOnClick has already flipped Checked before Click fires; checked means delete,
			// so the leave-duplicates flag is its inverse.
			Wizard.fp.Debug_bLeaveDuplicates = !mnuDebugDeleteItems.Checked;
		}

		private void mnuDebugCustomDrawCbo_Click(object sender, EventArgs e)
		{
		}

		private void mnuDebugShrinkByPixel_Click(object sender, EventArgs e)
		{
			// Each click makes the form one pixel narrower and runs the resize handlers, which
			// helps test layout at odd widths.
			Width--;
		}

		private void mnuDebugShowPropNames_Click(object sender, EventArgs e)
		{
			// The same value also reaches lbContacts through lbContacts_ContactRenderParams.
			m_bShowPropNames = mnuDebugShowPropNames.Checked;
			ctlPreview.ShowPropNames = m_bShowPropNames;
		}

		private void mnuDebugShowTTOff_Click(object sender, EventArgs e)
		{
			lbContacts.ShowTooltips = false;
			m_bShowTTReason = false;
		}

		private void mnuDebugShowTTOn_Click(object sender, EventArgs e)
		{
			lbContacts.ShowTooltips = true;
			m_bShowTTReason = false;
		}

		private void mnuDebugShowTTOnReason_Click(object sender, EventArgs e)
		{
			lbContacts.ShowTooltips = true;
			m_bShowTTReason = true;
		}

		private void mnuDebugOpenContactByRClick_Click(object sender, EventArgs e)
		{
			m_bOpenContactByRightClick = mnuDebugOpenContactByRClick.Checked;
		}

		private void mnuDebugSkipSameGroups_Click(object sender, EventArgs e)
		{
			m_bSkipSameGroups = mnuDebugSkipSameGroups.Checked;
		}

		private void menuDebugAutoSkip_Click(object sender, EventArgs e)
		{
			// DoEvents lets repaints and a close request through between groups; the loop ends
			// only when closing sets m_bClosing, for example when Switch2WizardFinish closes the
			// form after the last group.
			while (!m_bClosing)
			{
				Application.DoEvents();
				SkipGroup();
			}
		}

		/// <summary>
		/// Skips groups until one arrives with at least two contacts preselected, then stops so
		/// that group can be inspected.
		/// </summary>
		private void menuDebugAutoSkipSuggested_Click(object sender, EventArgs e)
		{
			while (!m_bClosing)
			{
				SkipGroup();
				if (m_bClosing) return;

				Application.DoEvents();
				if (m_lstContacts.CountSel >= 2) return;
			}
		}

		private void mnuDebugAutoMerge_Click(object sender, EventArgs e)
		{
			// A nonzero GetRest shows the buy offer, and declining it stops the run; MergeGroup
			// repeats this check for each group.
			if (Globals.Lib.GetRest() != 0 &&
				!CForms.ShowBuyFullVersion(BuyOnlineUtmSource, BuyOnlineUtmMedium, false, false)) return;
				
			while (!m_bClosing)
			{
				Application.DoEvents();
				// btnMerge.Enabled follows btnMerge_RefreshEnabled, so groups without an original
				// or with fewer than two selected contacts are skipped.
				if (btnMerge.Enabled) MergeGroup();
				else SkipGroup();
			}
		}

		private void mnuDebugBackupFolder_Click(object sender, EventArgs e)
		{
		}
		#endregion


		#region Constructor
		/// <summary>
		/// Cleared by Switch2WizardFinish so that FormClosed does not finish the wizard while the
		/// next step is taking over.
		/// </summary>
		private bool m_bDoneWizardOnClose = true;
		/// <summary>
		/// Passed to every SearchNext call; it can be toggled from the debug menu.
		/// </summary>
		private bool m_bSkipSameGroups = true;


		public FormMergeSimilars(Rectangle? prcWizard = null, bool? pbShowInTaskbar = null)
		{
			// A given pbShowInTaskbar wins. For example, false gives a modal window even when
			// nModalMode is wmmModeless.
			bool bModeless = (pbShowInTaskbar == null ?
				(Wizard.fp.nModalMode == EWizardModalMode.wmmModeless) : pbShowInTaskbar.Value);

			m_bClosing = false;
			m_prcWizard = prcWizard;

			MinimizeBox = bModeless;
			ShowInTaskbar = bModeless;
			if (bModeless && !DesignMode)
			{
				// Major version 6 or higher means Vista or later; the theme call hides the caption
				// text and icon and needs the window handle, which Handle creates at this point.
				if (Environment.OSVersion.Version.Major >= 6)
				{
					WinApi.SetWindowThemeAttribute(Handle,
						WinApi.WindowThemeNonClientAttributes.NoDrawCaption |
						WinApi.WindowThemeNonClientAttributes.NoDrawIcon,
						true);
				}
			}

			InitializeComponent();

			btnMerge.Height = GetWizardButton(EWizardButton.wbCancel).Height;
			this.panBottom.Height = 55;
			panBackupFolder.Visible = false;
			ctlBackupFolder.Visible = false;

			if (!DesignMode)
			{
				// Fixed3D with visual styles on Vista or later, otherwise a flat single border.
				if (Environment.OSVersion.Version.Major >= 6 && Application.RenderWithVisualStyles)
				{
					lbContacts.BorderStyle = BorderStyle.Fixed3D;
				}
				else
				{
					lbContacts.BorderStyle = BorderStyle.FixedSingle;
				}
			}

			// Set min size of preview panel according to contact renderer itself
			panSplit.Panel2MinSize = PreviewContactRender.GetMinSize().Width +
				(1000 - CalcPreviewWidth(1000));
			// The left list panel has a fixed minimum; together with Panel2MinSize it bounds the
			// default splitter position computed below.
			panSplit.Panel1MinSize = 320;
			ctlPreview.ShowPropNames = m_bShowPropNames;
			// Windows XP causes Renderer flimmer without DoubleBuffer enabled,
			// Windows Vista prohibits DoubleBuffer setting
			ctlPreview.DoubleBuffer = (Environment.OSVersion.Version.Major <= 5);

			GetWizardButton(EWizardButton.wbActivate).
				Visible = (Globals.Lib.GetRest() != 0);
			GetWizardButton(EWizardButton.wbBackClassic).Text = "";
			GetWizardButton(EWizardButton.wbBackClassic).Visible = false;
			GetWizardButton(EWizardButton.wbBackVista).Visible = false;
			GetWizardButton(EWizardButton.wbDebug).Text = "";
			GetWizardButton(EWizardButton.wbDebug).Visible = false;
			btnSkip.Text = "";
			btnSkip.Font = GetWizardButton(EWizardButton.wbCancel).Font;
			Text = "";
			Globals.Lang.LocalizeForm(this);
			// Set after LocalizeForm so this lookup is the final caption; {PN} becomes the product
			// name.
			Text = lang[(Wizard.fp.eWizard == EWizard.FormWizard ? "FormCaption" :"FormCaption2")].
				Replace("{PN}", Globals.Lang["LID_PRODUCT_NAME"]);
			btnSkip.Text = lang["btnSkip"];
			// In one-group mode there is no next group, so Skip is hidden.
			btnSkip.Visible = !OneGroupMode;
			GetWizardButton(EWizardButton.wbDebug).Text = "Debug";
			GetWizardButton(EWizardButton.wbDebug).Visible = Globals.Options.DebugButton;

			UpdateTheme();
			ScaleWizard();

			lbContacts.LinkCursor = WinApi.CursorHand;

			// The second wizard uses longer labels, so both buttons size themselves and Cancel
			// becomes a padded skip-all.
			if (Wizard.fp.eWizard == EWizard.FormWizard2)
			{
				btnSkip.AutoSize = true;
				btnSkip.Text = lang["btnSkip2"];
				GetWizardButton(EWizardButton.wbCancel).AutoSize = true;
				GetWizardButton(EWizardButton.wbCancel).Text =
					" " + lang["btnSkipAll"] + " ";
			}

			// The saved size is used only if both sides reach MinimumSize; a saved 700x650 with a
			// minimum of 800x600 is ignored.
			Size szWizard = Globals.Options.FormMergeSimilarsSize;
			if (szWizard.Width >= MinimumSize.Width)
				if (szWizard.Height >= MinimumSize.Height) Size = szWizard;
			int nSplitterDist = Globals.Options.FormMergeSimilars_SplitterDistance;
			// Zero means nothing was saved, so the splitter centers the free space. With width 784
			// and minimums 320 and 250, that gives 320 + 107 = 427 (417 for French).
			if (nSplitterDist == 0)
			{
				nSplitterDist = panSplit.Panel1MinSize +
					(int)((panSplit.Width - panSplit.Panel1MinSize - panSplit.Panel2MinSize) * 0.5);
				if (Globals.Lang.LangID == "FR") nSplitterDist -= 10;
			}
			panSplit.SplitterDistance = nSplitterDist;

			// Loads the found group, then focuses Merge and gives it the same tab slot as Skip.
			InitGroup();
			btnMerge.Select();
			btnMerge.TabIndex = btnSkip.TabIndex;
			btnMerge_RefreshEnabled();
		}


		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Button btnMerge;
		private System.Windows.Forms.ComboBox cboOrignal;
		private DuplicateRemover.CtlSimilarListBox lbContacts;
		private System.Windows.Forms.Label lblOriginal;
		private DuplicateRemover.CtlPreviewContact ctlPreview;
		private System.Windows.Forms.Label lblPreview;
		private DuplicateRemover.CLangControl lang;
		private DuplicateRemover.CtlSplitContainer panSplit;
		private DuplicateRemover.CtlIconButton btnHelp2;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Creates the controls and the debug menu; panContent, panBottom and ctlBorder come from
		/// the base wizard and are only resized and filled here.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormMergeSimilars));
			this.btnMerge = new System.Windows.Forms.Button();
			this.panSplit = new DuplicateRemover.CtlSplitContainer();
			this.lblOriginal = new System.Windows.Forms.Label();
			this.lang = new DuplicateRemover.CLangControl();
			this.cboOrignal = new System.Windows.Forms.ComboBox();
			this.lbContacts = new DuplicateRemover.CtlSimilarListBox();
			this.lblPreview = new System.Windows.Forms.Label();
			this.btnHelp2 = new DuplicateRemover.CtlIconButton();
			this.ctlPreview = new DuplicateRemover.CtlPreviewContact();
			this.mnuDebug = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.mnuDebugDeleteItems = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuDebugSep1 = new System.Windows.Forms.ToolStripSeparator();
			this.mnuDebugCustomDrawCbo = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuDebugShrinkByPixel = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuDebugShowPropNames = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuDebugContactTT = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuDebugShowTTOff = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuDebugShowTTOn = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuDebugShowTTOnReason = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuDebugOpenContactByRClick = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuDebugSkipSameGroups = new System.Windows.Forms.ToolStripMenuItem();
			this.menuDebugAutoAction = new System.Windows.Forms.ToolStripMenuItem();
			this.menuDebugAutoSkip = new System.Windows.Forms.ToolStripMenuItem();
			this.menuDebugAutoMerge = new System.Windows.Forms.ToolStripMenuItem();
			this.menuDebugAutoSkipSuggested = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuDebugBackupFolder = new System.Windows.Forms.ToolStripMenuItem();
			this.panBackupFolder = new System.Windows.Forms.Panel();
			this.ctlBackupFolder = new DuplicateRemover.CheckBoxFB();
			this.panContent.SuspendLayout();
			this.panBottom.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.panSplit)).BeginInit();
			this.panSplit.Panel1.SuspendLayout();
			this.panSplit.Panel2.SuspendLayout();
			this.panSplit.SuspendLayout();
			this.mnuDebug.SuspendLayout();
			this.panBackupFolder.SuspendLayout();
			this.SuspendLayout();
			// 
			// panContent
			// 
			this.panContent.Controls.Add(this.panSplit);
			this.panContent.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.panContent.Size = new System.Drawing.Size(784, 445);
			// 
			// panBottom
			// 
			this.panBottom.Controls.Add(this.btnMerge);
			this.panBottom.Location = new System.Drawing.Point(0, 506);
			this.panBottom.Size = new System.Drawing.Size(784, 55);
			this.panBottom.Controls.SetChildIndex(this.btnMerge, 0);
			// 
			// ctlBorder
			// 
			this.ctlBorder.Location = new System.Drawing.Point(0, 504);
			this.ctlBorder.Size = new System.Drawing.Size(784, 2);
			// 
			// btnMerge
			// 
			this.btnMerge.Location = new System.Drawing.Point(352, 11);
			this.btnMerge.Name = "btnMerge";
			this.btnMerge.Size = new System.Drawing.Size(104, 34);
			this.btnMerge.TabIndex = 9;
			this.btnMerge.Text = "Merge";
			this.btnMerge.UseVisualStyleBackColor = true;
			this.btnMerge.Click += new System.EventHandler(this.btnMerge_Click);
			// 
			// panSplit
			// 
			this.panSplit.BackColor = System.Drawing.SystemColors.Window;
			this.panSplit.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panSplit.Location = new System.Drawing.Point(0, 0);
			this.panSplit.Name = "panSplit";
			// 
			// panSplit.Panel1
			// 
			this.panSplit.Panel1.Controls.Add(this.lblOriginal);
			this.panSplit.Panel1.Controls.Add(this.lang);
			this.panSplit.Panel1.Controls.Add(this.cboOrignal);
			this.panSplit.Panel1.Controls.Add(this.lbContacts);
			this.panSplit.Panel1.SizeChanged += new System.EventHandler(this.panSplit_Panel1_SizeChanged);
			// 
			// panSplit.Panel2
			// 
			this.panSplit.Panel2.Controls.Add(this.lblPreview);
			this.panSplit.Panel2.Controls.Add(this.btnHelp2);
			this.panSplit.Panel2.Controls.Add(this.ctlPreview);
			this.panSplit.Panel2.SizeChanged += new System.EventHandler(this.panSplit_Panel2_SizeChanged);
			this.panSplit.Size = new System.Drawing.Size(784, 445);
			this.panSplit.SplitterDistance = 424;
			this.panSplit.TabIndex = 2;
			// 
			// lblOriginal
			// 
			this.lblOriginal.Location = new System.Drawing.Point(13, 12);
			this.lblOriginal.Name = "lblOriginal";
			this.lblOriginal.Size = new System.Drawing.Size(313, 23);
			this.lblOriginal.TabIndex = 1;
			this.lblOriginal.Text = "Select contacts to merge and target contact:";
			// 
			// lang
			// 
			this.lang.BackColor = System.Drawing.Color.White;
			this.lang.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.lang.Location = new System.Drawing.Point(25, 102);
			this.lang.Name = "lang";
			this.lang.Size = new System.Drawing.Size(396, 227);
			this.lang.TabIndex = 4;
			this.lang.TextOffset = new System.Drawing.Point(0, 0);
			this.lang.UnparsedTexts = ((System.Collections.Generic.List<string>)(resources.GetObject("lang.UnparsedTexts")));
			this.lang.Visible = false;
			// 
			// cboOrignal
			// 
			this.cboOrignal.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboOrignal.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.cboOrignal.FormattingEnabled = true;
			this.cboOrignal.Location = new System.Drawing.Point(16, 31);
			this.cboOrignal.Name = "cboOrignal";
			this.cboOrignal.Size = new System.Drawing.Size(260, 29);
			this.cboOrignal.TabIndex = 3;
			this.cboOrignal.Visible = false;
			this.cboOrignal.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.cboOrignal_DrawItem);
			this.cboOrignal.SelectedIndexChanged += new System.EventHandler(this.cboOrignal_SelectedIndexChanged);
			this.cboOrignal.Resize += new System.EventHandler(this.cboOrignal_Resize);
			// 
			// lbContacts
			// 
			this.lbContacts.AutoFocus = true;
			this.lbContacts.Font = new System.Drawing.Font("Segoe UI", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.lbContacts.FontGroup = new System.Drawing.Font("Segoe UI", 11.25F);
			this.lbContacts.FontLink = new System.Drawing.Font("Segoe UI", 11.25F, System.Drawing.FontStyle.Underline);
			this.lbContacts.FontNote = new System.Drawing.Font("Segoe UI", 9.75F);
			this.lbContacts.FontNoteLink = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Underline);
			this.lbContacts.FontSmall = new System.Drawing.Font("Segoe UI", 9.75F);
			this.lbContacts.ForeColor = System.Drawing.Color.DarkBlue;
			this.lbContacts.FormattingEnabled = true;
			this.lbContacts.GroupForeColor = System.Drawing.Color.Blue;
			this.lbContacts.GroupLineColor = System.Drawing.Color.Gray;
			this.lbContacts.HotItemBorderColor = System.Drawing.Color.Green;
			this.lbContacts.HotItemBorderColorUnsel = System.Drawing.Color.Green;
			this.lbContacts.HotItemDrawFrame = true;
			this.lbContacts.ItemHeight = 20;
			this.lbContacts.LinkForeColor = System.Drawing.Color.Blue;
			this.lbContacts.LinkForeColorPressed = System.Drawing.Color.Red;
			this.lbContacts.Location = new System.Drawing.Point(16, 42);
			this.lbContacts.Name = "lbContacts";
			this.lbContacts.SearchBackColor = System.Drawing.SystemColors.Window;
			this.lbContacts.SearchForeColor = System.Drawing.Color.Red;
			this.lbContacts.SearchSelBackColor = System.Drawing.Color.LightGreen;
			this.lbContacts.SearchSelForeColor = System.Drawing.Color.Red;
			this.lbContacts.SelBackColor = System.Drawing.Color.LightGreen;
			this.lbContacts.SelForeColor = System.Drawing.Color.DarkBlue;
			this.lbContacts.SelNoteForeColor = System.Drawing.SystemColors.ControlText;
			this.lbContacts.ShowTooltips = true;
			this.lbContacts.Size = new System.Drawing.Size(260, 184);
			this.lbContacts.TabIndex = 2;
			this.lbContacts.ContactSelectionChanged += new System.EventHandler(this.lbContacts_ContactSelectionChanged);
			this.lbContacts.ContactRenderParams += new DuplicateRemover.ContactRenderParamsEventHandler(this.lbContacts_ContactRenderParams);
			this.lbContacts.ContactRightClick += new System.EventHandler(this.lbContacts_ContactRightClick);
			// 
			// lblPreview
			// 
			this.lblPreview.Location = new System.Drawing.Point(3, 12);
			this.lblPreview.Name = "lblPreview";
			this.lblPreview.Size = new System.Drawing.Size(200, 23);
			this.lblPreview.TabIndex = 2;
			this.lblPreview.Text = "Preview of merged contact:";
			// 
			// btnHelp2
			// 
			this.btnHelp2.BackColor = System.Drawing.SystemColors.Window;
			this.btnHelp2.ForeColor = System.Drawing.SystemColors.ControlText;
			this.btnHelp2.IconDisabled = ((System.Drawing.Icon)(resources.GetObject("btnHelp2.IconDisabled")));
			this.btnHelp2.IconHot = ((System.Drawing.Icon)(resources.GetObject("btnHelp2.IconHot")));
			this.btnHelp2.IconNormal = ((System.Drawing.Icon)(resources.GetObject("btnHelp2.IconNormal")));
			this.btnHelp2.IconOffset = new System.Drawing.Point(0, 0);
			this.btnHelp2.IconPressed = ((System.Drawing.Icon)(resources.GetObject("btnHelp2.IconPressed")));
			this.btnHelp2.IcoOffsetPressed = new System.Drawing.Point(1, 1);
			this.btnHelp2.Location = new System.Drawing.Point(210, 16);
			this.btnHelp2.Name = "btnHelp2";
			this.btnHelp2.Size = new System.Drawing.Size(17, 17);
			this.btnHelp2.TabIndex = 4;
			this.btnHelp2.ToolTip = "";
			this.btnHelp2.UseVisualStyleBackColor = false;
			this.btnHelp2.Click += new System.EventHandler(this.btnHelp2_Click);
			// 
			// ctlPreview
			// 
			this.ctlPreview.AutoFocus = true;
			this.ctlPreview.AutoHeight = false;
			this.ctlPreview.AutoHeightMax = 480;
			this.ctlPreview.AutoVScroll = true;
			this.ctlPreview.Border = System.Windows.Forms.BorderStyle.FixedSingle;
			this.ctlPreview.DoubleBuffer = true;
			this.ctlPreview.Font = new System.Drawing.Font("Segoe UI", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.ctlPreview.ForeColorPhoneNote = System.Drawing.SystemColors.GrayText;
			this.ctlPreview.Location = new System.Drawing.Point(3, 42);
			this.ctlPreview.Name = "ctlPreview";
			this.ctlPreview.ShowPropNames = false;
			this.ctlPreview.Size = new System.Drawing.Size(224, 196);
			this.ctlPreview.TabIndex = 3;
			this.ctlPreview.TopTextLine = 0;
			// 
			// mnuDebug
			// 
			this.mnuDebug.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuDebugDeleteItems,
            this.mnuDebugSep1,
            this.mnuDebugCustomDrawCbo,
            this.mnuDebugShrinkByPixel,
            this.mnuDebugShowPropNames,
            this.mnuDebugContactTT,
            this.mnuDebugOpenContactByRClick,
            this.mnuDebugSkipSameGroups,
            this.menuDebugAutoAction,
            this.mnuDebugBackupFolder});
			this.mnuDebug.Name = "mnuDebug";
			this.mnuDebug.Size = new System.Drawing.Size(222, 208);
			// 
			// mnuDebugDeleteItems
			// 
			this.mnuDebugDeleteItems.CheckOnClick = true;
			this.mnuDebugDeleteItems.Name = "mnuDebugDeleteItems";
			this.mnuDebugDeleteItems.Size = new System.Drawing.Size(221, 22);
			this.mnuDebugDeleteItems.Text = "Delete Items";
			this.mnuDebugDeleteItems.Click += new System.EventHandler(this.mnuDebugDeleteItems_Click);
			// 
			// mnuDebugSep1
			// 
			this.mnuDebugSep1.Name = "mnuDebugSep1";
			this.mnuDebugSep1.Size = new System.Drawing.Size(218, 6);
			// 
			// mnuDebugCustomDrawCbo
			// 
			this.mnuDebugCustomDrawCbo.Name = "mnuDebugCustomDrawCbo";
			this.mnuDebugCustomDrawCbo.Size = new System.Drawing.Size(221, 22);
			this.mnuDebugCustomDrawCbo.Text = "CustomDrawCombobox";
			this.mnuDebugCustomDrawCbo.Click += new System.EventHandler(this.mnuDebugCustomDrawCbo_Click);
			// 
			// mnuDebugShrinkByPixel
			// 
			this.mnuDebugShrinkByPixel.Name = "mnuDebugShrinkByPixel";
			this.mnuDebugShrinkByPixel.Size = new System.Drawing.Size(221, 22);
			this.mnuDebugShrinkByPixel.Text = "Shrink form by one pixel";
			this.mnuDebugShrinkByPixel.Click += new System.EventHandler(this.mnuDebugShrinkByPixel_Click);
			// 
			// mnuDebugShowPropNames
			// 
			this.mnuDebugShowPropNames.CheckOnClick = true;
			this.mnuDebugShowPropNames.Name = "mnuDebugShowPropNames";
			this.mnuDebugShowPropNames.Size = new System.Drawing.Size(221, 22);
			this.mnuDebugShowPropNames.Text = "Show prop names";
			this.mnuDebugShowPropNames.Click += new System.EventHandler(this.mnuDebugShowPropNames_Click);
			// 
			// mnuDebugContactTT
			// 
			this.mnuDebugContactTT.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuDebugShowTTOff,
            this.mnuDebugShowTTOn,
            this.mnuDebugShowTTOnReason});
			this.mnuDebugContactTT.Name = "mnuDebugContactTT";
			this.mnuDebugContactTT.Size = new System.Drawing.Size(221, 22);
			this.mnuDebugContactTT.Text = "Contact Tooltips";
			// 
			// mnuDebugShowTTOff
			// 
			this.mnuDebugShowTTOff.Name = "mnuDebugShowTTOff";
			this.mnuDebugShowTTOff.Size = new System.Drawing.Size(168, 22);
			this.mnuDebugShowTTOff.Text = "off";
			this.mnuDebugShowTTOff.Click += new System.EventHandler(this.mnuDebugShowTTOff_Click);
			// 
			// mnuDebugShowTTOn
			// 
			this.mnuDebugShowTTOn.Name = "mnuDebugShowTTOn";
			this.mnuDebugShowTTOn.Size = new System.Drawing.Size(168, 22);
			this.mnuDebugShowTTOn.Text = "on";
			this.mnuDebugShowTTOn.Click += new System.EventHandler(this.mnuDebugShowTTOn_Click);
			// 
			// mnuDebugShowTTOnReason
			// 
			this.mnuDebugShowTTOnReason.Name = "mnuDebugShowTTOnReason";
			this.mnuDebugShowTTOnReason.Size = new System.Drawing.Size(168, 22);
			this.mnuDebugShowTTOnReason.Text = "on + show reason";
			this.mnuDebugShowTTOnReason.Click += new System.EventHandler(this.mnuDebugShowTTOnReason_Click);
			// 
			// mnuDebugOpenContactByRClick
			// 
			this.mnuDebugOpenContactByRClick.CheckOnClick = true;
			this.mnuDebugOpenContactByRClick.Name = "mnuDebugOpenContactByRClick";
			this.mnuDebugOpenContactByRClick.Size = new System.Drawing.Size(221, 22);
			this.mnuDebugOpenContactByRClick.Text = "Open Contact By RightClick";
			this.mnuDebugOpenContactByRClick.Click += new System.EventHandler(this.mnuDebugOpenContactByRClick_Click);
			// 
			// mnuDebugSkipSameGroups
			// 
			this.mnuDebugSkipSameGroups.CheckOnClick = true;
			this.mnuDebugSkipSameGroups.Name = "mnuDebugSkipSameGroups";
			this.mnuDebugSkipSameGroups.Size = new System.Drawing.Size(221, 22);
			this.mnuDebugSkipSameGroups.Text = "Skip Same Groups";
			this.mnuDebugSkipSameGroups.Click += new System.EventHandler(this.mnuDebugSkipSameGroups_Click);
			// 
			// menuDebugAutoAction
			// 
			this.menuDebugAutoAction.CheckOnClick = true;
			this.menuDebugAutoAction.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuDebugAutoSkip,
            this.menuDebugAutoMerge,
            this.menuDebugAutoSkipSuggested});
			this.menuDebugAutoAction.Name = "menuDebugAutoAction";
			this.menuDebugAutoAction.Size = new System.Drawing.Size(221, 22);
			this.menuDebugAutoAction.Text = "Auto Action";
			// 
			// menuDebugAutoSkip
			// 
			this.menuDebugAutoSkip.Name = "menuDebugAutoSkip";
			this.menuDebugAutoSkip.Size = new System.Drawing.Size(205, 22);
			this.menuDebugAutoSkip.Text = "AutoSkip";
			this.menuDebugAutoSkip.Click += new System.EventHandler(this.menuDebugAutoSkip_Click);
			// 
			// menuDebugAutoMerge
			// 
			this.menuDebugAutoMerge.Name = "menuDebugAutoMerge";
			this.menuDebugAutoMerge.Size = new System.Drawing.Size(205, 22);
			this.menuDebugAutoMerge.Text = "AutoMerge";
			this.menuDebugAutoMerge.Click += new System.EventHandler(this.mnuDebugAutoMerge_Click);
			// 
			// menuDebugAutoSkipSuggested
			// 
			this.menuDebugAutoSkipSuggested.Name = "menuDebugAutoSkipSuggested";
			this.menuDebugAutoSkipSuggested.Size = new System.Drawing.Size(205, 22);
			this.menuDebugAutoSkipSuggested.Text = "AutoSkip SuggestedOnly";
			this.menuDebugAutoSkipSuggested.Click += new System.EventHandler(this.menuDebugAutoSkipSuggested_Click);
			// 
			// mnuDebugBackupFolder
			// 
			this.mnuDebugBackupFolder.Name = "mnuDebugBackupFolder";
			this.mnuDebugBackupFolder.Size = new System.Drawing.Size(221, 22);
			this.mnuDebugBackupFolder.Text = "Backup Folder";
			this.mnuDebugBackupFolder.Click += new System.EventHandler(this.mnuDebugBackupFolder_Click);
			// 
			// panBackupFolder
			// 
			this.panBackupFolder.BackColor = System.Drawing.SystemColors.Window;
			this.panBackupFolder.Controls.Add(this.ctlBackupFolder);
			this.panBackupFolder.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panBackupFolder.Location = new System.Drawing.Point(0, 477);
			this.panBackupFolder.Name = "panBackupFolder";
			this.panBackupFolder.Size = new System.Drawing.Size(784, 27);
			this.panBackupFolder.TabIndex = 13;
			// 
			// ctlBackupFolder
			// 
			this.ctlBackupFolder.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.ctlBackupFolder.Location = new System.Drawing.Point(16, 0);
			this.ctlBackupFolder.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
			this.ctlBackupFolder.Name = "ctlBackupFolder";
			this.ctlBackupFolder.Size = new System.Drawing.Size(610, 15);
			this.ctlBackupFolder.TabIndex = 20;
			// 
			// FormMergeSimilars
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.ClientSize = new System.Drawing.Size(784, 561);
			this.Controls.Add(this.panBackupFolder);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
			this.Location = new System.Drawing.Point(0, 0);
			this.MaximizeBox = true;
			this.MinimumSize = new System.Drawing.Size(800, 600);
			this.Name = dbgMODULENAME;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Review and Merge similar contacts";
			this.Deactivate += new System.EventHandler(this.FormMergeSimilars_Deactivate);
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FormMergeSimilars_FormClosed);
			this.Load += new System.EventHandler(this.FormMergeSimilars_Load);
			this.Controls.SetChildIndex(this.panBottom, 0);
			this.Controls.SetChildIndex(this.ctlBorder, 0);
			this.Controls.SetChildIndex(this.panBackupFolder, 0);
			this.Controls.SetChildIndex(this.panContent, 0);
			this.panContent.ResumeLayout(false);
			this.panBottom.ResumeLayout(false);
			this.panSplit.Panel1.ResumeLayout(false);
			this.panSplit.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.panSplit)).EndInit();
			this.panSplit.ResumeLayout(false);
			this.mnuDebug.ResumeLayout(false);
			this.panBackupFolder.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
