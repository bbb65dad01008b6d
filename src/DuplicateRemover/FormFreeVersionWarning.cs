/*
 * Dialog shown in the free version, offering Activate, Purchase and Close. The UTM source and
 * medium given to the constructor are stored before the controls are built and are read only when
 * Purchase passes them to Globals.BuyOnline. The dialog closes after activation when
 * Globals.Lib.GetRest returns 0. Close and Escape both close it with a Cancel result.
 */
using System.Windows.Forms;
using DuplicateRemover.Properties;

namespace DuplicateRemover
{
    internal class FormFreeVersionWarning : Form
    {
        #region Constructor

        public FormFreeVersionWarning(EBuyOnlineUtmSource eUtmSource, EBuyOnlineUtmMedium eUtmMedium)
        {
            m_eUtmSource = eUtmSource;
            m_eUtmMedium = eUtmMedium;

            InitializeComponent();

            Icon = Globals.Options.MainIcon(16, 16, true);
            Globals.Lang.LocalizeForm(this);
            Text = (Text ?? string.Empty).Replace("{PN}", Globals.Lang["LID_PRODUCT_NAME"]);
            Scale(WinApi.PrimaryDPIScaleFactor);
        }

        #endregion Constructor

        #region Private Methods

        /// <summary>
        /// If GetRest already returns 0, the dialog closes without activating. Otherwise Activate
        /// runs, and the dialog stays open unless GetRest then returns 0.
        /// </summary>
        private void btnActivate_Click(object sender, System.EventArgs e)
        {
            if (Globals.Lib.GetRest() == 0)
            {
                Close();
                return;
            }
            Globals.Lib.Activate();
            if (Globals.Lib.GetRest() == 0)
                Close();
        }

        private void btnBuy_Click(object sender, System.EventArgs e)
        {
            Globals.BuyOnline(m_eUtmSource, m_eUtmMedium, EBuyOnlineCampaign._duplicateremoveraddin);
        }

        private void btnCancel_Click(object sender, System.EventArgs e)
        {
            Close();
        }
        #endregion Private Methods

        #region Private Fields
        /// <summary>
        /// Set once in the constructor and read only by btnBuy_Click.
        /// </summary>
        private EBuyOnlineUtmSource m_eUtmSource;
        private EBuyOnlineUtmMedium m_eUtmMedium;
        #endregion Private Fields



        #region Windows Form Designer generated code
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnBuy;
        private System.Windows.Forms.Label lbl;
        private System.Windows.Forms.Button btnActivate;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();

            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnBuy = new System.Windows.Forms.Button();
            this.lbl = new System.Windows.Forms.Label();
            this.btnActivate = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::DuplicateRemover.Properties.Resources.Info48x48;
            this.pictureBox1.Location = new System.Drawing.Point(47, 41);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(48, 48);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBox1.TabIndex = 9;
            this.pictureBox1.TabStop = false;
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(442, 133);
            this.btnCancel.Margin = new System.Windows.Forms.Padding(10, 3, 10, 3);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(100, 34);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "Close";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnBuy
            // 
            this.btnBuy.Location = new System.Drawing.Point(322, 133);
            this.btnBuy.Margin = new System.Windows.Forms.Padding(10, 3, 10, 3);
            this.btnBuy.Name = "btnBuy";
            this.btnBuy.Size = new System.Drawing.Size(100, 34);
            this.btnBuy.TabIndex = 0;
            this.btnBuy.Text = "Purchase";
            this.btnBuy.UseVisualStyleBackColor = true;
            this.btnBuy.Click += new System.EventHandler(this.btnBuy_Click);
            // 
            // lbl
            // 
            this.lbl.Location = new System.Drawing.Point(119, 41);
            this.lbl.Name = "lbl";
            this.lbl.Size = new System.Drawing.Size(544, 89);
            this.lbl.TabIndex = 2;
            this.lbl.Text = "Free Version of Duplicate Remover only allows you to search for Duplicate items. " +
    "To remove or merge Duplicates, please purchase the Full Version.";
            // 
            // btnActivate
            // 
            this.btnActivate.Location = new System.Drawing.Point(202, 133);
            this.btnActivate.Margin = new System.Windows.Forms.Padding(10, 3, 10, 3);
            this.btnActivate.Name = "btnActivate";
            this.btnActivate.Size = new System.Drawing.Size(100, 34);
            this.btnActivate.TabIndex = 3;
            this.btnActivate.Text = "Activate";
            this.btnActivate.UseVisualStyleBackColor = true;
            this.btnActivate.Click += new System.EventHandler(this.btnActivate_Click);
            // 
            // FormFreeVersionWarning
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(729, 208);
            this.Controls.Add(this.btnActivate);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnBuy);
            this.Controls.Add(this.lbl);
            this.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormFreeVersionWarning";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "braveBex Duplicate Remover - Free Version";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
