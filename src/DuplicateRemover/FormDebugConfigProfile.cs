using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DuplicateRemover
{
	/// <summary>
	/// Debug editor for the folder profile (welcome page debug menu): shows the profile's folder and item type and
	/// lets the compared keys be checked or unchecked. OK writes the checked keys to CProfile.CompareKeys (at least
	/// one key is required); Cancel leaves the profile unchanged.
	/// </summary>
	internal class FormDebugConfigProfile : Form
	{
		private const string dbgMODULENAME = "FormDebugConfigProfile";

		private CProfile m_profile = null;
		private Label lblFolder;
		private CheckedListBox clbKeys;
		private Button btnOK;
		private Button btnCancel;

		public FormDebugConfigProfile()
		{
			SuspendLayout();
			lblFolder = new Label();
			lblFolder.Name = "lblFolder";
			lblFolder.AutoEllipsis = true;
			lblFolder.Location = new Point(12, 12);
			lblFolder.Size = new Size(396, 40);
			clbKeys = new CheckedListBox();
			clbKeys.Name = "clbKeys";
			clbKeys.CheckOnClick = true;
			clbKeys.IntegralHeight = false;
			clbKeys.Location = new Point(12, 56);
			clbKeys.Size = new Size(396, 260);
			clbKeys.ItemCheck += new ItemCheckEventHandler(clbKeys_ItemCheck);
			btnOK = new Button();
			btnOK.Name = "btnOK";
			btnOK.Text = "OK";
			btnOK.Location = new Point(220, 328);
			btnOK.Size = new Size(90, 28);
			btnOK.Click += new EventHandler(btnOK_Click);
			btnCancel = new Button();
			btnCancel.Name = "btnCancel";
			btnCancel.Text = "Cancel";
			btnCancel.DialogResult = DialogResult.Cancel;
			btnCancel.Location = new Point(318, 328);
			btnCancel.Size = new Size(90, 28);
			Controls.Add(lblFolder);
			Controls.Add(clbKeys);
			Controls.Add(btnOK);
			Controls.Add(btnCancel);
			AcceptButton = btnOK;
			CancelButton = btnCancel;

			AutoScaleMode = AutoScaleMode.None;
			ClientSize = new Size(420, 368);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowIcon = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Name = "FormDebugConfigProfile";
			Text = "DEBUG - Config Profile";
			ResumeLayout(false);
			Scale(WinApi.PrimaryDPIScaleFactor);
		}

		/// <summary>Lists the item type's available keys (plus any other key of the profile), the compared ones checked.</summary>
		public void Init(CProfile p)
		{
			m_profile = p;
			clbKeys.Items.Clear();
			if (p == null) { btnOK.Enabled = false; return; }
			try
			{
				lblFolder.Text = "Folder: " + p.FolderName + "\nItem type: " + p.ItemType;
				List<string> lstKeys = new List<string>(p.AvailableKeys ?? new string[0]);
				foreach (string sKey in p.CompareKeys)
					if (!lstKeys.Contains(sKey)) lstKeys.Add(sKey);
				foreach (string sKey in lstKeys)
					clbKeys.Items.Add(sKey, p.CompareKeys.Contains(sKey));
				btnOK.Enabled = clbKeys.CheckedItems.Count > 0;
			}
			catch (Exception ex)
			{
				Globals.Log.Error(dbgMODULENAME + ".Init", ex);
			}
		}

		private void clbKeys_ItemCheck(object sender, ItemCheckEventArgs e)
		{
			// ItemCheck fires before the change: count the new state.
			int n = clbKeys.CheckedItems.Count + (e.NewValue == CheckState.Checked ? 1 : 0) - (e.CurrentValue == CheckState.Checked ? 1 : 0);
			btnOK.Enabled = m_profile != null && n > 0;
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			try
			{
				if (m_profile != null)
				{
					m_profile.CompareKeys.Clear();
					foreach (object o in clbKeys.CheckedItems)
						m_profile.CompareKeys.Add((string)o);
					Globals.Log.Info(dbgMODULENAME + ".btnOK_Click", string.Join(", ", m_profile.CompareKeys.ToArray()));
				}
			}
			catch (Exception ex)
			{
				Globals.Log.Error(dbgMODULENAME + ".btnOK_Click", ex);
			}
			DialogResult = DialogResult.OK;
		}
	}
}
