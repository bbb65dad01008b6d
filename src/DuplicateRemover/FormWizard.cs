using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DuplicateRemover
{
	// =========================================================================

	class FormWizard : CtlWizardBase
	{
		/// <summary>
		/// Every parameter is optional; with none given the wizard opens on the welcome page with
		/// an empty history.
		/// </summary>
		public FormWizard(
			string sPageKey                   = "welcome",
			Stack<string> stkSavedHistory     = null,
			bool? pbShowInTaskbar             = null,
			Rectangle? prcWizard				= null,
			Rectangle? prcParent					= null
		) {
			// When not told otherwise, a modeless first page gets a taskbar button and a modal one
			// does not.
			bool bShowInTaskbar = pbShowInTaskbar ?? !FormWizard.IsPageModal(sPageKey);
			m_bSilentMode = Wizard.fp.bSilentMode;
			if (prcWizard != null)
				m_prcWizard = prcWizard;
			if (prcParent != null)
				m_prcParent = prcParent;

			// ShowInTaskbar can only be set before the window is shown
			this.MinimizeBox = bShowInTaskbar;
			this.ShowInTaskbar = bShowInTaskbar;

			// macComplete_2.7.1.0_Beta12_WhenFinishingWizard_TheCreateModalGroupsWindowDisplaysUglyBlackFrame
			if (bShowInTaskbar && !this.DesignMode && Environment.OSVersion.Version.Major >= 6)
				WinApi.SetWindowThemeAttribute(this.Handle, WinApi.WindowThemeNonClientAttributes.NoDrawCaption | WinApi.WindowThemeNonClientAttributes.NoDrawIcon, true);
			
			InitializeComponent();					// visual designer stuff

			// Silent mode starts minimized and invisible; OnPaint clears the flag and centers the
			// form on its first paint.
			if (m_bSilentMode)
			{
				m_bSilentMode = true;					// avoid changing current form's background color!
				this.WindowState = FormWindowState.Minimized;
				this.Visible = false;					// don't set Hide(), it doesn't really hide it.
			}

			this.Icon = Globals.Options.MainIcon(16, 16);
			this.FirstPageKey = sPageKey;
			this.m_stkHistory = stkSavedHistory ?? new Stack<string>();
			this.AddWizardPage(new CtlWizardPageWelcome(this, "welcome") { Name = "pageWelcome", BorderStyle = BorderStyle.None });
			this.AddWizardPage(new CtlWizardPageProgress(this, "progress") { Name = "pageProgress", BorderStyle = BorderStyle.None });
			this.AddWizardPage(new CtlWizardPageFinish(this, "finish") { Name = "pageFinish", BorderStyle = BorderStyle.None });
			// "actions" is left out: nothing navigates to it and nothing says what it does (see README).
			//this.AddWizardPage(new CtlWizardPageActions(this, "actions") { Name = "pageActions", BorderStyle = BorderStyle.None });
			this.AddWizardPage(new CtlWizard2PageFreeVersionProcess(this, "freeversionprocess") { Name = "pageFreeVersionProcess", BorderStyle = BorderStyle.None });
			this.AddWizardPage(new CtlWizardPageJunks(this, "junks") { Name = "pageJunks", BorderStyle = BorderStyle.None });
			this.GetWizardButton(EWizardButton.wbDebug).Visible = Globals.Options.DebugButton;
			// The activate button is visible only while GetRest() is nonzero.
			this.GetWizardButton(EWizardButton.wbActivate).Visible = (Globals.Lib.GetRest() == 0) ? false : true;

			Globals.Lang.LocalizeForm(this);
			// Pages are notified only after the whole form is localized, so they can adjust text
			// already translated.
			for (int i = 0; i < this.PageCount; i++)
				this[i].OnPageLocalized();
			UpdateTheme();
			
			if (!this.DesignMode)
				this.ResizeByPageSize(new Size(784, 472));

			ScaleWizard();
		}
		const string dbgMODULENAME = "FormWizard";

		//*********************************************************************
		//*** Private data

		private bool m_bSilentMode;
		/// <summary>
		/// Stays true for an ordinary close; page switches between windows clear it so the wizard
		/// is not reported done.
		/// </summary>
		private bool m_bCallWizardDone = true;
		private System.Nullable<Rectangle> m_prcWizard = null;
		private System.Nullable<Rectangle> m_prcParent = null;

		/// <summary>
		/// Required designer stuff
		/// </summary>
		private System.ComponentModel.IContainer components;

		//*********************************************************************
		//*** Overridables

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (m_bSilentMode)
			{
				m_bSilentMode = false;
				this.CenterToScreen();
			}
		}

		//*********************************************************************

		private void FormWizard_Load(object sender, EventArgs e)
		{
			if (m_bSilentMode)
				this.Hide();

			// update the icon only when shown, to avoid unnecessary disk access
			WinApi.SetWindowIcon(this.Handle, Globals.Options.MainIcon(32, 32).Handle, true);

			// when loaded, the form has not been made visible.
			// If displayed modal & !ShowInTaskbar & StartPosition=CenterParent, we get an error: "Cannot show as a dialog without a parent" 
			if (this.StartPosition == FormStartPosition.Manual)
			{
				//*** Custom Location

				if (m_prcWizard != null)
					Location = m_prcWizard.Value.Location;
				else
				if (m_prcParent != null)
					WinApi.CenterOn(this.Handle, m_prcParent.Value);
				else
					this.CenterToParent();
			}

			// The first page is shown on load, after positioning, so it appears in the final
			// window location.
			base.ShowNextPage(this.FirstPageKey, false);
		}

		//*********************************************************************

		private void FormWizard_FormClosed(object sender, FormClosedEventArgs e)
		{
			if (m_bCallWizardDone)
				Wizard._RunWizard_Done();
		}

		//*********************************************************************

		public void CloseWizard(bool bCallWizardDone)
		{
			m_bCallWizardDone = bCallWizardDone;
			Close();
		}

		//*********************************************************************

		public override void UpdateLayout()
		{
			base.UpdateLayout();
		}


		protected override void OnWizardButtonClick(EWizardButton nBtn)
		{
			base.OnWizardButtonClick(nBtn);
		}
		//*********************************************************************
		//*** The complicated stuff...

		public override bool IsFirstPageModal()
		{
			return IsPageModal(FirstPageKey);
		}

		//*********************************************************************

		public static bool IsPageModal(string keyPage)
		{
			switch (Wizard.fp.nModalMode)
			{
				case EWizardModalMode.wmmModal:				return true;
				case EWizardModalMode.wmmModeless:			return false;
				// In this mode only the finish page is modeless, which forces a window change when
				// moving to or from it.
				case EWizardModalMode.wmmModalExceptFinish:	return keyPage != "finish";
				default:
					{
						Globals.Log.Assert(false, dbgMODULENAME + ".IsPageModal", "0");
						return true;
					}
			}
		}

		//*********************************************************************

		// Return true, to signal the caller to stop processing, the current window is closed
		// IMPORTANT: don't call CloseWizard(false) here, without ensuring that Wizard._RunWizard_Done will be called.
		public override bool ShowNextPage(string keyNext, bool bResetHistory)
		{
			// A different window is needed only when entering or leaving "finish" in
			// ModalExceptFinish mode; every other case stays in this window.
			string sCurrentKey = (CurrentPage != null) ? CurrentPage.Key : "";

			// currently modeless, don't really care whether we are going to show modeless or modal pages
			if (sCurrentKey.Length == 0 || (Wizard.fp.nModalMode != EWizardModalMode.wmmModalExceptFinish) || ((keyNext != "finish") && (sCurrentKey != "finish")))
				return base.ShowNextPage(keyNext, bResetHistory);

			if (keyNext.Length == 0)
			{
				Globals.Log.Assert(false, dbgMODULENAME + ".ShowNextPage", "57");			// Don't disable this assert!
				return false;
			}

			//*** Simpler way, and when moving to the previous page, it is preserved
			m_iCurrentPage = -1;

			//*** Show the next page in a different window

			if (bResetHistory)
				m_stkHistory = new Stack<string>();
			// The current bounds are passed on so the replacement window opens at the same place
			// and size.
			Rectangle rcWizard = new Rectangle(Location, Size);

			// This window closes without calling _RunWizard_Done; the new window, created on the
			// next timer tick, carries the run on.
			CloseWizard(false);
			Globals.frmDummy.ShowFormWizard(EWizard.FormWizard, keyNext, m_stkHistory, rcWizard, null, btnBackVista_ForceVisible);

			return true;
		}

		//*********************************************************************

		public override bool ShowBackPage()
		{
			string sCurrentKey = (CurrentPage != null) ? CurrentPage.Key : "";
			// The previous page is the top of the history stack; an empty stack gives "", which is
			// rejected below.
			string sPrevPage = (m_stkHistory.Count > 0) ? m_stkHistory.Peek() : "";

			// currently modeless, don't really care whether we are going to show modeless or modal pages
			if (sCurrentKey.Length == 0 || (Wizard.fp.nModalMode != EWizardModalMode.wmmModalExceptFinish) || ((sCurrentKey != "finish") && (sPrevPage != "finish")))
				return base.ShowBackPage();

			if (sPrevPage.Length == 0)
			{
				Globals.Log.Assert(false, dbgMODULENAME + ".ShowBackPage", "58");				// Don't disable this assert!
				return false;
			}

			m_iCurrentPage = -1;					// this is important: please don't remove it; although it works without it, it should be here
			// The page being returned to is removed from the history before it is handed to the
			// new window.
			m_stkHistory.Pop();
			Rectangle rcWizard = new Rectangle(Location, Size);

			CloseWizard(false);
			Globals.frmDummy.ShowFormWizard(EWizard.FormWizard, sPrevPage, m_stkHistory, rcWizard, null, btnBackVista_ForceVisible);

			return true;
		}

		//*********************************************************************

		public void BuyOnlineWithUtm()
		{
			EBuyOnlineUtmSource eUtmSource;
			EBuyOnlineUtmMedium eUtmMedium;
			// The purchase link is tagged with the wizard mode; an unknown mode falls back to the
			// non-contact tags after asserting.
			switch (Wizard.fp.nMode)
			{
				case EWizardMode.Normal:
				case EWizardMode.MergeConflicts:
					{
						eUtmSource = EBuyOnlineUtmSource._noncontactwizard;
						eUtmMedium = EBuyOnlineUtmMedium._noncontactwizard_button;
						break;
					}
				case EWizardMode.JunkContacts:
					{
						eUtmSource = EBuyOnlineUtmSource._junkwizard;
						eUtmMedium = EBuyOnlineUtmMedium._junkwizard_button;
						break;
					}
				case EWizardMode.SimilarContacts:
				case EWizardMode.SimilarContactsSel:
					{
						eUtmSource = EBuyOnlineUtmSource._similarswizard;
						eUtmMedium = EBuyOnlineUtmMedium._similarswizard_button;
						break;
					}
				default:
					{
						Globals.Log.Assert(false, dbgMODULENAME + ".BuyOnlineWithUtm", "Wizard.fp.nMode");
						eUtmSource = EBuyOnlineUtmSource._noncontactwizard;
						eUtmMedium = EBuyOnlineUtmMedium._noncontactwizard_button;
						break;
					}
			}
			Globals.BuyOnline(eUtmSource, eUtmMedium, EBuyOnlineCampaign._duplicateremoveraddin);
		}

		//*********************************************************************
		//*** The designer generated code

		#region Windows Form Designer generated code

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormWizard));
			this.SuspendLayout();
			// 
			// panContent
			// 
			this.panContent.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			// 
			// FormWizard
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.ClientSize = new System.Drawing.Size(794, 571);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Location = new System.Drawing.Point(0, 0);
			this.Name = "FormWizard";
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "FormWizard";
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FormWizard_FormClosed);
			this.Load += new System.EventHandler(this.FormWizard_Load);
			this.ResumeLayout(false);

		}

		#endregion
	}
}
