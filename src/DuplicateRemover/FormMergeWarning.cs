using System;
using System.Drawing;
using System.Windows.Forms;

namespace DuplicateRemover
{
	/// <summary>
	/// Warning before merging: the merged duplicates are deleted. Returns Yes to merge, No otherwise.
	/// </summary>
	internal class FormMergeWarning : FormMsgbox
	{
		public FormMergeWarning()
			: base("FormMergeWarning", "lblWarning",
				"The selected contacts will be merged into the original contact,\nand the merged duplicates will be deleted.\n\nDo you want to continue?",
				SystemIcons.Warning, MessageBoxButtons.YesNo)
		{
		}
	}
}
