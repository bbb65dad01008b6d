using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DuplicateRemover
{
	/// <summary>
	/// Flat button that draws the icon of its state (normal, hot, pressed, disabled) at IconOffset, plus
	/// IcoOffsetPressed while pressed. A frame is drawn while hot or pressed; ToolTip is shown on hover.
	/// </summary>
	internal class CtlIconButton : Button
	{
		private Icon m_icoNormal, m_icoHot, m_icoPressed, m_icoDisabled;
		private Point m_ptIconOffset = Point.Empty;
		private Point m_ptIcoOffsetPressed = new Point(1, 1);
		private string m_sToolTip = "";
		private ToolTip m_tt = null;
		private bool m_bHot = false;
		private bool m_bPressed = false;

		public CtlIconButton()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
			FlatStyle = FlatStyle.Flat;
			FlatAppearance.BorderSize = 0;
		}

		public Icon IconNormal { get { return m_icoNormal; } set { m_icoNormal = value; Invalidate(); } }
		public Icon IconHot { get { return m_icoHot; } set { m_icoHot = value; Invalidate(); } }
		public Icon IconPressed { get { return m_icoPressed; } set { m_icoPressed = value; Invalidate(); } }
		public Icon IconDisabled { get { return m_icoDisabled; } set { m_icoDisabled = value; Invalidate(); } }
		public Point IconOffset { get { return m_ptIconOffset; } set { m_ptIconOffset = value; Invalidate(); } }
		public Point IcoOffsetPressed { get { return m_ptIcoOffsetPressed; } set { m_ptIcoOffsetPressed = value; Invalidate(); } }

		[DefaultValue("")]
		public string ToolTip
		{
			get { return m_sToolTip; }
			set
			{
				m_sToolTip = value ?? "";
				if (m_tt == null && m_sToolTip.Length > 0) m_tt = new ToolTip();
				if (m_tt != null) m_tt.SetToolTip(this, m_sToolTip);
			}
		}

		protected override void OnMouseEnter(EventArgs e) { m_bHot = true; Invalidate(); base.OnMouseEnter(e); }
		protected override void OnMouseLeave(EventArgs e) { m_bHot = false; m_bPressed = false; Invalidate(); base.OnMouseLeave(e); }
		protected override void OnMouseDown(MouseEventArgs e) { if (e.Button == MouseButtons.Left) { m_bPressed = true; Invalidate(); } base.OnMouseDown(e); }
		protected override void OnMouseUp(MouseEventArgs e) { m_bPressed = false; Invalidate(); base.OnMouseUp(e); }
		protected override void OnEnabledChanged(EventArgs e) { m_bHot = m_bPressed = false; Invalidate(); base.OnEnabledChanged(e); }

		protected override void Dispose(bool disposing)
		{
			if (disposing && m_tt != null) { m_tt.Dispose(); m_tt = null; }
			base.Dispose(disposing);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			g.Clear(BackColor);
			Icon ico;
			Point pt = m_ptIconOffset;
			if (!Enabled) ico = m_icoDisabled ?? m_icoNormal;
			else if (m_bPressed) { ico = m_icoPressed ?? m_icoHot ?? m_icoNormal; pt.Offset(m_ptIcoOffsetPressed); }
			else if (m_bHot) ico = m_icoHot ?? m_icoNormal;
			else ico = m_icoNormal;
			if (ico != null)
			{
				Rectangle rc = new Rectangle(pt.X + (Width - ico.Width) / 2, pt.Y + (Height - ico.Height) / 2, ico.Width, ico.Height);
				g.DrawIcon(ico, rc);
			}
			if (Enabled && (m_bHot || m_bPressed))
				ControlPaint.DrawBorder(g, ClientRectangle, m_bPressed ? SystemColors.ControlDark : SystemColors.ControlDarkDark, ButtonBorderStyle.Solid);
		}
	}
}
