/*
 * Draws a clickable command-link style control entirely by hand: an optional icon on the left, the
 * text beside it, a background, and a rounded border. The mouse handlers keep two flags, hover and
 * left-button press. Each flag's setter calls Invalidate only when the value actually changes, so
 * a repaint happens only on a real state change. OnPaint combines the two flags into one of three
 * draw states and picks the background, text and border colours from it. Padding, icon size and
 * border geometry are scaled through WinApi, so the layout grows with the display DPI.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace DuplicateRemover
{
    public class ButtonCommandLinkLike : UserControl
    {
        // ----------------
        // Public 'Properties'
        // ---

        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Bindable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public override string Text { get => base.Text; set { base.Text = value; Invalidate(); } }
        public Icon Icon { get => m_oIcon; set { m_oIcon = value; Invalidate(); } }
        private Icon m_oIcon;

        // ----------------
        // Private 'Properties'
        // ---

        private bool IsMouseOver { get => m_bMouseOver; set { if (m_bMouseOver != value) {  m_bMouseOver = value; Invalidate(); } } }
        private bool m_bMouseOver;
        private bool IsMousePressed { get => m_bMousePressed; set { if (m_bMousePressed != value) { m_bMousePressed = value; Invalidate(); } } }
        private bool m_bMousePressed;
        private enum EDrawState { Normal, Over, Pressed }
        /// <summary>
        /// Maps the two flags to a draw state: hovered and pressed gives Pressed, hovered only
        /// gives Over, pressed but not hovered also gives Over, and neither gives Normal. So
        /// dragging off the control with the button held shows Over rather than Normal.
        /// </summary>
        private EDrawState DrawState { get => (this.m_bMouseOver ? (this.m_bMousePressed ? EDrawState.Pressed : EDrawState.Over) : (this.m_bMousePressed ? EDrawState.Over : EDrawState.Normal)); }

        private IContainer components;

        // ----------------
        // Construction / Destruction
        // ---

        public ButtonCommandLinkLike()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) { components.Dispose(); }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.BackColor = SystemColors.Window;
            this.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            this.Name = "ButtonCommandLinkLike";
            this.Size = new Size(263, 76);
            this.ResumeLayout(false);
        }

        // ----------------
        // Event handlers
        // ---

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Only the left button changes the pressed look; other buttons still raise the base
            // events.
            if ((e.Button & MouseButtons.Left) == MouseButtons.Left) { IsMousePressed = true; }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if ((e.Button & MouseButtons.Left) == MouseButtons.Left) { IsMousePressed = false; }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // The position is tested against the client area rather than assumed inside, because
            // move events can arrive with coordinates outside it; those clear the hover flag.
            IsMouseOver = ((e.X >= 0) && (e.X < ClientRectangle.Right) && (e.Y >= 0) && (e.Y < ClientRectangle.Bottom));
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            IsMouseOver = true;
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            IsMouseOver = false;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Brush oBrush = null;
            Brush oBrushText = null;
            try
            {
                // determine bounds
                Rectangle oRCFull = this.ClientRectangle;
                // Width and height are reduced by one so the border's right and bottom edges land
                // inside the client area.
                Rectangle oRCFullBorder = new Rectangle(oRCFull.Left, oRCFull.Top, oRCFull.Width - 1, oRCFull.Height - 1);
                // The content inset is 6 pixels plus the control's own Padding on each side,
                // scaled together. For example, Padding.Left 4 gives 10 before scaling.
                Padding oPadding = WinApi.Scale(new Padding(6 + this.Padding.Left, 6 + this.Padding.Top, 6 + this.Padding.Right, 6 + this.Padding.Bottom));
                Rectangle oRCContent = new Rectangle(oPadding.Left, oPadding.Top, oRCFull.Width - oPadding.Horizontal, oRCFull.Height - oPadding.Vertical);
                Rectangle oRCIcon = new Rectangle();
                RectangleF oRCText = new RectangleF();
                Font oTextFont = this.Font;
                if (m_oIcon != null)
                {
                    oRCIcon = new Rectangle(oRCContent.Location, WinApi.Scale(m_oIcon.Size));
                    // Centres the icon vertically: a content height of 60 with a 32-pixel icon
                    // shifts it down 14. A taller icon gives a negative shift, which the next line
                    // clamps back to the top.
                    oRCIcon.Offset(0, (oRCContent.Height - oRCIcon.Height) / 2);
                    if (oRCIcon.Top < oRCContent.Top) { oRCIcon.Offset(0, oRCContent.Top - oRCIcon.Top); }
                }
                if (!string.IsNullOrEmpty(Text))
                {
                    // The wrap width is the space to the right of the icon, or the full content
                    // width when there is no icon, so long text wraps instead of running under the
                    // icon.
                    SizeF oTextSize = e.Graphics.MeasureString(Text, oTextFont, oRCContent.Right - ((m_oIcon != null) ? oRCIcon.Right : oRCContent.Left));
                    oRCText = new RectangleF(((m_oIcon != null) ? oRCIcon.Right : oRCContent.Left), oRCContent.Top, oTextSize.Width, oTextSize.Height);
                    // The centring offset is truncated to whole pixels. As with the icon, text
                    // taller than the content is pinned to the top rather than centred.
                    oRCText.Offset(0, (int)((oRCContent.Height - oRCText.Height) / 2));
                    if (oRCText.Top < oRCContent.Top) { oRCText.Offset(0, oRCContent.Top - oRCText.Top); }
                }
                // draw background
                switch (DrawState)
                {
                    case EDrawState.Normal:
                        oBrush = new SolidBrush(BackColor);
                        break;
                    case EDrawState.Over:
                        // The hover background is a vertical gradient from BackColor at the top to
                        // ButtonFace at the bottom.
                        oBrush = new LinearGradientBrush(oRCFull, BackColor, SystemColors.ButtonFace, LinearGradientMode.Vertical);
                        break;
                    case EDrawState.Pressed:
                        oBrush = new SolidBrush(SystemColors.ButtonFace);
                        break;
                    default:
                        throw new Exception("invalid button state");
                }
                e.Graphics.FillRectangle(oBrush, oRCFull);
                if (m_oIcon != null) { e.Graphics.DrawIcon(m_oIcon, oRCIcon); }
                if (!string.IsNullOrEmpty(Text))
                {
                    switch (DrawState)
                    {
                        case EDrawState.Normal:
                            oBrushText = new SolidBrush(Color.MidnightBlue);
                            break;
                        case EDrawState.Over:
                            oBrushText = new SolidBrush(Color.Blue);
                            break;
                        case EDrawState.Pressed:
                            oBrushText = new SolidBrush(Color.MidnightBlue);
                            break;
                        default:
                            throw new Exception("invalid button state");
                    }
                    e.Graphics.DrawString(Text, this.Font, oBrushText, oRCText);
                }
                // draw border
                Color oBorderClr;
                switch (DrawState)
                {
                    case EDrawState.Normal:  oBorderClr = Color.FromArgb(198, 198, 198);     break;
                    case EDrawState.Over:    oBorderClr = SystemColors.Highlight;            break;
                    case EDrawState.Pressed: oBorderClr = SystemColors.Highlight;            break;
                    default:                 throw new Exception("invalid button state");
                }
                DrawBorder(e.Graphics, oRCFullBorder, oBorderClr);
            }
            finally
            {
                // Brushes are created per paint and disposed here even if drawing throws; either
                // may still be null when an exception occurs early.
                oBrush?.Dispose();
                oBrushText?.Dispose();
            }
        }

        private static void DrawBorder(Graphics g, Rectangle rc, Color clr)
        {
            SizeF oScalar = WinApi.PrimaryDPIScaleFactor;
            // Insets the outline by one scaled pixel on every side, so the scaled pen width stays
            // within the bounds passed in.
            Rectangle oPathRect = new Rectangle(rc.Left + (int)(1 * oScalar.Width), rc.Top + (int)(1 * oScalar.Height), rc.Width - (int)(2 * oScalar.Width), rc.Height - (int)(2 * oScalar.Height));
            // The corner radius is 8 scaled by the horizontal DPI factor, and the pen width uses
            // the same factor.
            using (GraphicsPath path = CtlSimilarListBox.GetRoundedRect(oPathRect, 8 * oScalar.Width))
            using (Pen pen = new Pen(clr, oScalar.Width))
            {
                g.DrawPath(pen, path);
            }
        }
    }
}
