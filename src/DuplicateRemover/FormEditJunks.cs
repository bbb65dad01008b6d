/*
 * Holds the junk contacts found by a scan and hosts the wizard step where the user reviews and
 * edits them. JunkContacts wraps one list and offers lookup by entry and store ID, filters by junk
 * type and processed flag, and per-type counts. FormEditJunks hands its contacts to the
 * CtlEditJunks list, places Undo and Redo next to the wizard buttons, and routes the buttons and
 * Ctrl+Z or Ctrl+Y to the list. Next, or Cancel answered Yes, runs ApplyAndSaveDirty, which
 * applies the edits and, when GetRest() is zero, saves the edited contacts from a progress
 * dialog's Run handler.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Security;

namespace DuplicateRemover
{
/// <summary>
/// Items hands out the live list, so callers add and remove contacts directly; nothing here
/// prevents two entries with the same IDs.
/// </summary>
internal class JunkContacts
{
	private const string dbgMODULENAME="JunkContacts";

	public JunkContacts()
	{
		// Created at construction so Items and every filter can rely on a non-null list; an empty
		// list makes Find return -1 and all counts zero.
		m_lst = new List<JunkContact>();
	}

	// Returns reference - does not make copy!
	public List<JunkContact> Items
	{
		get { return m_lst; }
	}

	// returns index or at -1 if not found
	public int Find(string sEntryID, string sStoreID)
	{
		// Linear scan that returns the first contact whose EntryID and StoreID both equal the
		// arguments; for example, if positions 2 and 5 both match, 2 is returned.
		for(int n = 0; n < m_lst.Count; n ++) {
			JunkContact jc = m_lst[n];
			if(sEntryID == jc.EntryID && sStoreID == jc.StoreID)
				return n;
		}
		return -1;
	}

	// Makes copies
	public List<JunkContact> RestrictUnprocessed()
	{
		List<JunkContact> lst = new List<JunkContact>();
		// Order of the source list is kept in the result.
		foreach(JunkContact jc in m_lst)
			if(jc.Processed == false)
				lst.Add(jc);
		return lst;
	}

	public List<JunkContact> Restrict(EJunkContactType nType)
	{
		// This shorter form always skips processed contacts.
		return Restrict(nType, true);
	}
	
	public List<JunkContact> Restrict(EJunkContactType nType1, EJunkContactType nType2)
	{
		return Restrict(nType1, nType2, true);
	}

	// Makes copies
	public List<JunkContact> Restrict(EJunkContactType nType, bool bSkipProcessed)
	{
		List<JunkContact> lst = new List<JunkContact>();

		// With bSkipProcessed false, processed contacts of the type are included as well.
		foreach(JunkContact jc in m_lst)
			if(nType == jc.JunkType)
				if(!bSkipProcessed || jc.Processed==false)
					lst.Add(jc);
		return lst;
	}

	// Makes copies
	public List<JunkContact> Restrict(EJunkContactType nType1, EJunkContactType nType2, bool bSkipProcessed)
	{
		List<JunkContact> lst = new List<JunkContact>();

		// Passing the same type twice gives the same result as the one-type overload.
		foreach(JunkContact jc in m_lst)
			if(nType1 == jc.JunkType || nType2 == jc.JunkType)
				if(!bSkipProcessed || jc.Processed==false)
					lst.Add(jc);
		return lst;
	}

	// bSkipProcessed - only applicable only SaveWithoutUnsubmitting before calling this function
	public void GetStats(out int cNameOnly,  out int cNameOnlyDelete,
						 out int cPhoneOnly, out int cPhoneOnlyDelete,
						 out int cEmailOnly, out int cEmailOnlyDelete,
						 out int cOnlyOneOther, out int cOnlyOneOtherDelete,
						 out int cOther, out int cOtherDelete ,
						 out int cEmpty, out int cEmptyDelete,
						 bool bSkipProcessed)
	{
		// Every counter is zeroed first, so the out values are defined even when the list is empty
		// or every contact is skipped as processed.
		cNameOnly = cNameOnlyDelete =
		cPhoneOnly = cPhoneOnlyDelete = 
		cEmailOnly = cEmailOnlyDelete =
		cOnlyOneOther = cOnlyOneOtherDelete =
		cOther = cOtherDelete =
		cEmpty = cEmptyDelete = 0;
		foreach(JunkContact jc in m_lst)
		{	
			if(!bSkipProcessed || jc.Processed==false)
			{
				// Each contact adds one to its type total and, when Marked4Delete, one more to
				// that type's delete count, so a delete count never exceeds its total. For
				// example, three NameOnly contacts with one marked give cNameOnly 3 and
				// cNameOnlyDelete 1.
				switch(jc.JunkType)
				{
					// A NotJunk entry is reported through an assertion and counted nowhere.
					case EJunkContactType.NotJunk:Globals.Log.Assert(false, dbgMODULENAME + ".GetStats", "123"); continue;
					case EJunkContactType.NameOnly: cNameOnly ++;
													if(!jc.Marked4Delete)
														continue;
													cNameOnlyDelete++;
													continue;
					case EJunkContactType.PhoneOnly:cPhoneOnly ++;
													if(!jc.Marked4Delete)
														continue;
													cPhoneOnlyDelete ++;
													continue;
					case EJunkContactType.EmailOnly:cEmailOnly ++;
													if(!jc.Marked4Delete)
														continue;
													cEmailOnlyDelete ++;
													continue;
					case EJunkContactType.OnlyOneOtherField: cOnlyOneOther ++;
													if(!jc.Marked4Delete)
														continue;
													cOnlyOneOtherDelete ++;
													continue;
					case EJunkContactType.OtherPossibleJunk:cOther ++;
													if(!jc.Marked4Delete)
														continue;
													cOtherDelete ++;
													continue;
					case EJunkContactType.EmptyJunk:cEmpty ++;
													if(!jc.Marked4Delete)
														continue;
													cEmptyDelete ++;
													continue;
					// Any other type value is reported through an assertion and skipped.
					default:Globals.Log.Assert(false, dbgMODULENAME + ".GetStats", "129");
											continue;
				}
			}
		}
	}

	public bool IsAnyMarked4Delete(bool bSkipProcessed = true)
	{
		// Returns at the first marked contact found; by default processed contacts are ignored.
		foreach(JunkContact jc in m_lst)
			if(!bSkipProcessed || jc.Processed == false)
				if(jc.Marked4Delete)
					return true;
		return false;
	}

	private List<JunkContact> m_lst = null;

}//end of class JunkContacts

partial class FormEditJunks : CtlWizardBase
{
	private const string MODULENAME = "FormEditJunks";

	/// <summary>
	/// Form width at the previous panContent_Resize, used to choose the order in which the list and
	/// its columns are resized.
	/// </summary>
	private int		m_nPrevWidth;
	/// <summary>
	/// Each flag records that the tooltip text is already set, so MouseMove calls SetToolTip only
	/// once per hover.
	/// </summary>
	bool			ttUndo_enabled = false;
	bool			ttRedo_enabled = false;
	ToolTip			ttUndo = new ToolTip();
	ToolTip			ttRedo = new ToolTip();
	/// <summary>
	/// Starts true so that setting it false in the constructor passes the equality check in the
	/// setter and really hides the checkbox.
	/// </summary>
	bool			m_ctlBackupFolder_Visible = true;

	public FormEditJunks(List<JunkContact> lstJunks, bool bReadOnly)
	{
		this.CloseWizard = false;
		// Static flag set before InitializeComponent, so it is already in place when lvJunks is
		// created there.
		CtlEditJunks._bReadOnly_ = bReadOnly;
		InitializeComponent();

		// Hides the backup-folder checkbox and lays out again with the smaller bottom gap.
		ctlBackupFolder_Visible = false;

		// In read-only mode there is nothing to undo, so both buttons are hidden; otherwise they
		// start disabled until the undo state is read at the end of the constructor.
		btnUndo.Visible = !bReadOnly;
		btnUndo.Enabled = false;
		btnRedo.Visible = !bReadOnly;
		btnRedo.Enabled = false;
		if(Globals.IsDebug)
		{
			btnUndo.Enabled = true;
			btnRedo.Enabled = true;
		}

		lblTop.Text = "";
		// Activate is shown only while GetRest() is nonzero. After activating, OnWizardButtonClick checks
		// this again and redoes the layout.
		GetWizardButton(EWizardButton.wbActivate).Visible = Globals.Lib.GetRest() != 0;
		// Texts are cleared before LocalizeForm and the needed ones are filled from lang
		// afterwards.
		GetWizardButton(EWizardButton.wbBackClassic).Text = "";
		GetWizardButton(EWizardButton.wbBackClassic).Visible = false;
		GetWizardButton(EWizardButton.wbBackVista).Visible = false;
		GetWizardButton(EWizardButton.wbDebug).Text = "";
		GetWizardButton(EWizardButton.wbDebug).Visible = false;
		GetWizardButton(EWizardButton.wbNext).Text = "";

		Globals.Lang.LocalizeForm(this);

		// The caption key depends on which wizard is running, and {PN} is replaced by the
		// localized product name.
		Text = lang[Wizard.fp.eWizard==EWizard.FormWizard ? "FormCaption1" : "FormCaption2"].Replace("{PN}", Globals.Lang["LID_PRODUCT_NAME"]);
		lblTop.Text = lang[bReadOnly ? "lblTopRO" : "lblTop"];
		GetWizardButton(EWizardButton.wbNext).Text = lang["btnNext"];
		GetWizardButton(EWizardButton.wbDebug).Text = "Debug1";
		// The Debug button only appears for an editable list and when the DebugButton option is
		// on.
		GetWizardButton(EWizardButton.wbDebug).Visible = bReadOnly==false && Globals.Options.DebugButton;
		UpdateLayout();
		UpdateTheme();
		// Centering is applied only on OS major version 6 and later.
		if(Environment.OSVersion.Version.Major >= 6)
			StartPosition = FormStartPosition.CenterScreen;

		ScaleWizard();
		// Init sets the OnChangeCommitted mode, replacing the OnChange mode given in
		// InitializeComponent.
		lvJunks.Init(lstJunks, lang, CtlEditJunks.EAutoFillRowMode.OnChangeCommitted);
		lvJunks.Focus();
		// Reads CanUndo and CanRedo once, which also overrides the debug-build enabling above.
		lvJunks_UndoRedoUpdated(lvJunks, new EventArgs());

		// The stored size is used only when both dimensions reach MinimumSize (800 by 600); for
		// example, a stored width of 640 keeps the designer size.
		if(Globals.Options.FormEditJunksHeight < MinimumSize.Height)
			return;
		if(Globals.Options.FormEditJunksWidth < MinimumSize.Width)
			return;

		Size = new Size(Globals.Options.FormEditJunksWidth, Globals.Options.FormEditJunksHeight);
	}//end of ctor

	private void FormEditJunks_Load(object sender, EventArgs e)
	{
		UpdateLayout();
	}

	private void FormEditJunks_FormClosing(object sender, FormClosingEventArgs e)
	{
		// The size is stored only when it differs from MaximumSize.
		if(Size != MaximumSize)
		{
			Globals.Options.FormEditJunksHeight = Height;
			Globals.Options.FormEditJunksWidth = Width;
		}

		lvJunks.SaveColumnsWidths();
	}//end of FormEditJunks_FormClosing()

	protected override Control GetLastLeftControl(bool bVisible)
	{
		Control ctl = base.GetLastLeftControl(bVisible);
		// The null check covers calls made before InitializeComponent has created the buttons;
		// afterwards Redo, then Undo, then the base control is tried in that order.
		return btnRedo != null ? GetFirstControl(bVisible, new object[] {btnRedo, btnUndo, ctl}) : ctl;
	}//end of GetLastLeftControl()
	
	private void panContent_Resize(object sender, EventArgs e)
	{
		// The gap under the list is 29 pixels while the backup checkbox sits there and 12 pixels
		// otherwise.
		int nSpaceY = ctlBackupFolder_Visible ? 29 : 12;

		// Equal left and right margins: with a 784-pixel panel and Left 13 the label gets 758
		// pixels.
		lblTop.Width = panContent.Width - 2 * lblTop.Left;
		Size lvSize = new Size(panContent.Width - 2 * lvJunks.Left, panContent.Height - lvJunks.Top - nSpaceY);

		// When the form did not get narrower the list is sized before OnResize; when it got
		// narrower OnResize receives the new width before the list shrinks.
		if(m_nPrevWidth <= Width)
		{
			lvJunks.Size = lvSize;
			lvJunks.OnResize();
		}
		else
		{
			lvJunks.OnResize(lvSize.Width);
			lvJunks.Size = lvSize;
		}

		if(ctlBackupFolder_Visible)
			ctlBackupFolder.Top = lvJunks.Top + lvSize.Height + (nSpaceY - ctlBackupFolder.Height)/2 + 1;

		m_nPrevWidth = Width;
	}

	public override void UpdateLayout()
	{
		base.UpdateLayout();
		if(btnUndo != null && btnRedo != null)
		{
			// The anchor is Debug if visible, else Activate if visible, else Help.
			ButtonBase btn = GetWizardButton(EWizardButton.wbDebug);
			if(!btn.Visible)
			{
				btn = GetWizardButton(EWizardButton.wbActivate);
				if(!btn.Visible)
					btn = GetWizardButton(EWizardButton.wbHelp);
			}
			// Undo goes right of the anchor with both margins, Redo right of Undo; for an anchor
			// at 150, width 75 and all margins 3, Undo lands at 231 and Redo at 231 + 3 + 41 + 3 =
			// 278.
			int nLeft = btn.Left + btn.Width + btn.Margin.Right;
			nLeft += btnUndo.Margin.Left;
			btnUndo.Left = nLeft;
			nLeft += btnUndo.Margin.Right + btnUndo.Width;
			nLeft += btnRedo.Margin.Left;
			btnRedo.Left = nLeft;
			nLeft += btnRedo.Margin.Right + btnRedo.Width;
		}//end if
	}//end of UpdateLayout()

	protected override void OnWizardButtonClick(EWizardButton nBtn)
	{
		try
		{
			switch(nBtn)
			{
				case EWizardButton.wbCancel: Close(); break;
				// Auto Fill is disabled while a cell is being edited, and the mode items are
				// checked to match the current mode before the menu opens at the cursor.
				case EWizardButton.wbDebug: { mnuDebugAutoFill.Enabled = !lvJunks.IsEditing();
											  mnuDebugAutoFillRowOnChange.Checked = (lvJunks.AutoFillRowMode == CtlEditJunks.EAutoFillRowMode.OnChange);
											  mnuDebugAutoFillRowOnLeave.Checked = (lvJunks.AutoFillRowMode == CtlEditJunks.EAutoFillRowMode.OnLeaveCell);
											  mnuDebugAutoFillRowOnChangeCommitted.Checked = (lvJunks.AutoFillRowMode == CtlEditJunks.EAutoFillRowMode.OnChangeCommitted);
											  mnuDebugBackupFolder.Visible = false;
											  mnuDebug.Show(WinApi.GetCursorPos());
											}break;
				case EWizardButton.wbHelp: Globals.Lib.ShowContextHelp("Clean_up_Junk_Contacts_with_Duplicate_Remover.htm"); break;
				case EWizardButton.wbNext: OnOK(); break;
				// After activation GetRest() is checked again; hiding Activate changes the anchor,
				// so the layout is redone.
				case EWizardButton.wbActivate: Globals.Lib.Activate(); GetWizardButton(EWizardButton.wbActivate).Visible = (Globals.Lib.GetRest()!=0); UpdateLayout(); break; 
			}//end of switch
		}//end of try
		catch(Exception xc){Globals.Log.Error(MODULENAME + ".OnWizardButtonClick", xc, nBtn.ToString());}
	}//end of OnWizardButtonClick()

	//CloseWizard - if canceled while "Edit junk" - return back to main form
	public bool CloseWizard {get; set;}
	/// <summary>
	/// True means a closing form asks about unsaved changes through OnCancel; OnOK clears it after
	/// a successful save so its own Close does not ask again.
	/// </summary>
	bool m_bClosingMsgbox = true;
	protected override void OnWizardClosing(object sender, FormClosingEventArgs e)
	{
		if(m_bClosingMsgbox)	//avoid displaying 2 msgBox
			OnCancel(e);
	}//end of OnWizardClosing()
	private void OnOK()
	{
		if(!ApplyAndSaveDirty())
			return;	//not saved: the form stays open with the edits
		m_bClosingMsgbox = false;
		Close();
	}//end of OnOK()

	private void OnCancel(FormClosingEventArgs e)
	{
		// A pending cell edit is committed first so HasAnyChanges includes it.
		if(lvJunks.IsEditing())
			lvJunks.EndEdit();	//commit changes
		if(lvJunks.HasAnyChanges())
		{
			// Cancel keeps the form open, No closes without saving, Yes and any other result save
			// and keep the form open if saving fails.
			switch(MessageBox.Show(Globals.Lang["LID_SAVE_DIRTY_JUNKS"], Globals.Lang["LID_TITLE"], MessageBoxButtons.YesNoCancel))
			{
				case DialogResult.Cancel:	e.Cancel = true; break;
				case DialogResult.No:		break;
				case DialogResult.Yes:		e.Cancel = !ApplyAndSaveDirty(); break;
				default: e.Cancel = !ApplyAndSaveDirty(); break;
			}//end of switch
		}//end if

		if(!e.Cancel)
		{
			// Once closing goes ahead, the active wizard form window is activated again.
			Form frm = Wizard.GetActiveWizardForm();
			if(frm != null)
				WinApi.SetActiveWindow(frm.Handle);
		}//end if
	}//end of OnCancel()

	private bool ApplyAndSaveDirty()
	{
		// Next stays disabled while applying and saving so it cannot be clicked again. The finally
		// block re-enables it even when an exception is logged. Returns false when not all was saved.
		bool bOK = false;
		GetWizardButton(EWizardButton.wbNext).Enabled = false;
		try
		{
			bool bCheckedChanges = lvJunks.HasCheckedChanges();
			bool bEditedChanges = lvJunks.HasEditedChanges();
			List<JunkContact> lstEditedJunks = null;

			// While GetRest() is nonzero, edited contacts trigger the buy prompt, ApplyChanges
			// gets false, and the save block below is skipped.
			if(bEditedChanges && Globals.Lib.GetRest() != 0)
				CForms.ShowBuyFullVersion(BuyOnlineUtmSource, BuyOnlineUtmMedium, false, false);

			if(bCheckedChanges || bEditedChanges) 
				lstEditedJunks = lvJunks.ApplyChanges(Globals.Lib.GetRest() == 0);

			if(bEditedChanges && Globals.Lib.GetRest() == 0)
			{//save edited junks
				Globals.Log.Assert(!lvJunks.ReadOnly && lstEditedJunks != null, MODULENAME + ".ApplyAndSaveDirty", "254");

				FormMsgbox.ShowEditedJunksNote(false);

				// The list is kept in a field for the Run handler; ShowDialog blocks until the
				// progress dialog ends, after which it is disposed and cleared.
				m_lstJunksToSave = lstEditedJunks;
				m_frmSaveProgress = new FormCustomProgress(this, -1);
				m_frmSaveProgress.Run += new EventHandler(m_frmSaveProgress_OnRun);
				m_frmSaveProgress.ShowDialog(this);
				m_frmSaveProgress.Dispose();
				m_frmSaveProgress = null;
			}//end if
			bOK = (lstEditedJunks == null || !lstEditedJunks.Exists(jc => jc.Dirty));	//a junk that failed to save stays dirty
		} catch(Exception xc){
			Globals.Log.Error(MODULENAME + ".ApplyAndSaveDirty", xc);
		}
		finally
		{
			GetWizardButton(EWizardButton.wbNext).Enabled = true;
		}//end finally
		return bOK;
	}//end of ApplyAndSaveDirty()

	private FormCustomProgress m_frmSaveProgress = null;  //progress bar window
	private List<JunkContact> m_lstJunksToSave = null;

	/// <summary>
	/// Runs inside the progress dialog; an exception is logged rather than thrown, and the contacts
	/// still dirty afterwards make ApplyAndSaveDirty return false.
	/// </summary>
	private void m_frmSaveProgress_OnRun(object sender, EventArgs e)
	{
		try
		{
			Wizard.JC.SaveDirty(m_frmSaveProgress, m_lstJunksToSave);
		} catch (Exception xc){
			Globals.Log.Error(MODULENAME + ".m_frmSaveProgress_OnRun", xc);
		}
	}//end of m_frmSaveProgress_OnRun()

	private EBuyOnlineUtmSource BuyOnlineUtmSource
	{
		get
		{
			// An unexpected wizard value is reported through an assertion and falls back to the
			// FormWizard value; BuyOnlineUtmMedium below works the same way.
			switch(Wizard.fp.eWizard)
			{
				case EWizard.FormWizard: return EBuyOnlineUtmSource._junkwizard;
				case EWizard.FormWizard2: return EBuyOnlineUtmSource._2ndwizardstep;
				default: Globals.Log.Assert(false, MODULENAME + ".BuyOnlineUtmSource", "Wizard.fp.eWizard"); goto case EWizard.FormWizard;
			}
		}
	}
	private EBuyOnlineUtmMedium BuyOnlineUtmMedium
	{
		get
		{
			switch(Wizard.fp.eWizard)
			{
				case EWizard.FormWizard: return EBuyOnlineUtmMedium._junkwizard_button;
				case EWizard.FormWizard2: return EBuyOnlineUtmMedium._2ndwizardstep_button;
				default: Globals.Log.Assert(false, MODULENAME + ".BuyOnlineUtmMedium", "Wizard.fp.eWizard"); goto case EWizard.FormWizard;
			}
		}
	}

	private void mnuDebugShowFilter_Click(object sender, EventArgs e)
	{
		string s = lvJunks.dbgFilter();
		// A null or empty filter is shown as "<empty>" so the message box is never blank.
		MessageBox.Show(string.IsNullOrEmpty(s) ? "<empty>" : s);
	}

	private void mnuDebugAutoFill_Click(object sender, EventArgs e)
	{
		lvJunks.AutoFill();
	}

	private void mnuAutoFillEditInstant_Click(object sender, EventArgs e)
	{
		lvJunks.AutoFillRowMode = CtlEditJunks.EAutoFillRowMode.OnChange;
	}

	private void mnuAutoFillEditOnLeave_Click(object sender, EventArgs e)
	{
		lvJunks.AutoFillRowMode = CtlEditJunks.EAutoFillRowMode.OnLeaveCell;
	}

	private void mnuDebugAutoFillRowOnChangeCommitted_Click(object sender, EventArgs e)
	{
		lvJunks.AutoFillRowMode = CtlEditJunks.EAutoFillRowMode.OnChangeCommitted;
	}

	private void btnUndo_Click(object sender, EventArgs e)
	{
		lvJunks.Select();	//check if has focus to varify - it works also without this statement
		lvJunks.Undo();
	}

	private void btnRedo_Click(object sender, EventArgs e)
	{
		lvJunks.Select();	//check if has focus to varify - it works also without this statement
		lvJunks.Redo();
	}

	// important to have this event fired every time the Undo/Redo changes 
	private void lvJunks_UndoRedoUpdated(object sender, EventArgs e)
	{
		btnUndo.Enabled = lvJunks.CanUndo();
		btnRedo.Enabled = lvJunks.CanRedo();
	}

	/// <summary>
	/// A button that cannot take focus, so clicking Undo or Redo leaves the focus on the list.
	/// </summary>
	private class ButtonNF : Button
	{
		public ButtonNF()
		{
			SetStyle(ControlStyles.Selectable, false);
		}
	}

	private void btnUndo_MouseMove(object sender, MouseEventArgs e)
	{
		// The tooltip text is set on the first move after entering and cleared on leave, so it is
		// rebuilt for each hover.
		if(ttUndo_enabled == false)
		{
			ttUndo_enabled = true;
			ttUndo.SetToolTip(btnUndo, lang["ttUndo"]);
		}	
	}

	private void btnUndo_MouseLeave(object sender, EventArgs e)
	{
		ttUndo_enabled = false;
		ttUndo.SetToolTip(btnUndo, "");
	}

	private void btnRedo_MouseMove(object sender, MouseEventArgs e)
	{
		if(ttRedo_enabled == false)
		{
			ttRedo_enabled = true;
			ttRedo.SetToolTip(btnRedo, lang["ttRedo"]);
		}	
	}

	private void btnRedo_MouseLeave(object sender, EventArgs e)
	{
		ttRedo_enabled = false;
		ttRedo.SetToolTip(btnRedo, "");
	}

	protected override bool ProcessDialogKey(Keys key)
	{
		// Ctrl+Z and Ctrl+Y go through the same handlers as the buttons; returning true marks the
		// key as handled, and any other key goes to the base class.
		if(key == (Keys.Control | Keys.Z))
		{
			btnUndo_Click(lvJunks, new EventArgs());
			return true;
		}
		else if(key == (Keys.Control | Keys.Y))
		{
			btnRedo_Click(lvJunks, new EventArgs());
			return true;
		}
		return base.ProcessDialogKey(key);
	}//end of ProcessDialogKey() 

	private void mnuDebugBackupFolder_Click(object sender, EventArgs e)
	{
	}//end of mnuDebugBackupFolder_Click()

	private bool ctlBackupFolder_Visible
	{
		get{return m_ctlBackupFolder_Visible;}
		set{
			// Setting the current value does nothing. Showing lays out first and then reveals the
			// checkbox; hiding removes it first and then lays out.
			if(m_ctlBackupFolder_Visible == value)
				return;
			m_ctlBackupFolder_Visible = value;
			if(value)
			{//set visible
				panContent_Resize(this, new EventArgs());
				ctlBackupFolder.Visible = true;
			}
			else
			{//set invisible
				ctlBackupFolder.Visible = false;
				panContent_Resize(this, new EventArgs());
			}
		}//end of set
	}//end of property ctlBackupFolder_Visible

}//end of FormEditJunks
}//end of namespace DuplicateRemover
