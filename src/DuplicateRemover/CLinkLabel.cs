/*
 * On primary displays scaled above 100%, replaces the standard hand cursor over links with
 * WinApi.CursorHand.
 */
using System.Windows.Forms;

namespace DuplicateRemover
{
	class CLinkLabel : LinkLabel
	{
		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (WinApi.PrimaryDPIScaleFactor.Width > 1 || WinApi.PrimaryDPIScaleFactor.Height > 1)
			{
				if (OverrideCursor == Cursors.Hand)
					OverrideCursor = WinApi.CursorHand;
			}
		}
	}
}
