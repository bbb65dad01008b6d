using System;
using System.Drawing;
using System.Windows.Forms;

namespace DuplicateRemover
{
	/// <summary>
	/// Window helpers with Win32 names, written in managed code (Mono has no user32, dwmapi or
	/// uxtheme). None of them throws.
	/// </summary>
	internal static class WinApi
	{
		private const string dbgMODULENAME = "WinApi";

		public enum WM : uint
		{
			ERASEBKGND = 0x0014,
			KEYDOWN = 0x0100,
			HSCROLL = 0x0114,
			VSCROLL = 0x0115,
			LBUTTONDOWN = 0x0201,
			RBUTTONDOWN = 0x0204,
			MOUSEWHEEL = 0x020A,
			MOUSEHWHEEL = 0x020E,
		}

		public enum SB
		{
			LINEUP = 0,
			LINEDOWN = 1,
			PAGEUP = 2,
			PAGEDOWN = 3,
			TOP = 6,
			BOTTOM = 7,
		}

		[Flags]
		public enum WindowThemeNonClientAttributes : uint
		{
			NoDrawCaption = 1,
			NoDrawIcon = 2,
			NoSysMenu = 4,
			NoMirrorHelp = 8,
		}

		#region DPI

		private static SizeF? m_szDPI;

		/// <summary>DPI of the primary screen (96 x 96 when it cannot be read).</summary>
		public static SizeF PrimaryDPI
		{
			get
			{
				if (m_szDPI == null)
				{
					SizeF sz = new SizeF(96f, 96f);
					try
					{
						using (Control c = new Control())
						using (Graphics g = c.CreateGraphics())
						{
							if (g.DpiX > 0 && g.DpiY > 0)
								sz = new SizeF(g.DpiX, g.DpiY);
						}
					}
					catch { }
					m_szDPI = sz;
				}
				return m_szDPI.Value;
			}
		}

		/// <summary>(dpiX/96, dpiY/96) of the primary screen.</summary>
		public static SizeF PrimaryDPIScaleFactor
		{
			get
			{
				SizeF dpi = PrimaryDPI;
				return new SizeF(dpi.Width / 96f, dpi.Height / 96f);
			}
		}

		public static Padding Scale(Padding p)
		{
			SizeF f = PrimaryDPIScaleFactor;
			return new Padding((int)(p.Left * f.Width), (int)(p.Top * f.Height), (int)(p.Right * f.Width), (int)(p.Bottom * f.Height));
		}

		public static Size Scale(Size s)
		{
			SizeF f = PrimaryDPIScaleFactor;
			return new Size((int)(s.Width * f.Width), (int)(s.Height * f.Height));
		}

		public static Point Scale(Point p)
		{
			SizeF f = PrimaryDPIScaleFactor;
			return new Point((int)(p.X * f.Width), (int)(p.Y * f.Height));
		}

		#endregion DPI

		#region Cursor, messages

		public static Point GetCursorPos()
		{
			try { return Cursor.Position; }
			catch { return Point.Empty; }
		}

		public static Cursor CursorHand
		{
			get { return Cursors.Hand; }
		}

		/// <summary>x and y are the signed low and high words of lParam.</summary>
		public static Point MAKEPOINTS(IntPtr lParam)
		{
			int n = unchecked((int)lParam.ToInt64());
			return new Point((short)(n & 0xFFFF), (short)((n >> 16) & 0xFFFF));
		}

		/// <summary>
		/// Supports WM_VSCROLL with an SB_* code to a ListBox: scrolls it (TopIndex) without
		/// changing the selection. Other messages return IntPtr.Zero without effect.
		/// </summary>
		public static IntPtr SendMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam)
		{
			try
			{
				ListBox lb = Control.FromHandle(hWnd) as ListBox;
				if (lb == null || msg != (uint)WM.VSCROLL || lb.Items.Count == 0)
					return IntPtr.Zero;
				int nRows = Math.Max(1, lb.ItemHeight > 0 ? lb.ClientSize.Height / lb.ItemHeight : 1);
				int nTop = lb.TopIndex;
				switch ((SB)(wParam.ToInt64() & 0xFFFF))
				{
					case SB.LINEUP: nTop -= 1; break;
					case SB.LINEDOWN: nTop += 1; break;
					case SB.PAGEUP: nTop -= nRows; break;
					case SB.PAGEDOWN: nTop += nRows; break;
					case SB.TOP: nTop = 0; break;
					case SB.BOTTOM: nTop = lb.Items.Count - 1; break;
					default: return IntPtr.Zero;
				}
				lb.TopIndex = Math.Max(0, Math.Min(lb.Items.Count - 1, nTop));
			}
			catch (Exception ex)
			{
				Globals.Log.Error(dbgMODULENAME + ".SendMessage", ex);
			}
			return IntPtr.Zero;
		}

		#endregion Cursor, messages

		#region Windows

		/// <summary>
		/// Owner for modal dialogs: the active form, else the last visible form of the process that
		/// is not the hidden FormDummy; null when there is none.
		/// </summary>
		public static IWin32Window GetActiveWin32Window(bool b)
		{
			try
			{
				Form frm = Form.ActiveForm;
				if (frm != null && !(frm is FormDummy) && frm.Visible)
					return frm;
				for (int i = Application.OpenForms.Count - 1; i >= 0; i--)
				{
					Form f = Application.OpenForms[i];
					if (f != null && !(f is FormDummy) && f.Visible && !f.IsDisposed)
						return f;
				}
			}
			catch (Exception ex)
			{
				Globals.Log.Error(dbgMODULENAME + ".GetActiveWin32Window", ex);
			}
			return null;
		}

		/// <summary>Moves the window so its centre is the centre of rc, kept inside the working area.</summary>
		public static void CenterOn(IntPtr hWnd, Rectangle rc)
		{
			try
			{
				Control c = Control.FromHandle(hWnd);
				if (c == null)
					return;
				Rectangle rcWork = Screen.FromRectangle(rc).WorkingArea;
				int x = rc.Left + (rc.Width - c.Width) / 2;
				int y = rc.Top + (rc.Height - c.Height) / 2;
				x = Math.Max(rcWork.Left, Math.Min(x, rcWork.Right - c.Width));
				y = Math.Max(rcWork.Top, Math.Min(y, rcWork.Bottom - c.Height));
				Form frm = c as Form;
				if (frm != null && frm.StartPosition != FormStartPosition.Manual && !frm.IsHandleCreated)
					frm.StartPosition = FormStartPosition.Manual;
				c.Location = new Point(x, y);
			}
			catch (Exception ex)
			{
				Globals.Log.Error(dbgMODULENAME + ".CenterOn", ex);
			}
		}

		/// <summary>Cosmetic caption flags of Windows themes; nothing to do here.</summary>
		public static void SetWindowThemeAttribute(IntPtr hWnd, WindowThemeNonClientAttributes flags, bool enable)
		{
		}

		/// <summary>Sets the form's icon from an icon handle (normally one made by Options.MainIcon).</summary>
		public static void SetWindowIcon(IntPtr hWnd, IntPtr hIcon, bool bBig)
		{
			try
			{
				Form frm = Control.FromHandle(hWnd) as Form;
				if (frm == null || hIcon == IntPtr.Zero)
					return;
				Icon icon = Globals.Options?.FindIcon(hIcon) ?? Icon.FromHandle(hIcon);
				if (bBig || frm.Icon == null)
					frm.Icon = icon;
			}
			catch (Exception ex)
			{
				Globals.Log.Error(dbgMODULENAME + ".SetWindowIcon", ex);
			}
		}

		public static IntPtr SetActiveWindow(IntPtr hWnd)
		{
			try
			{
				Form prev = Form.ActiveForm;
				Control c = Control.FromHandle(hWnd);
				Form frm = c as Form ?? c?.FindForm();
				frm?.Activate();
				return prev != null && prev.IsHandleCreated ? prev.Handle : IntPtr.Zero;
			}
			catch (Exception ex)
			{
				Globals.Log.Error(dbgMODULENAME + ".SetActiveWindow", ex);
				return IntPtr.Zero;
			}
		}

		#endregion Windows
	}
}
