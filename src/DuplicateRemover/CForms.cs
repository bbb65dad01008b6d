/*
 * Static helpers that show the free-version limits or warning dialogs, owned by the currently
 * active window, and tell the caller whether Globals.Lib.GetRest() is zero.
 */
using DuplicateRemover.Properties;
using JaldaRel.Licensing.Wrapper;
using Redemption;
using System.Windows.Forms;

namespace DuplicateRemover
{
	class CForms
	{
		const string dbgMODULENAME = "CForms";

		public static bool ShowBuyFullVersion(EBuyOnlineUtmSource eUtmSource, EBuyOnlineUtmMedium eUtmMedium, bool bForce = false, bool bUseL4TForm = false)
		{
			// The dialog appears when forced or when GetRest() is nonzero, and GetRest() is read
			// again afterwards rather than reusing this value.
			if (bForce || Globals.Lib.GetRest() != 0)
			{
				if (bUseL4TForm)
				{
					((CLorlaRel)Globals.Lib).ShowLimits(Globals.Lang["LID_FREE_LIMITS_CAPTION"], Globals.Lang["LID_FREE_LIMITS_BODY"], 0);
				}
				else
				{
					IWin32Window wndOwner = WinApi.GetActiveWin32Window(true);
					Form frm = new FormFreeVersionWarning(eUtmSource, eUtmMedium);
					frm.ShowDialog(wndOwner);
				}
			}
			return Globals.Lib.GetRest() == 0;
		}

		public static DialogResult ShowDeleteJunkWarning(bool bForce)
		{
			// If the option is off and the caller doesn't force it, Yes is returned without
			// showing anything.
			if (!bForce && !Globals.Options.ShowDeleteJunkWarning)
			{
				return DialogResult.Yes;
			}
			IWin32Window wndOwner = WinApi.GetActiveWin32Window(true);
			using (FormDeleteJunkWarning frm = new FormDeleteJunkWarning())
				return frm.ShowDialog(wndOwner);
		}
	}
}
