namespace DuplicateRemover
{
    partial class FormDebug
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.chkDebugButton = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.cboWizardModalMode = new System.Windows.Forms.ComboBox();
            this.btnClose = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.cboForm = new System.Windows.Forms.ComboBox();
            this.btnShowForm = new System.Windows.Forms.Button();
            this.cboDumpForm = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.cboLogLevel = new System.Windows.Forms.ComboBox();
            this.label10 = new System.Windows.Forms.Label();
            this.cboCLExtraLogLevel = new System.Windows.Forms.ComboBox();
            this.btnOpenLogFolder = new System.Windows.Forms.Button();
            this.grpContactBases = new System.Windows.Forms.GroupBox();
            this.btnClear = new System.Windows.Forms.Button();
            this.btnFind = new System.Windows.Forms.Button();
            this.txtFetchMaxSeconds = new System.Windows.Forms.TextBox();
            this.lblFetchMaxSeconds = new System.Windows.Forms.Label();
            this.lblContactCount = new System.Windows.Forms.Label();
            this.lblPhone = new System.Windows.Forms.Label();
            this.cboPhone = new System.Windows.Forms.ComboBox();
            this.btnSyncBaseForce = new System.Windows.Forms.Button();
            this.cboBases = new System.Windows.Forms.ComboBox();
            this.btnResetBase = new System.Windows.Forms.Button();
            this.btnRestrict = new System.Windows.Forms.Button();
            this.lblEmail = new System.Windows.Forms.Label();
            this.cboEmail = new System.Windows.Forms.ComboBox();
            this.lblCompany = new System.Windows.Forms.Label();
            this.cboCompany = new System.Windows.Forms.ComboBox();
            this.lblLastName = new System.Windows.Forms.Label();
            this.cboLastName = new System.Windows.Forms.ComboBox();
            this.lblFirstName = new System.Windows.Forms.Label();
            this.cboFirstName = new System.Windows.Forms.ComboBox();
            this.btnSyncBase = new System.Windows.Forms.Button();
            this.btnSaveBase = new System.Windows.Forms.Button();
            this.btnLoadBase = new System.Windows.Forms.Button();
            this.btnTest = new System.Windows.Forms.Button();
            this.btnGCCollect = new System.Windows.Forms.Button();
            this.btnPackLogs = new System.Windows.Forms.Button();
            this.cboLang = new System.Windows.Forms.ComboBox();
            this.label5 = new System.Windows.Forms.Label();
            this.btnRestoreFB = new System.Windows.Forms.Button();
            this.chkPostEvents2GoogleAnalytics = new System.Windows.Forms.CheckBox();
            this.chkLangDebugTexts = new System.Windows.Forms.CheckBox();
            this.cboWizardsSwitching = new System.Windows.Forms.ComboBox();
            this.label6 = new System.Windows.Forms.Label();
            this.btnShowDPI = new System.Windows.Forms.Button();
            this.grpContactBases.SuspendLayout();
            this.SuspendLayout();
            // 
            // chkDebugButton
            // 
            this.chkDebugButton.AutoSize = true;
            this.chkDebugButton.Location = new System.Drawing.Point(12, 12);
            this.chkDebugButton.Name = "chkDebugButton";
            this.chkDebugButton.Size = new System.Drawing.Size(196, 17);
            this.chkDebugButton.TabIndex = 0;
            this.chkDebugButton.Text = "Show \"DEBUG\" button in DK Menu";
            this.chkDebugButton.UseVisualStyleBackColor = true;
            this.chkDebugButton.CheckedChanged += new System.EventHandler(this.chkDebugButton_CheckedChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 119);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(105, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Wizard Modal Mode:";
            // 
            // cboWizardModalMode
            // 
            this.cboWizardModalMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboWizardModalMode.FormattingEnabled = true;
            this.cboWizardModalMode.Location = new System.Drawing.Point(123, 116);
            this.cboWizardModalMode.Name = "cboWizardModalMode";
            this.cboWizardModalMode.Size = new System.Drawing.Size(228, 21);
            this.cboWizardModalMode.TabIndex = 2;
            this.cboWizardModalMode.SelectedIndexChanged += new System.EventHandler(this.cboWizardModalMode_SelectedIndexChanged);
            // 
            // btnClose
            // 
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnClose.Location = new System.Drawing.Point(180, 548);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(82, 29);
            this.btnClose.TabIndex = 3;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 200);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(38, 13);
            this.label2.TabIndex = 4;
            this.label2.Text = "Forms:";
            // 
            // cboForm
            // 
            this.cboForm.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboForm.FormattingEnabled = true;
            this.cboForm.Location = new System.Drawing.Point(123, 197);
            this.cboForm.MaxDropDownItems = 16;
            this.cboForm.Name = "cboForm";
            this.cboForm.Size = new System.Drawing.Size(228, 21);
            this.cboForm.TabIndex = 5;
            // 
            // btnShowForm
            // 
            this.btnShowForm.Location = new System.Drawing.Point(358, 193);
            this.btnShowForm.Name = "btnShowForm";
            this.btnShowForm.Size = new System.Drawing.Size(71, 27);
            this.btnShowForm.TabIndex = 6;
            this.btnShowForm.Text = "Show Form";
            this.btnShowForm.UseVisualStyleBackColor = true;
            this.btnShowForm.Click += new System.EventHandler(this.btnShowForm_Click);
            // 
            // cboDumpForm
            // 
            this.cboDumpForm.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboDumpForm.FormattingEnabled = true;
            this.cboDumpForm.Location = new System.Drawing.Point(123, 224);
            this.cboDumpForm.Name = "cboDumpForm";
            this.cboDumpForm.Size = new System.Drawing.Size(228, 21);
            this.cboDumpForm.TabIndex = 8;
            this.cboDumpForm.SelectedIndexChanged += new System.EventHandler(this.cboDumpForm_SelectedIndexChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(12, 227);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(94, 13);
            this.label3.TabIndex = 9;
            this.label3.Text = "Dump Form Mode:";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(12, 65);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(54, 13);
            this.label4.TabIndex = 11;
            this.label4.Text = "LogLevel:";
            // 
            // cboLogLevel
            // 
            this.cboLogLevel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboLogLevel.FormattingEnabled = true;
            this.cboLogLevel.Location = new System.Drawing.Point(123, 62);
            this.cboLogLevel.Name = "cboLogLevel";
            this.cboLogLevel.Size = new System.Drawing.Size(229, 21);
            this.cboLogLevel.TabIndex = 10;
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(12, 92);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(97, 13);
            this.label10.TabIndex = 13;
            this.label10.Text = "CL_ExtraLogLevel:";
            // 
            // cboCLExtraLogLevel
            // 
            this.cboCLExtraLogLevel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboCLExtraLogLevel.FormattingEnabled = true;
            this.cboCLExtraLogLevel.Location = new System.Drawing.Point(123, 89);
            this.cboCLExtraLogLevel.Name = "cboCLExtraLogLevel";
            this.cboCLExtraLogLevel.Size = new System.Drawing.Size(228, 21);
            this.cboCLExtraLogLevel.TabIndex = 12;
            // 
            // btnOpenLogFolder
            // 
            this.btnOpenLogFolder.Location = new System.Drawing.Point(358, 62);
            this.btnOpenLogFolder.Name = "btnOpenLogFolder";
            this.btnOpenLogFolder.Size = new System.Drawing.Size(71, 48);
            this.btnOpenLogFolder.TabIndex = 14;
            this.btnOpenLogFolder.Text = "Open Log Folder";
            this.btnOpenLogFolder.UseVisualStyleBackColor = true;
            this.btnOpenLogFolder.Click += new System.EventHandler(this.btnOpenLogFolder_Click);
            // 
            // grpContactBases
            // 
            this.grpContactBases.Controls.Add(this.btnClear);
            this.grpContactBases.Controls.Add(this.btnFind);
            this.grpContactBases.Controls.Add(this.txtFetchMaxSeconds);
            this.grpContactBases.Controls.Add(this.lblFetchMaxSeconds);
            this.grpContactBases.Controls.Add(this.lblContactCount);
            this.grpContactBases.Controls.Add(this.lblPhone);
            this.grpContactBases.Controls.Add(this.cboPhone);
            this.grpContactBases.Controls.Add(this.btnSyncBaseForce);
            this.grpContactBases.Controls.Add(this.cboBases);
            this.grpContactBases.Controls.Add(this.btnResetBase);
            this.grpContactBases.Controls.Add(this.btnRestrict);
            this.grpContactBases.Controls.Add(this.lblEmail);
            this.grpContactBases.Controls.Add(this.cboEmail);
            this.grpContactBases.Controls.Add(this.lblCompany);
            this.grpContactBases.Controls.Add(this.cboCompany);
            this.grpContactBases.Controls.Add(this.lblLastName);
            this.grpContactBases.Controls.Add(this.cboLastName);
            this.grpContactBases.Controls.Add(this.lblFirstName);
            this.grpContactBases.Controls.Add(this.cboFirstName);
            this.grpContactBases.Controls.Add(this.btnSyncBase);
            this.grpContactBases.Controls.Add(this.btnSaveBase);
            this.grpContactBases.Controls.Add(this.btnLoadBase);
            this.grpContactBases.Location = new System.Drawing.Point(12, 252);
            this.grpContactBases.Name = "grpContactBases";
            this.grpContactBases.Size = new System.Drawing.Size(420, 252);
            this.grpContactBases.TabIndex = 19;
            this.grpContactBases.TabStop = false;
            this.grpContactBases.Text = "Contact Bases";
            // 
            // btnClear
            // 
            this.btnClear.Location = new System.Drawing.Point(322, 210);
            this.btnClear.Name = "btnClear";
            this.btnClear.Size = new System.Drawing.Size(79, 28);
            this.btnClear.TabIndex = 24;
            this.btnClear.Text = "Clear";
            this.btnClear.UseVisualStyleBackColor = true;
            this.btnClear.Click += new System.EventHandler(this.btnClear_Click);
            // 
            // btnFind
            // 
            this.btnFind.Location = new System.Drawing.Point(237, 210);
            this.btnFind.Name = "btnFind";
            this.btnFind.Size = new System.Drawing.Size(79, 28);
            this.btnFind.TabIndex = 23;
            this.btnFind.Text = "Find";
            this.btnFind.UseVisualStyleBackColor = true;
            this.btnFind.Click += new System.EventHandler(this.btnFind_Click);
            // 
            // txtFetchMaxSeconds
            // 
            this.txtFetchMaxSeconds.Location = new System.Drawing.Point(237, 32);
            this.txtFetchMaxSeconds.Name = "txtFetchMaxSeconds";
            this.txtFetchMaxSeconds.Size = new System.Drawing.Size(150, 20);
            this.txtFetchMaxSeconds.TabIndex = 22;
            // 
            // lblFetchMaxSeconds
            // 
            this.lblFetchMaxSeconds.AutoSize = true;
            this.lblFetchMaxSeconds.Location = new System.Drawing.Point(234, 16);
            this.lblFetchMaxSeconds.Name = "lblFetchMaxSeconds";
            this.lblFetchMaxSeconds.Size = new System.Drawing.Size(105, 13);
            this.lblFetchMaxSeconds.TabIndex = 21;
            this.lblFetchMaxSeconds.Text = "Fetch_MaxSeconds:";
            // 
            // lblContactCount
            // 
            this.lblContactCount.AutoSize = true;
            this.lblContactCount.Location = new System.Drawing.Point(319, 101);
            this.lblContactCount.Name = "lblContactCount";
            this.lblContactCount.Size = new System.Drawing.Size(10, 13);
            this.lblContactCount.TabIndex = 20;
            this.lblContactCount.Text = " ";
            // 
            // lblPhone
            // 
            this.lblPhone.AutoSize = true;
            this.lblPhone.Location = new System.Drawing.Point(8, 199);
            this.lblPhone.Name = "lblPhone";
            this.lblPhone.Size = new System.Drawing.Size(38, 13);
            this.lblPhone.TabIndex = 19;
            this.lblPhone.Text = "Phone";
            // 
            // cboPhone
            // 
            this.cboPhone.FormattingEnabled = true;
            this.cboPhone.Location = new System.Drawing.Point(11, 215);
            this.cboPhone.Name = "cboPhone";
            this.cboPhone.Size = new System.Drawing.Size(126, 21);
            this.cboPhone.TabIndex = 18;
            // 
            // btnSyncBaseForce
            // 
            this.btnSyncBaseForce.Location = new System.Drawing.Point(287, 67);
            this.btnSyncBaseForce.Name = "btnSyncBaseForce";
            this.btnSyncBaseForce.Size = new System.Drawing.Size(69, 21);
            this.btnSyncBaseForce.TabIndex = 17;
            this.btnSyncBaseForce.Text = "Sync(force)";
            this.btnSyncBaseForce.UseVisualStyleBackColor = true;
            this.btnSyncBaseForce.Click += new System.EventHandler(this.btnSyncBaseForce_Click);
            // 
            // cboBases
            // 
            this.cboBases.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboBases.FormattingEnabled = true;
            this.cboBases.Location = new System.Drawing.Point(11, 67);
            this.cboBases.Name = "cboBases";
            this.cboBases.Size = new System.Drawing.Size(222, 21);
            this.cboBases.TabIndex = 16;
            this.cboBases.SelectedIndexChanged += new System.EventHandler(this.cboBases_SelectedIndexChanged);
            // 
            // btnResetBase
            // 
            this.btnResetBase.Location = new System.Drawing.Point(362, 67);
            this.btnResetBase.Name = "btnResetBase";
            this.btnResetBase.Size = new System.Drawing.Size(44, 21);
            this.btnResetBase.TabIndex = 15;
            this.btnResetBase.Text = "Reset";
            this.btnResetBase.UseVisualStyleBackColor = true;
            this.btnResetBase.Click += new System.EventHandler(this.btnResetBase_Click);
            // 
            // btnRestrict
            // 
            this.btnRestrict.Location = new System.Drawing.Point(154, 210);
            this.btnRestrict.Name = "btnRestrict";
            this.btnRestrict.Size = new System.Drawing.Size(79, 28);
            this.btnRestrict.TabIndex = 11;
            this.btnRestrict.Text = "Restrict";
            this.btnRestrict.UseVisualStyleBackColor = true;
            this.btnRestrict.Click += new System.EventHandler(this.btnRestrict_Click);
            // 
            // lblEmail
            // 
            this.lblEmail.AutoSize = true;
            this.lblEmail.Location = new System.Drawing.Point(151, 150);
            this.lblEmail.Name = "lblEmail";
            this.lblEmail.Size = new System.Drawing.Size(32, 13);
            this.lblEmail.TabIndex = 10;
            this.lblEmail.Text = "Email";
            // 
            // cboEmail
            // 
            this.cboEmail.FormattingEnabled = true;
            this.cboEmail.Location = new System.Drawing.Point(154, 166);
            this.cboEmail.Name = "cboEmail";
            this.cboEmail.Size = new System.Drawing.Size(202, 21);
            this.cboEmail.TabIndex = 9;
            // 
            // lblCompany
            // 
            this.lblCompany.AutoSize = true;
            this.lblCompany.Location = new System.Drawing.Point(8, 150);
            this.lblCompany.Name = "lblCompany";
            this.lblCompany.Size = new System.Drawing.Size(51, 13);
            this.lblCompany.TabIndex = 8;
            this.lblCompany.Text = "Company";
            // 
            // cboCompany
            // 
            this.cboCompany.FormattingEnabled = true;
            this.cboCompany.Location = new System.Drawing.Point(11, 166);
            this.cboCompany.Name = "cboCompany";
            this.cboCompany.Size = new System.Drawing.Size(126, 21);
            this.cboCompany.TabIndex = 7;
            // 
            // lblLastName
            // 
            this.lblLastName.AutoSize = true;
            this.lblLastName.Location = new System.Drawing.Point(151, 101);
            this.lblLastName.Name = "lblLastName";
            this.lblLastName.Size = new System.Drawing.Size(58, 13);
            this.lblLastName.TabIndex = 6;
            this.lblLastName.Text = "Last Name";
            // 
            // cboLastName
            // 
            this.cboLastName.FormattingEnabled = true;
            this.cboLastName.Location = new System.Drawing.Point(154, 117);
            this.cboLastName.Name = "cboLastName";
            this.cboLastName.Size = new System.Drawing.Size(126, 21);
            this.cboLastName.TabIndex = 5;
            // 
            // lblFirstName
            // 
            this.lblFirstName.AutoSize = true;
            this.lblFirstName.Location = new System.Drawing.Point(8, 101);
            this.lblFirstName.Name = "lblFirstName";
            this.lblFirstName.Size = new System.Drawing.Size(54, 13);
            this.lblFirstName.TabIndex = 4;
            this.lblFirstName.Text = "FirstName";
            // 
            // cboFirstName
            // 
            this.cboFirstName.FormattingEnabled = true;
            this.cboFirstName.Location = new System.Drawing.Point(11, 117);
            this.cboFirstName.Name = "cboFirstName";
            this.cboFirstName.Size = new System.Drawing.Size(126, 21);
            this.cboFirstName.TabIndex = 3;
            // 
            // btnSyncBase
            // 
            this.btnSyncBase.Location = new System.Drawing.Point(239, 67);
            this.btnSyncBase.Name = "btnSyncBase";
            this.btnSyncBase.Size = new System.Drawing.Size(42, 21);
            this.btnSyncBase.TabIndex = 2;
            this.btnSyncBase.Text = "Sync";
            this.btnSyncBase.UseVisualStyleBackColor = true;
            this.btnSyncBase.Click += new System.EventHandler(this.btnSyncBase_Click);
            // 
            // btnSaveBase
            // 
            this.btnSaveBase.Location = new System.Drawing.Point(112, 19);
            this.btnSaveBase.Name = "btnSaveBase";
            this.btnSaveBase.Size = new System.Drawing.Size(94, 30);
            this.btnSaveBase.TabIndex = 1;
            this.btnSaveBase.Text = "Save Bases";
            this.btnSaveBase.UseVisualStyleBackColor = true;
            this.btnSaveBase.Click += new System.EventHandler(this.btnSaveBase_Click);
            // 
            // btnLoadBase
            // 
            this.btnLoadBase.Location = new System.Drawing.Point(11, 19);
            this.btnLoadBase.Name = "btnLoadBase";
            this.btnLoadBase.Size = new System.Drawing.Size(95, 30);
            this.btnLoadBase.TabIndex = 0;
            this.btnLoadBase.Text = "Load Bases";
            this.btnLoadBase.UseVisualStyleBackColor = true;
            this.btnLoadBase.Click += new System.EventHandler(this.btnLoadBase_Click);
            // 
            // btnTest
            // 
            this.btnTest.Location = new System.Drawing.Point(12, 510);
            this.btnTest.Name = "btnTest";
            this.btnTest.Size = new System.Drawing.Size(162, 29);
            this.btnTest.TabIndex = 20;
            this.btnTest.Text = "ActiveExplorer.ReferenceCount";
            this.btnTest.UseVisualStyleBackColor = true;
            this.btnTest.Click += new System.EventHandler(this.btnActiveExplorerReferenceCount_Click);
            // 
            // btnGCCollect
            // 
            this.btnGCCollect.Location = new System.Drawing.Point(180, 510);
            this.btnGCCollect.Name = "btnGCCollect";
            this.btnGCCollect.Size = new System.Drawing.Size(82, 29);
            this.btnGCCollect.TabIndex = 21;
            this.btnGCCollect.Text = "GC.Collect";
            this.btnGCCollect.UseVisualStyleBackColor = true;
            this.btnGCCollect.Click += new System.EventHandler(this.btnGCCollect_Click);
            // 
            // btnPackLogs
            // 
            this.btnPackLogs.Location = new System.Drawing.Point(358, 113);
            this.btnPackLogs.Name = "btnPackLogs";
            this.btnPackLogs.Size = new System.Drawing.Size(72, 19);
            this.btnPackLogs.TabIndex = 22;
            this.btnPackLogs.Text = "PackLogs";
            this.btnPackLogs.UseVisualStyleBackColor = true;
            this.btnPackLogs.Click += new System.EventHandler(this.btnPackLogs_Click);
            // 
            // cboLang
            // 
            this.cboLang.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboLang.FormattingEnabled = true;
            this.cboLang.Location = new System.Drawing.Point(123, 170);
            this.cboLang.Name = "cboLang";
            this.cboLang.Size = new System.Drawing.Size(178, 21);
            this.cboLang.TabIndex = 24;
            this.cboLang.SelectedIndexChanged += new System.EventHandler(this.cboLang_SelectedIndexChanged);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(12, 173);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(34, 13);
            this.label5.TabIndex = 23;
            this.label5.Text = "Lang:";
            // 
            // btnRestoreFB
            // 
            this.btnRestoreFB.Location = new System.Drawing.Point(339, 510);
            this.btnRestoreFB.Name = "btnRestoreFB";
            this.btnRestoreFB.Size = new System.Drawing.Size(74, 29);
            this.btnRestoreFB.TabIndex = 25;
            this.btnRestoreFB.Text = "FB.Restore";
            this.btnRestoreFB.UseVisualStyleBackColor = true;
            this.btnRestoreFB.Click += new System.EventHandler(this.btnRestoreFB_Click);
            // 
            // chkPostEvents2GoogleAnalytics
            // 
            this.chkPostEvents2GoogleAnalytics.AutoSize = true;
            this.chkPostEvents2GoogleAnalytics.Location = new System.Drawing.Point(12, 35);
            this.chkPostEvents2GoogleAnalytics.Name = "chkPostEvents2GoogleAnalytics";
            this.chkPostEvents2GoogleAnalytics.Size = new System.Drawing.Size(176, 17);
            this.chkPostEvents2GoogleAnalytics.TabIndex = 26;
            this.chkPostEvents2GoogleAnalytics.Text = "Post events to Google Analytics";
            this.chkPostEvents2GoogleAnalytics.UseVisualStyleBackColor = true;
            this.chkPostEvents2GoogleAnalytics.CheckedChanged += new System.EventHandler(this.chkPostEvents2GoogleAnalytics_CheckedChanged);
            // 
            // chkLangDebugTexts
            // 
            this.chkLangDebugTexts.AutoSize = true;
            this.chkLangDebugTexts.Location = new System.Drawing.Point(307, 172);
            this.chkLangDebugTexts.Name = "chkLangDebugTexts";
            this.chkLangDebugTexts.Size = new System.Drawing.Size(125, 17);
            this.chkLangDebugTexts.TabIndex = 27;
            this.chkLangDebugTexts.Text = "Mark localized !texts!";
            this.chkLangDebugTexts.UseVisualStyleBackColor = true;
            this.chkLangDebugTexts.CheckedChanged += new System.EventHandler(this.chkLangDebugTexts_CheckedChanged);
            // 
            // cboWizardsSwitching
            // 
            this.cboWizardsSwitching.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboWizardsSwitching.FormattingEnabled = true;
            this.cboWizardsSwitching.Location = new System.Drawing.Point(123, 143);
            this.cboWizardsSwitching.Name = "cboWizardsSwitching";
            this.cboWizardsSwitching.Size = new System.Drawing.Size(228, 21);
            this.cboWizardsSwitching.TabIndex = 29;
            this.cboWizardsSwitching.SelectedIndexChanged += new System.EventHandler(this.cboWizardsSwitching_SelectedIndexChanged);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(12, 146);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(92, 13);
            this.label6.TabIndex = 28;
            this.label6.Text = "Wizard Switching:";
            // 
            // btnShowDPI
            // 
            this.btnShowDPI.Cursor = System.Windows.Forms.Cursors.Default;
            this.btnShowDPI.Location = new System.Drawing.Point(357, 224);
            this.btnShowDPI.Name = "btnShowDPI";
            this.btnShowDPI.Size = new System.Drawing.Size(72, 27);
            this.btnShowDPI.TabIndex = 30;
            this.btnShowDPI.Text = "Show DPI";
            this.btnShowDPI.UseVisualStyleBackColor = true;
            this.btnShowDPI.Click += new System.EventHandler(this.btnShowDPI_Click);
            // 
            // FormDebug
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.CancelButton = this.btnClose;
            this.ClientSize = new System.Drawing.Size(448, 596);
            this.Controls.Add(this.btnShowDPI);
            this.Controls.Add(this.cboWizardsSwitching);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.chkLangDebugTexts);
            this.Controls.Add(this.chkPostEvents2GoogleAnalytics);
            this.Controls.Add(this.btnRestoreFB);
            this.Controls.Add(this.cboLang);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.btnPackLogs);
            this.Controls.Add(this.btnGCCollect);
            this.Controls.Add(this.btnTest);
            this.Controls.Add(this.grpContactBases);
            this.Controls.Add(this.btnOpenLogFolder);
            this.Controls.Add(this.label10);
            this.Controls.Add(this.cboCLExtraLogLevel);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.cboLogLevel);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.cboDumpForm);
            this.Controls.Add(this.btnShowForm);
            this.Controls.Add(this.cboForm);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.cboWizardModalMode);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.chkDebugButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormDebug";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "braveBex Duplicate Remover - DEBUG";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormDebug_FormClosing);
            this.Load += new System.EventHandler(this.FormDebug_Load);
            this.grpContactBases.ResumeLayout(false);
            this.grpContactBases.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.CheckBox chkDebugButton;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox cboWizardModalMode;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox cboForm;
        private System.Windows.Forms.Button btnShowForm;
        private System.Windows.Forms.ComboBox cboDumpForm;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ComboBox cboLogLevel;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.ComboBox cboCLExtraLogLevel;
        private System.Windows.Forms.Button btnOpenLogFolder;
        private System.Windows.Forms.GroupBox grpContactBases;
        private System.Windows.Forms.Button btnRestrict;
        private System.Windows.Forms.Label lblEmail;
        private System.Windows.Forms.ComboBox cboEmail;
        private System.Windows.Forms.Label lblCompany;
        private System.Windows.Forms.ComboBox cboCompany;
        private System.Windows.Forms.Label lblLastName;
        private System.Windows.Forms.ComboBox cboLastName;
        private System.Windows.Forms.Label lblFirstName;
        private System.Windows.Forms.ComboBox cboFirstName;
        private System.Windows.Forms.Button btnSyncBase;
        private System.Windows.Forms.Button btnSaveBase;
        private System.Windows.Forms.Button btnLoadBase;
        private System.Windows.Forms.Button btnResetBase;
        private System.Windows.Forms.ComboBox cboBases;
        private System.Windows.Forms.Label lblPhone;
        private System.Windows.Forms.ComboBox cboPhone;
        private System.Windows.Forms.Button btnSyncBaseForce;
        private System.Windows.Forms.Label lblContactCount;
        private System.Windows.Forms.TextBox txtFetchMaxSeconds;
        private System.Windows.Forms.Label lblFetchMaxSeconds;
        private System.Windows.Forms.Button btnFind;
        private System.Windows.Forms.Button btnClear;
        private System.Windows.Forms.Button btnTest;
        private System.Windows.Forms.Button btnGCCollect;
        private System.Windows.Forms.Button btnPackLogs;
        private System.Windows.Forms.ComboBox cboLang;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Button btnRestoreFB;
        private System.Windows.Forms.CheckBox chkPostEvents2GoogleAnalytics;
        private System.Windows.Forms.CheckBox chkLangDebugTexts;
        private System.Windows.Forms.ComboBox cboWizardsSwitching;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Button btnShowDPI;
    }
}
