/*
 * Runs the merge-similar-contacts step. It shows one group of similar contacts in lbContacts and a
 * live merged preview in ctlPreview. Merge and Skip run their work inside a modal
 * FormCustomProgress, and then either load the next group or hand off to the wizard finish step.
 * Several fields are shared: m_lstContacts holds the current group, m_progress holds the dialog
 * (built in FindNextGroup_Init and dropped in FindNextGroup_Done), and m_bError and m_bClosing
 * stop the loops. A merge chains the next search into the same dialog, and Progress_nMode then
 * tells MergeGroup which path ran.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Redemption;
using JaldaRel.Licensing.Wrapper;
using Microsoft.Win32;

using Wizard = DuplicateRemover.Globals.fWizard;

namespace DuplicateRemover 
{
    internal partial class FormMergeSimilars : CtlWizardBase
    {
        private const string dbgMODULENAME = "FormMergeSimilars";

		#region Visual Components Fields
		/// <summary>
		/// True until a close is confirmed or a silent Close runs; after that, OnWizardClosing no
		/// longer asks.
		/// </summary>
		private bool m_bClosingMsgbox = true;

		#endregion


		#region Visual Components Enum

		#endregion


		#region Visual Components Events
		private Size m_szPanel1Last;
		/// <summary>
		/// The last size is cached so repeated events with an unchanged size do no layout. With
		/// panel width 424 and label lefts of 13 and 3, nWidth is 424 - 13 - 3 - 3 = 405; the list
		/// fills down to 13 pixels above the bottom.
		/// </summary>
		private void panSplit_Panel1_SizeChanged(object sender, EventArgs e)
		{
			Size szPanel1 = new Size(panSplit.Panel1.Width, panSplit.Height);
			if (m_szPanel1Last != szPanel1)
			{
				Globals.Log.Info3(dbgMODULENAME + ".panSplit_Panel1_SizeChanged", "->" + szPanel1.ToString());
				int nWidth = szPanel1.Width - lblOriginal.Left - 3 - lblPreview.Left;
                lblOriginal.AutoEllipsis = false;
				lblOriginal.Width = nWidth;
                lblOriginal.AutoEllipsis = true;
				lbContacts.Size = new Size(nWidth, szPanel1.Height - lbContacts.Top - 13);
				lbContacts.Invalidate();
				m_szPanel1Last = szPanel1;
			}
		}

		private Size m_szPanel2Last;
		/// <summary>
		/// Width comes from CalcPreviewWidth, and the help icon is right-aligned to that width.
		/// </summary>
		private void panSplit_Panel2_SizeChanged(object sender, EventArgs e)
		{
			Size szPanel2 = new Size(panSplit.Panel2.Width, panSplit.Height);
			if (m_szPanel2Last != szPanel2)
			{
				Globals.Log.Info3(dbgMODULENAME + ".panSplit_Panel2_SizeChanged", "->" + szPanel2.ToString());
				int nWidth = CalcPreviewWidth(szPanel2.Width);
				btnHelp2.Left = nWidth - btnHelp2.Width;
                lblPreview.AutoEllipsis = false;
				lblPreview.Width = nWidth;
                lblPreview.AutoEllipsis = true;
				ctlPreview.Size = new Size(nWidth, szPanel2.Height - ctlPreview.Top - 13);
				m_szPanel2Last = szPanel2;
			}
		}

		/// <summary>
		/// Subtracts the preview label's left offset and a 13-pixel right margin: 360 - 3 - 13 =
		/// 344. With 1000, the constructor gets the total margin Left + 13.
		/// </summary>
		private int CalcPreviewWidth(int Panel2Width)
		{
			return Panel2Width - lblPreview.Left - 13;
		}

		private void cboOrignal_Resize(object sender, EventArgs e)
		{
		}

		#endregion


		#region Visual Components Methods
		protected override Control GetFirstRightControl(bool bVisible)
		{
			Control ctlFirst = base.GetFirstRightControl(bVisible);
			// btnMerge is null until InitializeComponent has run; until then the base result is
			// returned unchanged.
			return (btnMerge != null ? GetFirstControl(bVisible, btnMerge, ctlFirst) : ctlFirst);
		}

		public override void UpdateLayout()
		{
			base.UpdateLayout();
			if (btnMerge == null) return;

			// Merge sits left of Skip; in one-group mode Skip is hidden, so Merge moves next to
			// Cancel, with both buttons' margins between them.
			bool bMergeMore = !OneGroupMode;
			if (bMergeMore)
			{
				btnMerge.Location = new Point(btnSkip.Left - btnSkip.Margin.Left - btnMerge.Margin.Right - btnMerge.Width, btnSkip.Top);
			}
			else
			{
				ButtonBase btn = GetWizardButton(EWizardButton.wbCancel);
				btnMerge.Location = new Point(btn.Left - btn.Margin.Left - btnMerge.Margin.Right - btnMerge.Width, btn.Top);
			}
		}

		#endregion


		#region Wizard Events
		protected override void OnWizardButtonClick(EWizardButton nBtn)
		{
			try
			{
				switch (nBtn)
				{
					// Close(false) keeps the confirmation box; the Next button serves as Skip.
					case EWizardButton.wbCancel: Close(false); break;
					case EWizardButton.wbDebug: mnuDebug_Show(); break;
					case EWizardButton.wbHelp: Globals.Lib.ShowContextHelp("Merge_Similar_contatcs_with_Duplicate_Remover.htm"); break;
					case EWizardButton.wbNext: SkipGroup(); break;
					case EWizardButton.wbActivate:
						Globals.Lib.Activate();
						// After activation the button stays visible only while GetRest is still
						// nonzero.
						GetWizardButton(EWizardButton.wbActivate).Visible = (Globals.Lib.GetRest() != 0);
						UpdateLayout();
						break;
				}
			}
			catch (Exception ex) { Globals.Log.Error(dbgMODULENAME + ".OnWizardButtonClick", ex, nBtn.ToString()); }
		}

		private void btnHelp2_Click(object sender, EventArgs e)
		{
			OnWizardButtonClick(EWizardButton.wbHelp);
		}

		private bool m_bClosing;
		protected override void OnWizardClosing(object sender, FormClosingEventArgs e)
		{
			// Set first so the auto loops stop; it is reset if the user answers No and the close
			// is cancelled.
			m_bClosing = true;
			if (m_bClosingMsgbox)
			{
				if (MessageBox.Show(this, lang["ProgressCancelText"],
					lang["ProgressCancelTitle"].Replace("{PN}", Globals.Lang["LID_PRODUCT_NAME"]),
					MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
				{
					e.Cancel = true;
					m_bClosing = false;
					return;
				}
				m_bClosingMsgbox = false;
				// m_bClosing is already true here, so Switch2WizardFinish does not call Close
				// again.
				if (Wizard.fp.eWizard == EWizard.FormWizard2) Switch2WizardFinish();
			}
			if (m_bClosing)
			{
				// The size and splitter are saved unless the size equals MaximumSize, and focus
				// goes back to the owner window if it is valid.
				if (Size != MaximumSize)
				{
					Globals.Options.FormMergeSimilarsSize = Size;
					Globals.Options.FormMergeSimilars_SplitterDistance = panSplit.SplitterDistance;
				}
				if (Wizard.fp.wndOwner_IsValid()) WinApi.SetActiveWindow(Wizard.fp.wndOwner.Handle);
			}
		}

		/// <summary>
		/// Calls on this type without an argument close silently, with no confirmation box.
		/// </summary>
		public void Close()
		{
			Close(true);
		}

		public void Close(bool bSilent)
		{
			if (bSilent) m_bClosingMsgbox = false;
			base.Close();
		}

		private void FormMergeSimilars_FormClosed(object sender, FormClosedEventArgs e)
		{
			// Posts the statistics, ends the search and merge sessions, and finishes the wizard
			// unless the finish step has taken over.
			Wizard.Tools.PostSimilarStats();
			Wizard.SC.SearchDone();
			Wizard.SC.KillDone();
			if (m_bDoneWizardOnClose) Wizard._RunWizard_Done();
		}

		private void cboOrignal_SelectedIndexChanged(object sender, EventArgs e)
		{
		}

		private void cboOrignal_DrawItem(object sender, DrawItemEventArgs e)
		{
		}
		#endregion


		#region Main Events
		private void lbContacts_ContactSelectionChanged(object sender, EventArgs e)
		{
			btnMerge_RefreshEnabled();
			ctlPreview_Refresh();
		}

		/// <summary>
		/// Read after each list selection change for the merge-button state and the preview.
		/// </summary>
		private PreviewContactList m_lstContacts;
		private void lbContacts_ContactRightClick(object sender, EventArgs e)
		{
			// Opening on right click is a debug option and needs a hot item under the cursor.
			if (!m_bOpenContactByRightClick || (lbContacts.HotItem == null)) return;
			OpenContact(lbContacts.HotItem.EntryID, lbContacts.HotItem.StoreID);
		}

		private void OpenContact(string sEntryID, string sStoreID)
		{
			RDOContactItem oContact = null;
			try
			{
				oContact = (RDOContactItem)Wizard.fp.RdoSession.GetMessageFromID(sEntryID, sStoreID, Missing.Value);
				// The form is disabled while the contact window is open. Deactivate or the end of
				// this method enables it again, and one specific COM error code is not logged.
				Wizard.SC.RemoveFromCache(sEntryID);
				Enabled = false;
				m_bEnableOnDeactivate = true;
				oContact.Display(true, Handle);
			}
			catch (Exception ex)
			{
				System.Runtime.InteropServices.COMException ex2 = (ex as System.Runtime.InteropServices.COMException);
				if (ex2 == null || ex2.ErrorCode != -2147221229) Globals.Log.Error(dbgMODULENAME + ".OpenContact", ex);
			}
			// Runs after both success and failure, so the COM object is always released.
			Globals.ReleaseCOM(oContact, true);
			if (!Enabled) Enabled = true;
		}

		private void FormMergeSimilars_Deactivate(object sender, EventArgs e)
		{
			if (m_bEnableOnDeactivate)
			{
				m_bEnableOnDeactivate = false;
				if (!Enabled) Enabled = true;
			}
		}

		private void ctlPreview_Refresh()
		{
			try
			{
				// GetMergeOrderList puts the original first, which the assert checks. A clone of
				// it absorbs each other contact, so three contacts give two merge calls.
				PreviewContactList lstMerged = m_lstContacts.GetMergeOrderList();
				PreviewContact oPreview = lstMerged[0].Clone();
				TSimilarContactsMergeOptions oOptions = new TSimilarContactsMergeOptions();
				Globals.Log.Assert(lstMerged.OriginalIndex == 0, dbgMODULENAME + ".ctlPreview_Refresh", "Original != null");
				for (int ndx = 1; ndx < lstMerged.Count; ndx++)
				{
					EMergeItemsResult nResult = MergeDR.MergeSimilarsPreview(oPreview, lstMerged[ndx], oOptions);
					// mirNone counts as success along with mirOK.
					if (nResult != EMergeItemsResult.mirOK && nResult != EMergeItemsResult.mirNone) Globals.Log.Error(dbgMODULENAME + ".ctlPreview_Refresh", 0, "MergeContactsPreview return " + nResult.ToString());
				}
				// The similarity reason is cleared so the preview shows only merged data.
				oPreview.SimilarReasonLog = "";
				oPreview.SimilarReasonFields = "";
				ctlPreview.PreviewContact = oPreview;
			}
			catch (Exception ex)
			{
				Globals.Log.Error(dbgMODULENAME + ".ctlPreview_Refresh", ex);
				// On any failure the preview is emptied instead of showing partial data.
				ctlPreview.PreviewContact = null;
			}
		}

		#endregion


		#region Main Methods
		private void btnMerge_RefreshEnabled()
		{
			// Needs an original (-1 means none) and at least two selected contacts; three selected
			// with no original keeps Merge disabled.
			btnMerge.Enabled = (m_lstContacts.OriginalIndex != -1 && m_lstContacts.CountSel >= 2);
		}

		#endregion


		#region Wizard Fields
		/// <summary>
		/// Rectangle of the previous wizard window; Load centers on it, or on the parent when it is
		/// null.
		/// </summary>
		private Rectangle? m_prcWizard = null;

		#endregion


		#region Wizard Methods
		private void FormMergeSimilars_Load(object sender, EventArgs e)
		{
			WinApi.SetWindowIcon(Handle, Globals.Options.MainIcon(32, 32, true).Handle, true);
			UpdateLayout();
			if (m_prcWizard == null) CenterToParent();
			else WinApi.CenterOn(Handle, m_prcWizard.Value);
		}

		#endregion


		#region Wizard Enum


		#endregion


		#region Main
		private void btnMerge_Click(object sender, EventArgs e)
		{
			MergeGroup();
		}

		private ButtonBase btnSkip
		{
			get { return GetWizardButton(EWizardButton.wbNext); }
		}

		private bool OneGroupMode
		{
			// Single-group mode: Skip is hidden, and a merge ends with a message and closes.
			get { return (Wizard.fp.nMode == EWizardMode.SimilarContactsSel); }
		}

		private void InitGroup()
		{
			// The group found by the last search becomes the list's data.
			m_lstContacts = Wizard.fp.sc.oFoundSimilars;
			lbContacts.Init(m_lstContacts, lang);
			btnMerge_RefreshEnabled();
			ctlPreview_Refresh();
		}

		private void SkipGroup()
		{
			// Records that some similars were left unmerged, then searches on.
			Wizard.fp.sc.bSkippedSimilars = true;
			FindNextGroup();
		}

		private FormCustomProgress m_progress;
		private bool m_bError;
		private void MergeGroup()
		{
			// Same license gate as the auto-merge loop.
			if (Globals.Lib.GetRest() != 0 && !CForms.ShowBuyFullVersion(BuyOnlineUtmSource, BuyOnlineUtmMedium, false, false)) return;
			try
			{
				Wizard.fp.Progress_nMode = EProgressMode.epmProcessing;
				Wizard.fp.Progress_ProcessCur = 0;
				Wizard.fp.Progress_ProcessMax = 100;

				m_progress = new FormCustomProgress(this, -1);
				m_progress.Run += MergeGroup_OnRun;
				// The dialog runs MergeGroup_OnRun. m_progress is cleared afterwards because
				// FindNextGroup_Init reuses a non-null dialog.
				m_progress.ShowDialog(this);
				m_progress.Dispose();
				m_progress = null;

				// Searching mode means a next-group search already ran inside the dialog. Still
				// processing means none did: on error the form closes, on cancel it finishes or
				// closes, and in single-group mode a message is shown and the form closes.
				if (Wizard.fp.Progress_nMode == EProgressMode.epmSearching)
				{
					FindNextGroup_Done();
				}
				else
				{
					Globals.Log.Assert(Wizard.fp.Progress_nMode == EProgressMode.epmProcessing, dbgMODULENAME + ".MergeGroup", "468");
					if (m_bError) Close();
					else
						if (Wizard.fp.Progress_bCancelling)
						{
							if (Wizard.fp.eWizard == EWizard.FormWizard2) Switch2WizardFinish();
							else Close();
						}
						else
						{
							if (Wizard.fp.nMode == EWizardMode.SimilarContactsSel)
							{
								MessageBox.Show(lang["MsgOk"], Globals.Lang["LID_TITLE"], MessageBoxButtons.OK, MessageBoxIcon.Information);
								Close();
							}
							else
							{
								Globals.Log.Assert(false, dbgMODULENAME + ".MergeGroup", "480");
								Close();
							}
						}
				}
			}
			catch (Exception ex) { Globals.Log.Error(dbgMODULENAME + ".MergeGroup", ex); m_bError = true; m_progress = null; Close(); }
		}

		private void MergeGroup_OnRun(object sender, EventArgs e)
		{
			try
			{
				// Merges the group with m_progress. In multi-group mode, if not cancelled, it then
				// reinitializes the same dialog and searches, which switches Progress_nMode to
				// searching.
				Wizard.SC.Kill(m_progress);
				if ((!Wizard.fp.Progress_bCancelling) && (Wizard.fp.nMode == EWizardMode.SimilarContacts))
				{
					FindNextGroup_Init();
					if (!m_bError)
					{
						Application.DoEvents();
						FindNextGroup_OnRun(sender, e);
					}
				}
			}
			catch (Exception ex) { Globals.Log.Error(dbgMODULENAME + ".MergeGroup_OnRun", ex); m_bError = true; }
		}

		private bool FindNextGroup()
		{
			// Returns true only when a new group was loaded. m_progress may be null if Init
			// failed, hence the null-conditional dispose.
			bool bResult = false;
			try
			{
				FindNextGroup_Init();
				if (!m_bError) m_progress.ShowDialog(this);
				m_progress?.Dispose();
				bResult = FindNextGroup_Done();
			}
			catch (Exception ex) { Globals.Log.Error(dbgMODULENAME + ".FindNextGroup", ex); m_bError = true; m_progress = null; Close(); }
			return bResult;
		}

		private void FindNextGroup_Init()
		{
			Globals.Log.Assert(Wizard.fp.nMode == EWizardMode.SimilarContacts, dbgMODULENAME + ".FindNextGroup_Init", "571");
			try
			{
				Wizard.fp.Progress_nMode = EProgressMode.epmSearching;
				// Clears the previous group before searching. An open dialog is reset in place;
				// otherwise a new one is created and wired to the search.
				Wizard.fp.sc.oFoundSimilars.Clear();
				if (m_progress != null) ((IWizardProgress)m_progress).Progress_Init();
				else
				{
					m_progress = new FormCustomProgress(this, -1);
					m_progress.Run += FindNextGroup_OnRun;
				}
			}
			catch (Exception ex) { Globals.Log.Error(dbgMODULENAME + ".FindNextGroup_Init", ex); m_bError = true; }
		}

		private void FindNextGroup_OnRun(object sender, EventArgs e)
		{
			bool bResult = false;
			try
			{
				bResult = Wizard.SC.SearchNext(m_progress, m_bSkipSameGroups);
				// A false result that was not caused by cancelling is treated as an error, and
				// FindNextGroup_Done then closes the form.
				if (!bResult && !Wizard.fp.Progress_bCancelling) m_bError = true;
			}
			catch (Exception ex) { Globals.Log.Error(dbgMODULENAME + ".FindNextGroup_OnRun", ex); m_bError = true; }
		}

		private bool FindNextGroup_Done()
		{
			try
			{
				// Checks run in order: error closes; cancel finishes (second wizard) or closes;
				// two or more contacts load the group; fewer, for example one, go to the finish
				// step.
				m_progress = null;
				if (m_bError)
				{
					Close();
					return false;
				}
				if (Wizard.fp.Progress_bCancelling)
				{
					if (Wizard.fp.eWizard == EWizard.FormWizard2) Switch2WizardFinish();
					else Close();
					return false;
				}
				if (Wizard.fp.sc.oFoundSimilars.Count >= 2)
				{
					InitGroup();
					return true;
				}
				else
				{
					Switch2WizardFinish();
					return false;
				}
			}
			catch (Exception ex) { Globals.Log.Error(dbgMODULENAME + ".FindNextGroup_Done", ex); m_bError = true; m_progress = null; Close(); }
			return false;
		}

		private void Switch2WizardFinish()
		{
			// The current bounds are passed on so the next wizard form opens in the same place:
			// "finish" for FormWizard, "done" otherwise.
			Rectangle rcPrev = new Rectangle(Location, Size);
			m_bDoneWizardOnClose = false;
			if (!m_bClosing) Close();
			Wizard.fp.Progress_nMode = EProgressMode.epmDone;
			Globals.frmDummy.ShowFormWizard(Wizard.fp.eWizard, (Wizard.fp.eWizard == EWizard.FormWizard ? "finish" : "done"), new Stack<string>(), null, rcPrev, true);
		}

		#endregion


		#region Debug
		private void lbContacts_ContactRenderParams(object sender, ContactRenderParamsEventArgs e)
		{
			// The list draws with the preview's font and colors, so both panels look the same.
			e.bShowPropNames = m_bShowPropNames;
			e.clrFore = ctlPreview.ForeColor;
			e.clrForePhoneNote = ctlPreview.ForeColorPhoneNote;
			e.fnt = ctlPreview.Font;
			e.bShowSimilarReason = m_bShowTTReason;
		}

		private EBuyOnlineUtmSource BuyOnlineUtmSource
		{
			get
			{
				// Chosen by wizard kind; any other kind triggers an assert and falls back to the
				// similars-wizard value.
				switch (Wizard.fp.eWizard)
				{
					case EWizard.FormWizard: return EBuyOnlineUtmSource._similarswizard;
					case EWizard.FormWizard2: return EBuyOnlineUtmSource._3rdwizardstep;
					default:
						Globals.Log.Assert(false, dbgMODULENAME + ".BuyOnlineUtmSource", "Wizard.fp.eWizard");
						return EBuyOnlineUtmSource._similarswizard;
				}
			}
		}

		private EBuyOnlineUtmMedium BuyOnlineUtmMedium
		{
			get
			{
				switch (Wizard.fp.eWizard)
				{
					case EWizard.FormWizard: return EBuyOnlineUtmMedium._similarswizard_button;
					case EWizard.FormWizard2: return EBuyOnlineUtmMedium._3rdwizardstep_button;
					default:
						Globals.Log.Assert(false, dbgMODULENAME + ".BuyOnlineUtmMedium", "Wizard.fp.eWizard");
						return EBuyOnlineUtmMedium._similarswizard_button;
				}
			}
		}
		#endregion
    }
}
