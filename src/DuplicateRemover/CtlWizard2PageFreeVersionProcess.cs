/*
 * Tells the user how many duplicates were found, and offers Buy, Activate or Skip instead of
 * removing them. OnPageEnter builds the text from the duplicate counts and relabels the wizard's
 * Next button, first saving that button's properties so OnPageLeave can put them back. Back and
 * Next are handled in OnWizardButtonClick. Next and a successful activation both check GetRest()
 * and move to "progress" when it is 0.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DuplicateRemover
{
	/// <summary>
	/// "freeversionprocess": shown instead of the removal while the product is not activated
	/// (GetRest() != 0). It says what the free version does and offers Buy and Activate; once
	/// activated the removal runs on "progress". Next skips the removal and goes on with the
	/// next step; Back returns to the results page.
	/// </summary>
	internal class CtlWizard2PageFreeVersionProcess : CtlWizardPageBase
	{
		private const string dbgMODULENAME = "CtlWizard2PageFreeVersionProcess";

		private CLangControl lang;
		private Label lblTop;
		private Label lblText;
		private Button btnBuy;
		private Button btnActivateNow;
		/// <summary>
		/// Next button properties saved in OnPageEnter and restored in OnPageLeave; null means
		/// nothing is waiting to be restored.
		/// </summary>
		private CtlWizardBase.TWizardButtonProps m_propsNext;

		public CtlWizard2PageFreeVersionProcess(CtlWizardBase wizard, string key)
			: base(wizard, key)
		{
			InitializeComponent();
		}

		public override void OnPageEnter()
		{
			try
			{
				m_wizard.Text = lang["FormCaption"].Replace("{PN}", Globals.Lang["LID_PRODUCT_NAME"]);
				// The count is the sum of both sources, e.g. Stats.Duplicates 12 plus
				// StatsDL_cMembersDuplicates 3 gives "15 duplicates were found".
				int nDuplicates = Wizard.fp.Stats.Duplicates + Wizard.fp.StatsDL_cMembersDuplicates;
				lblText.Text = lang["Text"].Replace("%N%", nDuplicates.ToString());

				// Saved before the text and AutoSize change below, so the next page gets the Next
				// button back as it was.
				m_propsNext = m_wizard.GetWizardButtonProps(EWizardButton.wbNext);
				ButtonBase btnNext = m_wizard.GetWizardButton(EWizardButton.wbNext);
				btnNext.AutoSize = true;
				// The spaces pad the auto-sized button on both sides.
				btnNext.Text = " " + lang["btnNext"] + " ";

				ButtonBase btnBack = m_wizard.GetWizardButton(EWizardButton.wbBack);
				btnBack.Enabled = true;
				btnBack.Visible = true;
				m_wizard.UpdateLayout();
			}
			catch (Exception ex)
			{
				Globals.Log.Error(dbgMODULENAME + ".OnPageEnter", ex);
			}
		}

		public override void OnPageLeave(bool bWizardClosing)
		{
			// Skipped when the wizard is closing; the null check makes a second leave without a
			// new enter do nothing.
			if (!bWizardClosing && m_propsNext != null)
			{
				m_wizard.SetWizardButtonProps(EWizardButton.wbNext, m_propsNext);
				m_propsNext = null;
				m_wizard.UpdateLayout();
			}
		}

		public override bool OnWizardButtonClick(EWizardButton nBtn)
		{
			try
			{
				switch (nBtn)
				{
					case EWizardButton.wbBack:
						// The results page key depends on the wizard type: "finish" for
						// FormWizard, otherwise "done".
						m_wizard.ShowNextPage((m_wizard is FormWizard) ? "finish" : "done", true);
						return true;
					case EWizardButton.wbNext:
						GoOn();
						return true;
				}
			}
			catch (Exception ex)
			{
				Globals.Log.Error(dbgMODULENAME + ".OnWizardButtonClick", ex, nBtn.ToString());
			}
			// Reached for any other button, and also after a logged exception in the Back or Next
			// handling.
			return false;
		}

		public override void OnActivateProduct()
		{
			// Activated: the removal runs now.
			if (Globals.Lib.GetRest() == 0)
				m_wizard.ShowNextPage("progress", true);
		}

		/// <summary>Next: the removal when activated meanwhile, otherwise the step after it.</summary>
		private void GoOn()
		{
			// Checked in this order: activated goes to removal, a non-contact folder restarts the
			// wizard, found junk contacts are shown, and otherwise the similar search runs.
			if (Globals.Lib.GetRest() == 0)
				m_wizard.ShowNextPage("progress", true);
			else if (!Globals.IsContactFolder(Wizard.fp.oFolder))
				Wizard.RestartWizard(m_wizard, true);
			else if (Wizard.fp.oFoundJunks != null && Wizard.fp.oFoundJunks.Items.Count > 0)
				CtlWizard2PageDone.ShowFoundJunks(m_wizard);
			else
				CtlWizard2PageDone.SearchSimilars(m_wizard);
		}

		private void btnBuy_Click(object sender, EventArgs e)
		{
			// FormWizard uses its own buy call; other wizards open the purchase page with the
			// first-step tags.
			if (m_wizard is FormWizard)
				((FormWizard)m_wizard).BuyOnlineWithUtm();
			else
				Globals.BuyOnline(EBuyOnlineUtmSource._1stwizardstep, EBuyOnlineUtmMedium._1stwizardstep_button, EBuyOnlineCampaign._duplicateremoveraddin);
		}

		private void btnActivateNow_Click(object sender, EventArgs e)
		{
			try
			{
				Globals.Lib.Activate();
				// The Activate button stays visible only while activation has not taken;
				// OnActivateProduct then goes to "progress" only when GetRest() is 0.
				m_wizard.GetWizardButton(EWizardButton.wbActivate).Visible = Globals.Lib.GetRest() != 0;
				m_wizard.UpdateLayout();
				OnActivateProduct();
			}
			catch (Exception ex)
			{
				Globals.Log.Error(dbgMODULENAME + ".btnActivateNow_Click", ex);
			}
		}

		private void InitializeComponent()
		{
			lang = new CLangControl();
			lblTop = new Label();
			lblText = new Label();
			btnBuy = new Button();
			btnActivateNow = new Button();
			SuspendLayout();

			lang.Name = "lang";
			lang.Visible = false;
			lang.UnparsedTexts = new List<string>()
			{
				"FormCaption={PN} - Free version",
				"Text=%N% duplicates were found. The free version finds duplicates but does not remove or merge them.\\n\\nTo remove them, buy the full version and activate it with your licence key. Or click Skip to go on without removing them.",
				"btnNext=Skip",
			};

			lblTop.AutoSize = true;
			lblTop.Font = new Font("Segoe UI", 12F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(204)));
			lblTop.Location = new Point(26, 41);
			lblTop.Name = "lblTop";
			lblTop.Text = "Remove duplicates with the full version";

			lblText.Location = new Point(26, 90);
			lblText.Name = "lblText";
			lblText.Size = new Size(732, 130);
			lblText.Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right;
			lblText.Text = "";

			btnBuy.Location = new Point(64, 240);
			btnBuy.Name = "btnBuy";
			btnBuy.Size = new Size(300, 40);
			btnBuy.Text = "Buy the full version";
			btnBuy.BackColor = SystemColors.Control;
			btnBuy.UseVisualStyleBackColor = true;
			btnBuy.Click += new EventHandler(btnBuy_Click);

			btnActivateNow.Location = new Point(64, 290);
			btnActivateNow.Name = "btnActivateNow";
			btnActivateNow.Size = new Size(300, 40);
			btnActivateNow.Text = "Activate with a licence key";
			btnActivateNow.BackColor = SystemColors.Control;
			btnActivateNow.UseVisualStyleBackColor = true;
			btnActivateNow.Click += new EventHandler(btnActivateNow_Click);

			AutoScaleMode = AutoScaleMode.None;
			BackColor = SystemColors.Window;
			Controls.Add(lang);
			Controls.Add(lblTop);
			Controls.Add(lblText);
			Controls.Add(btnBuy);
			Controls.Add(btnActivateNow);
			Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
			Name = "CtlWizard2PageFreeVersionProcess";
			Size = new Size(784, 472);
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
