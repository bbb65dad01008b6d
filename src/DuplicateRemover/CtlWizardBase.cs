using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using JaldaRel.Licensing.Wrapper;

namespace DuplicateRemover
{
	/// <summary>
	/// The frame of the wizards and of the wizard-like dialogs: a header band (caption and the
	/// Vista-style back arrow), panContent (the pages or the dialog's content), a 2-px ctlBorder
	/// and panBottom with the buttons. Pages are found by key; m_stkHistory keeps the keys Back
	/// returns to.
	/// </summary>
	internal class CtlWizardBase : Form
	{
		private const string dbgMODULENAME = "CtlWizardBase";
		private const int HeaderHeight = 32;
		private const int ButtonGap = 12;

		/// <summary>A snapshot of what pages change on a button, to undo it when they are left.</summary>
		public class TWizardButtonProps
		{
			public string Text;
			public Font Font;
			public bool AutoSize;
			public Size Size;
		}

		protected Panel panContent;
		protected Panel panBottom;
		protected Control ctlBorder;
		private Panel panHeader;
		private WizardButton btnBack;
		private BackArrowButton btnBackVista;
		private WizardButton btnNext;
		private WizardButton btnCancel;
		private WizardButton btnHelp;
		private WizardButton btnActivate;
		private WizardButton btnDebug;

		protected Stack<string> m_stkHistory = new Stack<string>();
		/// <summary>-1 = no current page (set before a window is closed for a hand-over).</summary>
		protected int m_iCurrentPage = -1;

		private List<CtlWizardPageBase> m_lstPages = new List<CtlWizardPageBase>();
		private bool m_bVistaStyle;
		private bool m_bBackVistaForceVisible;
		private float m_fScale = 1f;
		private bool m_bBaseButtonClick;
		private int m_nClosingCount;

		public CtlWizardBase()
		{
			m_bVistaStyle = Environment.OSVersion.Platform == PlatformID.Win32NT &&
				Environment.OSVersion.Version.Major >= 6 && Application.RenderWithVisualStyles;
			InitializeFrame();
		}

		private void InitializeFrame()
		{
			SuspendLayout();
			panContent = new Panel();
			ctlBorder = new Label();
			panBottom = new Panel();
			panHeader = new Panel();
			btnBack = NewButton("btnBack", "< Back", EWizardButton.wbBackClassic, 4);
			btnNext = NewButton("btnNext", "Next >", EWizardButton.wbNext, 5);
			btnCancel = NewButton("btnCancel", "Cancel", EWizardButton.wbCancel, 6);
			btnHelp = NewButton("btnHelp", "Help", EWizardButton.wbHelp, 1);
			btnActivate = NewButton("btnActivate", "Activate", EWizardButton.wbActivate, 2);
			btnDebug = NewButton("btnDebug", "Debug", EWizardButton.wbDebug, 3);
			btnBackVista = new BackArrowButton();
			btnBackVista.Name = "btnBackVista";
			btnBackVista.Tag = EWizardButton.wbBackVista;
			btnBackVista.AccessibleName = "Back";
			btnBackVista.Location = new Point(4, 2);
			btnBackVista.Size = new Size(28, 28);
			btnBackVista.TabIndex = 0;
			btnBackVista.Visible = false;
			btnBackVista.Click += new EventHandler(btn_Click);
			btnBackVista.VisibleChanged += delegate { panHeader.Invalidate(); };

			panHeader.Name = "panHeader";
			panHeader.Dock = DockStyle.Top;
			panHeader.Size = new Size(784, HeaderHeight);
			panHeader.TabIndex = 0;
			panHeader.Controls.Add(btnBackVista);
			panHeader.Paint += new PaintEventHandler(panHeader_Paint);

			panContent.Name = "panContent";
			panContent.Dock = DockStyle.Fill;
			panContent.Location = new Point(0, HeaderHeight);
			panContent.Size = new Size(784, 472);
			panContent.TabIndex = 1;

			ctlBorder.Name = "ctlBorder";
			ctlBorder.Dock = DockStyle.Bottom;
			ctlBorder.Location = new Point(0, 504);
			ctlBorder.Size = new Size(784, 2);
			ctlBorder.TabStop = false;

			panBottom.Name = "panBottom";
			panBottom.Dock = DockStyle.Bottom;
			panBottom.Location = new Point(0, 506);
			panBottom.Size = new Size(784, 55);
			panBottom.TabIndex = 2;
			panBottom.Controls.AddRange(new Control[] { btnHelp, btnActivate, btnDebug, btnBack, btnNext, btnCancel });
			panBottom.Resize += delegate { UpdateLayout(); };

			// Docking runs from the highest index down: header, bottom bar, border, then content fills the rest.
			Controls.Add(panContent);
			Controls.Add(ctlBorder);
			Controls.Add(panBottom);
			Controls.Add(panHeader);

			AutoScaleMode = AutoScaleMode.None;
			Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
			FormBorderStyle = FormBorderStyle.FixedSingle;
			MaximizeBox = false;
			ClientSize = new Size(784, HeaderHeight + 472 + 2 + 55);
			Name = "CtlWizardBase";
			ResumeLayout(false);
			UpdateTheme();
		}

		private WizardButton NewButton(string sName, string sText, EWizardButton eBtn, int nTabIndex)
		{
			WizardButton btn = new WizardButton();
			btn.Name = sName;
			btn.Text = sText;
			btn.Tag = eBtn;
			btn.Size = new Size(92, 34);
			btn.Location = new Point(0, 11);
			btn.TabIndex = nTabIndex;
			btn.UseVisualStyleBackColor = true;
			btn.Click += new EventHandler(btn_Click);
			return btn;
		}

		//*********************************************************************
		//*** Pages

		public string FirstPageKey { get; set; }

		public int PageCount
		{
			get { return m_lstPages.Count; }
		}

		public CtlWizardPageBase this[int index]
		{
			get { return m_lstPages[index]; }
		}

		public CtlWizardPageBase CurrentPage
		{
			get { return (m_iCurrentPage >= 0 && m_iCurrentPage < m_lstPages.Count) ? m_lstPages[m_iCurrentPage] : null; }
		}

		/// <summary>Registers the page and puts it, hidden, into panContent.</summary>
		public void AddWizardPage(CtlWizardPageBase page)
		{
			page.Visible = false;
			page.Dock = DockStyle.Fill;
			m_lstPages.Add(page);
			panContent.Controls.Add(page);
		}

		private int FindPage(string key)
		{
			for (int i = 0; i < m_lstPages.Count; i++)
				if (m_lstPages[i].Key == key)
					return i;
			return -1;
		}

		/// <summary>Keeps the Vista back arrow visible even when Back has no page to return to.</summary>
		public bool btnBackVista_ForceVisible
		{
			get { return m_bBackVistaForceVisible; }
			set
			{
				m_bBackVistaForceVisible = value;
				if (m_bVistaStyle && CurrentPage != null)
					btnBackVista.Visible = m_stkHistory.Count > 0 || value;
			}
		}

		/// <returns>true = this window was closed and another one takes over; false = same window</returns>
		public virtual bool ShowNextPage(string keyNext, bool bResetHistory)
		{
			int iNext = FindPage(keyNext);
			if (iNext < 0)
			{
				Globals.Log.Assert(false, dbgMODULENAME + ".ShowNextPage", keyNext ?? "null");
				return false;
			}
			if (bResetHistory)
				m_stkHistory.Clear();
			else if (CurrentPage != null)
				m_stkHistory.Push(CurrentPage.Key);
			ShowPage(iNext);
			return false;
		}

		/// <returns>false = no previous page</returns>
		public virtual bool ShowBackPage()
		{
			if (m_stkHistory.Count == 0)
				return false;
			int iPrev = FindPage(m_stkHistory.Pop());
			if (iPrev < 0)
				return false;
			ShowPage(iPrev);
			return false;
		}

		private void ShowPage(int iPage)
		{
			CtlWizardPageBase pageOld = CurrentPage;
			if (pageOld != null)
			{
				pageOld.OnPageLeave(false);
				pageOld.Visible = false;
			}
			m_iCurrentPage = iPage;
			OnCurrentPageChanged();

			CtlWizardPageBase page = m_lstPages[iPage];
			page.Visible = true;
			page.BringToFront();

			ButtonBase btnBackUsed = m_bVistaStyle ? btnBackVista : btnBack;
			btnBackUsed.Enabled = m_stkHistory.Count > 0;
			btnBackUsed.Visible = m_stkHistory.Count > 0 || (m_bVistaStyle && m_bBackVistaForceVisible);

			page.OnPageEnter();
			UpdateLayout();
		}

		//*********************************************************************
		//*** Buttons

		public virtual ButtonBase GetWizardButton(EWizardButton eBtn)
		{
			switch (eBtn)
			{
				case EWizardButton.wbBack: return m_bVistaStyle ? btnBackVista : btnBack;
				case EWizardButton.wbBackClassic: return btnBack;
				case EWizardButton.wbBackVista: return btnBackVista;
				case EWizardButton.wbNext: return btnNext;
				case EWizardButton.wbCancel: return btnCancel;
				case EWizardButton.wbHelp: return btnHelp;
				case EWizardButton.wbActivate: return btnActivate;
				case EWizardButton.wbDebug: return btnDebug;
				default: return null;
			}
		}

		public TWizardButtonProps GetWizardButtonProps(EWizardButton eBtn)
		{
			ButtonBase btn = GetWizardButton(eBtn);
			if (btn == null)
				return null;
			return new TWizardButtonProps() { Text = btn.Text, Font = btn.Font, AutoSize = btn.AutoSize, Size = btn.Size };
		}

		public void SetWizardButtonProps(EWizardButton eBtn, TWizardButtonProps props)
		{
			ButtonBase btn = GetWizardButton(eBtn);
			if (btn == null || props == null)
				return;
			btn.AutoSize = false;
			btn.Text = props.Text;
			btn.Font = props.Font;
			btn.Size = props.Size;
			btn.AutoSize = props.AutoSize;
		}

		private void btn_Click(object sender, EventArgs e)
		{
			EWizardButton eBtn = (EWizardButton)((Control)sender).Tag;
			if (eBtn == EWizardButton.wbBackClassic || eBtn == EWizardButton.wbBackVista)
				eBtn = EWizardButton.wbBack;
			try
			{
				m_bBaseButtonClick = false;
				m_nClosingCount = 0;
				OnWizardButtonClick(eBtn);
				// A dialog whose handler ignores Cancel (and never reaches the default handler) is closed here.
				if (eBtn == EWizardButton.wbCancel && !m_bBaseButtonClick && m_nClosingCount == 0 && !IsDisposed)
					Close();
			}
			catch (Exception ex)
			{
				Globals.Log.Error(dbgMODULENAME + ".btn_Click", ex, eBtn.ToString());
			}
		}

		/// <summary>
		/// The current page handles the click first; otherwise Back shows the previous page,
		/// Cancel closes, Help opens the help and Activate activates the product.
		/// </summary>
		protected virtual void OnWizardButtonClick(EWizardButton nBtn)
		{
			m_bBaseButtonClick = true;
			CtlWizardPageBase page = CurrentPage;
			if (page != null && page.OnWizardButtonClick(nBtn))
				return;
			switch (nBtn)
			{
				case EWizardButton.wbBack:
					ShowBackPage();
					break;
				case EWizardButton.wbCancel:
					Close();
					break;
				case EWizardButton.wbHelp:
					Globals.Lib.ShowContextHelp("Remove_Duplicates_with_Duplicate_Remover.htm");
					break;
				case EWizardButton.wbActivate:
					Globals.Lib.Activate();
					btnActivate.Visible = Globals.Lib.GetRest() != 0;
					page = CurrentPage;
					if (page != null)
						page.OnActivateProduct();
					UpdateLayout();
					break;
			}
		}

		protected override bool ProcessDialogKey(Keys keyData)
		{
			if (keyData == Keys.Escape && btnCancel.WantVisible && btnCancel.Enabled)
			{
				btnCancel.PerformClick();
				return true;
			}
			return base.ProcessDialogKey(keyData);
		}

		//*********************************************************************
		//*** Layout, theme, scaling

		/// <summary>Places the buttons: Help, Activate, Debug from the left; Back, Next, Cancel to the right.</summary>
		public virtual void UpdateLayout()
		{
			if (panBottom == null || btnCancel == null)
				return;
			int nGap = (int)(ButtonGap * m_fScale);
			int nHeight = panBottom.ClientSize.Height;
			// A localized text may be longer than the designer's: the button grows to show it.
			foreach (Control c in panBottom.Controls)
				if (c is ButtonBase && !c.AutoSize && !string.IsNullOrEmpty(c.Text))
					c.Width = Math.Max(c.Width, TextRenderer.MeasureText(c.Text, c.Font).Width + (int)(12 * m_fScale));

			int x = panBottom.ClientSize.Width - nGap;
			foreach (WizardButton btn in new WizardButton[] { btnCancel, btnNext, btnBack })
			{
				btn.Top = Math.Max(0, (nHeight - btn.Height + 1) / 2);
				if (!btn.WantVisible)
					continue;
				x -= btn.Width + btn.Margin.Right;
				btn.Left = x;
				x -= btn.Margin.Left;
			}

			x = nGap;
			foreach (WizardButton btn in new WizardButton[] { btnHelp, btnActivate, btnDebug })
			{
				btn.Top = Math.Max(0, (nHeight - btn.Height + 1) / 2);
				if (!btn.WantVisible)
					continue;
				x += btn.Margin.Left;
				btn.Left = x;
				x += btn.Width + btn.Margin.Right;
			}

			// A sizable window may not get so narrow that the two button groups overlap.
			if (FormBorderStyle == FormBorderStyle.Sizable || FormBorderStyle == FormBorderStyle.SizableToolWindow)
			{
				Control ctlLeft = GetLastLeftControl(true);
				Control ctlRight = GetFirstRightControl(true);
				int nLeft = ctlLeft != null ? ctlLeft.Right : 0;
				int nRight = ctlRight != null ? panBottom.ClientSize.Width - ctlRight.Left : 0;
				int nMinWidth = nLeft + nGap + nRight + (Width - ClientSize.Width);
				if (nMinWidth > MinimumSize.Width)
					MinimumSize = new Size(nMinWidth, MinimumSize.Height);
			}
		}

		/// <summary>The right-most control of the left button group.</summary>
		protected virtual Control GetLastLeftControl(bool bVisible)
		{
			return GetFirstControl(bVisible, btnDebug, btnActivate, btnHelp);
		}

		/// <summary>The left-most control of the right button group.</summary>
		protected virtual Control GetFirstRightControl(bool bVisible)
		{
			return GetFirstControl(bVisible, btnBack, btnNext, btnCancel);
		}

		/// <summary>The first argument that is a control (and, if bVisible, a visible one); null if none.</summary>
		protected Control GetFirstControl(bool bVisible, params object[] arrControls)
		{
			foreach (object o in arrControls)
			{
				Control ctl = o as Control;
				if (ctl == null)
					continue;
				WizardButton btn = ctl as WizardButton;
				if (!bVisible || (btn != null ? btn.WantVisible : ctl.Visible))
					return ctl;
			}
			return null;
		}

		/// <summary>White content and header, grey button bar; one of the two back buttons.</summary>
		public void UpdateTheme()
		{
			BackColor = SystemColors.Control;
			panHeader.BackColor = SystemColors.Window;
			panContent.BackColor = SystemColors.Window;
			panBottom.BackColor = SystemColors.Control;
			ctlBorder.BackColor = SystemColors.ControlDark;
			if (m_bVistaStyle)
				btnBack.Visible = false;
			else
				btnBackVista.Visible = false;
			panHeader.Invalidate();
		}

		/// <summary>DPI scaling (AutoScaleMode is None).</summary>
		public void ScaleWizard()
		{
			SizeF szFactor = WinApi.PrimaryDPIScaleFactor;
			if (szFactor.Width > 0 && szFactor.Height > 0 && (szFactor.Width != 1f || szFactor.Height != 1f))
			{
				m_fScale = szFactor.Width;
				Scale(szFactor);
			}
			UpdateLayout();
		}

		/// <summary>Sets the window so that panContent gets szPage (unscaled).</summary>
		/// <param name="bAsMinimumSize">true: the window may not get smaller than that</param>
		public void ResizeByPageSize(Size szPage, bool bAsMinimumSize = false)
		{
			ClientSize = new Size(szPage.Width, panHeader.Height + szPage.Height + ctlBorder.Height + panBottom.Height);
			if (bAsMinimumSize)
				MinimumSize = Size;
		}

		private void panHeader_Paint(object sender, PaintEventArgs e)
		{
			int x = (btnBackVista.Visible ? btnBackVista.Right : 0) + (int)(ButtonGap * m_fScale);
			Rectangle rc = new Rectangle(x, 0, Math.Max(0, panHeader.Width - x), panHeader.Height);
			TextRenderer.DrawText(e.Graphics, Text, Font, rc, SystemColors.WindowText,
				TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
		}

		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);
			if (panHeader != null)
				panHeader.Invalidate();
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			UpdateLayout();
			// The Load handlers centre the window on its owner; unlike .NET, Mono does not keep it on the screen then.
			Rectangle rcWork = Screen.FromControl(this).WorkingArea;
			Location = new Point(Math.Max(rcWork.Left, Math.Min(Left, rcWork.Right - Width)), Math.Max(rcWork.Top, Math.Min(Top, rcWork.Bottom - Height)));
		}

		//*********************************************************************
		//*** Hooks and closing

		/// <summary>Called right after m_iCurrentPage changed.</summary>
		protected virtual void OnCurrentPageChanged()
		{
		}

		/// <summary>Show() (false) or ShowDialog() (true) for the first page.</summary>
		public virtual bool IsFirstPageModal()
		{
			return false;
		}

		/// <summary>May set e.Cancel; called after the current page's OnWizardClosing.</summary>
		protected virtual void OnWizardClosing(object sender, FormClosingEventArgs e)
		{
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			m_nClosingCount++;
			CtlWizardPageBase page = CurrentPage;
			try
			{
				if (page != null)
					page.OnWizardClosing(this, e);
				if (!e.Cancel)
					OnWizardClosing(this, e);
			}
			catch (Exception ex)
			{
				Globals.Log.Error(dbgMODULENAME + ".OnFormClosing", ex);
			}
			base.OnFormClosing(e);
			page = CurrentPage;
			if (!e.Cancel && page != null)
			{
				try
				{
					page.OnPageLeave(true);
				}
				catch (Exception ex)
				{
					Globals.Log.Error(dbgMODULENAME + ".OnFormClosing.OnPageLeave", ex);
				}
			}
		}

		//*********************************************************************

		/// <summary>A button that remembers the visibility it was given, also while its form is hidden.</summary>
		private class WizardButton : Button
		{
			public bool WantVisible = true;

			protected override void SetVisibleCore(bool value)
			{
				WantVisible = value;
				base.SetVisibleCore(value);
			}
		}

		/// <summary>The Vista-style back arrow in the header.</summary>
		private class BackArrowButton : WizardButton
		{
			private bool m_bHot;

			public BackArrowButton()
			{
				SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer, true);
			}

			protected override void OnMouseEnter(EventArgs e)
			{
				m_bHot = true;
				Invalidate();
				base.OnMouseEnter(e);
			}

			protected override void OnMouseLeave(EventArgs e)
			{
				m_bHot = false;
				Invalidate();
				base.OnMouseLeave(e);
			}

			protected override void OnPaint(PaintEventArgs e)
			{
				Graphics g = e.Graphics;
				g.Clear(Parent != null ? Parent.BackColor : SystemColors.Window);
				g.SmoothingMode = SmoothingMode.AntiAlias;
				Color clr = !Enabled ? SystemColors.GrayText : (m_bHot ? SystemColors.Highlight : SystemColors.ControlDarkDark);
				Rectangle rc = new Rectangle(2, 2, Width - 5, Height - 5);
				int cx = rc.Left + rc.Width / 2, cy = rc.Top + rc.Height / 2, d = rc.Width / 4;
				using (Pen pen = new Pen(clr, 2f))
				{
					g.DrawEllipse(pen, rc);
					g.DrawLine(pen, cx - d, cy, cx + d, cy);
					g.DrawLine(pen, cx - d, cy, cx, cy - d);
					g.DrawLine(pen, cx - d, cy, cx, cy + d);
				}
				if (Focused && ShowFocusCues)
					ControlPaint.DrawFocusRectangle(g, ClientRectangle);
			}
		}
	}
}
