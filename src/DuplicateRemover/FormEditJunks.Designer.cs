namespace DuplicateRemover
{
	partial class FormEditJunks
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if(disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormEditJunks));
			this.lang = new CLangControl();
			this.lblTop = new System.Windows.Forms.Label();
			this.lvJunks = new CtlEditJunks();
			this.mnuDebug = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.mnuDebugShowFilter = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuDebugAutoFill = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuDebugAutoFillRowMode = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuDebugAutoFillRowOnChange = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuDebugAutoFillRowOnLeave = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuDebugAutoFillRowOnChangeCommitted = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuDebugBackupFolder = new System.Windows.Forms.ToolStripMenuItem();
			this.btnUndo = new FormEditJunks.ButtonNF();
			this.btnRedo = new FormEditJunks.ButtonNF();
			this.ctlBackupFolder = new CheckBoxFB();
			this.panContent.SuspendLayout();
			this.panBottom.SuspendLayout();
			this.mnuDebug.SuspendLayout();
			this.SuspendLayout();
			// 
			// panContent
			// 
			this.panContent.Controls.Add(this.ctlBackupFolder);
			this.panContent.Controls.Add(this.lang);
			this.panContent.Controls.Add(this.lblTop);
			this.panContent.Controls.Add(this.lvJunks);
			this.panContent.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.panContent.Size = new System.Drawing.Size(784, 472);
			this.panContent.Resize += new System.EventHandler(this.panContent_Resize);
			// 
			// panBottom
			// 
			this.panBottom.Controls.Add(this.btnUndo);
			this.panBottom.Controls.Add(this.btnRedo);
			this.panBottom.Location = new System.Drawing.Point(0, 506);
			this.panBottom.Size = new System.Drawing.Size(784, 55);
			this.panBottom.Controls.SetChildIndex(this.btnRedo, 0);
			this.panBottom.Controls.SetChildIndex(this.btnUndo, 0);
			// 
			// ctlBorder
			// 
			this.ctlBorder.Location = new System.Drawing.Point(0, 504);
			this.ctlBorder.Size = new System.Drawing.Size(784, 2);
			// 
			// lang
			// 
			this.lang.BackColor = System.Drawing.Color.White;
			this.lang.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.lang.Location = new System.Drawing.Point(40, 51);
			this.lang.Name = "lang";
			this.lang.Size = new System.Drawing.Size(518, 278);
			this.lang.TabIndex = 1;
			this.lang.TextOffset = new System.Drawing.Point(0, 0);
			this.lang.UnparsedTexts = ((System.Collections.Generic.List<string>)(resources.GetObject("lang.UnparsedTexts")));
			this.lang.Visible = false;
			// 
			// lblTop
			// 
			this.lblTop.AutoEllipsis = true;
			this.lblTop.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.lblTop.ForeColor = System.Drawing.SystemColors.ControlText;
			this.lblTop.Location = new System.Drawing.Point(13, 10);
			this.lblTop.Margin = new System.Windows.Forms.Padding(3, 0, 3, 7);
			this.lblTop.Name = "lblTop";
			this.lblTop.Size = new System.Drawing.Size(578, 21);
			this.lblTop.TabIndex = 0;
			this.lblTop.Text = "Edit contacts details. Edited contacts will be unchecked and excluded from cleanup.";
			this.lblTop.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lvJunks
			// 
			this.lvJunks.AutoFillRowMode = CtlEditJunks.EAutoFillRowMode.OnChange;
			this.lvJunks.Font = new System.Drawing.Font("Segoe UI", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.lvJunks.Location = new System.Drawing.Point(13, 41);
			this.lvJunks.Name = "lvJunks";
			this.lvJunks.Size = new System.Drawing.Size(767, 309);
			this.lvJunks.TabIndex = 1;
			this.lvJunks.UseCompatibleStateImageBehavior = false;
			this.lvJunks.UndoRedoUpdated += new System.EventHandler(this.lvJunks_UndoRedoUpdated);
			// 
			// mnuDebug
			// 
			this.mnuDebug.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.mnuDebugShowFilter,
				this.mnuDebugAutoFill,
				this.mnuDebugAutoFillRowMode,
				this.mnuDebugBackupFolder});
			this.mnuDebug.Name = "mnuDebug";
			this.mnuDebug.Size = new System.Drawing.Size(179, 92);
			// 
			// mnuDebugShowFilter
			// 
			this.mnuDebugShowFilter.Name = "mnuDebugShowFilter";
			this.mnuDebugShowFilter.Size = new System.Drawing.Size(178, 22);
			this.mnuDebugShowFilter.Text = "Show Filter";
			this.mnuDebugShowFilter.Click += new System.EventHandler(this.mnuDebugShowFilter_Click);
			// 
			// mnuDebugAutoFill
			// 
			this.mnuDebugAutoFill.Name = "mnuDebugAutoFill";
			this.mnuDebugAutoFill.Size = new System.Drawing.Size(178, 22);
			this.mnuDebugAutoFill.Text = "Auto Fill";
			this.mnuDebugAutoFill.Click += new System.EventHandler(this.mnuDebugAutoFill_Click);
			// 
			// mnuDebugAutoFillRowMode
			// 
			this.mnuDebugAutoFillRowMode.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.mnuDebugAutoFillRowOnChange,
				this.mnuDebugAutoFillRowOnLeave,
				this.mnuDebugAutoFillRowOnChangeCommitted});
			this.mnuDebugAutoFillRowMode.Name = "mnuDebugAutoFillRowMode";
			this.mnuDebugAutoFillRowMode.Size = new System.Drawing.Size(178, 22);
			this.mnuDebugAutoFillRowMode.Text = "Auto Fill Row Mode";
			// 
			// mnuDebugAutoFillRowOnChange
			// 
			this.mnuDebugAutoFillRowOnChange.Name = "mnuDebugAutoFillRowOnChange";
			this.mnuDebugAutoFillRowOnChange.Size = new System.Drawing.Size(192, 22);
			this.mnuDebugAutoFillRowOnChange.Text = "OnChangeCell";
			this.mnuDebugAutoFillRowOnChange.Click += new System.EventHandler(this.mnuAutoFillEditInstant_Click);
			// 
			// mnuDebugAutoFillRowOnLeave
			// 
			this.mnuDebugAutoFillRowOnLeave.Name = "mnuDebugAutoFillRowOnLeave";
			this.mnuDebugAutoFillRowOnLeave.Size = new System.Drawing.Size(192, 22);
			this.mnuDebugAutoFillRowOnLeave.Text = "OnLeaveCell";
			this.mnuDebugAutoFillRowOnLeave.Click += new System.EventHandler(this.mnuAutoFillEditOnLeave_Click);
			// 
			// mnuDebugAutoFillRowOnChangeCommitted
			// 
			this.mnuDebugAutoFillRowOnChangeCommitted.Name = "mnuDebugAutoFillRowOnChangeCommitted";
			this.mnuDebugAutoFillRowOnChangeCommitted.Size = new System.Drawing.Size(192, 22);
			this.mnuDebugAutoFillRowOnChangeCommitted.Text = "OnChangeCommitted";
			// 
			// mnuDebugBackupFolder
			// 
			this.mnuDebugBackupFolder.Name = "mnuDebugBackupFolder";
			this.mnuDebugBackupFolder.Size = new System.Drawing.Size(178, 22);
			this.mnuDebugBackupFolder.Text = "Backup Folder";
			this.mnuDebugBackupFolder.Click += new System.EventHandler(this.mnuDebugBackupFolder_Click);
			// 
			// btnUndo
			// 
			this.btnUndo.Image = ((System.Drawing.Image)(resources.GetObject("btnUndo.Image")));
			this.btnUndo.Location = new System.Drawing.Point(228, 11);
			this.btnUndo.Name = "btnUndo";
			this.btnUndo.Size = new System.Drawing.Size(41, 34);
			this.btnUndo.TabIndex = 9;
			this.btnUndo.TabStop = false;
			this.btnUndo.UseVisualStyleBackColor = true;
			this.btnUndo.Click += new System.EventHandler(this.btnUndo_Click);
			this.btnUndo.MouseLeave += new System.EventHandler(this.btnUndo_MouseLeave);
			this.btnUndo.MouseMove += new System.Windows.Forms.MouseEventHandler(this.btnUndo_MouseMove);
			// 
			// btnRedo
			// 
			this.btnRedo.Image = ((System.Drawing.Image)(resources.GetObject("btnRedo.Image")));
			this.btnRedo.Location = new System.Drawing.Point(275, 11);
			this.btnRedo.Name = "btnRedo";
			this.btnRedo.Size = new System.Drawing.Size(41, 34);
			this.btnRedo.TabIndex = 10;
			this.btnRedo.TabStop = false;
			this.btnRedo.UseVisualStyleBackColor = true;
			this.btnRedo.Click += new System.EventHandler(this.btnRedo_Click);
			this.btnRedo.MouseLeave += new System.EventHandler(this.btnRedo_MouseLeave);
			this.btnRedo.MouseMove += new System.Windows.Forms.MouseEventHandler(this.btnRedo_MouseMove);
			// 
			// ctlBackupFolder
			// 
			this.ctlBackupFolder.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.ctlBackupFolder.Location = new System.Drawing.Point(13, 356);
			this.ctlBackupFolder.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
			this.ctlBackupFolder.Name = "ctlBackupFolder";
			this.ctlBackupFolder.Size = new System.Drawing.Size(486, 21);
			this.ctlBackupFolder.TabIndex = 19;
			// 
			// FormEditJunks
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.ClientSize = new System.Drawing.Size(784, 561);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
			this.Location = new System.Drawing.Point(0, 0);
			this.MaximizeBox = true;
			this.MinimumSize = new System.Drawing.Size(800, 600);
			this.Name = "FormEditJunks";
			this.Text = "braveBex Duplicate Remover - Edit Junks";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormEditJunks_FormClosing);
			this.Load += new System.EventHandler(this.FormEditJunks_Load);
			this.Controls.SetChildIndex(this.panBottom, 0);
			this.Controls.SetChildIndex(this.ctlBorder, 0);
			this.Controls.SetChildIndex(this.panContent, 0);
			this.panContent.ResumeLayout(false);
			this.panBottom.ResumeLayout(false);
			this.mnuDebug.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		private CLangControl lang;
		private System.Windows.Forms.Label lblTop;
		private CtlEditJunks lvJunks;
		private System.Windows.Forms.ContextMenuStrip mnuDebug;
		private System.Windows.Forms.ToolStripMenuItem mnuDebugShowFilter;
		private System.Windows.Forms.ToolStripMenuItem mnuDebugAutoFill;
		private System.Windows.Forms.ToolStripMenuItem mnuDebugAutoFillRowMode;
		private System.Windows.Forms.ToolStripMenuItem mnuDebugAutoFillRowOnChange;
		private System.Windows.Forms.ToolStripMenuItem mnuDebugAutoFillRowOnLeave;
		private FormEditJunks.ButtonNF btnUndo;
		private FormEditJunks.ButtonNF btnRedo;
		private System.Windows.Forms.ToolStripMenuItem mnuDebugAutoFillRowOnChangeCommitted;
		private CheckBoxFB ctlBackupFolder;
		private System.Windows.Forms.ToolStripMenuItem mnuDebugBackupFolder;
	}
}
