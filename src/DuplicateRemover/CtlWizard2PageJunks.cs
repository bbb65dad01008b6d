/*
 * Shows how many junk contacts of each kind were found and how many are marked, using the paired
 * counts from oFoundJunks.GetStats. Each kind's link, or the "all" link, opens FormEditJunks on
 * that subset, and the counts are read again once the dialog closes. Next is relabelled from the
 * marked total, and its properties are saved on entry and restored on leave. Pressing Next runs
 * DeleteMarked, which chooses between deletion on "progress" and the results page. The banner's
 * visibility follows GetRest().
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DuplicateRemover
{
	/// <summary>
	/// "junks": the junk contacts found, by kind, each with a link to review and mark them in
	/// FormEditJunks. Next deletes the marked ones (after the warning, on "progress") and goes to
	/// the results page. The free-version banner sits at the bottom.
	/// </summary>
	internal class CtlWizard2PageJunks : CtlWizardPageBase
	{
		private const string dbgMODULENAME = "CtlWizard2PageJunks";

		/// <summary>
		/// The order must match the out-parameter pairs of GetStats: kind i reads a[2*i] as its
		/// total and a[2*i+1] as its marked count.
		/// </summary>
		private static readonly EJunkContactType[] s_arrTypes = new EJunkContactType[]
		{
			EJunkContactType.NameOnly, EJunkContactType.PhoneOnly, EJunkContactType.EmailOnly,
			EJunkContactType.OnlyOneOtherField, EJunkContactType.OtherPossibleJunk, EJunkContactType.EmptyJunk,
		};

		private CLangControl lang;
		private Label lblTop;
		/// <summary>
		/// Six slots, one per entry of s_arrTypes, filled by InitializeComponent.
		/// </summary>
		private Label[] m_arrLblCount = new Label[6];
		private LinkLabel[] m_arrLnkType = new LinkLabel[6];
		private LinkLabel lnkAll;
		private PictureBox picBanner;
		private CtlWizardBase.TWizardButtonProps m_propsNext;

		public CtlWizard2PageJunks(CtlWizardBase wizard, string key)
			: base(wizard, key)
		{
			InitializeComponent();
			picBanner.Cursor = WinApi.CursorHand;
		}

		/// <summary>The banner gets the height of the results page's banner; the content above follows.</summary>
		public void FixBannerHeight(int nBannerHeight)
		{
			picBanner.Height = nBannerHeight;
		}

		public override void OnPageEnter()
		{
			try
			{
				m_wizard.Text = lang["FormCaption"].Replace("{PN}", Globals.Lang["LID_PRODUCT_NAME"]);
				// Saved before the font and AutoSize changes so OnPageLeave can restore them.
				m_propsNext = m_wizard.GetWizardButtonProps(EWizardButton.wbNext);
				ButtonBase btnNext = m_wizard.GetWizardButton(EWizardButton.wbNext);
				btnNext.Font = new Font(btnNext.Font, FontStyle.Bold);
				btnNext.AutoSize = true;
				// The banner is shown only while GetRest() is not 0.
				picBanner.Visible = Globals.Lib.GetRest() != 0;
				RefreshCounts();
			}
			catch (Exception ex)
			{
				Globals.Log.Error(dbgMODULENAME + ".OnPageEnter", ex);
			}
		}

		public override void OnPageLeave(bool bWizardClosing)
		{
			if (!bWizardClosing && m_propsNext != null)
			{
				m_wizard.SetWizardButtonProps(EWizardButton.wbNext, m_propsNext);
				m_propsNext = null;
				m_wizard.UpdateLayout();
			}
		}

		public override void OnActivateProduct()
		{
			picBanner.Visible = Globals.Lib.GetRest() != 0;
		}

		public override bool OnWizardButtonClick(EWizardButton nBtn)
		{
			// Only Next is handled; true is returned even when DeleteMarked threw and was logged.
			if (nBtn != EWizardButton.wbNext)
				return false;
			try
			{
				DeleteMarked();
			}
			catch (Exception ex)
			{
				Globals.Log.Error(dbgMODULENAME + ".OnWizardButtonClick", ex, nBtn.ToString());
			}
			return true;
		}

		/// <summary>
		/// Marked ones: delete them on "progress". Nothing marked, or the free version
		/// (the purchase offer declined): on to the results without deleting.
		/// </summary>
		private void DeleteMarked()
		{
			int nMarked = MarkedCount();
			// The short-circuit means ShowBuyFullVersion is called only when at least one contact
			// is marked.
			if (nMarked > 0 && CForms.ShowBuyFullVersion(BuyOnlineUtmSource, BuyOnlineUtmMedium, false, false))
			{
				Wizard.fp.nMode = EWizardMode.JunkContacts;
				Wizard.fp.Progress_nMode = EProgressMode.epmProcessing;
				m_wizard.ShowNextPage("progress", true);
				return;
			}
			// Set on the skip path too, before going to the results page.
			Wizard.fp.Progress_nMode = EProgressMode.epmProcessing;
			m_wizard.ShowNextPage((m_wizard is FormWizard) ? "finish" : "done", true);
		}

		private int MarkedCount()
		{
			int[] arr = GetStats();
			int n = 0;
			// Odd indices hold marked counts, e.g. {5,2,3,0,...} sums 2+0 and so on.
			for (int i = 1; i < arr.Length; i += 2)
				n += arr[i];
			return n;
		}

		/// <summary>Total and marked count of each kind, in the order of s_arrTypes (unprocessed only).</summary>
		private int[] GetStats()
		{
			// Twelve slots, a total and a marked count for each of the six kinds; if oFoundJunks
			// is null all stay 0, which disables every link.
			int[] a = new int[12];
			if (Wizard.fp.oFoundJunks != null)
				Wizard.fp.oFoundJunks.GetStats(out a[0], out a[1], out a[2], out a[3], out a[4], out a[5],
					out a[6], out a[7], out a[8], out a[9], out a[10], out a[11], true);
			return a;
		}

		private void RefreshCounts()
		{
			int[] arr = GetStats();
			int nTotal = 0, nMarked = 0;
			for (int i = 0; i < s_arrTypes.Length; i++)
			{
				// E.g. i=1 (PhoneOnly) reads arr[2] as its total and arr[3] as its marked count.
				int nCount = arr[2 * i], nDelete = arr[2 * i + 1];
				nTotal += nCount;
				nMarked += nDelete;
				m_arrLblCount[i].Text = nCount.ToString();
				m_arrLnkType[i].Text = lang["Type_" + s_arrTypes[i].ToString()] + "  " + lang["Marked"].Replace("%N%", nDelete.ToString());
				// A kind with no contacts cannot be opened.
				m_arrLnkType[i].Enabled = nCount > 0;
			}
			lblTop.Text = lang["Top"].Replace("%N%", nTotal.ToString());
			lnkAll.Enabled = nTotal > 0;
			ButtonBase btnNext = m_wizard.GetWizardButton(EWizardButton.wbNext);
			// E.g. 3 marked gives " Delete 3 marked ", and 0 marked gives " Next > ".
			btnNext.Text = " " + lang[nMarked > 0 ? "btnNextDelete" : "btnNextSkip"].Replace("%N%", nMarked.ToString()) + " ";
			m_wizard.UpdateLayout();
		}

		/// <summary>Review and mark the junk contacts of one kind (null = all) in FormEditJunks.</summary>
		private void EditJunks(EJunkContactType? peType)
		{
			if (Wizard.fp.oFoundJunks == null)
				return;
			try
			{
				List<JunkContact> lst = peType.HasValue ? Wizard.fp.oFoundJunks.Restrict(peType.Value) : Wizard.fp.oFoundJunks.RestrictUnprocessed();
				// The editor's auto-fill reads the contact base of the folder's store: index it once (kept in the bases file).
				if (Wizard.fp.Bases != null && Wizard.fp.oFolder != null)
				{
					Wizard.fp.Bases.SetCurrentDB(Wizard.fp.oFolder.StoreID);
					// Sync runs only when the database is empty, and Save only when Sync returned
					// OK.
					if (Wizard.fp.Bases.db.IsEmpty() && Wizard.fp.Bases.db.Sync(Wizard.fp.oFolder.EntryID) == DialogResult.OK)
						Wizard.fp.Bases.Save();
				}
				FormEditJunks frm = new FormEditJunks(lst, false);
				frm.ShowDialog(m_wizard);
				// Read before Dispose, because the form is no longer used after that.
				bool bCloseWizard = frm.CloseWizard;
				frm.Dispose();
				if (bCloseWizard)
				{
					m_wizard.Close();
					return;
				}
				// Marks may have changed in the editor, so the counts and the Next text are
				// rebuilt.
				RefreshCounts();
			}
			catch (Exception ex)
			{
				Globals.Log.Error(dbgMODULENAME + ".EditJunks", ex);
			}
		}

		private void lnkType_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			// InitializeComponent stored each link's kind in its Tag.
			EditJunks((EJunkContactType)((Control)sender).Tag);
		}

		private void lnkAll_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			EditJunks(null);
		}

		private void picBanner_Click(object sender, EventArgs e)
		{
			Globals.BuyOnline(BuyOnlineUtmSource, BuyOnlineUtmMedium, EBuyOnlineCampaign._duplicateremoveraddin);
		}

		private EBuyOnlineUtmSource BuyOnlineUtmSource
		{
			// The purchase tags depend on the wizard type: junk-wizard tags for FormWizard,
			// second-step tags otherwise.
			get { return (m_wizard is FormWizard) ? EBuyOnlineUtmSource._junkwizard : EBuyOnlineUtmSource._2ndwizardstep; }
		}

		private EBuyOnlineUtmMedium BuyOnlineUtmMedium
		{
			get { return (m_wizard is FormWizard) ? EBuyOnlineUtmMedium._junkwizard_button : EBuyOnlineUtmMedium._2ndwizardstep_button; }
		}

		/// <summary>
		/// The kind rows are placed 36 px apart starting at y=90, and lnkAll is placed 8 px below
		/// the last row.
		/// </summary>
		private void InitializeComponent()
		{
			lang = new CLangControl();
			lblTop = new Label();
			lnkAll = new LinkLabel();
			picBanner = new PictureBox();
			((System.ComponentModel.ISupportInitialize)(picBanner)).BeginInit();
			SuspendLayout();

			lang.Name = "lang";
			lang.Visible = false;
			lang.UnparsedTexts = new List<string>()
			{
				"FormCaption={PN} - Junk contacts",
				"Top=%N% junk contacts were found. Click a kind to review them and mark those to delete:",
				"Marked=(%N% marked for deletion)",
				"Type_NameOnly=with a name only",
				"Type_PhoneOnly=with a phone number only",
				"Type_EmailOnly=with an e-mail address only",
				"Type_OnlyOneOtherField=with only one other field",
				"Type_OtherPossibleJunk=other possible junk",
				"Type_EmptyJunk=empty",
				"btnNextDelete=Delete %N% marked",
				"btnNextSkip=Next >",
			};

			lblTop.Location = new Point(26, 30);
			lblTop.Name = "lblTop";
			lblTop.Size = new Size(732, 50);
			lblTop.Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right;
			lblTop.Text = "";

			Controls.Add(lang);
			Controls.Add(lblTop);
			for (int i = 0; i < s_arrTypes.Length; i++)
			{
				Label lbl = new Label();
				lbl.Location = new Point(40, 90 + 36 * i);
				lbl.Size = new Size(60, 28);
				lbl.TextAlign = ContentAlignment.MiddleRight;
				lbl.Name = "lblCount" + i;
				m_arrLblCount[i] = lbl;
				LinkLabel lnk = new LinkLabel();
				lnk.AutoSize = true;
				lnk.Location = new Point(108, 93 + 36 * i);
				lnk.Name = "lnkType" + i;
				lnk.Tag = s_arrTypes[i];
				lnk.LinkClicked += new LinkLabelLinkClickedEventHandler(lnkType_LinkClicked);
				m_arrLnkType[i] = lnk;
				Controls.Add(lbl);
				Controls.Add(lnk);
			}

			lnkAll.AutoSize = true;
			lnkAll.Location = new Point(108, 90 + 36 * s_arrTypes.Length + 8);
			lnkAll.Name = "lnkAll";
			lnkAll.Text = "Review all junk contacts";
			lnkAll.LinkClicked += new LinkLabelLinkClickedEventHandler(lnkAll_LinkClicked);

			picBanner.Dock = DockStyle.Bottom;
			picBanner.Image = Properties.Resources.FreeVersionBanner_784x80;
			picBanner.Name = "picBanner";
			picBanner.Size = new Size(784, 80);
			picBanner.SizeMode = PictureBoxSizeMode.StretchImage;
			picBanner.TabStop = false;
			picBanner.Click += new EventHandler(picBanner_Click);

			AutoScaleMode = AutoScaleMode.None;
			BackColor = SystemColors.Window;
			Controls.Add(lnkAll);
			Controls.Add(picBanner);
			Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
			Name = "CtlWizard2PageJunks";
			Size = new Size(784, 472);
			((System.ComponentModel.ISupportInitialize)(picBanner)).EndInit();
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
