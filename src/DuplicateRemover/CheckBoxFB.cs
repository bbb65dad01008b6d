using System;
using System.Drawing;
using System.Windows.Forms;

namespace DuplicateRemover
{
	/// <summary>
	/// "Back up to folder" check box (FB = folder backup). The forms keep it hidden; it has no behaviour.
	/// </summary>
	internal class CheckBoxFB : UserControl
	{
		private CheckBox chkBackup;

		public CheckBoxFB()
		{
			chkBackup = new CheckBox();
			chkBackup.Name = "chkBackup";
			chkBackup.Text = "Back up the contacts to a folder before changing them";
			chkBackup.AutoSize = false;
			chkBackup.Dock = DockStyle.Fill;
			chkBackup.UseVisualStyleBackColor = true;
			Controls.Add(chkBackup);
		}
	}
}
