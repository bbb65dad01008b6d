using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace DuplicateRemover
{
	/// <summary>
	/// Compile-time constant used by FormRiched20Dll for the sample folder's item type (2 = contacts).
	/// </summary>
	internal static class ECtlFolderType
	{
		public const int ItemType = (int)Redemption.rdoItemType.olContactItem;
	}

	/// <summary>
	/// Shows one folder: a small folder glyph for the folder's Outlook item type and the folder path (path
	/// ellipsis when too long). ItemType -1 means no folder: no glyph is drawn.
	/// </summary>
	internal class CtlFolder : UserControl
	{
		// Letter and colour per Outlook item type: 0 mail, 1 appointment, 2 contact, 3 task, 4 journal, 5 note,
		// 6 post, 7 distribution list.
		private static readonly string s_sTypeLetters = "MACTJNPD";
		private static readonly Color[] s_aTypeColors = {
			Color.FromArgb(0, 114, 198), Color.FromArgb(214, 120, 0), Color.FromArgb(16, 124, 65), Color.FromArgb(110, 80, 160),
			Color.FromArgb(120, 120, 120), Color.FromArgb(200, 170, 0), Color.FromArgb(0, 140, 150), Color.FromArgb(60, 100, 60) };

		private string m_sFolderPath = "";
		private int m_nItemType = -1;
		private Font m_fontFolder = null;

		public CtlFolder()
		{
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
		}

		[DefaultValue("")]
		public string FolderPath
		{
			get { return m_sFolderPath; }
			set { m_sFolderPath = value ?? ""; Invalidate(); }
		}

		[DefaultValue(-1)]
		public int ItemType
		{
			get { return m_nItemType; }
			set { m_nItemType = value; Invalidate(); }
		}

		public Font FolderFont
		{
			get { return m_fontFolder ?? Font; }
			set { m_fontFolder = value; Invalidate(); }
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Graphics g = e.Graphics;
			int x = 0;
			if (m_nItemType >= 0)
			{
				int n = Math.Max(8, Math.Min(32, Height - 4));
				Rectangle rc = new Rectangle(2, (Height - n) / 2, n, n);
				DrawTypeGlyph(g, rc, m_nItemType);
				x = rc.Right + n / 4;
			}
			if (m_sFolderPath.Length > 0)
			{
				TextRenderer.DrawText(g, m_sFolderPath, FolderFont, new Rectangle(x, 0, Math.Max(0, Width - x), Height), ForeColor,
					TextFormatFlags.PathEllipsis | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.NoPrefix);
			}
		}

		// A folder shape (tab and body) in the type's colour, with the type's letter.
		private void DrawTypeGlyph(Graphics g, Rectangle rc, int nType)
		{
			bool bKnown = nType < s_sTypeLetters.Length;
			Color clr = bKnown ? s_aTypeColors[nType] : SystemColors.GrayText;
			SmoothingMode sm = g.SmoothingMode;
			g.SmoothingMode = SmoothingMode.AntiAlias;
			int tabH = rc.Height / 6;
			using (Brush br = new SolidBrush(clr))
			{
				g.FillRectangle(br, rc.X, rc.Y + tabH, rc.Width * 2 / 5, tabH + 1);
				g.FillRectangle(br, rc.X, rc.Y + tabH * 2, rc.Width, rc.Height - tabH * 3);
			}
			if (bKnown)
			{
				using (Font f = new Font(FontFamily.GenericSansSerif, Math.Max(5f, rc.Height / 3f), FontStyle.Bold, GraphicsUnit.Pixel))
					TextRenderer.DrawText(g, s_sTypeLetters.Substring(nType, 1), f, new Rectangle(rc.X, rc.Y + tabH * 2, rc.Width, rc.Height - tabH * 3),
						Color.White, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.NoPadding);
			}
			g.SmoothingMode = sm;
		}
	}
}
