using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Redemption;

namespace DuplicateRemover
{
	internal static partial class Globals
	{
		/// <summary>
		/// The state of a wizard run (fp) and its start and end. The code calls it "Wizard"
		/// (DuplicateRemover.Wizard derives from it); the engines DR, SC, JC and Tools are nested
		/// here in their own files.
		/// </summary>
		internal partial class fWizard
		{
			private const string dbgMODULENAME = "Wizard";

			protected fWizard()
			{
			}

			/// <summary>The state of the current run; never null.</summary>
			public static TFP fp = new TFP();

			/// <summary>True from RunWizardEx until the last window of the run has closed.</summary>
			public static bool IsRunning { get; private set; }

			/// <summary>Raised by _RunWizard_Done, when the last window of a run has closed.</summary>
			public static event EventHandler RunWizardDone;

			/// <summary>
			/// Starts a run: a fresh fp, then the welcome page of eWizard (on oFolder, or on the
			/// session's eDefaultFolder). In SimilarContactsSel mode the contacts of
			/// arrSelEntryIDs go straight to FormMergeSimilars.
			/// </summary>
			/// <returns>false if nothing was started (a run is already open, or an error)</returns>
			public static bool RunWizardEx(RDOSession rdoSession, EWizardMode nMode, EWizard eWizard, string[] arrSelEntryIDs, RDOFolder oFolder, rdoDefaultFolders eDefaultFolder)
			{
				try
				{
					Form frmActive = GetActiveWizardForm();
					if (frmActive != null)
					{
						frmActive.Activate();
						return false;
					}

					fp = new TFP()
					{
						eWizard = eWizard,
						nMode = nMode,
						RdoSession = rdoSession,
						nModalMode = Globals.Options.WizardModalMode,
						Progress_nMode = EProgressMode.epmNone,
					};
					fp.wndOwner = WinApi.GetActiveWin32Window(true);
					// The welcome page adopts the folder of the host's explorer; without one there is nothing to check.
					RDOFolder oExplorerFolder = Globals.GetActiveExplorerFolder();
					fp.ActiveExplorer_bCheckFolderOnWelcome = oExplorerFolder != null;
					Globals.ReleaseCOM(oExplorerFolder);
					try
					{
						fp.Bases = Globals.Sessions.GetBases(rdoSession.ProfileName, true);
					}
					catch (Exception ex)
					{
						Globals.Log.Error(dbgMODULENAME + ".RunWizardEx.Bases", ex);
					}

					if (nMode == EWizardMode.SimilarContactsSel)
					{
						if (arrSelEntryIDs == null || arrSelEntryIDs.Length < 2 ||
							!SC.LoadSelection(arrSelEntryIDs) || fp.sc.oFoundSimilars.Count < 2)
						{
							MessageBox.Show(Globals.Lang["LID_SELECT_SIMILAR_CONTACTS"], Globals.Lang["LID_TITLE"]);
							return false;
						}
						IsRunning = true;
						Globals.frmDummy.ShowFormMergeSimilars(Screen.PrimaryScreen.WorkingArea);
						return true;
					}

					fp.oFolder = oFolder ?? rdoSession.GetDefaultFolder(eDefaultFolder);
					IsRunning = true;
					Globals.frmDummy.ShowFormWizard(eWizard, "welcome", new Stack<string>(), null, null, false);
					return true;
				}
				catch (Exception ex)
				{
					Globals.Log.Error(dbgMODULENAME + ".RunWizardEx", ex);
					return false;
				}
			}

			/// <summary>
			/// Called once per run, by the last window when it closes: releases what the run held
			/// (not the session, which belongs to the caller).
			/// </summary>
			public static void _RunWizard_Done()
			{
				try
				{
					Globals.ReleaseCOM(fp.oFolder);
					fp.oFolder = null;
					fp.oFoundGroups = null;
					fp.oFoundDLs = null;
					fp.oFoundJunks = null;
					fp.sc.oFoundSimilars = new PreviewContactList();
					fp.RdoSession = null;
					fp.wndOwner = null;
				}
				catch (Exception ex)
				{
					Globals.Log.Error(dbgMODULENAME + "._RunWizard_Done", ex);
				}
				IsRunning = false;
				EventHandler ev = RunWizardDone;
				if (ev != null)
					ev(null, EventArgs.Empty);
			}

			/// <summary>Back to the welcome page with fresh statistics (FormWizard2 has its own RestartWizard).</summary>
			public static void RestartWizard(CtlWizardBase wizard, bool bCheckFolderOnWelcome)
			{
				FormWizard2 wizard2 = wizard as FormWizard2;
				if (wizard2 != null)
				{
					wizard2.RestartWizard(bCheckFolderOnWelcome);
					return;
				}
				fp.ActiveExplorer_bCheckFolderOnWelcome = bCheckFolderOnWelcome;
				DR.ResetStats();
				fp.nMode = EWizardMode.Normal;
				wizard.ShowNextPage("welcome", true);
			}

			/// <summary>The open window of the run (FormWizard, FormWizard2 or FormMergeSimilars), or null.</summary>
			public static Form GetActiveWizardForm()
			{
				foreach (Form frm in Application.OpenForms)
					if (!frm.IsDisposed && (frm is FormWizard || frm is FormWizard2 || frm is FormMergeSimilars))
						return frm;
				return null;
			}

			//*****************************************************************

			/// <summary>Duplicate statistics of a run.</summary>
			internal class TStats
			{
				public int Originals;
				public int Duplicates;
				public int Merged;
				public int Deleted;
				/// <summary>Writable backing value of Conflicts.</summary>
				public int Conflicts_;

				public int Conflicts
				{
					get { return Conflicts_; }
				}
			}

			/// <summary>The similar contacts step: the group shown by FormMergeSimilars.</summary>
			internal class TSimilars
			{
				public PreviewContactList oFoundSimilars = new PreviewContactList();
				/// <summary>The user skipped at least one group.</summary>
				public bool bSkippedSimilars;
			}

			/// <summary>Everything one wizard run shares between its windows, pages and engines.</summary>
			internal partial class TFP
			{
				public RDOSession RdoSession;
				public ContactBases Bases;
				public RDOFolder oFolder;
				public EWizard eWizard = EWizard.FormWizard2;
				public EWizardMode nMode = EWizardMode.Normal;
				public EWizardModalMode nModalMode = EWizardModalMode.wmmModeless;
				public bool bSilentMode;
				public IWin32Window wndOwner;

				public TStats Stats = new TStats();
				public TSimilars sc = new TSimilars();
				public CFoundGroups oFoundGroups;
				public CFoundDLs oFoundDLs;
				public JunkContacts oFoundJunks;

				public EProgressMode Progress_nMode = EProgressMode.epmNone;
				public bool Progress_bCancelling;
				public int Progress_SearchCur;
				public int Progress_SearchMax;
				public int Progress_ProcessCur;
				public int Progress_ProcessMax;

				public int StatsJC_Found;
				public int StatsJC_Edited;
				public int StatsJC_Deleted;

				public int StatsSC_cFound;
				public int StatsSC_cMerged;
				public int StatsSC_cDeleted;
				public int StatsSC_cConflicts;

				public int StatsDL_cItemsFound;
				public int StatsDL_cItemsProcessed;
				public int StatsDL_cMembersDuplicates;
				public int StatsDL_cMembersDeleted;

				public bool ActiveExplorer_bCheckFolderOnWelcome;
				public string ActiveExplorer_FolderEntryID = "";
				public string ActiveExplorer_FolderStoreID = "";

				public bool Debug_bLeaveDuplicates;
				public bool Debug_bDontSkipDismissed;
				public bool Welcome_bShowDebugMenu;

				/// <summary>True when wndOwner is set and still an open window.</summary>
				public bool wndOwner_IsValid()
				{
					if (wndOwner == null)
						return false;
					Control ctl = wndOwner as Control;
					if (ctl != null)
						return !ctl.IsDisposed && ctl.IsHandleCreated;
					try
					{
						return wndOwner.Handle != IntPtr.Zero;
					}
					catch (Exception)
					{
						return false;
					}
				}
			}
		}
	}

	/// <summary>The name the code uses for Globals.fWizard.</summary>
	internal class Wizard : Globals.fWizard
	{
		private Wizard()
		{
		}
	}
}
