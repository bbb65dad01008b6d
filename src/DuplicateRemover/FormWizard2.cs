using System;
using System.Collections.Generic;
using System.Drawing;

#if !NONETFW
using System.Windows.Forms;
#endif

namespace DuplicateRemover {
  internal class FormWizard2 : CtlWizardBase {
    const string dbgMODULENAME = "FormWizard2";

    System.Windows.Forms.Button btnReviewAndMerge;
    System.Windows.Forms.Button btnSkip;
    System.ComponentModel.IContainer components;
    Rectangle? m_prcWizard = null;
    Rectangle? m_prcParent = null;

    #region Construction and Disposal

    public FormWizard2(
      string sPageKey = "welcome",
      Stack<string> stkSavedHistory = null,
      bool? pbShowInTaskbar = null,
      Rectangle? prcWizard = null,
      Rectangle? prcParent = null
    ) {
      bool bShowInTaskbar = (pbShowInTaskbar != null) ? pbShowInTaskbar.Value
        : !IsPageModal(sPageKey);
      m_prcWizard = prcWizard; m_prcParent = prcParent;

      MinimizeBox      = bShowInTaskbar; // 太早出現 card darken
      ShowInTaskbar    = bShowInTaskbar;
      if (bShowInTaskbar && !DesignMode)
        if (Environment.OSVersion.Version.Major >= 6)
          WinApi.SetWindowThemeAttribute(Handle, WinApi.WindowThemeNonClientAttributes.NoDrawCaption | WinApi.WindowThemeNonClientAttributes.NoDrawIcon, true);

      InitializeComponent();
      btnReviewAndMerge.Height = GetWizardButton(EWizardButton.wbCancel).Height;
      btnSkip.Height = GetWizardButton(EWizardButton.wbCancel).Height;
      panBottom.Height = 55;
      Text            = "";  // 因為用 Caption 沒法 AutoScale
      Icon = Globals.Options.MainIcon(16, 16, true);
      FirstPageKey         = sPageKey;
      m_stkHistory         = stkSavedHistory ?? new System.Collections.Generic.Stack<string>();

      // == 設 startPage 在以下可避免實際執行至 new 那一頁
      CtlWizardPageBase page;
      page          = new CtlWizard2PageWelcome(this, "welcome");
      page.Name     = "pageWelcome"; page.BorderStyle = BorderStyle.None;
      AddWizardPage(page);
      page          = new CtlWizard2PageProgress(this, "progress");
      page.Name     = "pageProgress"; page.BorderStyle = BorderStyle.None;
      AddWizardPage(page);
      page          = new CtlWizard2PageDone(this, "done");
      page.Name     = "pageDone"; page.BorderStyle = BorderStyle.None;
      int nBannerHeight = ((CtlWizard2PageDone)page).BannerHeight; // 其他頁配版仍以 DONE 為主
      AddWizardPage(page);
      page          = new CtlWizard2PageFreeVersionProcess(this, "freeversionprocess");
      page.Name     = "pageFreeVersionProcess"; page.BorderStyle = BorderStyle.None;
      AddWizardPage(page);
      page          = new CtlWizard2PageJunks(this, "junks");
      page.Name     = "pageJunks"; page.BorderStyle = BorderStyle.None;
      ((CtlWizard2PageJunks)page).FixBannerHeight(nBannerHeight);
      AddWizardPage(page);

      GetWizardButton(EWizardButton.wbDebug).Visible = Globals.Options.DebugButton;
      GetWizardButton(EWizardButton.wbActivate).Visible = Globals.Lib.GetRest() != 0;
      Globals.Lang.LocalizeForm(this);
      for (int i = 0; i < PageCount; i++)
        this[i].OnPageLocalized();
      UpdateTheme();
      if (!DesignMode)  ResizeByPageSize(new Size(784, 472), true);
      ScaleWizard();
    }

    #region Events

    private void FormWizard2_Load(object sender, EventArgs e) {
      WinApi.SetWindowIcon(Handle, Globals.Options.MainIcon(32, 32, true).Handle, true);
      if (StartPosition == FormStartPosition.Manual) {
        if (m_prcWizard != null) Location = m_prcWizard.Value.Location;
        else if (m_prcParent != null) WinApi.CenterOn(Handle, m_prcParent.Value);
        else CenterToParent();
      }
      base.ShowNextPage(FirstPageKey, false);  // Default page
    }

    private void FormWizard2_FormClosed(object sender, FormClosedEventArgs e) {
      if (m_bCallWizardDone) Wizard._RunWizard_Done();
    }
    #endregion

    public void CloseWizard(bool bCallWizardDone) {
      m_bCallWizardDone = bCallWizardDone;
      Close();
    }
    #region override 意義一致，較為複雜者

    public override void UpdateLayout() {
      
      System.Windows.Forms.ButtonBase btnBack     = GetWizardButton(EWizardButton.wbBackClassic);
      System.Windows.Forms.ButtonBase btnNext     = GetWizardButton(EWizardButton.wbNext);
      System.Windows.Forms.ButtonBase btnHelp     = GetWizardButton(EWizardButton.wbHelp);
      System.Windows.Forms.ButtonBase btnActivate = GetWizardButton(EWizardButton.wbActivate);

      base.UpdateLayout();
      if (btnReviewAndMerge != null) {
        // bring next three button to the right
        btnReviewAndMerge.Location = new System.Drawing.Point(btnNext.Left - (btnNext.Margin.Left + btnReviewAndMerge.Margin.Right) - btnReviewAndMerge.Width, btnNext.Top);
        // bring the back button to the left if review & merge button displayed
        if (btnReviewAndMerge.Visible) btnBack.Left = btnReviewAndMerge.Left - (btnReviewAndMerge.Margin.Left + btnBack.Margin.Right) - btnBack.Width;
      }

      if (btnSkip != null) {
        var prevButton = btnReviewAndMerge != null && btnReviewAndMerge.Visible
          ? btnReviewAndMerge
          : btnNext;
        // bring next three button to the right
        btnSkip.Location = new System.Drawing.Point(prevButton.Left - (prevButton.Margin.Left + btnSkip.Margin.Right) - btnSkip.Width, prevButton.Top);
        // bring the back button to the left if review & merge button displayed
        if (btnSkip.Visible) btnBack.Left = btnSkip.Left - (btnSkip.Margin.Left + btnBack.Margin.Right) - btnBack.Width;

      }

      #region 決定 btnActivate 位置，注意在 XP = Back 可能不是最左
      if (btnHelp != null && btnActivate != null) {
        int nLimit = 0;
        if (btnBack != null && btnBack.Visible) nLimit = btnBack.Left;
        else if (btnSkip != null && btnSkip.Visible) nLimit = btnSkip.Left;
        else if (btnReviewAndMerge != null && btnReviewAndMerge.Visible) nLimit = btnReviewAndMerge.Left;
        else nLimit = this.Width;
        
        btnActivate.Visible = btnActivate.Right < nLimit && Globals.Lib.GetRest() != 0;
        btnHelp.Visible  = btnHelp.Right < nLimit;
      }
      #endregion
    }

    public override System.Windows.Forms.ButtonBase GetWizardButton(EWizardButton eBtn) {
      switch ((EWizard2Button)eBtn) {
        // local variable
        case EWizard2Button.wbReviewAndMerge: return btnReviewAndMerge;
        case EWizard2Button.wbSkip: return btnSkip;
        // refer to
        default: return base.GetWizardButton(eBtn);
      }
    }

    #region Events

    private void btnReviewAndMerge_Click(object sender, EventArgs e) {
      OnWizardButtonClick((EWizardButton)EWizard2Button.wbReviewAndMerge);
    }

    private void btnSkip_Click(object sender, EventArgs e) {
      OnWizardButtonClick((EWizardButton)EWizard2Button.wbSkip);
    }
    #endregion
    protected override void OnWizardButtonClick(EWizardButton eBtn) {
      switch (eBtn) {
        case (EWizardButton)EWizard2Button.wbReviewAndMerge:
          if (CurrentPage != null) {
            Globals.Log.Assert(CurrentPage is CtlWizard2PageDone, dbgMODULENAME, "191");
            CurrentPage.OnWizardButtonClick(eBtn);
          }
          break;
        case (EWizardButton)EWizard2Button.wbSkip:
          if (CurrentPage != null) {
            Globals.Log.Assert(CurrentPage is CtlWizard2PageDone, dbgMODULENAME, "191");
            CurrentPage.OnWizardButtonClick(eBtn);
          }
          break;
        default:
          base.OnWizardButtonClick(eBtn);
          break;
      }
    }
    #endregion

    #region modal 與 modeless 處理

    public override bool IsFirstPageModal() {  // 呼叫時 this 尚未出現
      return IsPageModal(FirstPageKey);
    }
    public static bool IsPageModal(string keyPage) {
      switch (Wizard.fp.nModalMode) {
        case EWizardModalMode.wmmModal: return true;
        case EWizardModalMode.wmmModeless: return false;
        case EWizardModalMode.wmmModalExceptFinish:
          if (keyPage == "done")
            return !CtlWizard2PageDone.IsFinalStep;
          else return true;
        default:
          Globals.Log.Assert(false, "FormWizard2.IsPageModal", "0");
          return true;
      }
    }

    bool? m_pbCurrentPageModal = null;
    bool? IsCurrentPageModal {       // some pages can switch modality during wizard (e.g. FOLDERSELECT) 
      get {
        if (m_pbCurrentPageModal == null) IsCurrentPageModal_refresh(); // Lazy refresh for now showing page. (!! 可能 this 尚未出現就來到此處。)
        return m_pbCurrentPageModal;
      }
    }
    void IsCurrentPageModal_refresh() {
      string keyCurrent = (CurrentPage != null) ? CurrentPage.Key : string.Empty;
      m_pbCurrentPageModal = (string.IsNullOrEmpty(keyCurrent)) ? null : (bool?)IsPageModal(keyCurrent);
    }
    protected override void OnCurrentPageChanged() {
      IsCurrentPageModal_refresh();
    }

    #region Go 出去時之處理

    /// <param name="bResetHistory">false if you wish to 以卡牌方式使用 wizard, in which the history is responsible by the caller.</param>
    public override bool ShowNextPage(string keyNext, bool bResetHistory) {
      // 接下來要顯示的頁是否為 modal 
      bool bNextModal = string.IsNullOrEmpty(keyNext) ? false : IsPageModal(keyNext);
      bool bCurrentModal = IsCurrentPageModal ?? bNextModal;
      if (string.IsNullOrEmpty(keyNext)) { Globals.Log.Assert(false, dbgMODULENAME + ".ShowNextPage", "57"); return false; } // keyNext == null, bug
      if (bCurrentModal == bNextModal) return base.ShowNextPage(keyNext, bResetHistory); // Stay here
      // Modal 與否需切換。目前不會稜成兩張 wizard 一上一下的。
      m_iCurrentPage = -1; if (bResetHistory) m_stkHistory = new Stack<string>();
      Rectangle rcWizard = new Rectangle(this.Location, this.Size);
      CloseWizard(false);
      Globals.frmDummy.ShowFormWizard(EWizard.FormWizard2, keyNext, m_stkHistory, rcWizard, null, btnBackVista_ForceVisible);
      return true;
    }

    /// <summary>
    /// <para>使用者可能打 BACK 去已儲存 <see cref="m_stkHistory"/> 的上一頁。
    /// 因為處於另一個 modality，所以轉向另一個 <see cref="IWizard"/> instance。</para>
    /// </summary>
    /// <returns>
    /// <para><b>false</b> 表示沒有上一個 wizard 卡牌 (<see cref="IWizard.ShowBackPage()"/>)。</para>
    /// <para><b>true</b> 表示 modality 不同而須做處理。</para>
    /// </returns>
    public override bool ShowBackPage() {
      string nextKey = (m_stkHistory.Count > 0) ? m_stkHistory.Peek() : "";
      // 接下來要顯示的頁是否為 modal 
      bool bNextModal = string.IsNullOrEmpty(nextKey) ? false : IsPageModal(nextKey);
      bool bCurrentModal = IsCurrentPageModal ?? bNextModal;
      if (string.IsNullOrEmpty(nextKey)) { Globals.Log.Assert(false, dbgMODULENAME + ".ShowBackPage", "57"); return false; } // no nextKey was found, bug
      if (bNextModal == bCurrentModal) return base.ShowBackPage(); // Stay here
      // Modal 與否需切換。目前不會稜成兩張 wizard 一上一下的。
      m_iCurrentPage = -1; m_stkHistory.Pop();
      Rectangle rcWizard = new Rectangle(this.Location, this.Size);
      CloseWizard(false);
      Globals.frmDummy.ShowFormWizard(EWizard.FormWizard2, nextKey, m_stkHistory, rcWizard, null, btnBackVista_ForceVisible); // old history points back to an item ready for being overwrite.
      return true;
    }
    private bool m_bCallWizardDone = true;
    #endregion
    #endregion

    public void RestartWizard(bool bCheckFolderOnWelcome = true) {
        Wizard.fp.ActiveExplorer_bCheckFolderOnWelcome = bCheckFolderOnWelcome;
        Wizard.DR.ResetStats();
      Wizard.fp.nMode = EWizardMode.Normal;
      ShowNextPage("welcome", true);
    }
    #region Dispose

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Component Designer generated code

    #region *.designer.cs 中的方法 InitializeComponent

    private void InitializeComponent() {
      this.btnReviewAndMerge = new System.Windows.Forms.Button();
      this.btnSkip = new System.Windows.Forms.Button();
      this.panBottom.SuspendLayout();
      this.SuspendLayout();
      // 
      // panContent
      // 
      this.panContent.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      // 
      // panBottom
      // 
      this.panBottom.Controls.Add(this.btnSkip);
      this.panBottom.Controls.Add(this.btnReviewAndMerge);
      this.panBottom.Controls.SetChildIndex(this.btnReviewAndMerge, 0);
      this.panBottom.Controls.SetChildIndex(this.btnSkip, 0);
      // 
      // btnReviewAndMerge
      // 
      this.btnReviewAndMerge.Location = new System.Drawing.Point(293, 11);
      this.btnReviewAndMerge.Name = "btnReviewAndMerge";
      this.btnReviewAndMerge.Size = new System.Drawing.Size(173, 34);
      this.btnReviewAndMerge.TabIndex = 10;
      this.btnReviewAndMerge.Text = "Review && Merge";
      this.btnReviewAndMerge.UseVisualStyleBackColor = true;
      this.btnReviewAndMerge.Visible = false;
      this.btnReviewAndMerge.Click += new System.EventHandler(this.btnReviewAndMerge_Click);
      // 
      // btnSkip
      // 
      this.btnSkip.Location = new System.Drawing.Point(222, 11);
      this.btnSkip.Name = "btnSkip";
      this.btnSkip.Size = new System.Drawing.Size(65, 34);
      this.btnSkip.TabIndex = 11;
      this.btnSkip.Text = "Skip";
      this.btnSkip.UseVisualStyleBackColor = true;
      this.btnSkip.Visible = false;
      this.btnSkip.Click += new System.EventHandler(this.btnSkip_Click);
      // 
      // FormWizard2
      // 
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
      this.ClientSize = new System.Drawing.Size(794, 571);
      this.Location = new System.Drawing.Point(0, 0);
      this.Name = dbgMODULENAME;
      this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
      this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FormWizard2_FormClosed);
      this.Load += new System.EventHandler(this.FormWizard2_Load);
      this.panBottom.ResumeLayout(false);
      this.ResumeLayout(false);

    }
    #endregion
    #endregion

    #endregion

    #endregion

  }
}
