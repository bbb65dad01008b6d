/*
 * Runs the first page of a wizard that picks the folder to scan for duplicates and starts the run.
 * On entry, the page settles the working folder in Wizard.fp.oFolder: it keeps a contact folder or
 * falls back to the default contacts folder. It then builds a profile for that folder into
 * m_profile and arms a one-shot timer, whose tick may adopt the folder open in the active explorer
 * or open the pick dialog. Next checks the folder, may hand off to the older FormWizard for a
 * non-contact folder when switching is enabled, and otherwise initializes Wizard.DR with m_profile
 * and moves to the "progress" page. Wizard.fp.oFolder is a COM object in shared state, and each
 * replacement of it here first releases the one held before.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Resources;
using System.Threading;
using System.Windows.Forms;
using Redemption;
using PickFolder4Team;

namespace DuplicateRemover
{
	/// <summary>
	/// Inherits m_wizard and Wizard from its base class; Wizard.fp carries the state this page
	/// reads and writes.
	/// </summary>
	internal class CtlWizard2PageWelcome : CtlWizardPageBase
	{
		private const string dbgMODULENAME = "CtlWizard2PageWelcome";

		/// <summary>
		/// Rebuilt by m_profile_SetFolder; it keeps its previous value, possibly null, whenever a
		/// folder is rejected there.
		/// </summary>
		private CProfile m_profile = null;
		/// <summary>
		/// Caption template captured in OnPageLocalized; ctlFolder_Refresh replaces its %FOLDER%
		/// token on every refresh, so the template is kept here rather than read back from the
		/// already rewritten button text.
		/// </summary>
		private string btnOutlook_TextFormat;

		/// <summary>
		/// Next button properties saved on entry, before this page bolds and autosizes that button;
		/// OnPageLeave restores them once.
		/// </summary>
		private CtlWizardBase.TWizardButtonProps m_propsNext = null;
		private System.ComponentModel.IContainer components;
		private Label lblTop;
		private CtlFolder ctlFolder;
		private CLinkLabel lnkSetFolder;
		private Label lblLanvabexNote;
		private CLangControl lang;
		private ContextMenuStrip mnuDebug;
		private ToolStripMenuItem mnuDebugConfigProfile;
		private ToolStripMenuItem mnuDebugDeleteDuplicates;
		private ToolStripSeparator toolStripSeparator3;
		private ToolStripMenuItem mnuDebugSimulateTV;
		private ToolStripMenuItem mnuDebugSimulateFV;
		private ToolStripSeparator toolStripSeparator4;
		private ToolStripMenuItem mnuDebugBackBtn;
		private System.Windows.Forms.Timer tmrRun;
		private ButtonCommandLinkLike btnOutlook;
		private PictureBox picLanvabexBanner;
		private ToolStripMenuItem mnuDebugSizableWindow;
		private ToolStripMenuItem mnuDebugSkipDismissed;

		public CtlWizard2PageWelcome(CtlWizardBase wizard, string key)
			: base(wizard, key)
		{
			InitializeComponent();

			// Clears the path set in the designer so nothing is shown until ctlFolder_Refresh
			// runs.
			ctlFolder.FolderPath = "";

			// In debug builds with the debug button option on, runs start with the
			// leave-duplicates flag set, which the debug menu shows as "Delete Duplicates"
			// unchecked.
			if (Globals.IsDebug &&
				Globals.Options.DebugButton)
				Wizard.fp.Debug_bLeaveDuplicates = true;

			picLanvabexBanner.Cursor = WinApi.CursorHand;
		}

		public override void OnPageLocalized()
		{
			// Must run before any ctlFolder_Refresh, because that method calls Replace on this
			// field and throws while it is still null.
			btnOutlook_TextFormat = btnOutlook.Text;
			
			switch (Globals.Lang.LangID ?? string.Empty)
			{
				case "DE":
					picLanvabexBanner.Image = Properties.Resources.LanvabexBanner_784x80_DE;
					break;

				case "FR":
					picLanvabexBanner.Image = Properties.Resources.LanvabexBanner_784x80_FR;
					break;

				case "EN":
					picLanvabexBanner.Image = Properties.Resources.LanvabexBanner_784x80_EN;
					break;

				// An unknown language is asserted and then falls back to the English banner.
				default:
					Globals.Log.Assert(false, dbgMODULENAME, "LangID");
					picLanvabexBanner.Image = Properties.Resources.LanvabexBanner_784x80_EN;
					break;
			}
		}

		public override void OnPageEnter()
		{
			Globals.Log.Assert(Wizard.fp.nMode == EWizardMode.Normal, dbgMODULENAME + ".OnPageEnter", "SimilarContactsSel");

			try
			{
				ButtonBase btnNext = m_wizard.GetWizardButton(EWizardButton.wbNext);
				m_wizard.Text = lang["FormCaption"].Replace("{PN}", Globals.Lang["LID_PRODUCT_NAME"]);

				// Saved before the changes below so OnPageLeave can undo the bold font, AutoSize
				// and padded text.
				m_propsNext = m_wizard.GetWizardButtonProps(EWizardButton.wbNext);
				btnNext.Font = new Font(btnNext.Font, FontStyle.Bold);
				btnNext.AutoSize = true;
				btnNext.Text = "  " + lang["btnNext"] + "  ";

				UpdateTrialControls();

				// Contacts folder
				try
				{
					// A folder kept from earlier whose default item type is not contacts is
					// released and dropped, so the page opens on the default contacts folder
					// instead.
					if (Wizard.fp.oFolder != null &&
						Globals.GetDefaultItemType(Wizard.fp.oFolder) != rdoItemType.olContactItem)
					{
						Globals.ReleaseCOM(Wizard.fp.oFolder);
						Wizard.fp.oFolder = null;
					}
					if (Wizard.fp.oFolder == null)
						Wizard.fp.oFolder = Wizard.fp.RdoSession.GetDefaultFolder(rdoDefaultFolders.olFolderContacts);
				}
				catch (Exception ex)
				{
					Globals.Log.Error(dbgMODULENAME + ".OnPageEnter.ContactFolder", ex);
				}

				// Refreshes the display even when no folder could be obtained; the caption then
				// reads "Outlook".
				ctlFolder_Refresh();

				if (Wizard.fp.oFolder != null)
					m_profile_SetFolder(Wizard.fp.oFolder);

				// The 1 ms interval defers the explorer check and the pick dialog until after this
				// method returns and the page is shown.
				tmrRun.Enabled = true;
			}
			catch (Exception ex)
			{
				Globals.Log.Error(dbgMODULENAME + ".OnPageEnter", ex);
			}
		}

		public override void OnPageLeave(bool bWizardClosing)
		{
			if (!bWizardClosing)
			{
				if (m_propsNext != null)
				{
					m_wizard.SetWizardButtonProps(EWizardButton.wbNext, m_propsNext);
					m_propsNext = null;
				}
				
				// Runs on every non-closing leave, even when no properties were saved.
				m_wizard.UpdateLayout();
			}
		}
		
		private void UpdateTrialControls()
		{
			// Activate is shown only while GetRest() returns nonzero; for example, the debug
			// "Trial" item sets 14, which shows it, and "Full version" sets 0, which hides it.
			bool bIsTrial = Globals.Lib.GetRest() == 0;

			ButtonBase btnActivate = m_wizard.GetWizardButton(EWizardButton.wbActivate);
			btnActivate.Visible = !bIsTrial;

			m_wizard.UpdateLayout();
		}

		private void tmrRun_Tick(object sender, EventArgs ea)
		{
			// Disabling first makes each OnPageEnter yield exactly one tick.
			tmrRun.Enabled = false;

			if (Wizard.fp.Welcome_bShowDebugMenu && 
				!Wizard.fp.bSilentMode)
			{
				Wizard.fp.Welcome_bShowDebugMenu = false;
				mnuDebug_Show(true);
			}

			// Only normal mode goes on to the explorer folder logic; the flag below is cleared so
			// it runs once per setting.
			if (Wizard.fp.nMode != EWizardMode.Normal)
				return;

			if (Wizard.fp.ActiveExplorer_bCheckFolderOnWelcome)
			{
				Wizard.fp.ActiveExplorer_bCheckFolderOnWelcome = false;

				RDOFolder oActiveExplorerFolder = null;
				
				try
				{
					bool bSetFolder = false;

					oActiveExplorerFolder = Globals.GetActiveExplorerFolder();


					// The explorer folder is adopted only when it differs from the one last
					// recorded, is a supported contact folder, and differs from the current folder
					// by EntryID or StoreID; in every other case, including no explorer folder,
					// the pick dialog opens.
					if (oActiveExplorerFolder == null)
					{
						Wizard.fp.ActiveExplorer_FolderEntryID = "";
						Wizard.fp.ActiveExplorer_FolderStoreID = "";
					}
					else if (oActiveExplorerFolder.EntryID != Wizard.fp.ActiveExplorer_FolderEntryID ||
						oActiveExplorerFolder.StoreID != Wizard.fp.ActiveExplorer_FolderStoreID)
					{
						Wizard.fp.ActiveExplorer_FolderEntryID = oActiveExplorerFolder.EntryID;
						Wizard.fp.ActiveExplorer_FolderStoreID = oActiveExplorerFolder.StoreID;

						if (Globals.SupportedFolder(oActiveExplorerFolder) &&
							Globals.IsContactFolder(oActiveExplorerFolder))
						{
							if (Wizard.fp.oFolder == null)
								bSetFolder = true;
							else if ((Wizard.fp.ActiveExplorer_FolderEntryID != Wizard.fp.oFolder.EntryID) ||
								(Wizard.fp.ActiveExplorer_FolderStoreID != Wizard.fp.oFolder.StoreID))
								bSetFolder = true;
						}
					}


					if (!bSetFolder)
					{
						ctlFolder_ShowPickDialog();
					}
					else
					{
						Globals.ReleaseCOM(Wizard.fp.oFolder);	// as the pick dialog: the folder held before
						Wizard.fp.oFolder = oActiveExplorerFolder;
						m_profile_SetFolder(oActiveExplorerFolder);

						ctlFolder_Refresh();

						// Ownership has passed to Wizard.fp.oFolder; nulling the local keeps the
						// release below from freeing the folder now in use.
						oActiveExplorerFolder = null;
					}
				}
				catch (Exception ex)
				{
					Globals.Log.Error(dbgMODULENAME + ".tmrRun_Tick", ex);
				}

				Globals.ReleaseCOM(oActiveExplorerFolder);
			}
		}

		private void btnOutlook_Click(object sender, EventArgs e)
		{
			OnWizardButtonClick(EWizardButton.wbNext);
		}

		private void picLanvabexBanner_Click(object sender, EventArgs e)
		{
			Globals.ShellExecute("http://www.dedupservice.example/duplicate-remover-addin/?utm_source=1stwizardstep&utm_campaign=duplicateremoveraddin&utm_medium=1stwizardstep_button");

			m_wizard.Close();
		}

		public override bool OnWizardButtonClick(EWizardButton nBtn)
		{
			try
			{
				if (nBtn == EWizardButton.wbNext)
				{
					bool bFolderFine = false;
					bool bNewWizardStarted = false;

					// A supported folder is enough when wizard switching is allowed; with
					// switching disabled, it must also be a contact folder.
					bFolderFine = Globals.SupportedFolder(Wizard.fp.oFolder);
					if (bFolderFine && Globals.Options.WizardsSwitching == EWizardsSwitching.Disabled)
						bFolderFine = Globals.IsContactFolder(Wizard.fp.oFolder);

					// Passes false so that a non-contact pick does not jump to the old welcome
					// page; the MustSwitch2OldWizard check below sends it straight to the old
					// progress page instead.
					if (!bFolderFine)
						bFolderFine = ctlFolder_ShowPickDialog(false);

					// Returns true even when the user cancels, so the page stays put.
					if (!bFolderFine)
						return true;


					if (MustSwitch2OldWizard)
					{
						Switch2OldWizardProgress();
						return true;
					}


					Globals.Log.Assert(Wizard.fp.nMode == EWizardMode.Normal, dbgMODULENAME + ".btnStart_Click.", "259");
					// The progress page is shown only if Init succeeds; otherwise the page stays,
					// and true is still returned.
					bNewWizardStarted = Wizard.DR.Init(m_profile);
					if (bNewWizardStarted)
					{
						Wizard.fp.Progress_nMode = EProgressMode.epmNone;
						m_wizard.ShowNextPage("progress", true);
					}

					return true;
				}

				if (nBtn == EWizardButton.wbDebug)
				{
					mnuDebug_Show(false);
				}
			}
			catch (Exception ex)
			{
				Globals.Log.Error(dbgMODULENAME + ".btnStart_Click.", ex, nBtn.ToString());
			}
			// Reached for the debug button, for any other button, and after an exception.
			return false;
		}

		public override void OnWizardClosing(object sender, FormClosingEventArgs e)
		{
		}

		public override void OnActivateProduct()
		{
			UpdateTrialControls();
		}

		private void ctlFolder_Refresh()
		{
			string sFolderPath = null;

			try
			{
				sFolderPath = (Wizard.fp.oFolder == null) ? "" : Globals.GetFolderPath(Wizard.fp.oFolder);
				ctlFolder.FolderPath = sFolderPath;
				ctlFolder.ItemType = (Wizard.fp.oFolder == null) ? -1 : (int) Globals.GetDefaultItemType(Wizard.fp.oFolder);
			}
			catch (Exception ex)
			{
				Globals.Log.Error(dbgMODULENAME + ".ctlFolder_Refresh", ex);
			}

			// Trims one or two leading backslashes: "\\Contacts" becomes "Contacts", and
			// "\\\\Box\\Contacts" becomes "Box\\Contacts"; a bare "\\\\" of length 2 is kept.
			if (sFolderPath != null &&
				sFolderPath.Length >= 2 &&
				sFolderPath[0] == '\\')
			{
				if (sFolderPath[1] != '\\')
				{
					sFolderPath = sFolderPath.Substring(1);
				}
				else if (sFolderPath.Length > 2)
				{
					sFolderPath = sFolderPath.Substring(2);
				}
			}
			
			// Keeps only the tail of a long path; a 200-character path becomes "..." plus its last
			// 128 characters, 131 in all.
			if (sFolderPath != null && sFolderPath.Length > 128)
				sFolderPath = "..." + sFolderPath.Substring(sFolderPath.Length - 128);

			btnOutlook.Text = btnOutlook_TextFormat.Replace("%FOLDER%", !string.IsNullOrEmpty(sFolderPath) ? sFolderPath : "Outlook");
		}

		private bool ctlFolder_ShowPickDialog(bool? pbCanSwitch2OldWizardWelcome = null)
		{
			RDOFolder oFolder = null;
			// With switching disabled, only contact folders may be picked, and a non-contact
			// result is rejected below with a message.
			bool bContactFoldersOnly = Globals.Options.WizardsSwitching == EWizardsSwitching.Disabled;
			// A null argument defers to the options; only the OnPickFolder setting lets a pick
			// switch to the old welcome page.
			bool bCanSwitch2OldWizardWelcome = pbCanSwitch2OldWizardWelcome.HasValue ? pbCanSwitch2OldWizardWelcome.Value : Globals.Options.WizardsSwitching == EWizardsSwitching.OnPickFolder;
			try
			{
				//                                                                     pftrHideMail         pftrNoPublicFolder+pftrOpenSubFolder
				oFolder = Globals.PickFolder(Wizard.fp.RdoSession, Wizard.fp.oFolder, m_wizard.Handle, ((EPickFolderFlags)6356736) | (bContactFoldersOnly ? EPickFolderFlags.pffAllowContacts : ((EPickFolderFlags)255)));
				if (oFolder == null)
					return false;

				if (bContactFoldersOnly &&
					!Globals.IsContactFolder(oFolder))
				{
					Globals.ReleaseCOM(oFolder);
					oFolder = null;
					MessageBox.Show(Globals.Lang["LID_NEED_CONTACT_FOLDER"], Globals.Lang["LID_TITLE"]);
					return false;
				}

				// The previous folder is released only after the new one is accepted; on cancel or
				// rejection, the current folder stays as it was.
				Globals.ReleaseCOM(Wizard.fp.oFolder);
				Wizard.fp.oFolder = oFolder;
				m_profile_SetFolder(oFolder);
				ctlFolder_Refresh();

				if (bCanSwitch2OldWizardWelcome &&
					MustSwitch2OldWizard)
				{
					Switch2OldWizardWelcome();
				}

				return true;
			}
			catch (Exception ex)
			{
				Globals.Log.Error(dbgMODULENAME + ".ctlFolder_ShowPickDialog", ex);
			}
			return false;
		}

		private bool m_profile_SetFolder(RDOFolder oFolder)
		{
			// In junk-contacts and similar-contacts modes, the profile is left untouched.
			if (Wizard.fp.nMode == EWizardMode.JunkContacts)
				return false;
			if (Wizard.fp.nMode == EWizardMode.SimilarContacts)
				return false;

			try
			{
				if (!Globals.SupportedFolder(oFolder))
					return false;

				m_profile = Globals.ProfileTemplates.CreateFolderProfile(oFolder);
			}
			catch (Exception ex)
			{
				Globals.Log.Error(dbgMODULENAME + ".m_profile_SetFolder", ex);
				return false;
			}
			return true;
		}

		private void lnkSetFolder_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			ctlFolder_ShowPickDialog();
		}

		private void mnuDebug_Show(bool bCenterOnDebugBtn)
		{
			// The menu states are computed from live values each time it opens, so toggles made
			// elsewhere show correctly.
			mnuDebugDeleteDuplicates.Checked = !Wizard.fp.Debug_bLeaveDuplicates;
			mnuDebugSkipDismissed.Checked = !Wizard.fp.Debug_bDontSkipDismissed;

			mnuDebugSimulateTV.Checked = !(Globals.Lib.GetRest() == 0);
			mnuDebugSimulateTV.Visible = true;
			mnuDebugSimulateTV.Enabled = (Globals.Lib.GetRest(true) == 0);
			mnuDebugSimulateFV.Checked = Globals.Lib.GetRest() == 0;
			mnuDebugSimulateFV.Visible = true;
			mnuDebugSimulateFV.Enabled = (Globals.Lib.GetRest(true) == 0);

			// The back-button item and its separator appear only when both button lookups return
			// the same object.
			mnuDebugBackBtn.Visible = m_wizard.GetWizardButton(EWizardButton.wbBackVista) == m_wizard.GetWizardButton(EWizardButton.wbBack);
			toolStripSeparator4.Visible = mnuDebugBackBtn.Visible;
			mnuDebugBackBtn.Checked = m_wizard.btnBackVista_ForceVisible;

			mnuDebugConfigProfile.Visible = !(Wizard.fp.nMode == EWizardMode.JunkContacts);

			// When opened from the Next-path handler with false, the menu appears at the cursor;
			// from the timer, it is centered on the debug button.
			if (!bCenterOnDebugBtn)
			{
				mnuDebug.Show(WinApi.GetCursorPos());
				return;
			}

			ButtonBase btn = m_wizard.GetWizardButton(EWizardButton.wbDebug);
			mnuDebug.Show(btn, new Point(btn.Width / 2, btn.Height / 2));
		}

		private void mnuDebugConfigProfile_Click(object sender, EventArgs ea)
		{
			if (m_profile != null)
			{
				try
				{
					FormDebugConfigProfile form = new FormDebugConfigProfile();
					form.Init(m_profile);
					form.ShowDialog(m_wizard);
				}
				catch (Exception ex)
				{
					Globals.Log.Error(dbgMODULENAME + ".DebugConfigProfile", ex);
				}
			}
		}

		private void mnuDebugDeleteDuplicates_Click(object sender, EventArgs e)
		{
			// CheckOnClick has already flipped Checked before Click is raised, so this reads the
			// new state.
			Wizard.fp.Debug_bLeaveDuplicates = !mnuDebugDeleteDuplicates.Checked;
		}
		private void mnuDebugSkipDismissed_Click(object sender, EventArgs e)
		{
			Wizard.fp.Debug_bDontSkipDismissed = !mnuDebugSkipDismissed.Checked;
		}
		private void mnuDebugSimulateTV_Click(object sender, EventArgs e)
		{
			if (Globals.Lib.SetRest(14))
				UpdateTrialControls();
		}
		private void mnuDebugSimulateFV_Click(object sender, EventArgs e)
		{
			if (Globals.Lib.SetRest(0))
				UpdateTrialControls();
		}
		private void mnuDebugBackBtn_Click(object sender, EventArgs e)
		{
			// This item has no CheckOnClick, so Checked still holds the old state; the assignment
			// toggles the flag, and the check mark updates on the next mnuDebug_Show.
			m_wizard.btnBackVista_ForceVisible = !mnuDebugBackBtn.Checked;
		}

		private bool MustSwitch2OldWizard
		{
			// True only when switching is not disabled and the current folder exists and is not a
			// contact folder.
			get { return
				Globals.Options.WizardsSwitching != EWizardsSwitching.Disabled &&
				Wizard.fp.oFolder != null &&
				!Globals.IsContactFolder(Wizard.fp.oFolder); 
			}
		}



		private bool Switch2OldWizardWelcome()
		{
			// Bounds and button style are read before CloseWizard so the old wizard opens in the
			// same place and style.
			Rectangle rcNewFormWizardBounds = new Rectangle(m_wizard.Location, m_wizard.Size);
			bool bSmallButtons = m_wizard.btnBackVista_ForceVisible;

			((FormWizard2) m_wizard).CloseWizard(false);
			Wizard.fp.eWizard = EWizard.FormWizard;
			Globals.frmDummy.ShowFormWizard(EWizard.FormWizard, "welcome", new Stack<string>(), rcNewFormWizardBounds, null, bSmallButtons);

			return true;
		}

		private bool Switch2OldWizardProgress()
		{
			Rectangle rcNewFormWizardBounds = new Rectangle(m_wizard.Location, m_wizard.Size);
			bool bSmallButtons = m_wizard.btnBackVista_ForceVisible;

			// Both checks run before CloseWizard, so on failure the current wizard stays open and
			// false is returned.
			if (!Globals.SupportedFolder(Wizard.fp.oFolder))
				return false;

			if (!Wizard.DR.Init(m_profile))
				return false;
			((FormWizard2) m_wizard).CloseWizard(false);
			Wizard.fp.eWizard = EWizard.FormWizard;
			Globals.frmDummy.ShowFormWizard(EWizard.FormWizard, "progress", new Stack<string>(), rcNewFormWizardBounds, null, bSmallButtons);

			return true;
		}

		private void mnuDebugSizableWindow_Click(object sender, EventArgs e)
		{
			if (m_wizard.FormBorderStyle != FormBorderStyle.Sizable)
			{
				m_wizard.FormBorderStyle = FormBorderStyle.Sizable;
				m_wizard.MaximizeBox = true;
			}
			else
			{
				m_wizard.MaximizeBox = false;
				m_wizard.FormBorderStyle = FormBorderStyle.FixedSingle;
			}
		}
		protected override void Dispose(bool disposing)

		{
			// components owns mnuDebug and tmrRun, so disposing it also stops the timer.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CtlWizard2PageWelcome));
			this.mnuDebug = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.mnuDebugConfigProfile = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuDebugDeleteDuplicates = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuDebugSkipDismissed = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
			this.mnuDebugSimulateTV = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuDebugSimulateFV = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
			this.mnuDebugBackBtn = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuDebugSizableWindow = new System.Windows.Forms.ToolStripMenuItem();
			this.tmrRun = new System.Windows.Forms.Timer(this.components);
			this.lang = new DuplicateRemover.CLangControl();
			this.lblLanvabexNote = new System.Windows.Forms.Label();
			this.lblTop = new System.Windows.Forms.Label();
			this.ctlFolder = new DuplicateRemover.CtlFolder();
			this.lnkSetFolder = new DuplicateRemover.CLinkLabel();
			this.btnOutlook = new DuplicateRemover.ButtonCommandLinkLike();
			this.picLanvabexBanner = new System.Windows.Forms.PictureBox();
			this.mnuDebug.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.picLanvabexBanner)).BeginInit();
			this.SuspendLayout();
			// 
			// mnuDebug
			// 
			this.mnuDebug.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuDebugConfigProfile,
            this.mnuDebugDeleteDuplicates,
            this.mnuDebugSkipDismissed,
            this.toolStripSeparator3,
            this.mnuDebugSimulateTV,
            this.mnuDebugSimulateFV,
            this.toolStripSeparator4,
            this.mnuDebugBackBtn,
            this.mnuDebugSizableWindow});
			this.mnuDebug.Name = "mnuDebug";
			this.mnuDebug.Size = new System.Drawing.Size(243, 170);
			// 
			// mnuDebugConfigProfile
			// 
			this.mnuDebugConfigProfile.Name = "mnuDebugConfigProfile";
			this.mnuDebugConfigProfile.Size = new System.Drawing.Size(242, 22);
			this.mnuDebugConfigProfile.Text = "Config Profile";
			this.mnuDebugConfigProfile.Click += new System.EventHandler(this.mnuDebugConfigProfile_Click);
			// 
			// mnuDebugDeleteDuplicates
			// 
			this.mnuDebugDeleteDuplicates.Checked = true;
			this.mnuDebugDeleteDuplicates.CheckOnClick = true;
			this.mnuDebugDeleteDuplicates.CheckState = System.Windows.Forms.CheckState.Checked;
			this.mnuDebugDeleteDuplicates.Name = "mnuDebugDeleteDuplicates";
			this.mnuDebugDeleteDuplicates.Size = new System.Drawing.Size(242, 22);
			this.mnuDebugDeleteDuplicates.Text = "Delete Duplicates";
			this.mnuDebugDeleteDuplicates.Click += new System.EventHandler(this.mnuDebugDeleteDuplicates_Click);
			// 
			// mnuDebugSkipDismissed
			// 
			this.mnuDebugSkipDismissed.Checked = true;
			this.mnuDebugSkipDismissed.CheckOnClick = true;
			this.mnuDebugSkipDismissed.CheckState = System.Windows.Forms.CheckState.Checked;
			this.mnuDebugSkipDismissed.Name = "mnuDebugSkipDismissed";
			this.mnuDebugSkipDismissed.Size = new System.Drawing.Size(242, 22);
			this.mnuDebugSkipDismissed.Text = "Skip Dismissed";
			this.mnuDebugSkipDismissed.Click += new System.EventHandler(this.mnuDebugSkipDismissed_Click);
			// 
			// toolStripSeparator3
			// 
			this.toolStripSeparator3.Name = "toolStripSeparator3";
			this.toolStripSeparator3.Size = new System.Drawing.Size(239, 6);
			// 
			// mnuDebugSimulateTV
			// 
			this.mnuDebugSimulateTV.Name = "mnuDebugSimulateTV";
			this.mnuDebugSimulateTV.Size = new System.Drawing.Size(242, 22);
			this.mnuDebugSimulateTV.Text = "Trial";
			this.mnuDebugSimulateTV.Click += new System.EventHandler(this.mnuDebugSimulateTV_Click);
			// 
			// mnuDebugSimulateFV
			// 
			this.mnuDebugSimulateFV.Name = "mnuDebugSimulateFV";
			this.mnuDebugSimulateFV.Size = new System.Drawing.Size(242, 22);
			this.mnuDebugSimulateFV.Text = "Full version";
			this.mnuDebugSimulateFV.Click += new System.EventHandler(this.mnuDebugSimulateFV_Click);
			// 
			// toolStripSeparator4
			// 
			this.toolStripSeparator4.Name = "toolStripSeparator4";
			this.toolStripSeparator4.Size = new System.Drawing.Size(239, 6);
			// 
			// mnuDebugBackBtn
			// 
			this.mnuDebugBackBtn.Name = "mnuDebugBackBtn";
			this.mnuDebugBackBtn.Size = new System.Drawing.Size(242, 22);
			this.mnuDebugBackBtn.Text = "Force to show vista back button";
			this.mnuDebugBackBtn.Click += new System.EventHandler(this.mnuDebugBackBtn_Click);
			// 
			// mnuDebugSizableWindow
			// 
			this.mnuDebugSizableWindow.Name = "mnuDebugSizableWindow";
			this.mnuDebugSizableWindow.Size = new System.Drawing.Size(242, 22);
			this.mnuDebugSizableWindow.Text = "Sizable window";
			this.mnuDebugSizableWindow.Click += new System.EventHandler(this.mnuDebugSizableWindow_Click);
			// 
			// tmrRun
			// 
			this.tmrRun.Interval = 1;
			this.tmrRun.Tick += new System.EventHandler(this.tmrRun_Tick);
			// 
			// lang
			// 
			this.lang.BackColor = System.Drawing.Color.White;
			this.lang.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.lang.Location = new System.Drawing.Point(522, 17);
			this.lang.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
			this.lang.Name = "lang";
			this.lang.Size = new System.Drawing.Size(529, 40);
			this.lang.TabIndex = 23;
			this.lang.TextOffset = new System.Drawing.Point(0, 0);
			this.lang.UnparsedTexts = ((System.Collections.Generic.List<string>)(resources.GetObject("lang.UnparsedTexts")));
			this.lang.Visible = false;
			// 
			// lblLanvabexNote
			// 
			this.lblLanvabexNote.AutoSize = true;
			this.lblLanvabexNote.Location = new System.Drawing.Point(60, 357);
			this.lblLanvabexNote.Name = "lblLanvabexNote";
			this.lblLanvabexNote.Size = new System.Drawing.Size(678, 21);
			this.lblLanvabexNote.TabIndex = 20;
			this.lblLanvabexNote.Text = "*You will be transferred to Lanvabex web service and would be asked to log in (regis" +
    "ter an account)";
			// 
			// lblTop
			// 
			this.lblTop.AutoSize = true;
			this.lblTop.Location = new System.Drawing.Point(26, 41);
			this.lblTop.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.lblTop.Name = "lblTop";
			this.lblTop.Size = new System.Drawing.Size(340, 21);
			this.lblTop.TabIndex = 19;
			this.lblTop.Text = "Select where do you want to remove duplicates:";
			// 
			// ctlFolder
			// 
			this.ctlFolder.BackColor = System.Drawing.SystemColors.Window;
			this.ctlFolder.FolderFont = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.ctlFolder.FolderPath = "Hello\\World";
			this.ctlFolder.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.ctlFolder.ItemType = 2;
			this.ctlFolder.Location = new System.Drawing.Point(64, 168);
			this.ctlFolder.Margin = new System.Windows.Forms.Padding(0, 3, 0, 0);
			this.ctlFolder.Name = "ctlFolder";
			this.ctlFolder.Size = new System.Drawing.Size(584, 54);
			this.ctlFolder.TabIndex = 17;
			this.ctlFolder.TabStop = false;
			// 
			// lnkSetFolder
			// 
			this.lnkSetFolder.AutoSize = true;
			this.lnkSetFolder.Location = new System.Drawing.Point(118, 222);
			this.lnkSetFolder.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.lnkSetFolder.Name = "lnkSetFolder";
			this.lnkSetFolder.Size = new System.Drawing.Size(154, 21);
			this.lnkSetFolder.TabIndex = 18;
			this.lnkSetFolder.TabStop = true;
			this.lnkSetFolder.Text = "Select another folder";
			this.lnkSetFolder.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkSetFolder_LinkClicked);
			// 
			// btnOutlook
			// 
			this.btnOutlook.BackColor = System.Drawing.SystemColors.Window;
			this.btnOutlook.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.btnOutlook.Icon = ((System.Drawing.Icon)(resources.GetObject("btnOutlook.Icon")));
			this.btnOutlook.Location = new System.Drawing.Point(40, 80);
			this.btnOutlook.Name = "btnOutlook";
			this.btnOutlook.Size = new System.Drawing.Size(698, 84);
			this.btnOutlook.TabIndex = 24;
			this.btnOutlook.Text = "Remove Duplicates in Microsoft Outlook";
			this.btnOutlook.Click += new System.EventHandler(this.btnOutlook_Click);
			// 
			// picLanvabexBanner
			// 
			this.picLanvabexBanner.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.picLanvabexBanner.Image = global::DuplicateRemover.Properties.Resources.LanvabexBanner_784x80_EN;
			this.picLanvabexBanner.Location = new System.Drawing.Point(0, 392);
			this.picLanvabexBanner.Name = "picLanvabexBanner";
			this.picLanvabexBanner.Size = new System.Drawing.Size(784, 80);
			this.picLanvabexBanner.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.picLanvabexBanner.TabIndex = 37;
			this.picLanvabexBanner.TabStop = false;
			this.picLanvabexBanner.Click += new System.EventHandler(this.picLanvabexBanner_Click);
			// 
			// CtlWizard2PageWelcome
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.BackColor = System.Drawing.SystemColors.Window;
			this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.Controls.Add(this.picLanvabexBanner);
			this.Controls.Add(this.lang);
			this.Controls.Add(this.lblLanvabexNote);
			this.Controls.Add(this.lblTop);
			this.Controls.Add(this.ctlFolder);
			this.Controls.Add(this.lnkSetFolder);
			this.Controls.Add(this.btnOutlook);
			this.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.Name = "CtlWizard2PageWelcome";
			this.Size = new System.Drawing.Size(784, 472);
			this.mnuDebug.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.picLanvabexBanner)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
