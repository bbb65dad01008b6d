using System;
using System.Windows.Forms;

namespace DuplicateRemover
{
	/// <summary>
	/// The split container of FormMergeSimilars (contact list | preview). Plain SplitContainer behaviour.
	/// </summary>
	internal class CtlSplitContainer : SplitContainer
	{
		public CtlSplitContainer()
		{
		}
	}
}
