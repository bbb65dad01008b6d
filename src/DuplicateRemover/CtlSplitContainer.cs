using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace DuplicateRemover
{
	/// <summary>
	/// The split container of FormMergeSimilars (contact list | preview). Plain SplitContainer behaviour;
	/// under Mono a panel's Width reads 0 until the window shows, and showing it raises no SizeChanged,
	/// so the container raises it for a panel whose visible width changed unnoticed.
	/// </summary>
	internal class CtlSplitContainer : SplitContainer
	{
		private Size m_szPanel1, m_szPanel2;

		public CtlSplitContainer()
		{
			Panel1.SizeChanged += (s, e) => m_szPanel1 = PanelSize(Panel1);
			Panel2.SizeChanged += (s, e) => m_szPanel2 = PanelSize(Panel2);
		}

		protected override void OnLayout(LayoutEventArgs e)
		{
			base.OnLayout(e);
			CheckPanelSizes();
		}

		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
			CheckPanelSizes();
		}

		private void CheckPanelSizes()
		{
			if (PanelSize(Panel1) != m_szPanel1) RaiseSizeChanged(Panel1);
			if (PanelSize(Panel2) != m_szPanel2) RaiseSizeChanged(Panel2);
		}

		private static Size PanelSize(SplitterPanel panel)
		{
			return new Size(panel.Width, panel.Height);
		}

		private static void RaiseSizeChanged(SplitterPanel panel)
		{
			typeof(Control).GetMethod("OnSizeChanged", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(panel, new object[] { EventArgs.Empty });
		}
	}
}
