/*
 * Finds duplicate items in one folder and then merges each selected duplicate into its original
 * and deletes it. Init must run first: it stores the profile and clears all statistics and earlier
 * results. Search then fills the shared fp state with the found groups, distribution lists and
 * junks. Process handles all selected groups, and ProcessGroup handles a single one; both go
 * through ProcessGroup_. UpdateStats recounts merged and deleted duplicates from the per-item
 * results, so the counters can be rebuilt at any time. Every entry point logs its exceptions and
 * catches them instead of passing them on.
 */
using System;
using Redemption;

namespace DuplicateRemover
{
	internal static partial class Globals
	{
		internal partial class fWizard
		{
			/// <summary>
			/// Duplicate removal: Init with the folder profile, Search (groups, dismissed groups,
			/// distribution lists, junks), then Process/ProcessGroup (merge into the original and
			/// delete the duplicates).
			/// </summary>
			internal static partial class DR
			{
				private const string dbgMODULENAME = "Wizard.DR";
				/// <summary>
				/// Set only by a successful Init. Search refuses to run while it is null.
				/// </summary>
				private static CProfile m_profile;

				public static bool Init(CProfile profile)
				{
					try
					{
						// A profile with no compare keys, or no open session, is rejected before
						// any state changes, so the statistics from an earlier run survive.
						if (profile == null || profile.CompareKeys.Count == 0 || fp.RdoSession == null)
							return false;
						m_profile = profile;
						// ResetStats also empties CompareLib and the found lists, so a new Init
						// discards every result of an earlier search.
						ResetStats();
						fp.Progress_nMode = EProgressMode.epmNone;
						return true;
					}
					catch (Exception ex)
					{
						Globals.Log.Error(dbgMODULENAME + ".Init", ex);
						return false;
					}
				}

				/// <summary>
				/// Searches the folder of the profile given to Init: fills fp.oFoundGroups (groups
				/// dismissed earlier are marked Dismissed and not counted), fp.oFoundDLs and the junks
				/// of a contact folder, and Stats/StatsDL_*. A cancel keeps what was found so far.
				/// </summary>
				public static bool Search(IWizardProgress progress)
				{
					RDOFolder folder = null;
					try
					{
						if (m_profile == null) { Globals.Log.Assert(false, dbgMODULENAME + ".Search", "Init"); return false; }
						fp.Progress_bCancelling = false;
						fp.Progress_nMode = EProgressMode.epmSearching;
						fp.Progress_SearchCur = 0;
						fp.Progress_SearchMax = 0;
						if (progress != null) progress.Progress_Init();

						// If the comparison fails, Search returns before fp.oFoundGroups is
						// replaced, so the previous groups stay visible.
						if (!Globals.CompareLib.Search(m_profile, progress))
							return false;
						CFoundGroups groups = new CFoundGroups();
						groups.Reload(Globals.CompareLib, true, m_profile.ItemType);
						int cDismissedGroups = 0, cDismissedDuplicates = 0;
						if (!fp.Debug_bDontSkipDismissed)
							groups.RegLoadDismissedState(out cDismissedGroups, out cDismissedDuplicates);
						fp.oFoundGroups = groups;
						// Dismissed groups are excluded from the counts. For example, 5 groups
						// with 12 duplicates, of which 2 groups holding 3 duplicates were
						// dismissed, give Originals 3 and Duplicates 9.
						fp.Stats.Originals = groups.Count - cDismissedGroups;
						fp.Stats.Duplicates = groups.DuplicateCount - cDismissedDuplicates;
						fp.Stats.Merged = 0;
						fp.Stats.Deleted = 0;
						fp.Stats.Conflicts_ = 0;

						fp.oFoundDLs = new CFoundDLs();
						// Distribution lists are searched only in contact or distribution-list
						// folders, and not after a cancel. fp.oFoundDLs is still replaced by an
						// empty list first, so its counts below are always defined.
						if (!fp.Progress_bCancelling && (m_profile.ItemType == rdoItemType.olContactItem || m_profile.ItemType == rdoItemType.olDistributionListItem))
						{
							folder = m_profile.OpenFolder(fp.RdoSession);
							fp.oFoundDLs.Search(folder, progress);
						}
						fp.StatsDL_cItemsFound = fp.oFoundDLs.Count;
						fp.StatsDL_cMembersDuplicates = fp.oFoundDLs.DuplicateMembersCount;
						fp.StatsDL_cItemsProcessed = 0;
						fp.StatsDL_cMembersDeleted = 0;
						// Junk contacts are looked for only in contact folders.
						if (!fp.Progress_bCancelling && m_profile.ItemType == rdoItemType.olContactItem)
							JC.Search(progress);

						Globals.Log.Info2(dbgMODULENAME + ".Search", string.Format("groups={0} duplicates={1} dismissed={2}/{3} DLs={4} cancelled={5}",
							groups.Count, groups.DuplicateCount, cDismissedGroups, cDismissedDuplicates, fp.oFoundDLs.Count, fp.Progress_bCancelling));
						return true;
					}
					catch (Exception ex)
					{
						Globals.Log.Error(dbgMODULENAME + ".Search", ex);
						return false;
					}
					finally
					{
						// folder is opened only on the distribution-list branch, but it is
						// released on every path, including errors.
						Globals.ReleaseCOM(folder);
					}
				}

				/// <summary>Processes every selected group, then the distribution lists.</summary>
				public static void Process(IWizardProgress progress)
				{
					try
					{
						fp.Progress_bCancelling = false;
						fp.Progress_nMode = EProgressMode.epmProcessing;
						CFoundGroups groups = fp.oFoundGroups ?? new CFoundGroups();
						fp.Progress_ProcessCur = 0;
						// The progress maximum counts the selected duplicates plus the unprocessed
						// lists. ProcessGroup_ advances the counter once for each selected
						// duplicate it attempts.
						fp.Progress_ProcessMax = groups.Selected4ProcessingCount(false) + (fp.oFoundDLs == null ? 0 : fp.oFoundDLs.UnProcessedCount);
						if (progress != null) progress.Progress_Init();
						// The cancel flag is checked between groups; inside a group it is checked
						// between duplicates.
						for (int i = 0; i < groups.Count && !fp.Progress_bCancelling; i++)
							if (groups[i].IsSelected4Processing)
								ProcessGroup_(progress, groups[i]);
						if (!fp.Progress_bCancelling && fp.oFoundDLs != null)
							fp.oFoundDLs.Process(progress);
					}
					catch (Exception ex)
					{
						Globals.Log.Error(dbgMODULENAME + ".Process", ex);
					}
					// This runs after the catch, so the counters reflect whatever was processed
					// before an error or a cancel.
					UpdateStats();
				}

				public static void ProcessGroup(IWizardProgress progress, string sGroupKey)
				{
					try
					{
						fp.Progress_bCancelling = false;
						fp.Progress_nMode = EProgressMode.epmProcessing;
						CFoundGroup group = fp.oFoundGroups == null ? null : fp.oFoundGroups.GetGroup(sGroupKey);
						if (group == null) { Globals.Log.Assert(false, dbgMODULENAME + ".ProcessGroup", sGroupKey); return; }
						fp.Progress_ProcessCur = 0;
						// The maximum covers only this group, so the progress shows this single
						// group's duplicates.
						fp.Progress_ProcessMax = group.Selected4ProcessingCount(false);
						if (progress != null) progress.Progress_Init();
						if (group.IsSelected4Processing)
							ProcessGroup_(progress, group);
					}
					catch (Exception ex)
					{
						Globals.Log.Error(dbgMODULENAME + ".ProcessGroup", ex);
					}
					finally
					{
						UpdateStats();
					}
				}

				private static RDOMail Open(CFoundItem item)
				{
					return fp.RdoSession.GetMessageFromID(item.EntryID, item.StoreID);
				}

				/// <summary>
				/// Contacts: each selected duplicate is merged into the original (Merge, or
				/// MergeSkipConflicts while nMode is MergeConflicts); the original is saved after each
				/// change, and a conflicting or failed merge discards the unsaved changes. Then the
				/// duplicate is deleted unless Debug_bLeaveDuplicates. Other items are only deleted.
				/// </summary>
				private static void ProcessGroup_(IWizardProgress progress, CFoundGroup group)
				{
					// The merge mode is chosen once per group and applies to every duplicate in
					// it.
					EMergeItemsMode eMode = fp.nMode == EWizardMode.MergeConflicts ? EMergeItemsMode.MergeSkipConflicts : EMergeItemsMode.Merge;
					RDOMail orig = null;
					try
					{
						// If the original cannot be opened, the original is marked ErrorOpen and
						// none of its duplicates are touched; their results stay as they were.
						try { orig = Open(group.Original); }
						catch (Exception ex)
						{
							Globals.Log.Error(dbgMODULENAME + ".ProcessGroup_", ex);
							group.Original.Result = EFoundItemResult.ErrorOpen;
							return;
						}
						for (int i = 0; i < group.Duplicates.Count && !fp.Progress_bCancelling; i++)
						{
							CFoundItem dup = group.Duplicates[i];
							// Unselected duplicates skip the try block below, so they do not
							// advance Progress_ProcessCur.
							if (!dup.IsSelectable4Processing || !dup.Selected) continue;
							RDOMail oDup = null;
							try
							{
								try { oDup = Open(dup); }
								catch (Exception ex)
								{
									Globals.Log.Error(dbgMODULENAME + ".ProcessGroup_", ex);
									dup.Result = EFoundItemResult.ErrorOpen;
									continue;
								}
								bool bMerged = false;
								// Only contact pairs are merged. Any other pair goes straight to
								// deletion with bMerged false.
								if (orig is RDOContactItem && oDup is RDOContactItem)
								{
									string sConflicts = null;
									EMergeItemsResult r = MergeDR.MergeItems(orig, oDup, eMode, out sConflicts);
									dup.Conflicts = new CFoundItem.CConflicts(sConflicts);
									if (r == EMergeItemsResult.mirOK)
									{
										try
										{
											// Saving after each merge means a later failed merge,
											// which reopens the original, still keeps the earlier
											// duplicates' data.
											orig.Save();
											group.Original.Result = EFoundItemResult.Modified;
											bMerged = true;
										}
										catch (Exception ex)
										{
											Globals.Log.Error(dbgMODULENAME + ".ProcessGroup_.Save", ex);
											// A failed save is treated as a merge error. The
											// duplicate is then kept, and the original is reopened
											// without the unsaved changes.
											r = EMergeItemsResult.mirError;
										}
									}
									// mirNone is treated like success without a save, so the
									// duplicate is deleted and reported as Deleted, not Merged.
									if (r != EMergeItemsResult.mirOK && r != EMergeItemsResult.mirNone)
									{
										dup.Result = r == EMergeItemsResult.mirConflict ? EFoundItemResult.Conflict : EFoundItemResult.ErrorMerge;
										Globals.ReleaseCOM(orig);
										orig = null;
										// If reopening throws, the outer catch ends the whole
										// group, and the remaining duplicates keep their previous
										// results.
										orig = Open(group.Original);   // drop unsaved changes
										continue;
									}
								}
								if (!fp.Debug_bLeaveDuplicates)
								{
									try
									{
										oDup.Delete();
										dup.IsKilled = true;
									}
									catch (Exception ex)
									{
										Globals.Log.Error(dbgMODULENAME + ".ProcessGroup_.Delete", ex);
										dup.Result = EFoundItemResult.ErrorDelete;
										// A duplicate that cannot be deleted keeps ErrorDelete and
										// is not counted by UpdateStats, even if it was already
										// merged.
										continue;
									}
								}
								// A merged duplicate reports Merged even when
								// Debug_bLeaveDuplicates kept it. An unmerged duplicate reports
								// Skipped when kept, and Deleted otherwise.
								dup.Result = bMerged ? EFoundItemResult.Merged : fp.Debug_bLeaveDuplicates ? EFoundItemResult.Skipped : EFoundItemResult.Deleted;
							}
							finally
							{
								// finally also runs on the continue paths, so every attempted
								// duplicate advances the progress whether it succeeded or failed.
								Globals.ReleaseCOM(oDup);
								fp.Progress_ProcessCur++;
								if (progress != null)
								{
									progress.Progress_OnChange();
									progress.Progress_DoEvents(0);
								}
							}
						}
					}
					catch (Exception ex)
					{
						Globals.Log.Error(dbgMODULENAME + ".ProcessGroup_", ex);
					}
					finally
					{
						Globals.ReleaseCOM(orig);
					}
				}

				/// <summary>Stats.Merged/Deleted/Conflicts_ from the items' results.</summary>
				internal static void UpdateStats()
				{
					int cMerged = 0, cDeleted = 0;
					CFoundGroups groups = fp.oFoundGroups;
					// The counts are rebuilt from scratch on every call, so repeated calls give
					// the same totals. A null fp.oFoundGroups gives zero for all three counters.
					for (int i = 0; groups != null && i < groups.Count; i++)
						for (int j = 0; j < groups[i].Duplicates.Count; j++)
						{
							EFoundItemResult r = groups[i].Duplicates[j].Result;
							if (r == EFoundItemResult.Merged) cMerged++;
							else if (r == EFoundItemResult.Deleted) cDeleted++;
						}
					fp.Stats.Merged = cMerged;
					fp.Stats.Deleted = cDeleted;
					fp.Stats.Conflicts_ = groups == null ? 0 : groups.ConflictsCount();
				}

				public static void ResetStats()
				{
					fp.Stats.Originals = 0;
					fp.Stats.Duplicates = 0;
					fp.Stats.Merged = 0;
					fp.Stats.Deleted = 0;
					fp.Stats.Conflicts_ = 0;
					fp.StatsJC_Found = fp.StatsJC_Edited = fp.StatsJC_Deleted = 0;
					fp.StatsSC_cFound = fp.StatsSC_cMerged = fp.StatsSC_cDeleted = fp.StatsSC_cConflicts = 0;
					fp.StatsDL_cItemsFound = fp.StatsDL_cItemsProcessed = fp.StatsDL_cMembersDuplicates = fp.StatsDL_cMembersDeleted = 0;
					fp.Progress_bCancelling = false;
					// Empty collections are set instead of null, so Process and UpdateStats can
					// run right after a reset.
					fp.oFoundGroups = new CFoundGroups();
					fp.oFoundDLs = new CFoundDLs();
					fp.oFoundJunks = null;
					Globals.CompareLib.Clear();
				}
			}

			internal static partial class Tools
			{
				/// <summary>Final duplicate stats after processing (also when everything was merged in the review dialog).</summary>
				public static void PostProcessStats()
				{
					DR.UpdateStats();
					// The assert checks that the merged, deleted and conflicting duplicates
					// together never exceed the duplicates found.
					Globals.Log.Assert(fp.Stats.Merged + fp.Stats.Deleted + fp.Stats.Conflicts <= fp.Stats.Duplicates, "Wizard.Tools.PostProcessStats", "Stats");
					Globals.Log.Info2("Wizard.Tools.PostProcessStats", string.Format("originals={0} duplicates={1} merged={2} deleted={3} conflicts={4} DL members deleted={5}",
						fp.Stats.Originals, fp.Stats.Duplicates, fp.Stats.Merged, fp.Stats.Deleted, fp.Stats.Conflicts, fp.StatsDL_cMembersDeleted));
				}
			}
		}
	}
}
