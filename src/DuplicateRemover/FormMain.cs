using System.Windows.Forms;

namespace DuplicateRemover
{
	/// <summary>
	/// Main window of the add-in. None is created in this build, so Instance stays null.
	/// </summary>
	internal class FormMain : Form
	{
		public static FormMain Instance { get; private set; }

		/// <summary>Re-applies the current language to the window.</summary>
		public void Localize()
		{
			Globals.Lang?.LocalizeForm(this);
		}
	}
}
