/*
 * Borderless form that only hosts one CtlFolder with a fixed FolderPath and fonts; no data or
 * events are set up beyond that.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DuplicateRemover
{
	public class FormRiched20Dll : Form
	{
		CtlFolder ctlFolder;

		private System.ComponentModel.IContainer components;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.ctlFolder = new DuplicateRemover.CtlFolder();
			this.SuspendLayout();
			// 
			// ctlFolder
			// 
			this.ctlFolder.BackColor = System.Drawing.SystemColors.Window;
			this.ctlFolder.FolderFont = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.ctlFolder.FolderPath = "Hello\\World";
			this.ctlFolder.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.ctlFolder.ItemType = DuplicateRemover.ECtlFolderType.ItemType;
			this.ctlFolder.Location = new System.Drawing.Point(9, 12);
			this.ctlFolder.Margin = new System.Windows.Forms.Padding(0, 3, 0, 0);
			this.ctlFolder.Name = "ctlFolder";
			this.ctlFolder.Size = new System.Drawing.Size(728, 54);
			this.ctlFolder.TabIndex = 2;
			this.ctlFolder.TabStop = false;
			// 
			// FormRiched20Dll
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(760, 82);
			this.Controls.Add(this.ctlFolder);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "FormRiched20Dll";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "FormRiched20Dll";
			this.ResumeLayout(false);

		}
		public FormRiched20Dll()
		{
			InitializeComponent();
		}
	}
}
