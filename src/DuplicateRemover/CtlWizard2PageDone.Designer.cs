namespace DuplicateRemover
{
    partial class CtlWizard2PageDone
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose( bool disposing )
        {
            if( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CtlWizard2PageDone));
            this.mnuDebug = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mnuDebugDeleteDuplicates = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuDebugTrial = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuDebugActivated = new System.Windows.Forms.ToolStripMenuItem();
            this.sepDebug1 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuDebugHideConflicts = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuDebugShowConflicts = new System.Windows.Forms.ToolStripMenuItem();
            this.sepDebug2 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuDebugEditStats = new System.Windows.Forms.ToolStripMenuItem();
            this.picBanner = new System.Windows.Forms.PictureBox();
            this.panStats2 = new System.Windows.Forms.Panel();
            this.lblStat2_Similars3_countFound = new System.Windows.Forms.Label();
            this.lblStat2_Similars2_text = new System.Windows.Forms.Label();
            this.lblStat2_Similars4_text = new System.Windows.Forms.Label();
            this.lblStat2_Similars1_countProcessed = new System.Windows.Forms.Label();
            this.lblStat2_Junks3_countFound = new System.Windows.Forms.Label();
            this.lblStat2_Junks2_text = new System.Windows.Forms.Label();
            this.lblStat2_Junks4_text = new System.Windows.Forms.Label();
            this.lblStat2_Junks1_countProcessed = new System.Windows.Forms.Label();
            this.lblStat2_Dups3_countFound = new System.Windows.Forms.Label();
            this.lblStat2_Dups2_text = new System.Windows.Forms.Label();
            this.lblStat2_Dups4_text = new System.Windows.Forms.Label();
            this.lblStat2_Dups1_countProcessed = new System.Windows.Forms.Label();
            this.lang = new CLangControl();
            this.panStats = new System.Windows.Forms.Panel();
            this.lblFontNormal = new System.Windows.Forms.Label();
            this.lblFontBold = new System.Windows.Forms.Label();
            this.lblStat_PossibleSimilarsFound_text = new System.Windows.Forms.Label();
            this.lblStat_PossibleSimilarsFound_count = new System.Windows.Forms.Label();
            this.lblStat_DupsConflicts_text = new CLinkLabel();
            this.lblStat_DupsConflicts_count = new System.Windows.Forms.Label();
            this.lblStat_DupsDeleted_text = new System.Windows.Forms.Label();
            this.lblStat_DupsDeleted_count = new System.Windows.Forms.Label();
            this.lblStat_SimilarsFound_text = new System.Windows.Forms.Label();
            this.lblStat_SimilarsFound_count = new System.Windows.Forms.Label();
            this.lblStat_SimilarsDeleted_text = new System.Windows.Forms.Label();
            this.lblStat_SimilarsDeleted_count = new System.Windows.Forms.Label();
            this.lblStat_SimilarsMerged_text = new System.Windows.Forms.Label();
            this.lblStat_SimilarsMerged_count = new System.Windows.Forms.Label();
            this.lblStat_JunksEdited_text = new System.Windows.Forms.Label();
            this.lblStat_JunksEdited_count = new System.Windows.Forms.Label();
            this.lblStat_JunksDeleted_text = new System.Windows.Forms.Label();
            this.lblStat_JunksDeleted_count = new System.Windows.Forms.Label();
            this.lblStat_JunksFound_text = new System.Windows.Forms.Label();
            this.lblStat_JunksFound_count = new System.Windows.Forms.Label();
            this.lblStat_DupsMerged_text = new System.Windows.Forms.Label();
            this.lblStat_DupsMerged_count = new System.Windows.Forms.Label();
            this.lblStat_DupsFound_text = new System.Windows.Forms.Label();
            this.lblStat_DupsFound_count = new System.Windows.Forms.Label();
            this.lblStats = new System.Windows.Forms.Label();
            this.ctlFolder = new CtlFolder();
            this.lblFolder = new System.Windows.Forms.Label();
            this.lblNextHint = new System.Windows.Forms.Label();
            this.mnuDebug.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picBanner)).BeginInit();
            this.panStats2.SuspendLayout();
            this.panStats.SuspendLayout();
            this.SuspendLayout();
            // 
            // mnuDebug
            // 
            this.mnuDebug.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuDebugDeleteDuplicates,
            this.toolStripSeparator1,
            this.mnuDebugTrial,
            this.mnuDebugActivated,
            this.sepDebug1,
            this.mnuDebugHideConflicts,
            this.mnuDebugShowConflicts,
            this.sepDebug2,
            this.mnuDebugEditStats});
            this.mnuDebug.Name = "mnuDebug";
            this.mnuDebug.Size = new System.Drawing.Size(166, 154);
            // 
            // mnuDebugDeleteDuplicates
            // 
            this.mnuDebugDeleteDuplicates.Checked = true;
            this.mnuDebugDeleteDuplicates.CheckOnClick = true;
            this.mnuDebugDeleteDuplicates.CheckState = System.Windows.Forms.CheckState.Checked;
            this.mnuDebugDeleteDuplicates.Name = "mnuDebugDeleteDuplicates";
            this.mnuDebugDeleteDuplicates.Size = new System.Drawing.Size(165, 22);
            this.mnuDebugDeleteDuplicates.Text = "Delete Duplicates";
            this.mnuDebugDeleteDuplicates.Click += new System.EventHandler(this.mnuDebugDeleteDuplicates_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(162, 6);
            // 
            // mnuDebugTrial
            // 
            this.mnuDebugTrial.Name = "mnuDebugTrial";
            this.mnuDebugTrial.Size = new System.Drawing.Size(165, 22);
            this.mnuDebugTrial.Text = "Trial";
            this.mnuDebugTrial.Click += new System.EventHandler(this.mnuDebugTrial_Click);
            // 
            // mnuDebugActivated
            // 
            this.mnuDebugActivated.Name = "mnuDebugActivated";
            this.mnuDebugActivated.Size = new System.Drawing.Size(165, 22);
            this.mnuDebugActivated.Text = "Full version";
            this.mnuDebugActivated.Click += new System.EventHandler(this.mnuDebugActivated_Click);
            // 
            // sepDebug1
            // 
            this.sepDebug1.Name = "sepDebug1";
            this.sepDebug1.Size = new System.Drawing.Size(162, 6);
            // 
            // mnuDebugHideConflicts
            // 
            this.mnuDebugHideConflicts.Name = "mnuDebugHideConflicts";
            this.mnuDebugHideConflicts.Size = new System.Drawing.Size(165, 22);
            this.mnuDebugHideConflicts.Text = "Hide Conflicts";
            this.mnuDebugHideConflicts.Click += new System.EventHandler(this.mnuDebugHideConflicts_Click);
            // 
            // mnuDebugShowConflicts
            // 
            this.mnuDebugShowConflicts.Name = "mnuDebugShowConflicts";
            this.mnuDebugShowConflicts.Size = new System.Drawing.Size(165, 22);
            this.mnuDebugShowConflicts.Text = "Show Conflicts";
            this.mnuDebugShowConflicts.Click += new System.EventHandler(this.mnuDebugShowConflicts_Click);
            // 
            // sepDebug2
            // 
            this.sepDebug2.Name = "sepDebug2";
            this.sepDebug2.Size = new System.Drawing.Size(162, 6);
            // 
            // mnuDebugEditStats
            // 
            this.mnuDebugEditStats.Name = "mnuDebugEditStats";
            this.mnuDebugEditStats.Size = new System.Drawing.Size(165, 22);
            this.mnuDebugEditStats.Text = "Edit Stats";
            this.mnuDebugEditStats.Click += new System.EventHandler(this.mnuDebugEditStats_Click);
            // 
            // picBanner
            // 
            this.picBanner.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.picBanner.Image = global::DuplicateRemover.Properties.Resources.FreeVersionBanner_784x80;
            this.picBanner.Location = new System.Drawing.Point(0, 392);
            this.picBanner.Name = "picBanner";
            this.picBanner.Size = new System.Drawing.Size(1784, 80);
            this.picBanner.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.picBanner.TabIndex = 49;
            this.picBanner.TabStop = false;
            this.picBanner.Click += new System.EventHandler(this.picBanner_Click);
            // 
            // panStats2
            // 
            this.panStats2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panStats2.Controls.Add(this.lblStat2_Similars3_countFound);
            this.panStats2.Controls.Add(this.lblStat2_Similars2_text);
            this.panStats2.Controls.Add(this.lblStat2_Similars4_text);
            this.panStats2.Controls.Add(this.lblStat2_Similars1_countProcessed);
            this.panStats2.Controls.Add(this.lblStat2_Junks3_countFound);
            this.panStats2.Controls.Add(this.lblStat2_Junks2_text);
            this.panStats2.Controls.Add(this.lblStat2_Junks4_text);
            this.panStats2.Controls.Add(this.lblStat2_Junks1_countProcessed);
            this.panStats2.Controls.Add(this.lblStat2_Dups3_countFound);
            this.panStats2.Controls.Add(this.lblStat2_Dups2_text);
            this.panStats2.Controls.Add(this.lblStat2_Dups4_text);
            this.panStats2.Controls.Add(this.lblStat2_Dups1_countProcessed);
            this.panStats2.Location = new System.Drawing.Point(401, 29);
            this.panStats2.Name = "panStats2";
            this.panStats2.Size = new System.Drawing.Size(335, 137);
            this.panStats2.TabIndex = 48;
            // 
            // lblStat2_Similars3_countFound
            // 
            this.lblStat2_Similars3_countFound.AutoSize = true;
            this.lblStat2_Similars3_countFound.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblStat2_Similars3_countFound.Location = new System.Drawing.Point(89, 47);
            this.lblStat2_Similars3_countFound.Margin = new System.Windows.Forms.Padding(0, 1, 0, 1);
            this.lblStat2_Similars3_countFound.Name = "lblStat2_Similars3_countFound";
            this.lblStat2_Similars3_countFound.Size = new System.Drawing.Size(19, 21);
            this.lblStat2_Similars3_countFound.TabIndex = 59;
            this.lblStat2_Similars3_countFound.Text = "1";
            // 
            // lblStat2_Similars2_text
            // 
            this.lblStat2_Similars2_text.AutoSize = true;
            this.lblStat2_Similars2_text.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblStat2_Similars2_text.Location = new System.Drawing.Point(33, 47);
            this.lblStat2_Similars2_text.Margin = new System.Windows.Forms.Padding(0, 1, 0, 1);
            this.lblStat2_Similars2_text.Name = "lblStat2_Similars2_text";
            this.lblStat2_Similars2_text.Size = new System.Drawing.Size(56, 21);
            this.lblStat2_Similars2_text.TabIndex = 58;
            this.lblStat2_Similars2_text.Text = "out of";
            // 
            // lblStat2_Similars4_text
            // 
            this.lblStat2_Similars4_text.AutoSize = true;
            this.lblStat2_Similars4_text.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblStat2_Similars4_text.Location = new System.Drawing.Point(108, 47);
            this.lblStat2_Similars4_text.Margin = new System.Windows.Forms.Padding(0, 1, 0, 1);
            this.lblStat2_Similars4_text.Name = "lblStat2_Similars4_text";
            this.lblStat2_Similars4_text.Size = new System.Drawing.Size(206, 21);
            this.lblStat2_Similars4_text.TabIndex = 57;
            this.lblStat2_Similars4_text.Text = "Similar Contats Processed";
            // 
            // lblStat2_Similars1_countProcessed
            // 
            this.lblStat2_Similars1_countProcessed.AutoSize = true;
            this.lblStat2_Similars1_countProcessed.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblStat2_Similars1_countProcessed.Location = new System.Drawing.Point(14, 47);
            this.lblStat2_Similars1_countProcessed.Margin = new System.Windows.Forms.Padding(0, 1, 0, 1);
            this.lblStat2_Similars1_countProcessed.Name = "lblStat2_Similars1_countProcessed";
            this.lblStat2_Similars1_countProcessed.Size = new System.Drawing.Size(19, 21);
            this.lblStat2_Similars1_countProcessed.TabIndex = 56;
            this.lblStat2_Similars1_countProcessed.Text = "1";
            // 
            // lblStat2_Junks3_countFound
            // 
            this.lblStat2_Junks3_countFound.AutoSize = true;
            this.lblStat2_Junks3_countFound.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblStat2_Junks3_countFound.Location = new System.Drawing.Point(89, 24);
            this.lblStat2_Junks3_countFound.Margin = new System.Windows.Forms.Padding(0, 1, 0, 1);
            this.lblStat2_Junks3_countFound.Name = "lblStat2_Junks3_countFound";
            this.lblStat2_Junks3_countFound.Size = new System.Drawing.Size(19, 21);
            this.lblStat2_Junks3_countFound.TabIndex = 55;
            this.lblStat2_Junks3_countFound.Text = "1";
            // 
            // lblStat2_Junks2_text
            // 
            this.lblStat2_Junks2_text.AutoSize = true;
            this.lblStat2_Junks2_text.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblStat2_Junks2_text.Location = new System.Drawing.Point(33, 24);
            this.lblStat2_Junks2_text.Margin = new System.Windows.Forms.Padding(0, 1, 0, 1);
            this.lblStat2_Junks2_text.Name = "lblStat2_Junks2_text";
            this.lblStat2_Junks2_text.Size = new System.Drawing.Size(56, 21);
            this.lblStat2_Junks2_text.TabIndex = 54;
            this.lblStat2_Junks2_text.Text = "out of";
            // 
            // lblStat2_Junks4_text
            // 
            this.lblStat2_Junks4_text.AutoSize = true;
            this.lblStat2_Junks4_text.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblStat2_Junks4_text.Location = new System.Drawing.Point(108, 24);
            this.lblStat2_Junks4_text.Margin = new System.Windows.Forms.Padding(0, 1, 0, 1);
            this.lblStat2_Junks4_text.Name = "lblStat2_Junks4_text";
            this.lblStat2_Junks4_text.Size = new System.Drawing.Size(208, 21);
            this.lblStat2_Junks4_text.TabIndex = 53;
            this.lblStat2_Junks4_text.Text = "Junk Contact(s) Processed";
            // 
            // lblStat2_Junks1_countProcessed
            // 
            this.lblStat2_Junks1_countProcessed.AutoSize = true;
            this.lblStat2_Junks1_countProcessed.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblStat2_Junks1_countProcessed.Location = new System.Drawing.Point(14, 24);
            this.lblStat2_Junks1_countProcessed.Margin = new System.Windows.Forms.Padding(0, 1, 0, 1);
            this.lblStat2_Junks1_countProcessed.Name = "lblStat2_Junks1_countProcessed";
            this.lblStat2_Junks1_countProcessed.Size = new System.Drawing.Size(19, 21);
            this.lblStat2_Junks1_countProcessed.TabIndex = 52;
            this.lblStat2_Junks1_countProcessed.Text = "1";
            // 
            // lblStat2_Dups3_countFound
            // 
            this.lblStat2_Dups3_countFound.AutoSize = true;
            this.lblStat2_Dups3_countFound.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblStat2_Dups3_countFound.Location = new System.Drawing.Point(89, 1);
            this.lblStat2_Dups3_countFound.Margin = new System.Windows.Forms.Padding(0, 1, 0, 1);
            this.lblStat2_Dups3_countFound.Name = "lblStat2_Dups3_countFound";
            this.lblStat2_Dups3_countFound.Size = new System.Drawing.Size(19, 21);
            this.lblStat2_Dups3_countFound.TabIndex = 51;
            this.lblStat2_Dups3_countFound.Text = "1";
            // 
            // lblStat2_Dups2_text
            // 
            this.lblStat2_Dups2_text.AutoSize = true;
            this.lblStat2_Dups2_text.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblStat2_Dups2_text.Location = new System.Drawing.Point(33, 1);
            this.lblStat2_Dups2_text.Margin = new System.Windows.Forms.Padding(0, 1, 0, 1);
            this.lblStat2_Dups2_text.Name = "lblStat2_Dups2_text";
            this.lblStat2_Dups2_text.Size = new System.Drawing.Size(56, 21);
            this.lblStat2_Dups2_text.TabIndex = 50;
            this.lblStat2_Dups2_text.Text = "out of";
            // 
            // lblStat2_Dups4_text
            // 
            this.lblStat2_Dups4_text.AutoSize = true;
            this.lblStat2_Dups4_text.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblStat2_Dups4_text.Location = new System.Drawing.Point(108, 1);
            this.lblStat2_Dups4_text.Margin = new System.Windows.Forms.Padding(0, 1, 0, 1);
            this.lblStat2_Dups4_text.Name = "lblStat2_Dups4_text";
            this.lblStat2_Dups4_text.Size = new System.Drawing.Size(183, 21);
            this.lblStat2_Dups4_text.TabIndex = 45;
            this.lblStat2_Dups4_text.Text = "Duplicate(s) Processed";
            // 
            // lblStat2_Dups1_countProcessed
            // 
            this.lblStat2_Dups1_countProcessed.AutoSize = true;
            this.lblStat2_Dups1_countProcessed.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblStat2_Dups1_countProcessed.Location = new System.Drawing.Point(14, 1);
            this.lblStat2_Dups1_countProcessed.Margin = new System.Windows.Forms.Padding(0, 1, 0, 1);
            this.lblStat2_Dups1_countProcessed.Name = "lblStat2_Dups1_countProcessed";
            this.lblStat2_Dups1_countProcessed.Size = new System.Drawing.Size(19, 21);
            this.lblStat2_Dups1_countProcessed.TabIndex = 44;
            this.lblStat2_Dups1_countProcessed.Text = "1";
            // 
            // lang
            // 
            this.lang.BackColor = System.Drawing.Color.White;
            this.lang.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lang.Location = new System.Drawing.Point(974, 29);
            this.lang.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.lang.Name = "lang";
            this.lang.Size = new System.Drawing.Size(670, 354);
            this.lang.TabIndex = 39;
            this.lang.TextOffset = new System.Drawing.Point(0, 0);
            this.lang.UnparsedTexts = ((System.Collections.Generic.List<string>)(resources.GetObject("lang.UnparsedTexts")));
            this.lang.Visible = false;
            // 
            // panStats
            // 
            this.panStats.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panStats.Controls.Add(this.lblFontNormal);
            this.panStats.Controls.Add(this.lblFontBold);
            this.panStats.Controls.Add(this.lblStat_PossibleSimilarsFound_text);
            this.panStats.Controls.Add(this.lblStat_PossibleSimilarsFound_count);
            this.panStats.Controls.Add(this.lblStat_DupsConflicts_text);
            this.panStats.Controls.Add(this.lblStat_DupsConflicts_count);
            this.panStats.Controls.Add(this.lblStat_DupsDeleted_text);
            this.panStats.Controls.Add(this.lblStat_DupsDeleted_count);
            this.panStats.Controls.Add(this.lblStat_SimilarsFound_text);
            this.panStats.Controls.Add(this.lblStat_SimilarsFound_count);
            this.panStats.Controls.Add(this.lblStat_SimilarsDeleted_text);
            this.panStats.Controls.Add(this.lblStat_SimilarsDeleted_count);
            this.panStats.Controls.Add(this.lblStat_SimilarsMerged_text);
            this.panStats.Controls.Add(this.lblStat_SimilarsMerged_count);
            this.panStats.Controls.Add(this.lblStat_JunksEdited_text);
            this.panStats.Controls.Add(this.lblStat_JunksEdited_count);
            this.panStats.Controls.Add(this.lblStat_JunksDeleted_text);
            this.panStats.Controls.Add(this.lblStat_JunksDeleted_count);
            this.panStats.Controls.Add(this.lblStat_JunksFound_text);
            this.panStats.Controls.Add(this.lblStat_JunksFound_count);
            this.panStats.Controls.Add(this.lblStat_DupsMerged_text);
            this.panStats.Controls.Add(this.lblStat_DupsMerged_count);
            this.panStats.Controls.Add(this.lblStat_DupsFound_text);
            this.panStats.Controls.Add(this.lblStat_DupsFound_count);
            this.panStats.Location = new System.Drawing.Point(73, 168);
            this.panStats.Name = "panStats";
            this.panStats.Size = new System.Drawing.Size(663, 169);
            this.panStats.TabIndex = 44;
            // 
            // lblFontNormal
            // 
            this.lblFontNormal.AutoSize = true;
            this.lblFontNormal.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.lblFontNormal.Location = new System.Drawing.Point(529, 37);
            this.lblFontNormal.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblFontNormal.Name = "lblFontNormal";
            this.lblFontNormal.Size = new System.Drawing.Size(72, 21);
            this.lblFontNormal.TabIndex = 67;
            this.lblFontNormal.Text = "<BOLD>";
            this.lblFontNormal.Visible = false;
            // 
            // lblFontBold
            // 
            this.lblFontBold.AutoSize = true;
            this.lblFontBold.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblFontBold.Location = new System.Drawing.Point(529, 14);
            this.lblFontBold.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblFontBold.Name = "lblFontBold";
            this.lblFontBold.Size = new System.Drawing.Size(74, 21);
            this.lblFontBold.TabIndex = 66;
            this.lblFontBold.Text = "<BOLD>";
            this.lblFontBold.Visible = false;
            // 
            // lblStat_PossibleSimilarsFound_text
            // 
            this.lblStat_PossibleSimilarsFound_text.AutoSize = true;
            this.lblStat_PossibleSimilarsFound_text.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblStat_PossibleSimilarsFound_text.Location = new System.Drawing.Point(39, 162);
            this.lblStat_PossibleSimilarsFound_text.Margin = new System.Windows.Forms.Padding(0, 1, 0, 1);
            this.lblStat_PossibleSimilarsFound_text.Name = "lblStat_PossibleSimilarsFound_text";
            this.lblStat_PossibleSimilarsFound_text.Size = new System.Drawing.Size(265, 21);
            this.lblStat_PossibleSimilarsFound_text.TabIndex = 65;
            this.lblStat_PossibleSimilarsFound_text.Text = "Possible Similar Contact(s) Found";
            // 
            // lblStat_PossibleSimilarsFound_count
            // 
            this.lblStat_PossibleSimilarsFound_count.AutoSize = true;
            this.lblStat_PossibleSimilarsFound_count.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblStat_PossibleSimilarsFound_count.Location = new System.Drawing.Point(3, 162);
            this.lblStat_PossibleSimilarsFound_count.Margin = new System.Windows.Forms.Padding(0, 1, 0, 1);
            this.lblStat_PossibleSimilarsFound_count.Name = "lblStat_PossibleSimilarsFound_count";
            this.lblStat_PossibleSimilarsFound_count.Size = new System.Drawing.Size(30, 21);
            this.lblStat_PossibleSimilarsFound_count.TabIndex = 64;
            this.lblStat_PossibleSimilarsFound_count.Text = ">1";
            // 
            // lblStat_DupsConflicts_text
            // 
            this.lblStat_DupsConflicts_text.AutoSize = true;
            this.lblStat_DupsConflicts_text.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblStat_DupsConflicts_text.LinkArea = new System.Windows.Forms.LinkArea(0, 0);
            this.lblStat_DupsConflicts_text.Location = new System.Drawing.Point(39, 70);
            this.lblStat_DupsConflicts_text.Margin = new System.Windows.Forms.Padding(0, 1, 0, 1);
            this.lblStat_DupsConflicts_text.Name = "lblStat_DupsConflicts_text";
            this.lblStat_DupsConflicts_text.Size = new System.Drawing.Size(356, 21);
            this.lblStat_DupsConflicts_text.TabIndex = 51;
            this.lblStat_DupsConflicts_text.Text = "Duplicate(s) <link>Conflicts</link> Detected";
            this.lblStat_DupsConflicts_text.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lblStat_DupsConflicts_text_LinkClicked);
            // 
            // lblStat_DupsConflicts_count
            // 
            this.lblStat_DupsConflicts_count.AutoSize = true;
            this.lblStat_DupsConflicts_count.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblStat_DupsConflicts_count.Location = new System.Drawing.Point(14, 70);
            this.lblStat_DupsConflicts_count.Margin = new System.Windows.Forms.Padding(0, 1, 0, 1);
            this.lblStat_DupsConflicts_count.Name = "lblStat_DupsConflicts_count";
            this.lblStat_DupsConflicts_count.Size = new System.Drawing.Size(19, 21);
            this.lblStat_DupsConflicts_count.TabIndex = 50;
            this.lblStat_DupsConflicts_count.Text = "1";
            // 
            // lblStat_DupsDeleted_text
            // 
            this.lblStat_DupsDeleted_text.AutoSize = true;
            this.lblStat_DupsDeleted_text.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblStat_DupsDeleted_text.Location = new System.Drawing.Point(38, 47);
            this.lblStat_DupsDeleted_text.Margin = new System.Windows.Forms.Padding(0, 1, 0, 1);
            this.lblStat_DupsDeleted_text.Name = "lblStat_DupsDeleted_text";
            this.lblStat_DupsDeleted_text.Size = new System.Drawing.Size(167, 21);
            this.lblStat_DupsDeleted_text.TabIndex = 49;
            this.lblStat_DupsDeleted_text.Text = "Duplicate(s) Deleted";
            // 
            // lblStat_DupsDeleted_count
            // 
            this.lblStat_DupsDeleted_count.AutoSize = true;
            this.lblStat_DupsDeleted_count.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblStat_DupsDeleted_count.Location = new System.Drawing.Point(14, 47);
            this.lblStat_DupsDeleted_count.Margin = new System.Windows.Forms.Padding(0, 1, 0, 1);
            this.lblStat_DupsDeleted_count.Name = "lblStat_DupsDeleted_count";
            this.lblStat_DupsDeleted_count.Size = new System.Drawing.Size(19, 21);
            this.lblStat_DupsDeleted_count.TabIndex = 48;
            this.lblStat_DupsDeleted_count.Text = "1";
            // 
            // lblStat_SimilarsFound_text
            // 
            this.lblStat_SimilarsFound_text.AutoSize = true;
            this.lblStat_SimilarsFound_text.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblStat_SimilarsFound_text.Location = new System.Drawing.Point(38, 185);
            this.lblStat_SimilarsFound_text.Margin = new System.Windows.Forms.Padding(0, 1, 0, 1);
            this.lblStat_SimilarsFound_text.Name = "lblStat_SimilarsFound_text";
            this.lblStat_SimilarsFound_text.Size = new System.Drawing.Size(198, 21);
            this.lblStat_SimilarsFound_text.TabIndex = 59;
            this.lblStat_SimilarsFound_text.Text = "Similar Contact(s) Found";
            // 
            // lblStat_SimilarsFound_count
            // 
            this.lblStat_SimilarsFound_count.AutoSize = true;
            this.lblStat_SimilarsFound_count.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblStat_SimilarsFound_count.Location = new System.Drawing.Point(14, 185);
            this.lblStat_SimilarsFound_count.Margin = new System.Windows.Forms.Padding(0, 1, 0, 1);
            this.lblStat_SimilarsFound_count.Name = "lblStat_SimilarsFound_count";
            this.lblStat_SimilarsFound_count.Size = new System.Drawing.Size(19, 21);
            this.lblStat_SimilarsFound_count.TabIndex = 58;
            this.lblStat_SimilarsFound_count.Text = "1";
            // 
            // lblStat_SimilarsDeleted_text
            // 
            this.lblStat_SimilarsDeleted_text.AutoSize = true;
            this.lblStat_SimilarsDeleted_text.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblStat_SimilarsDeleted_text.Location = new System.Drawing.Point(37, 231);
            this.lblStat_SimilarsDeleted_text.Margin = new System.Windows.Forms.Padding(0, 1, 0, 1);
            this.lblStat_SimilarsDeleted_text.Name = "lblStat_SimilarsDeleted_text";
            this.lblStat_SimilarsDeleted_text.Size = new System.Drawing.Size(210, 21);
            this.lblStat_SimilarsDeleted_text.TabIndex = 63;
            this.lblStat_SimilarsDeleted_text.Text = "Similar Contact(s) Deleted";
            // 
            // lblStat_SimilarsDeleted_count
            // 
            this.lblStat_SimilarsDeleted_count.AutoSize = true;
            this.lblStat_SimilarsDeleted_count.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblStat_SimilarsDeleted_count.Location = new System.Drawing.Point(14, 231);
            this.lblStat_SimilarsDeleted_count.Margin = new System.Windows.Forms.Padding(0, 1, 0, 1);
            this.lblStat_SimilarsDeleted_count.Name = "lblStat_SimilarsDeleted_count";
            this.lblStat_SimilarsDeleted_count.Size = new System.Drawing.Size(19, 21);
            this.lblStat_SimilarsDeleted_count.TabIndex = 62;
            this.lblStat_SimilarsDeleted_count.Text = "1";
            // 
            // lblStat_SimilarsMerged_text
            // 
            this.lblStat_SimilarsMerged_text.AutoSize = true;
            this.lblStat_SimilarsMerged_text.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblStat_SimilarsMerged_text.Location = new System.Drawing.Point(38, 208);
            this.lblStat_SimilarsMerged_text.Margin = new System.Windows.Forms.Padding(0, 1, 0, 1);
            this.lblStat_SimilarsMerged_text.Name = "lblStat_SimilarsMerged_text";
            this.lblStat_SimilarsMerged_text.Size = new System.Drawing.Size(209, 21);
            this.lblStat_SimilarsMerged_text.TabIndex = 61;
            this.lblStat_SimilarsMerged_text.Text = "Similar Contact(s) Merged";
            // 
            // lblStat_SimilarsMerged_count
            // 
            this.lblStat_SimilarsMerged_count.AutoSize = true;
            this.lblStat_SimilarsMerged_count.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblStat_SimilarsMerged_count.Location = new System.Drawing.Point(14, 208);
            this.lblStat_SimilarsMerged_count.Margin = new System.Windows.Forms.Padding(0, 1, 0, 1);
            this.lblStat_SimilarsMerged_count.Name = "lblStat_SimilarsMerged_count";
            this.lblStat_SimilarsMerged_count.Size = new System.Drawing.Size(19, 21);
            this.lblStat_SimilarsMerged_count.TabIndex = 60;
            this.lblStat_SimilarsMerged_count.Text = "1";
            // 
            // lblStat_JunksEdited_text
            // 
            this.lblStat_JunksEdited_text.AutoSize = true;
            this.lblStat_JunksEdited_text.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblStat_JunksEdited_text.Location = new System.Drawing.Point(39, 116);
            this.lblStat_JunksEdited_text.Margin = new System.Windows.Forms.Padding(0, 1, 0, 1);
            this.lblStat_JunksEdited_text.Name = "lblStat_JunksEdited_text";
            this.lblStat_JunksEdited_text.Size = new System.Drawing.Size(181, 21);
            this.lblStat_JunksEdited_text.TabIndex = 55;
            this.lblStat_JunksEdited_text.Text = "Junk Contact(s) Edited";
            // 
            // lblStat_JunksEdited_count
            // 
            this.lblStat_JunksEdited_count.AutoSize = true;
            this.lblStat_JunksEdited_count.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblStat_JunksEdited_count.Location = new System.Drawing.Point(14, 116);
            this.lblStat_JunksEdited_count.Margin = new System.Windows.Forms.Padding(0, 1, 0, 1);
            this.lblStat_JunksEdited_count.Name = "lblStat_JunksEdited_count";
            this.lblStat_JunksEdited_count.Size = new System.Drawing.Size(19, 21);
            this.lblStat_JunksEdited_count.TabIndex = 54;
            this.lblStat_JunksEdited_count.Text = "1";
            // 
            // lblStat_JunksDeleted_text
            // 
            this.lblStat_JunksDeleted_text.AutoSize = true;
            this.lblStat_JunksDeleted_text.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblStat_JunksDeleted_text.Location = new System.Drawing.Point(39, 139);
            this.lblStat_JunksDeleted_text.Margin = new System.Windows.Forms.Padding(0, 1, 0, 1);
            this.lblStat_JunksDeleted_text.Name = "lblStat_JunksDeleted_text";
            this.lblStat_JunksDeleted_text.Size = new System.Drawing.Size(192, 21);
            this.lblStat_JunksDeleted_text.TabIndex = 57;
            this.lblStat_JunksDeleted_text.Text = "Junk Contact(s) Deleted";
            // 
            // lblStat_JunksDeleted_count
            // 
            this.lblStat_JunksDeleted_count.AutoSize = true;
            this.lblStat_JunksDeleted_count.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblStat_JunksDeleted_count.Location = new System.Drawing.Point(14, 139);
            this.lblStat_JunksDeleted_count.Margin = new System.Windows.Forms.Padding(0, 1, 0, 1);
            this.lblStat_JunksDeleted_count.Name = "lblStat_JunksDeleted_count";
            this.lblStat_JunksDeleted_count.Size = new System.Drawing.Size(19, 21);
            this.lblStat_JunksDeleted_count.TabIndex = 56;
            this.lblStat_JunksDeleted_count.Text = "1";
            // 
            // lblStat_JunksFound_text
            // 
            this.lblStat_JunksFound_text.AutoSize = true;
            this.lblStat_JunksFound_text.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblStat_JunksFound_text.Location = new System.Drawing.Point(38, 93);
            this.lblStat_JunksFound_text.Margin = new System.Windows.Forms.Padding(0, 1, 0, 1);
            this.lblStat_JunksFound_text.Name = "lblStat_JunksFound_text";
            this.lblStat_JunksFound_text.Size = new System.Drawing.Size(180, 21);
            this.lblStat_JunksFound_text.TabIndex = 53;
            this.lblStat_JunksFound_text.Text = "Junk Contact(s) Found";
            // 
            // lblStat_JunksFound_count
            // 
            this.lblStat_JunksFound_count.AutoSize = true;
            this.lblStat_JunksFound_count.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblStat_JunksFound_count.Location = new System.Drawing.Point(14, 93);
            this.lblStat_JunksFound_count.Margin = new System.Windows.Forms.Padding(0, 1, 0, 1);
            this.lblStat_JunksFound_count.Name = "lblStat_JunksFound_count";
            this.lblStat_JunksFound_count.Size = new System.Drawing.Size(19, 21);
            this.lblStat_JunksFound_count.TabIndex = 52;
            this.lblStat_JunksFound_count.Text = "1";
            // 
            // lblStat_DupsMerged_text
            // 
            this.lblStat_DupsMerged_text.AutoSize = true;
            this.lblStat_DupsMerged_text.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblStat_DupsMerged_text.Location = new System.Drawing.Point(39, 24);
            this.lblStat_DupsMerged_text.Margin = new System.Windows.Forms.Padding(0, 1, 0, 1);
            this.lblStat_DupsMerged_text.Name = "lblStat_DupsMerged_text";
            this.lblStat_DupsMerged_text.Size = new System.Drawing.Size(166, 21);
            this.lblStat_DupsMerged_text.TabIndex = 47;
            this.lblStat_DupsMerged_text.Text = "Duplicate(s) Merged";
            // 
            // lblStat_DupsMerged_count
            // 
            this.lblStat_DupsMerged_count.AutoSize = true;
            this.lblStat_DupsMerged_count.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblStat_DupsMerged_count.Location = new System.Drawing.Point(14, 24);
            this.lblStat_DupsMerged_count.Margin = new System.Windows.Forms.Padding(0, 1, 0, 1);
            this.lblStat_DupsMerged_count.Name = "lblStat_DupsMerged_count";
            this.lblStat_DupsMerged_count.Size = new System.Drawing.Size(19, 21);
            this.lblStat_DupsMerged_count.TabIndex = 46;
            this.lblStat_DupsMerged_count.Text = "1";
            // 
            // lblStat_DupsFound_text
            // 
            this.lblStat_DupsFound_text.AutoSize = true;
            this.lblStat_DupsFound_text.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblStat_DupsFound_text.Location = new System.Drawing.Point(39, 1);
            this.lblStat_DupsFound_text.Margin = new System.Windows.Forms.Padding(0, 1, 0, 1);
            this.lblStat_DupsFound_text.Name = "lblStat_DupsFound_text";
            this.lblStat_DupsFound_text.Size = new System.Drawing.Size(155, 21);
            this.lblStat_DupsFound_text.TabIndex = 45;
            this.lblStat_DupsFound_text.Text = "Duplicate(s) Found";
            // 
            // lblStat_DupsFound_count
            // 
            this.lblStat_DupsFound_count.AutoSize = true;
            this.lblStat_DupsFound_count.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblStat_DupsFound_count.Location = new System.Drawing.Point(14, 1);
            this.lblStat_DupsFound_count.Margin = new System.Windows.Forms.Padding(0, 1, 0, 1);
            this.lblStat_DupsFound_count.Name = "lblStat_DupsFound_count";
            this.lblStat_DupsFound_count.Size = new System.Drawing.Size(19, 21);
            this.lblStat_DupsFound_count.TabIndex = 44;
            this.lblStat_DupsFound_count.Text = "1";
            // 
            // lblStats
            // 
            this.lblStats.AutoSize = true;
            this.lblStats.Location = new System.Drawing.Point(26, 138);
            this.lblStats.Name = "lblStats";
            this.lblStats.Size = new System.Drawing.Size(83, 21);
            this.lblStats.TabIndex = 41;
            this.lblStats.Text = "<lblStats>";
            // 
            // ctlFolder
            // 
            this.ctlFolder.BackColor = System.Drawing.SystemColors.Window;
            this.ctlFolder.FolderFont = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.ctlFolder.FolderPath = "Hello\\World";
            this.ctlFolder.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.ctlFolder.ItemType = 2;
            this.ctlFolder.Location = new System.Drawing.Point(30, 69);
            this.ctlFolder.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.ctlFolder.Name = "ctlFolder";
            this.ctlFolder.Size = new System.Drawing.Size(728, 54);
            this.ctlFolder.TabIndex = 1;
            this.ctlFolder.TabStop = false;
            // 
            // lblFolder
            // 
            this.lblFolder.AutoSize = true;
            this.lblFolder.Location = new System.Drawing.Point(26, 36);
            this.lblFolder.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblFolder.Name = "lblFolder";
            this.lblFolder.Size = new System.Drawing.Size(93, 21);
            this.lblFolder.TabIndex = 0;
            this.lblFolder.Text = "<lblFolder>";
            // 
            // lblNextHint
            // 
            this.lblNextHint.AutoSize = true;
            this.lblNextHint.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblNextHint.Location = new System.Drawing.Point(26, 341);
            this.lblNextHint.Name = "lblNextHint";
            this.lblNextHint.Size = new System.Drawing.Size(147, 42);
            this.lblNextHint.TabIndex = 24;
            this.lblNextHint.Text = "<lblNextHint.line1>\r\n<lblNextHint.line2>";
            // 
            // CtlWizard2PageDone
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.picBanner);
            this.Controls.Add(this.panStats2);
            this.Controls.Add(this.lang);
            this.Controls.Add(this.panStats);
            this.Controls.Add(this.lblStats);
            this.Controls.Add(this.ctlFolder);
            this.Controls.Add(this.lblFolder);
            this.Controls.Add(this.lblNextHint);
            this.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.Name = "CtlWizard2PageDone";
            this.Size = new System.Drawing.Size(1784, 472);
            this.mnuDebug.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.picBanner)).EndInit();
            this.panStats2.ResumeLayout(false);
            this.panStats2.PerformLayout();
            this.panStats.ResumeLayout(false);
            this.panStats.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private CLangControl lang;
        private CtlFolder ctlFolder;
        private System.Windows.Forms.Label lblFolder;
        private System.Windows.Forms.Label lblNextHint;
        private System.Windows.Forms.Label lblStats;
        private System.Windows.Forms.Panel panStats;
        private System.Windows.Forms.Label lblStat_PossibleSimilarsFound_text;
        private System.Windows.Forms.Label lblStat_PossibleSimilarsFound_count;
        private CLinkLabel lblStat_DupsConflicts_text;
        private System.Windows.Forms.Label lblStat_DupsConflicts_count;
        private System.Windows.Forms.Label lblStat_DupsDeleted_text;
        private System.Windows.Forms.Label lblStat_DupsDeleted_count;
        private System.Windows.Forms.Label lblStat_SimilarsFound_text;
        private System.Windows.Forms.Label lblStat_SimilarsFound_count;
        private System.Windows.Forms.Label lblStat_SimilarsDeleted_text;
        private System.Windows.Forms.Label lblStat_SimilarsDeleted_count;
        private System.Windows.Forms.Label lblStat_SimilarsMerged_text;
        private System.Windows.Forms.Label lblStat_SimilarsMerged_count;
        private System.Windows.Forms.Label lblStat_JunksEdited_text;
        private System.Windows.Forms.Label lblStat_JunksEdited_count;
        private System.Windows.Forms.Label lblStat_JunksDeleted_text;
        private System.Windows.Forms.Label lblStat_JunksDeleted_count;
        private System.Windows.Forms.Label lblStat_JunksFound_text;
        private System.Windows.Forms.Label lblStat_JunksFound_count;
        private System.Windows.Forms.Label lblStat_DupsMerged_text;
        private System.Windows.Forms.Label lblStat_DupsMerged_count;
        private System.Windows.Forms.Label lblStat_DupsFound_text;
        private System.Windows.Forms.Label lblStat_DupsFound_count;
        private System.Windows.Forms.ContextMenuStrip mnuDebug;
        private System.Windows.Forms.ToolStripMenuItem mnuDebugTrial;
        private System.Windows.Forms.ToolStripMenuItem mnuDebugActivated;
        private System.Windows.Forms.ToolStripSeparator sepDebug1;
        private System.Windows.Forms.ToolStripMenuItem mnuDebugHideConflicts;
        private System.Windows.Forms.ToolStripMenuItem mnuDebugShowConflicts;
        private System.Windows.Forms.ToolStripSeparator sepDebug2;
        private System.Windows.Forms.ToolStripMenuItem mnuDebugEditStats;
        private System.Windows.Forms.ToolStripMenuItem mnuDebugDeleteDuplicates;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.Label lblFontNormal;
        private System.Windows.Forms.Label lblFontBold;
        private System.Windows.Forms.Panel panStats2;
        private System.Windows.Forms.Label lblStat2_Similars3_countFound;
        private System.Windows.Forms.Label lblStat2_Similars2_text;
        private System.Windows.Forms.Label lblStat2_Similars4_text;
        private System.Windows.Forms.Label lblStat2_Similars1_countProcessed;
        private System.Windows.Forms.Label lblStat2_Junks3_countFound;
        private System.Windows.Forms.Label lblStat2_Junks2_text;
        private System.Windows.Forms.Label lblStat2_Junks4_text;
        private System.Windows.Forms.Label lblStat2_Junks1_countProcessed;
        private System.Windows.Forms.Label lblStat2_Dups3_countFound;
        private System.Windows.Forms.Label lblStat2_Dups2_text;
        private System.Windows.Forms.Label lblStat2_Dups4_text;
        private System.Windows.Forms.Label lblStat2_Dups1_countProcessed;
        private System.Windows.Forms.PictureBox picBanner;
    }
}
