using System;
using System.Drawing;
using System.Windows.Forms;
using Redemption;

namespace PickFolder4Team
{
	// ---------------------------------------------------
	// Flags of the folder picker: bits 0-7 allow picking a folder of the item type (1 << rdoItemType),
	// bits 8-15 restrict the tree to the allowed types (folders of a restricted type that is not allowed are
	// hidden, except as parents of visible folders). Other bits are options and are ignored here.
	// ------
	[Flags]
	internal enum EPickFolderFlags : int
	{
		pffAllowMails = 0x1,
		pffAllowAppointments = 0x2,
		pffAllowContacts = 0x4,
		pffAllowTasks = 0x8,
		pffAllowJournals = 0x10,
		pffAllowNotes = 0x20,
		pffAllowPosts = 0x40,
		pffAllowDistLists = 0x80,
		pffRestrictMails = 0x100,
		pffRestrictAppointments = 0x200,
		pffRestrictContacts = 0x400,
		pffRestrictTasks = 0x800,
		pffRestrictJournals = 0x1000,
		pffRestrictNotes = 0x2000,
		pffRestrictPosts = 0x4000,
		pffRestrictDistLists = 0x8000,
	}

	// ---------------------------------------------------
	// Modal dialog: a tree of the session's stores and folders; returns the chosen folder or null.
	// ------
	internal class FormPickFolder : Form
	{
		private TreeView tvFolders;
		private Button btnOK;
		private Button btnCancel;
		private RDOSession m_session;
		private EPickFolderFlags m_flags;

		public RDOFolder SelectedFolder { get; private set; }

		public FormPickFolder(RDOSession session, RDOFolder initial, EPickFolderFlags flags)
		{
			m_session = session;
			m_flags = flags;
			Text = "Select Folder";
			Size = new Size(380, 460);
			MinimumSize = new Size(260, 260);
			StartPosition = FormStartPosition.CenterParent;
			ShowInTaskbar = false;
			MinimizeBox = false;
			MaximizeBox = false;

			Name = "FormPickFolder";
			tvFolders = new TreeView { Name = "tvFolders", Dock = DockStyle.Fill, HideSelection = false };
			btnOK = new Button { Name = "btnOK", Text = "OK", DialogResult = DialogResult.OK, Anchor = AnchorStyles.Right | AnchorStyles.Bottom, Size = new Size(80, 26) };
			btnCancel = new Button { Name = "btnCancel", Text = "Cancel", DialogResult = DialogResult.Cancel, Anchor = AnchorStyles.Right | AnchorStyles.Bottom, Size = new Size(80, 26) };
			Panel panBottom = new Panel { Dock = DockStyle.Bottom, Height = 40 };
			btnCancel.Location = new Point(panBottom.Width - 90, 7);
			btnOK.Location = new Point(panBottom.Width - 176, 7);
			panBottom.Controls.Add(btnOK);
			panBottom.Controls.Add(btnCancel);
			Controls.Add(tvFolders);
			Controls.Add(panBottom);
			AcceptButton = btnOK;
			CancelButton = btnCancel;

			tvFolders.AfterSelect += (s, e) => btnOK.Enabled = IsPickable(e.Node);
			tvFolders.NodeMouseDoubleClick += (s, e) => { if (IsPickable(e.Node)) { DialogResult = DialogResult.OK; } };
			FormClosing += FormPickFolder_FormClosing;

			DuplicateRemover.Globals.Lang.LocalizeForm(this);
			FillTree(initial);
			btnOK.Enabled = IsPickable(tvFolders.SelectedNode);
		}

		// ---------------------------------------------------
		// true when a folder of this item type may be picked with these flags
		// ------
		internal static bool FolderAllowed(int itemType, EPickFolderFlags flags)
		{
			return itemType >= 0 && itemType < 8 && ((int)flags & (1 << itemType)) != 0;
		}

		// ---------------------------------------------------
		// true when a folder of this item type is shown in the tree (allowed, or its type not restricted)
		// ------
		internal static bool FolderVisible(int itemType, EPickFolderFlags flags)
		{
			return FolderAllowed(itemType, flags) || itemType < 0 || itemType >= 8 || ((int)flags & (0x100 << itemType)) == 0;
		}

		private static bool IsPickable(TreeNode node)
		{
			return node != null && node.Tag is FolderID && (node.ForeColor != SystemColors.GrayText);
		}

		private void FillTree(RDOFolder initial)
		{
			TreeNode nodeInitial = null;
			tvFolders.BeginUpdate();
			try
			{
				foreach (RDOStore store in m_session.Stores)
				{
					RDOFolder root = store.IPMRootFolder;
					TreeNode nodeStore = new TreeNode(store.Name);
					foreach (RDOFolder sub in root.Folders)
					{
						TreeNode n = AddFolder(sub, initial, ref nodeInitial);
						if (n != null)
							nodeStore.Nodes.Add(n);
					}
					tvFolders.Nodes.Add(nodeStore);
					nodeStore.Expand();
				}
			}
			finally
			{
				tvFolders.EndUpdate();
			}
			if (nodeInitial != null)
			{
				tvFolders.SelectedNode = nodeInitial;
				nodeInitial.EnsureVisible();
			}
		}

		// Returns null when neither the folder nor any subfolder is visible.
		private TreeNode AddFolder(RDOFolder folder, RDOFolder initial, ref TreeNode nodeInitial)
		{
			int itemType = folder.DefaultItemType;
			TreeNode node = new TreeNode(folder.Name);
			node.Tag = new FolderID(folder.EntryID, folder.StoreID, ((RDOFolder2)folder).FolderPath);
			foreach (RDOFolder sub in folder.Folders)
			{
				TreeNode n = AddFolder(sub, initial, ref nodeInitial);
				if (n != null)
					node.Nodes.Add(n);
			}
			bool bVisible = FolderVisible(itemType, m_flags);
			if (!bVisible && node.Nodes.Count == 0)
				return null;
			if (!bVisible || !FolderAllowed(itemType, m_flags))
				node.ForeColor = SystemColors.GrayText;
			if (initial != null && initial.EntryID == folder.EntryID && initial.StoreID == folder.StoreID)
				nodeInitial = node;
			return node;
		}

		private void FormPickFolder_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (DialogResult != DialogResult.OK)
				return;
			if (!IsPickable(tvFolders.SelectedNode))
			{
				e.Cancel = true;
				return;
			}
			FolderID id = (FolderID)tvFolders.SelectedNode.Tag;
			SelectedFolder = m_session.GetFolderFromID(id.EntryID, id.StoreID);
		}
	}
}

namespace DuplicateRemover
{
	internal static partial class Globals
	{
		// ---------------------------------------------------
		// Modal folder picker; returns the chosen folder or null on cancel.
		// ------
		internal static Redemption.RDOFolder PickFolder(Redemption.RDOSession session, Redemption.RDOFolder initial, IntPtr owner, PickFolder4Team.EPickFolderFlags flags)
		{
			using (PickFolder4Team.FormPickFolder frm = new PickFolder4Team.FormPickFolder(session, initial, flags))
			{
				Control ctlOwner = owner != IntPtr.Zero ? Control.FromHandle(owner) : null;
				Form frmOwner = ctlOwner != null ? ctlOwner.FindForm() : null;
				if (frm.ShowDialog(frmOwner) != DialogResult.OK)
					return null;
				return frm.SelectedFolder;
			}
		}
	}
}
