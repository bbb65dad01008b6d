using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DuplicateRemover
{
	/// <summary>
	/// Shows the fields of one PreviewContact (the merged preview in FormMergeSimilars), with a
	/// vertical scroll bar or an automatic height.
	/// </summary>
	internal class CtlPreviewContact : UserControl
	{
		private const string dbgMODULENAME = "CtlPreviewContact";

		private PreviewContact m_contact;
		private bool m_bShowPropNames;
		private bool m_bDoubleBuffer;
		private bool m_bAutoHeight;
		private int m_nAutoHeightMax;
		private bool m_bAutoVScroll;
		private Color m_clrPhoneNote = SystemColors.GrayText;
		private int m_nTopTextLine;

		public CtlPreviewContact()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
			BackColor = SystemColors.Window;
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public PreviewContact PreviewContact
		{
			get { return m_contact; }
			set { m_contact = value; UpdateContent(); }
		}

		public bool ShowPropNames
		{
			get { return m_bShowPropNames; }
			set { m_bShowPropNames = value; UpdateContent(); }
		}

		public bool DoubleBuffer
		{
			get { return m_bDoubleBuffer; }
			set
			{
				m_bDoubleBuffer = value;
				SetStyle(ControlStyles.OptimizedDoubleBuffer, value);
			}
		}

		public bool AutoFocus { get; set; }

		public bool AutoHeight
		{
			get { return m_bAutoHeight; }
			set { m_bAutoHeight = value; UpdateContent(); }
		}

		public int AutoHeightMax
		{
			get { return m_nAutoHeightMax; }
			set { m_nAutoHeightMax = value; UpdateContent(); }
		}

		public bool AutoVScroll
		{
			get { return m_bAutoVScroll; }
			set { m_bAutoVScroll = value; UpdateContent(); }
		}

		public BorderStyle Border
		{
			get { return BorderStyle; }
			set { BorderStyle = value; }
		}

		public Color ForeColorPhoneNote
		{
			get { return m_clrPhoneNote; }
			set { m_clrPhoneNote = value; Invalidate(); }
		}

		/// <summary>Index of the first text line drawn (the lines above it are skipped).</summary>
		public int TopTextLine
		{
			get { return m_nTopTextLine; }
			set { m_nTopTextLine = Math.Max(0, value); UpdateContent(); }
		}

		private const int MARGIN = 6;

		/// <summary>Recomputes the needed height: sets the scroll range or the control height.</summary>
		private void UpdateContent()
		{
			try
			{
				int nHeight = 0;
				if (m_contact != null)
				{
					int nWidth = ClientSize.Width - 2 * MARGIN - (m_bAutoVScroll ? SystemInformation.VerticalScrollBarWidth : 0);
					using (Bitmap bmp = new Bitmap(1, 1))
					using (Graphics g = Graphics.FromImage(bmp))
						nHeight = PreviewContactRender.Measure(g, m_contact, Font, m_bShowPropNames, false, Math.Max(nWidth, 50), m_nTopTextLine).Height + 2 * MARGIN;
				}
				if (m_bAutoHeight)
				{
					int nBorder = Height - ClientSize.Height;
					int nNew = nHeight + nBorder;
					if (m_nAutoHeightMax > 0) nNew = Math.Min(nNew, m_nAutoHeightMax);
					if (nNew != Height) Height = nNew;
				}
				if (m_bAutoVScroll)
				{
					AutoScroll = true;
					AutoScrollMinSize = new Size(0, nHeight);
					if (m_contact == null) AutoScrollPosition = Point.Empty;
				}
				else if (AutoScroll) AutoScroll = false;
				Invalidate();
			}
			catch (Exception ex) { Globals.Log.Error(dbgMODULENAME + ".UpdateContent", ex); }
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			if (!m_bAutoHeight) UpdateContent();
		}

		protected override void OnFontChanged(EventArgs e)
		{
			base.OnFontChanged(e);
			UpdateContent();
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			base.OnMouseEnter(e);
			if (AutoFocus && CanFocus && !Focused && Form.ActiveForm == FindForm()) Focus();
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (CanFocus) Focus();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			try
			{
				if (m_contact == null) return;
				int nWidth = ClientSize.Width - 2 * MARGIN;
				Rectangle rc = new Rectangle(MARGIN, MARGIN + AutoScrollPosition.Y, Math.Max(nWidth, 1), Math.Max(AutoScrollMinSize.Height, ClientSize.Height));
				PreviewContactRender.Draw(e.Graphics, m_contact, rc, Font, ForeColor, m_clrPhoneNote, m_bShowPropNames, false, m_nTopTextLine);
			}
			catch (Exception ex) { Globals.Log.Error(dbgMODULENAME + ".OnPaint", ex); }
		}
	}

	/// <summary>
	/// Lays out and draws the fields of a PreviewContact: name, job, company, e-mails, phones (with
	/// the phone kind as a note), addresses, web page and the photo. With bShowPropNames every
	/// non-empty property is drawn as "Name: value" instead.
	/// </summary>
	internal class PreviewContactRender
	{
		private const int PHOTO = 64;

		/// <summary>One text line: Text in the main colour, Note after it in the note colour.</summary>
		private class TLine
		{
			public string Text = "";
			public string Note = "";
			public bool Bold;
			public int Gap;		// extra space above the line
		}

		/// <summary>Minimum client size the renderer needs to be readable.</summary>
		public static Size GetMinSize()
		{
			return new Size(284, 150);
		}

		private static string T(string sKey, string sDefault)
		{
			string s = null;
			try { if (Globals.Lang != null) s = Globals.Lang[sKey]; }
			catch { }
			return (string.IsNullOrEmpty(s) || s == sKey ? sDefault : s);
		}

		private static bool Empty(string s) { return string.IsNullOrEmpty(s) || s.Trim().Length == 0; }

		private static string Join(string sSep, params string[] ar)
		{
			List<string> lst = new List<string>();
			foreach (string s in ar) if (!Empty(s)) lst.Add(s.Trim());
			return string.Join(sSep, lst.ToArray());
		}

		/// <summary>Name for a list row: the full name, else the company, else the first e-mail.</summary>
		public static string GetDisplayName(PreviewContact c, string sNoName)
		{
			string s = Join(" ", c.FirstName, c.MiddleName, c.LastName, c.Suffix);
			if (Empty(s)) s = Join(" ", c.CompanyName);
			if (Empty(s)) s = Join(" ", c.Email1Address, c.Email2Address, c.Email3Address);
			return (Empty(s) ? sNoName : s);
		}

		/// <summary>Second line of a list row: company, first e-mail and first phone.</summary>
		public static string GetNote(PreviewContact c)
		{
			string sEmail = Join(", ", c.Email1Address);
			if (Empty(sEmail)) sEmail = Join(", ", c.Email2Address, c.Email3Address);
			string sPhone = "";
			foreach (string[] ph in GetPhones(c)) { sPhone = ph[0]; break; }
			bool bNamed = !Empty(Join(" ", c.FirstName, c.MiddleName, c.LastName, c.Suffix));
			return Join(", ", bNamed ? c.CompanyName : "", sEmail, sPhone);
		}

		/// <summary>Non-empty phones as {number, kind text}.</summary>
		private static List<string[]> GetPhones(PreviewContact c)
		{
			string[][] ar = new string[][] {
				new string[] { c.BusinessTelephoneNumber, "LID_PHONE_BUSINESS", "Business" },
				new string[] { c.Business2TelephoneNumber, "LID_PHONE_BUSINESS2", "Business 2" },
				new string[] { c.HomeTelephoneNumber, "LID_PHONE_HOME", "Home" },
				new string[] { c.Home2TelephoneNumber, "LID_PHONE_HOME2", "Home 2" },
				new string[] { c.MobileTelephoneNumber, "LID_PHONE_MOBILE", "Mobile" },
				new string[] { c.PrimaryTelephoneNumber, "LID_PHONE_PRIMARY", "Primary" },
				new string[] { c.CompanyMainTelephoneNumber, "LID_PHONE_COMPANY", "Company" },
				new string[] { c.AssistantTelephoneNumber, "LID_PHONE_ASSISTANT", "Assistant" },
				new string[] { c.CallbackTelephoneNumber, "LID_PHONE_CALLBACK", "Callback" },
				new string[] { c.CarTelephoneNumber, "LID_PHONE_CAR", "Car" },
				new string[] { c.OtherTelephoneNumber, "LID_PHONE_OTHER", "Other" },
				new string[] { c.PagerNumber, "LID_PHONE_PAGER", "Pager" },
				new string[] { c.RadioTelephoneNumber, "LID_PHONE_RADIO", "Radio" },
				new string[] { c.ISDNNumber, "LID_PHONE_ISDN", "ISDN" },
				new string[] { c.TelexNumber, "LID_PHONE_TELEX", "Telex" },
				new string[] { c.TTYTDDTelephoneNumber, "LID_PHONE_TTYTDD", "TTY/TDD" },
				new string[] { c.BusinessFaxNumber, "LID_PHONE_BUSINESSFAX", "Business fax" },
				new string[] { c.HomeFaxNumber, "LID_PHONE_HOMEFAX", "Home fax" },
				new string[] { c.OtherFaxNumber, "LID_PHONE_OTHERFAX", "Other fax" },
			};
			List<string[]> lst = new List<string[]>();
			foreach (string[] p in ar)
				if (!Empty(p[0])) lst.Add(new string[] { p[0].Trim(), T(p[1], p[2]) });
			return lst;
		}

		/// <summary>Address text lines: FullAddress if set, else composed from its parts.</summary>
		private static string[] AddressLines(PreviewContact.TAddress a)
		{
			if (a == null) return new string[0];
			string s = a.FullAddress;
			if (Empty(s))
				s = Join("\n", a.Street, a.PostOfficeBox, Join(" ", a.PostalCode, a.City, a.State), a.Country);
			List<string> lst = new List<string>();
			foreach (string sLine in s.Replace("\r", "").Split('\n')) if (!Empty(sLine)) lst.Add(sLine.Trim());
			return lst.ToArray();
		}

		private static void Add(List<TLine> lst, string sText, string sNote = "", bool bBold = false, int nGap = 0)
		{
			lst.Add(new TLine() { Text = sText ?? "", Note = sNote ?? "", Bold = bBold, Gap = nGap });
		}

		private static void AddProp(List<TLine> lst, string sName, string sValue)
		{
			if (!Empty(sValue)) Add(lst, sValue.Replace("\r", "").Replace("\n", ", "), " (" + sName + ")");
		}

		private static List<TLine> GetLines(PreviewContact c, bool bShowPropNames, bool bShowReason, int nGap)
		{
			List<TLine> lst = new List<TLine>();
			if (bShowPropNames)
			{
				AddProp(lst, "Title", c.Title); AddProp(lst, "FirstName", c.FirstName); AddProp(lst, "MiddleName", c.MiddleName);
				AddProp(lst, "LastName", c.LastName); AddProp(lst, "Suffix", c.Suffix); AddProp(lst, "JobTitle", c.JobTitle);
				AddProp(lst, "Department", c.Department); AddProp(lst, "CompanyName", c.CompanyName);
				AddProp(lst, "Email1Address", c.Email1Address); AddProp(lst, "Email2Address", c.Email2Address); AddProp(lst, "Email3Address", c.Email3Address);
				AddProp(lst, "AssistantTelephoneNumber", c.AssistantTelephoneNumber); AddProp(lst, "BusinessTelephoneNumber", c.BusinessTelephoneNumber);
				AddProp(lst, "Business2TelephoneNumber", c.Business2TelephoneNumber); AddProp(lst, "BusinessFaxNumber", c.BusinessFaxNumber);
				AddProp(lst, "CallbackTelephoneNumber", c.CallbackTelephoneNumber); AddProp(lst, "CarTelephoneNumber", c.CarTelephoneNumber);
				AddProp(lst, "CompanyMainTelephoneNumber", c.CompanyMainTelephoneNumber); AddProp(lst, "HomeTelephoneNumber", c.HomeTelephoneNumber);
				AddProp(lst, "Home2TelephoneNumber", c.Home2TelephoneNumber); AddProp(lst, "HomeFaxNumber", c.HomeFaxNumber);
				AddProp(lst, "ISDNNumber", c.ISDNNumber); AddProp(lst, "MobileTelephoneNumber", c.MobileTelephoneNumber);
				AddProp(lst, "OtherTelephoneNumber", c.OtherTelephoneNumber); AddProp(lst, "OtherFaxNumber", c.OtherFaxNumber);
				AddProp(lst, "PagerNumber", c.PagerNumber); AddProp(lst, "PrimaryTelephoneNumber", c.PrimaryTelephoneNumber);
				AddProp(lst, "RadioTelephoneNumber", c.RadioTelephoneNumber); AddProp(lst, "TelexNumber", c.TelexNumber);
				AddProp(lst, "TTYTDDTelephoneNumber", c.TTYTDDTelephoneNumber);
				foreach (string sAddr in new string[] { "BusinessAddress", "HomeAddress", "OtherAddress" })
				{
					PreviewContact.TAddress a = (sAddr == "BusinessAddress" ? c.BusinessAddress : sAddr == "HomeAddress" ? c.HomeAddress : c.OtherAddress);
					if (a == null) continue;
					AddProp(lst, sAddr + ".Street", a.Street); AddProp(lst, sAddr + ".PostOfficeBox", a.PostOfficeBox);
					AddProp(lst, sAddr + ".City", a.City); AddProp(lst, sAddr + ".State", a.State);
					AddProp(lst, sAddr + ".PostalCode", a.PostalCode); AddProp(lst, sAddr + ".Country", a.Country);
					AddProp(lst, sAddr + ".FullAddress", a.FullAddress);
				}
				AddProp(lst, "BusinessHomePage", c.BusinessHomePage);
			}
			else
			{
				string sName = Join(" ", c.Title, c.FirstName, c.MiddleName, c.LastName, c.Suffix);
				if (!Empty(sName)) Add(lst, sName, "", true);
				string sJob = Join(", ", c.JobTitle, c.Department);
				if (!Empty(sJob)) Add(lst, sJob);
				if (!Empty(c.CompanyName)) Add(lst, c.CompanyName.Trim(), "", Empty(sName));
				int nGroup = lst.Count;
				foreach (string sEmail in new string[] { c.Email1Address, c.Email2Address, c.Email3Address })
					if (!Empty(sEmail)) Add(lst, sEmail.Trim(), "", false, lst.Count == nGroup && nGroup > 0 ? nGap : 0);
				nGroup = lst.Count;
				foreach (string[] ph in GetPhones(c))
					Add(lst, ph[0], "  " + ph[1], false, lst.Count == nGroup && nGroup > 0 ? nGap : 0);
				string[][] arAddr = new string[][] {
					AddressLines(c.BusinessAddress), new string[] { T("LID_ADDRESS_BUSINESS", "Business address") },
					AddressLines(c.HomeAddress), new string[] { T("LID_ADDRESS_HOME", "Home address") },
					AddressLines(c.OtherAddress), new string[] { T("LID_ADDRESS_OTHER", "Other address") } };
				for (int n = 0; n < arAddr.Length; n += 2)
				{
					if (arAddr[n].Length == 0) continue;
					Add(lst, "", arAddr[n + 1][0], false, lst.Count > 0 ? nGap : 0);
					foreach (string sLine in arAddr[n]) Add(lst, sLine);
				}
				if (!Empty(c.BusinessHomePage)) Add(lst, c.BusinessHomePage.Trim(), "", false, lst.Count > 0 ? nGap : 0);
			}
			if (bShowReason)
			{
				if (!Empty(c.SimilarReasonFields)) Add(lst, c.SimilarReasonFields, "", false, lst.Count > 0 ? nGap : 0);
				if (!Empty(c.SimilarReasonLog))
					foreach (string sLine in c.SimilarReasonLog.Replace("\r", "").Split('\n'))
						if (!Empty(sLine)) Add(lst, "", sLine);
			}
			return lst;
		}

		private static TextFormatFlags TF = TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.NoPadding | TextFormatFlags.EndEllipsis;

		/// <summary>
		/// Size the contact needs at the given width (the height grows with the lines; the width is
		/// the widest line, at most nMaxWidth).
		/// </summary>
		public static Size Measure(Graphics g, PreviewContact c, Font fnt, bool bShowPropNames, bool bShowReason, int nMaxWidth, int nTopLine = 0)
		{
			return Layout(g, c, new Rectangle(0, 0, nMaxWidth, 0), fnt, Color.Empty, Color.Empty, bShowPropNames, bShowReason, nTopLine, false);
		}

		/// <summary>Draws the contact into rc and returns the size used.</summary>
		public static Size Draw(Graphics g, PreviewContact c, Rectangle rc, Font fnt, Color clrFore, Color clrNote, bool bShowPropNames, bool bShowReason, int nTopLine)
		{
			return Layout(g, c, rc, fnt, clrFore, clrNote, bShowPropNames, bShowReason, nTopLine, true);
		}

		private static Size Layout(Graphics g, PreviewContact c, Rectangle rc, Font fnt, Color clrFore, Color clrNote, bool bShowPropNames, bool bShowReason, int nTopLine, bool bDraw)
		{
			if (c == null || fnt == null) return Size.Empty;
			int nLineH = fnt.Height;
			List<TLine> lst = GetLines(c, bShowPropNames, bShowReason, nLineH / 2);
			int nPhoto = 0;
			if (c.Photo != null && !bShowPropNames)
				nPhoto = Math.Min(PHOTO, Math.Max(rc.Width / 3, 0));
			int nMaxW = 0;
			int y = rc.Top;
			using (Font fntBold = new Font(fnt, FontStyle.Bold))
			{
				for (int n = Math.Min(nTopLine, lst.Count); n < lst.Count; n++)
				{
					TLine ln = lst[n];
					y += ln.Gap;
					int nWidth = rc.Width - (nPhoto > 0 && y < rc.Top + nPhoto + 4 ? nPhoto + 6 : 0);
					Font f = (ln.Bold ? fntBold : fnt);
					int wText = (ln.Text.Length > 0 ? TextRenderer.MeasureText(g, ln.Text, f, Size.Empty, TF).Width : 0);
					int wNote = (ln.Note.Length > 0 ? TextRenderer.MeasureText(g, ln.Note, fnt, Size.Empty, TF).Width : 0);
					nMaxW = Math.Max(nMaxW, wText + wNote + (rc.Width - nWidth));
					if (bDraw && nWidth > 0)
					{
						int wT = Math.Min(wText, nWidth);
						if (wT > 0) TextRenderer.DrawText(g, ln.Text, f, new Rectangle(rc.Left, y, wT, nLineH), clrFore, TF);
						if (wNote > 0 && wT < nWidth)
							TextRenderer.DrawText(g, ln.Note, fnt, new Rectangle(rc.Left + wT, y, nWidth - wT, nLineH), clrNote, TF);
					}
					y += nLineH;
				}
			}
			if (nPhoto > 0)
			{
				Size szImg = c.Photo.Size;
				int w = nPhoto, h = nPhoto;
				if (szImg.Width > 0 && szImg.Height > 0)
				{
					if (szImg.Width >= szImg.Height) h = Math.Max(1, nPhoto * szImg.Height / szImg.Width);
					else w = Math.Max(1, nPhoto * szImg.Width / szImg.Height);
				}
				if (bDraw) g.DrawImage(c.Photo, new Rectangle(rc.Right - w, rc.Top, w, h));
				y = Math.Max(y, rc.Top + h);
			}
			return new Size(Math.Min(Math.Max(nMaxW, nPhoto), rc.Width), y - rc.Top);
		}
	}
}
