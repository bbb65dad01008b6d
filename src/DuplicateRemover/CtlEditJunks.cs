/*
 * Shows junk contacts as a checkable, grouped ListView where a check means Marked4Delete, lets the
 * user edit cells in place through a TextBox laid over the cell, and records every change as an
 * undo step. Init must run first: it builds the rows and hangs a TRow on each item's Tag, which
 * every later method reads. Check changes go through OnItemCheck, unless m_bApplying shows they
 * come from the code itself. Edits go BeginEdit → EndEdit → PushUndo. AutoFillValues feeds both
 * the OnChange typing path and the AutoFill command from the store's ContactBase. ApplyChanges
 * writes rows back into their JunkContacts and makes the current state the new baseline.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DuplicateRemover
{
	/// <summary>
	/// Editable, checkable list of junk contacts grouped by junk kind. A checked row is marked for
	/// deletion. Cells are edited in place (F2, a click on the selected row, or a double click); an
	/// edited row is unchecked. Missing fields can be filled from the contact base of the store
	/// (Wizard.fp.Bases). Every change can be undone and redone.
	/// </summary>
	internal class CtlEditJunks : ListView
	{
		private const string dbgMODULENAME = "CtlEditJunks";

		/// <summary>
		/// OnChange fills the row's empty cells while the user types (m_edit_TextChanged).
		/// OnLeaveCell fills on every committed edit. OnChangeCommitted fills on commit only when
		/// the edited cell's text actually changed.
		/// </summary>
		public enum EAutoFillRowMode { OnChange, OnLeaveCell, OnChangeCommitted }

		/// <summary>Set before the constructor runs: the list is created read-only (no cell editing).</summary>
		public static bool _bReadOnly_;

		/// <summary>Raised whenever CanUndo/CanRedo may have changed.</summary>
		public event EventHandler UndoRedoUpdated;

		/// <summary>
		/// Every string[] row array, column key list and GetSuggestions case uses this index order.
		/// </summary>
		private const int COLS = 5;		// FirstName, LastName, Email, Company, Phone
		private static readonly Color EDITED_COLOR = Color.Blue;
		/// <summary>
		/// Static, so all lists share one set of column proportions; OnResize turns them into pixel
		/// widths.
		/// </summary>
		private static int[] s_arWeights = new int[] { 20, 20, 25, 20, 15 };

		/// <summary>Row data: the contact and the values/check state it had when shown.</summary>
		private class TRow
		{
			public JunkContact jc;
			/// <summary>
			/// The values the row had when shown, or when last saved by ApplyChanges. Cells that
			/// differ from them are drawn in EDITED_COLOR and make the row count as edited.
			/// </summary>
			public string[] arOrig;
			public bool bOrigChecked;
		}

		/// <summary>One row before and after a change; an undo step is a list of these.</summary>
		private class TRowChange
		{
			public int nRow;
			public string[] arOld, arNew;
			public bool bOldChecked, bNewChecked;
		}

		/// <summary>
		/// Each list is a stack whose top is its last element. Undo moves a step from m_lstUndo to
		/// m_lstRedo and Redo moves it back. A new step pushed by PushUndo clears m_lstRedo.
		/// </summary>
		private List<List<TRowChange>> m_lstUndo = new List<List<TRowChange>>();
		private List<List<TRowChange>> m_lstRedo = new List<List<TRowChange>>();
		private CLangControl m_lang;
		private bool m_bApplying;			// programmatic check changes are not user actions
		private bool m_bSizingColumns;
		/// <summary>
		/// Set on mouse down, so a single click edits a cell only when its row was already selected
		/// and the list had the focus: the first click selects, a later one edits.
		/// </summary>
		private bool m_bWasSelected;
		private bool m_bDoubleClick;		// a double click on a cell edits it; the ListView's own check toggle is undone
		private int m_nRevertRow = -1;		// Mono's ListViewItem ignores ItemCheckEventArgs.NewValue: this row's check goes back once set

		private EditBox m_edit;
		/// <summary>
		/// m_nEditRow is -1 whenever no cell is being edited; IsEditing relies on this.
		/// </summary>
		private int m_nEditRow = -1, m_nEditCol = -1;
		/// <summary>
		/// The row's values and check state when the edit began. Cancel restores them, the undo
		/// step uses them as its old state, and typing in OnChange mode resets auto-filled cells to
		/// them.
		/// </summary>
		private string[] m_arEditSnap;
		private bool m_bEditSnapChecked;
		/// <summary>
		/// Cells filled by OnChange auto fill during the current edit; each keystroke resets them
		/// to the snapshot before filling again, so they follow the text.
		/// </summary>
		private bool[] m_arAutoFilled;
		/// <summary>
		/// Guards against re-entry: hiding the editor and moving the focus raise Leave, which calls
		/// EndEdit again.
		/// </summary>
		private bool m_bEnding;

		public CtlEditJunks()
		{
			// _bReadOnly_ is read only here, so changing it later does not affect lists that
			// already exist.
			ReadOnly = _bReadOnly_;
			View = View.Details;
			CheckBoxes = true;
			FullRowSelect = true;
			GridLines = true;
			MultiSelect = false;
			HideSelection = false;
			LabelEdit = false;
			ShowGroups = true;
			HeaderStyle = ColumnHeaderStyle.Nonclickable;
			string[] arCols = { "First Name", "Last Name", "E-mail", "Company", "Phone" };
			// These widths are placeholders; OnResize replaces them with proportional widths.
			foreach (string s in arCols) Columns.Add(s, 100);
		}

		#region Properties
		public EAutoFillRowMode AutoFillRowMode { get; set; }

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool ReadOnly { get; private set; }
		#endregion

		#region Init
		private string Txt(string sKey, string sDefault)
		{
			// The CLangControl indexer returns the key itself when a text is missing, so both that
			// and an empty text fall back to sDefault.
			string s = (m_lang == null ? null : m_lang[sKey]);
			return (string.IsNullOrEmpty(s) || s == sKey ? sDefault : s);
		}

		private string GroupText(EJunkContactType nType)
		{
			switch (nType)
			{
				case EJunkContactType.NameOnly: return Txt("grpNameOnly", "Contacts with a name only");
				case EJunkContactType.PhoneOnly: return Txt("grpPhoneOnly", "Contacts with a phone number only");
				case EJunkContactType.EmailOnly: return Txt("grpEmailOnly", "Contacts with an e-mail address only");
				case EJunkContactType.OnlyOneOtherField: return Txt("grpOnlyOneOtherField", "Contacts with only one other field");
				case EJunkContactType.OtherPossibleJunk: return Txt("grpOtherPossibleJunk", "Other possible junk contacts");
				case EJunkContactType.EmptyJunk: return Txt("grpEmptyJunk", "Empty contacts");
				default: return nType.ToString();
			}
		}

		/// <summary>
		/// Rebuilds the whole list from the contacts and clears the undo history, whose steps refer
		/// to row indexes of the old contents. Errors are logged, not thrown.
		/// </summary>
		public void Init(List<JunkContact> list, CLangControl lang, EAutoFillRowMode mode)
		{
			try
			{
				m_lang = lang;
				AutoFillRowMode = mode;
				string[] arKeys = { "colFirstName", "colLastName", "colEmail", "colCompany", "colPhone" };
				string[] arDefs = { "First Name", "Last Name", "E-mail", "Company", "Phone" };
				for (int n = 0; n < COLS; n++) Columns[n].Text = Txt(arKeys[n], arDefs[n]);

				// Setting Checked while filling raises ItemCheck; this flag keeps those events
				// from being treated as user checks that become undo steps.
				m_bApplying = true;
				BeginUpdate();
				Items.Clear();
				Groups.Clear();
				// Groups appear in this order. The list is scanned once per kind, and a group is
				// created only for a kind that has contacts. A contact whose JunkType is not in
				// this array is not shown.
				EJunkContactType[] arTypes = { EJunkContactType.NameOnly, EJunkContactType.PhoneOnly, EJunkContactType.EmailOnly,
					EJunkContactType.OnlyOneOtherField, EJunkContactType.OtherPossibleJunk, EJunkContactType.EmptyJunk, EJunkContactType.NotJunk };
				foreach (EJunkContactType nType in arTypes)
				{
					ListViewGroup grp = null;
					foreach (JunkContact jc in list)
					{
						if (jc.JunkType != nType) continue;
						if (grp == null) grp = Groups.Add(nType.ToString(), GroupText(nType));
						string[] ar = { jc.FirstName ?? "", jc.LastName ?? "", jc.Email ?? "", jc.Company ?? "", jc.Phone ?? "" };
						ListViewItem item = new ListViewItem(ar, grp);
						// Needed so each cell can get its own ForeColor when edited.
						item.UseItemStyleForSubItems = false;
						item.Checked = jc.Marked4Delete;
						// A separate copy, so later changes to ar cannot alter the baseline.
						item.Tag = new TRow() { jc = jc, arOrig = (string[])ar.Clone(), bOrigChecked = jc.Marked4Delete };
						Items.Add(item);
					}
				}
				EndUpdate();
				m_bApplying = false;
				m_lstUndo.Clear();
				m_lstRedo.Clear();
				LoadColumnsWidths();
				OnResize();
				// Selects the first row so F2 has a focused item to edit.
				if (Items.Count > 0) { Items[0].Selected = true; Items[0].Focused = true; }
				RaiseUndoRedoUpdated();
			}
			catch (Exception ex) { m_bApplying = false; Globals.Log.Error(dbgMODULENAME + ".Init", ex); }
		}
		#endregion

		#region Rows
		private TRow Row(int nRow) { return (TRow)Items[nRow].Tag; }

		private string[] GetValues(int nRow)
		{
			ListViewItem item = Items[nRow];
			string[] ar = new string[COLS];
			for (int n = 0; n < COLS; n++) ar[n] = item.SubItems[n].Text ?? "";
			return ar;
		}

		private void SetValues(int nRow, string[] ar)
		{
			ListViewItem item = Items[nRow];
			TRow row = Row(nRow);
			for (int n = 0; n < COLS; n++)
			{
				ListViewItem.ListViewSubItem sub = item.SubItems[n];
				// Assigns only on a difference, to avoid needless repaints.
				if (sub.Text != ar[n]) sub.Text = ar[n];
				// Colours each cell by comparing it with the baseline, so undoing a change back to
				// the original value also restores the normal colour.
				Color clr = (ar[n] == row.arOrig[n] ? ForeColor : EDITED_COLOR);
				if (sub.ForeColor != clr) sub.ForeColor = clr;
			}
		}

		/// <summary>
		/// Restores the previous m_bApplying value rather than clearing it, so it can be called
		/// inside Init or other code that has already set the flag. When the state is already
		/// right, nothing is set and no event is raised.
		/// </summary>
		private void SetChecked(int nRow, bool bChecked)
		{
			if (Items[nRow].Checked == bChecked) return;
			bool b = m_bApplying;
			m_bApplying = true;
			try { Items[nRow].Checked = bChecked; }
			finally { m_bApplying = b; }
		}

		private static bool Same(string[] ar1, string[] ar2)
		{
			for (int n = 0; n < COLS; n++) if (ar1[n] != ar2[n]) return false;
			return true;
		}

		private bool IsEdited(int nRow, string[] ar)
		{
			return !Same(ar, Row(nRow).arOrig);
		}
		#endregion

		#region Undo / Redo
		private void RaiseUndoRedoUpdated()
		{
			UndoRedoUpdated?.Invoke(this, EventArgs.Empty);
		}

		private void PushUndo(List<TRowChange> lst)
		{
			// An empty step, such as an AutoFill that filled nothing, is not stored and leaves the
			// redo stack untouched.
			if (lst.Count == 0) return;
			m_lstUndo.Add(lst);
			m_lstRedo.Clear();
			RaiseUndoRedoUpdated();
		}

		private void ApplyStep(List<TRowChange> lst, bool bUndo)
		{
			for (int n = 0; n < lst.Count; n++)
			{
				// Undo applies the changes last to first, so when a step holds the same row twice,
				// that row ends at the state it had before the first change.
				TRowChange ch = lst[bUndo ? lst.Count - 1 - n : n];
				SetValues(ch.nRow, bUndo ? ch.arOld : ch.arNew);
				SetChecked(ch.nRow, bUndo ? ch.bOldChecked : ch.bNewChecked);
			}
			if (lst.Count > 0)
			{
				// The row of the step's first change becomes selected and is scrolled into view.
				int nRow = lst[0].nRow;
				Items[nRow].Selected = true;
				Items[nRow].Focused = true;
				Items[nRow].EnsureVisible();
			}
		}

		public bool CanUndo() { return m_lstUndo.Count > 0; }
		public bool CanRedo() { return m_lstRedo.Count > 0; }

		public void Undo()
		{
			try
			{
				// Committing the open cell first may push a step of its own, and that step is then
				// the one undone.
				if (IsEditing()) EndEdit();
				if (!CanUndo()) return;
				List<TRowChange> lst = m_lstUndo[m_lstUndo.Count - 1];
				m_lstUndo.RemoveAt(m_lstUndo.Count - 1);
				ApplyStep(lst, true);
				m_lstRedo.Add(lst);
				RaiseUndoRedoUpdated();
			}
			catch (Exception ex) { Globals.Log.Error(dbgMODULENAME + ".Undo", ex); }
		}

		public void Redo()
		{
			try
			{
				if (IsEditing()) EndEdit();
				if (!CanRedo()) return;
				List<TRowChange> lst = m_lstRedo[m_lstRedo.Count - 1];
				m_lstRedo.RemoveAt(m_lstRedo.Count - 1);
				ApplyStep(lst, false);
				m_lstUndo.Add(lst);
				RaiseUndoRedoUpdated();
			}
			catch (Exception ex) { Globals.Log.Error(dbgMODULENAME + ".Redo", ex); }
		}
		#endregion

		#region Changes
		public bool HasAnyChanges()
		{
			return HasCheckedChanges() || HasEditedChanges();
		}

		public bool HasCheckedChanges()
		{
			for (int n = 0; n < Items.Count; n++)
				if (Items[n].Checked != Row(n).bOrigChecked) return true;
			return false;
		}

		public bool HasEditedChanges()
		{
			for (int n = 0; n < Items.Count; n++)
				if (IsEdited(n, GetValues(n)) || Row(n).jc.Dirty) return true;
			return false;
		}

		/// <summary>
		/// Writes the check marks into JunkContact.Marked4Delete. Edited rows are written into their
		/// JunkContact (Dirty = true) and returned when bSaveEdited; otherwise their edits are dropped.
		/// A row still dirty from a save that failed counts as edited, so it is saved again.
		/// The current state becomes the new unchanged state and the undo history is cleared.
		/// </summary>
		public List<JunkContact> ApplyChanges(bool bSaveEdited)
		{
			// Null when edits are dropped, so callers get a list only when saving.
			List<JunkContact> lst = (bSaveEdited ? new List<JunkContact>() : null);
			try
			{
				if (IsEditing()) EndEdit();
				for (int n = 0; n < Items.Count; n++)
				{
					TRow row = Row(n);
					string[] ar = GetValues(n);
					if (IsEdited(n, ar) || row.jc.Dirty)
					{
						if (bSaveEdited)
						{
							row.jc.FirstName = ar[0];
							row.jc.LastName = ar[1];
							row.jc.Email = ar[2];
							row.jc.Company = ar[3];
							row.jc.Phone = ar[4];
							row.jc.Dirty = true;
							// A saved, edited contact is kept: its row is unchecked, and so
							// Marked4Delete below becomes false.
							SetChecked(n, false);
							lst.Add(row.jc);
							// The edited values become the baseline, so the SetValues below drops
							// the blue colour. Without saving, that same call reverts the cells to
							// the old baseline.
							row.arOrig = ar;
						}
						SetValues(n, row.arOrig);
					}
					row.jc.Marked4Delete = Items[n].Checked;
					row.bOrigChecked = Items[n].Checked;
				}
				// The history no longer fits the new baselines and check states, so it is cleared.
				m_lstUndo.Clear();
				m_lstRedo.Clear();
				RaiseUndoRedoUpdated();
			}
			catch (Exception ex) { Globals.Log.Error(dbgMODULENAME + ".ApplyChanges", ex); }
			return lst;
		}

		/// <summary>
		/// A user check of an edited row asks first (its edits are lost); the change is one undo step.
		/// A double click on a cell changes no check.
		/// </summary>
		protected override void OnItemCheck(ItemCheckEventArgs ice)
		{
			base.OnItemCheck(ice);
			m_nRevertRow = -1;
			// Programmatic checks set m_bApplying. Equal values mean the event changes nothing,
			// for example after a revert.
			if (m_bApplying || ice.NewValue == ice.CurrentValue) return;
			try
			{
				// Commits an open cell first, so ar below holds the typed text.
				if (IsEditing()) EndEdit();
				int nRow = ice.Index;
				string[] ar = GetValues(nRow);
				bool bNew = (ice.NewValue == CheckState.Checked);
				string[] arNew = ar;
				// Two cases are stopped here. A double click on a cell toggles the check, which is
				// undone without asking. Checking an edited row shows the warning, and Yes
				// discards the row's edits by restoring its baseline values.
				if (m_bDoubleClick || (bNew && IsEdited(nRow, ar)))
				{
					bool bYes = (!m_bDoubleClick && CForms.ShowDeleteJunkWarning(false) == DialogResult.Yes);
					Focus();		// back from the dialog: F2 and a click on the selected row need the focus
					if (!bYes)
					{
						// Cancels the change. m_nRevertRow lets OnItemChecked flip the check back
						// where the runtime applies it anyway.
						ice.NewValue = ice.CurrentValue;
						m_nRevertRow = nRow;
						return;
					}
					arNew = (string[])Row(nRow).arOrig.Clone();
					SetValues(nRow, arNew);
				}
				// bOldChecked is !bNew because NewValue differs from CurrentValue and the list has
				// only checked and unchecked rows. Restored values and the check change make a
				// single undo step.
				PushUndo(new List<TRowChange>() { new TRowChange() { nRow = nRow, arOld = ar, arNew = arNew, bOldChecked = !bNew, bNewChecked = bNew } });
			}
			catch (Exception ex) { Globals.Log.Error(dbgMODULENAME + ".OnItemCheck", ex); }
		}

		protected override void OnItemChecked(ItemCheckedEventArgs e)
		{
			base.OnItemChecked(e);
			if (e.Item.Index != m_nRevertRow) return;
			m_nRevertRow = -1;
			// SetChecked sets m_bApplying, so this flip back does not come through OnItemCheck as
			// a new user change.
			SetChecked(e.Item.Index, !e.Item.Checked);
		}
		#endregion

		#region Auto fill
		/// <summary>
		/// Chooses the base whose StoreID matches the contact's store, or else the current base
		/// (bases.db). Returns null when there is no wizard data or an error occurs.
		/// </summary>
		private ContactBase GetBase(JunkContact jc)
		{
			try
			{
				if (Wizard.fp == null) return null;
				ContactBases bases = Wizard.fp.Bases;
				if (bases == null) return null;
				for (int n = 0; n < bases.Count; n++)
				{
					ContactBase db = bases.Item(n);
					if (db != null && db.StoreID == jc.StoreID) return db;
				}
				return bases.db;
			}
			catch (Exception ex) { Globals.Log.Error(dbgMODULENAME + ".GetBase", ex); }
			return null;
		}

		private static bool Empty(string s) { return string.IsNullOrEmpty(s) || s.Trim().Length == 0; }

		/// <summary>
		/// Fills the empty values of ar that the contact base finds unambiguously for the filled ones.
		/// arFilled (optional) marks the values set here. Returns true if anything was filled.
		/// </summary>
		private bool AutoFillValues(JunkContact jc, string[] ar, bool[] arFilled)
		{
			ContactBase db = GetBase(jc);
			// Nothing is filled from an empty base or for an all-empty row, because the row then
			// has no value to match on.
			if (db == null || db.IsEmpty()) return false;
			bool bAny = false;
			for (int n = 0; n < COLS; n++) if (!Empty(ar[n])) bAny = true;
			if (!bAny) return false;
			string[] arF = new string[COLS];
			for (int n = 0; n < COLS; n++) arF[n] = (Empty(ar[n]) ? "" : ar[n].Trim());
			bool[] arOk = new bool[COLS];
			// Find gets trimmed copies by ref, so it may rewrite them without touching ar. Only
			// cells that were empty in ar, that Find flagged in arOk and that got a non-empty
			// value are copied. For example, with ar = {"Ann","","","",""}, arOk[2] true and
			// arF[2] set, only the e-mail cell is filled.
			int nFound = db.Find(ref arF[0], ref arF[1], ref arF[2], ref arF[3], ref arF[4], out arOk[0], out arOk[1], out arOk[2], out arOk[3], out arOk[4]);
			if (nFound == 0) return false;
			bool bFilled = false;
			for (int n = 0; n < COLS; n++)
			{
				if (arOk[n] && Empty(ar[n]) && !Empty(arF[n]))
				{
					ar[n] = arF[n];
					if (arFilled != null) arFilled[n] = true;
					bFilled = true;
				}
			}
			return bFilled;
		}

		/// <summary>Fills the missing fields of every row from the contact bases (one undo step).</summary>
		public void AutoFill()
		{
			try
			{
				if (ReadOnly) return;
				if (IsEditing()) EndEdit();
				List<TRowChange> lst = new List<TRowChange>();
				Cursor = Cursors.WaitCursor;
				for (int n = 0; n < Items.Count; n++)
				{
					string[] ar = GetValues(n);
					string[] arNew = (string[])ar.Clone();
					if (!AutoFillValues(Row(n).jc, arNew, null)) continue;
					bool bChecked = Items[n].Checked;
					// A row that now differs from its baseline is unchecked, matching the rule for
					// hand edits. A row that still matches keeps its check.
					bool bNewChecked = (IsEdited(n, arNew) ? false : bChecked);
					SetValues(n, arNew);
					SetChecked(n, bNewChecked);
					lst.Add(new TRowChange() { nRow = n, arOld = ar, arNew = arNew, bOldChecked = bChecked, bNewChecked = bNewChecked });
				}
				PushUndo(lst);
			}
			catch (Exception ex) { Globals.Log.Error(dbgMODULENAME + ".AutoFill", ex); }
			finally { Cursor = Cursors.Default; }
		}

		/// <summary>Debug text: the values the current cell is restricted by and its suggestion count.</summary>
		public string dbgFilter()
		{
			try
			{
				int nRow = (m_nEditRow >= 0 ? m_nEditRow : (FocusedItem != null ? FocusedItem.Index : -1));
				if (nRow < 0) return "";
				string[] ar = GetValues(nRow);
				// Uses the editor's text, which is not committed yet, so the output reflects what
				// is being typed.
				if (m_nEditRow >= 0) ar[m_nEditCol] = m_edit.Text;
				ContactBase db = GetBase(Row(nRow).jc);
				string s = "Row " + nRow + ", column " + (m_nEditCol >= 0 ? Columns[m_nEditCol].Text : "-") +
					"\nFirst='" + ar[0] + "' Last='" + ar[1] + "' Email='" + ar[2] + "' Company='" + ar[3] + "' Phone='" + ar[4] + "'";
				if (db == null) return s + "\nBase: <none>";
				s += "\nBase: " + db.StoreID + (db.IsEmpty() ? " (empty)" : "");
				if (m_nEditCol >= 0) s += "\nSuggestions: " + GetSuggestions(db, ar, m_nEditCol).Count;
				return s;
			}
			catch (Exception ex) { Globals.Log.Error(dbgMODULENAME + ".dbgFilter", ex); return ex.Message; }
		}

		/// <summary>Values for column nCol of the contacts matching the other values of the row.</summary>
		private AutoCompleteStringCollection GetSuggestions(ContactBase db, string[] ar, int nCol)
		{
			// Each column's suggestions are filtered by the other four values, passed in column
			// order with the requested column left out.
			switch (nCol)
			{
				case 0: return db.FirstNames(ar[1], ar[2], ar[3], ar[4]);
				case 1: return db.LastNames(ar[0], ar[2], ar[3], ar[4]);
				case 2: return db.Emails(ar[0], ar[1], ar[3], ar[4]);
				case 3: return db.Companies(ar[0], ar[1], ar[2], ar[4]);
				default: return db.Phones(ar[0], ar[1], ar[2], ar[3]);
			}
		}
		#endregion

		#region In-place editing
		/// <summary>The cell editor; it handles Enter, Escape and Tab itself (before the dialog does).</summary>
		private class EditBox : TextBox
		{
			/// <summary>
			/// Owner2 is set by BeginEdit when the box is created; the keys route back to the
			/// list's EndEdit and EditNext.
			/// </summary>
			public CtlEditJunks Owner2;
			protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
			{
				switch (keyData)
				{
					case Keys.Enter: Owner2.EndEdit(true); return true;
					case Keys.Escape: Owner2.EndEdit(false); return true;
					case Keys.Tab: Owner2.EditNext(1); return true;
					case Keys.Tab | Keys.Shift: Owner2.EditNext(-1); return true;
				}
				return base.ProcessCmdKey(ref msg, keyData);
			}
		}

		public bool IsEditing()
		{
			return (m_edit != null && m_nEditRow >= 0);
		}

		/// <summary>Commits the cell being edited.</summary>
		public void EndEdit()
		{
			EndEdit(true);
		}

		private Rectangle CellRect(int nRow, int nCol)
		{
			// The cell's x is the item's left edge plus the widths of the columns before it. In
			// column 0 the area up to the label, such as the check box, is cut off. For example,
			// with the label 20 px in and column 0 100 px wide, the cell starts 20 px later and is
			// 80 px wide.
			Rectangle rcItem = GetItemRect(nRow);
			int x = rcItem.Left;
			for (int n = 0; n < nCol; n++) x += Columns[n].Width;
			int w = Columns[nCol].Width;
			if (nCol == 0)
			{
				int dx = GetItemRect(nRow, ItemBoundsPortion.Label).Left - rcItem.Left;
				if (dx > 0 && dx < w) { x += dx; w -= dx; }
			}
			return new Rectangle(x, rcItem.Top, w, rcItem.Height);
		}

		private int ColumnAt(int nRow, int x)
		{
			Rectangle rcItem = GetItemRect(nRow);
			int xCol = rcItem.Left;
			for (int n = 0; n < COLS; n++)
			{
				if (x >= xCol && x < xCol + Columns[n].Width) return n;
				xCol += Columns[n].Width;
			}
			// -1 for a point right of the last column.
			return -1;
		}

		private void BeginEdit(int nRow, int nCol)
		{
			if (ReadOnly || nRow < 0 || nRow >= Items.Count || nCol < 0 || nCol >= COLS) return;
			try
			{
				// An open edit is committed first, which may push its own undo step.
				if (IsEditing()) EndEdit(true);
				if (m_edit == null)
				{
					m_edit = new EditBox();
					m_edit.Owner2 = this;
					m_edit.BorderStyle = BorderStyle.FixedSingle;
					m_edit.AutoSize = false;
					m_edit.Visible = false;
					m_edit.Leave += m_edit_Leave;
					m_edit.TextChanged += m_edit_TextChanged;
				}
				// The editor lies over the list in the list's parent: Mono draws its list items
				// above any child control of the ListView.
				Control host = Parent ?? this;
				// Added to the host only once; later edits reuse the same box.
				if (m_edit.Parent != host) host.Controls.Add(m_edit);
				Items[nRow].Selected = true;
				Items[nRow].Focused = true;
				Items[nRow].EnsureVisible();
				// The snapshot must exist before SetAutoComplete, which filters suggestions by
				// these values.
				m_arEditSnap = GetValues(nRow);
				m_bEditSnapChecked = Items[nRow].Checked;
				m_arAutoFilled = new bool[COLS];
				m_nEditRow = -1;		// no TextChanged handling while the text is set
				m_edit.Font = Font;
				m_edit.Text = m_arEditSnap[nCol];
				SetAutoComplete(nRow, nCol);
				m_nEditRow = nRow;
				m_nEditCol = nCol;
				// Clipped to the visible client area, then turned from list coordinates into host
				// coordinates through screen coordinates when the box lives in the parent.
				Rectangle rc = Rectangle.Intersect(CellRect(nRow, nCol), ClientRectangle);
				m_edit.Bounds = (host == this ? rc : host.RectangleToClient(RectangleToScreen(rc)));
				m_edit.Visible = true;
				m_edit.BringToFront();
				m_edit.Focus();
				m_edit.SelectAll();
			}
			catch (Exception ex) { m_nEditRow = m_nEditCol = -1; Globals.Log.Error(dbgMODULENAME + ".BeginEdit", ex); }
		}

		private void SetAutoComplete(int nRow, int nCol)
		{
			try
			{
				ContactBase db = GetBase(Row(nRow).jc);
				if (db == null || db.IsEmpty())
				{
					m_edit.AutoCompleteMode = AutoCompleteMode.None;
					return;
				}
				AutoCompleteStringCollection coll = GetSuggestions(db, m_arEditSnap, nCol);
				// When the row's other values match nothing, suggestions are fetched again with
				// every other value null.
				if (coll.Count == 0) coll = GetSuggestions(db, new string[COLS], nCol);
				m_edit.AutoCompleteCustomSource = coll;
				m_edit.AutoCompleteSource = AutoCompleteSource.CustomSource;
				m_edit.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
			}
			catch (Exception ex) { Globals.Log.Error(dbgMODULENAME + ".SetAutoComplete", ex); }
		}

		/// <summary>
		/// Ends the edit. A committed change (with the auto fill the mode asks for) is one undo step
		/// and unchecks the row when it now differs from the contact; a cancel restores the row.
		/// </summary>
		private void EndEdit(bool bCommit)
		{
			if (!IsEditing() || m_bEnding) return;
			m_bEnding = true;
			try
			{
				int nRow = m_nEditRow, nCol = m_nEditCol;
				// Cleared at once, so IsEditing is false for the rest of the method: TextChanged
				// handling stops and nested calls return.
				m_nEditRow = m_nEditCol = -1;
				if (bCommit)
				{
					string[] ar = GetValues(nRow);
					ar[nCol] = m_edit.Text.Trim();
					bool bCellChanged = (ar[nCol] != m_arEditSnap[nCol]);
					// OnChange mode is not filled here; its cells were already filled while
					// typing.
					if (AutoFillRowMode == EAutoFillRowMode.OnLeaveCell || (AutoFillRowMode == EAutoFillRowMode.OnChangeCommitted && bCellChanged))
						AutoFillValues(Row(nRow).jc, ar, null);
					SetValues(nRow, ar);
					// Only a real change makes a step, so committing unchanged text adds nothing
					// to the history.
					if (!Same(ar, m_arEditSnap))
					{
						// An edit that brings the row back to its baseline restores the check
						// state it had when the edit began; any other difference unchecks the row.
						bool bNewChecked = (IsEdited(nRow, ar) ? false : m_bEditSnapChecked);
						SetChecked(nRow, bNewChecked);
						PushUndo(new List<TRowChange>() { new TRowChange() { nRow = nRow, arOld = m_arEditSnap, arNew = ar, bOldChecked = m_bEditSnapChecked, bNewChecked = bNewChecked } });
					}
				}
				else SetValues(nRow, m_arEditSnap);
				// The focus returns to the list only if the editor held it, so a click elsewhere
				// keeps its focus.
				bool bFocus = m_edit.Focused;
				m_edit.Visible = false;
				if (bFocus) Focus();
			}
			catch (Exception ex) { Globals.Log.Error(dbgMODULENAME + ".EndEdit", ex); }
			finally { m_bEnding = false; }
		}

		/// <summary>Commits and edits the next (nDir 1) or previous (-1) cell, wrapping to the next row.</summary>
		private void EditNext(int nDir)
		{
			// The target cell is computed before EndEdit, which clears m_nEditRow. Tab in column 4
			// gives column 5, which wraps to column 0 of the next row. Moving past the first or
			// last row ends without a new edit.
			int nRow = m_nEditRow, nCol = m_nEditCol + nDir;
			EndEdit(true);
			if (nCol >= COLS) { nCol = 0; nRow++; }
			if (nCol < 0) { nCol = COLS - 1; nRow--; }
			if (nRow >= 0 && nRow < Items.Count) BeginEdit(nRow, nCol);
		}

		private void m_edit_Leave(object sender, EventArgs e)
		{
			EndEdit(true);
		}

		/// <summary>OnChange mode: the other empty cells of the row follow the text while typing.</summary>
		private void m_edit_TextChanged(object sender, EventArgs e)
		{
			if (!IsEditing() || AutoFillRowMode != EAutoFillRowMode.OnChange) return;
			try
			{
				string[] ar = GetValues(m_nEditRow);
				for (int n = 0; n < COLS; n++)
					if (m_arAutoFilled[n]) { ar[n] = m_arEditSnap[n]; m_arAutoFilled[n] = false; }
				ar[m_nEditCol] = m_edit.Text.Trim();
				AutoFillValues(Row(m_nEditRow).jc, ar, m_arAutoFilled);
				// The list cell under the editor keeps its snapshot value; EndEdit reads the
				// committed text from the editor.
				ar[m_nEditCol] = m_arEditSnap[m_nEditCol];
				m_arAutoFilled[m_nEditCol] = false;
				SetValues(m_nEditRow, ar);
			}
			catch (Exception ex) { Globals.Log.Error(dbgMODULENAME + ".m_edit_TextChanged", ex); }
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			ListViewItem item = GetItemAt(e.X, e.Y);
			m_bWasSelected = (item != null && item.Selected && Focused);
			int nRow, nCol;
			// Set on the second press of a double click, so that the check toggle the ListView
			// makes is cancelled in OnItemCheck; OnMouseUp clears it.
			m_bDoubleClick = (e.Clicks > 1 && e.Button == MouseButtons.Left && !ReadOnly && CellAt(e.Location, out nRow, out nCol));
			base.OnMouseDown(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			m_bDoubleClick = false;
			base.OnMouseUp(e);
		}

		protected override void OnMouseClick(MouseEventArgs e)
		{
			base.OnMouseClick(e);
			if (e.Button != MouseButtons.Left || !m_bWasSelected) return;
			EditAt(e.Location);
		}

		protected override void OnMouseDoubleClick(MouseEventArgs e)
		{
			base.OnMouseDoubleClick(e);
			if (e.Button == MouseButtons.Left) EditAt(e.Location);
		}

		private bool CellAt(Point pt, out int nRow, out int nCol)
		{
			ListViewItem item = GetItemAt(pt.X, pt.Y);
			nRow = (item == null ? -1 : item.Index);
			nCol = (item == null ? -1 : ColumnAt(nRow, pt.X));
			return (nCol >= 0 && CellRect(nRow, nCol).Contains(pt));		// not e.g. the check box
		}

		private void EditAt(Point pt)
		{
			int nRow, nCol;
			if (CellAt(pt, out nRow, out nCol)) BeginEdit(nRow, nCol);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (e.KeyCode == Keys.F2 && e.Modifiers == Keys.None && FocusedItem != null)
			{
				// F2 always starts in column 0 of the focused row.
				BeginEdit(FocusedItem.Index, 0);
				e.Handled = true;
			}
			base.OnKeyDown(e);
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			// The editor lies in the parent and does not follow scrolling, resizing or moving of
			// the list, so any open edit is committed first.
			if (IsEditing()) EndEdit(true);
			base.OnMouseWheel(e);
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			if (IsEditing()) EndEdit(true);
			base.OnSizeChanged(e);
		}

		protected override void OnLocationChanged(EventArgs e)
		{
			if (IsEditing()) EndEdit(true);
			base.OnLocationChanged(e);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && m_edit != null)
			{
				m_edit.Dispose();
				m_edit = null;
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Columns
		/// <summary>Stores the column widths; OnResize keeps their proportions.</summary>
		public void SaveColumnsWidths()
		{
			TakeColumnsWidths();
			// Stored as comma-separated weights, for example "20,20,25,20,15".
			try { Globals.Options.FormEditJunksColumns = string.Join(",", Array.ConvertAll(s_arWeights, n => n.ToString())); }
			catch (Exception ex) { Globals.Log.Error(dbgMODULENAME + ".SaveColumnsWidths", ex); }
		}

		private void TakeColumnsWidths()
		{
			if (Columns.Count < COLS) return;
			int[] ar = new int[COLS];
			// Widths under 10 px are stored as 10, which also keeps LoadColumnsWidths from
			// rejecting them.
			for (int n = 0; n < COLS; n++) ar[n] = Math.Max(Columns[n].Width, 10);
			s_arWeights = ar;
		}

		/// <summary>Column proportions saved by SaveColumnsWidths (the defaults if none or invalid).</summary>
		private static void LoadColumnsWidths()
		{
			try
			{
				string[] arS = (Globals.Options.FormEditJunksColumns ?? "").Split(',');
				if (arS.Length != COLS) return;
				int[] ar = new int[COLS];
				for (int n = 0; n < COLS; n++)
					if (!int.TryParse(arS[n], out ar[n]) || ar[n] < 10) return;
				s_arWeights = ar;
			}
			catch (Exception ex) { Globals.Log.Error(dbgMODULENAME + ".LoadColumnsWidths", ex); }
		}

		public void OnResize()
		{
			OnResize(Width);
		}

		/// <summary>Sizes the columns in their proportions to fill a list nWidth pixels wide.</summary>
		public void OnResize(int nWidth)
		{
			if (IsEditing()) EndEdit(true);
			// The border, a vertical scroll bar width and 2 px are taken off. Below 100 px (20 per
			// column) the widths are left unchanged.
			int nAvail = nWidth - (Width - ClientSize.Width) - SystemInformation.VerticalScrollBarWidth - 2;
			if (nAvail < COLS * 20 || Columns.Count < COLS) return;
			int nSum = 0;
			foreach (int w in s_arWeights) nSum += w;
			m_bSizingColumns = true;
			try
			{
				int nUsed = 0;
				for (int n = 0; n < COLS; n++)
				{
					// The last column gets the remainder, which absorbs rounding. With 500 px and
					// the default weights (sum 100): 100, 100, 125, 100, then 500 − 425 = 75.
					int w = (n == COLS - 1 ? nAvail - nUsed : nAvail * s_arWeights[n] / nSum);
					if (Columns[n].Width != w) Columns[n].Width = w;
					nUsed += w;
				}
			}
			finally { m_bSizingColumns = false; }
		}

		protected override void OnColumnWidthChanged(ColumnWidthChangedEventArgs e)
		{
			base.OnColumnWidthChanged(e);
			// Widths set by OnResize itself are not taken as user choices.
			if (m_bSizingColumns) return;
			if (IsEditing()) EndEdit(true);
			// A column dragged by the user updates the shared weights, so later resizes keep the
			// new proportions.
			if (Items.Count > 0) TakeColumnsWidths();
		}
		#endregion
	}
}
