using System.Drawing;

namespace DuplicateRemover.Properties
{
	/// <summary>
	/// Images of the add-in. The pictures are blank placeholders of the named size, made in code;
	/// like generated resource accessors, each call returns a new Bitmap.
	/// </summary>
	internal static class Resources
	{
		private static Bitmap Blank(int cx, int cy)
		{
			return new Bitmap(cx, cy, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
		}

		internal static Bitmap CtlCD_Check_24x22 { get { return Blank(24, 22); } }
		internal static Bitmap CtlCD_Dismissed_24x22 { get { return Blank(24, 22); } }
		internal static Bitmap CtlCD_Error_24x22 { get { return Blank(24, 22); } }
		internal static Bitmap CtlCD_Info_24x22 { get { return Blank(24, 22); } }
		internal static Bitmap CtlCD_Saved_24x22 { get { return Blank(24, 22); } }
		internal static Bitmap CtlCD_Warning_24x22 { get { return Blank(24, 22); } }
		internal static Bitmap CtlCD_Warning_18x17 { get { return Blank(18, 17); } }
		internal static Bitmap DefaultPhoto96x96_2013 { get { return Blank(96, 96); } }
		internal static Bitmap FreeVersionBanner_784x80 { get { return Blank(784, 80); } }
		internal static Bitmap Info48x48 { get { return Blank(48, 48); } }
		internal static Bitmap LanvabexBanner_784x80_DE { get { return Blank(784, 80); } }
		internal static Bitmap LanvabexBanner_784x80_EN { get { return Blank(784, 80); } }
		internal static Bitmap LanvabexBanner_784x80_FR { get { return Blank(784, 80); } }
	}
}
