/*
 * Holds the result of a duplicate search as an ordered list of groups. Each group is an original
 * item with its duplicates, and the class also keeps a key map for lookup and a per-item
 * properties cache. Reload rebuilds every group from a CCompareLib, ReloadAndVerify also compares
 * the rebuilt groups with the previous map, and Update applies incremental add and remove changes
 * in two passes. The count, selection and conflict queries loop over the groups and delegate to
 * each group and its Duplicates. AddGroupSC and GroupExistsSC build and match groups from an array
 * of entry IDs in one store, and RegLoadDismissedState loads dismissed state into each group using
 * one shared MD5 instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Redemption;
using System.Security.Cryptography;

namespace DuplicateRemover
{
	class CFoundGroups
	{
		private const string dbgMODULENAME = "CFoundGroupsDR";

		/// <summary>
		/// Keeps group order and backs Count and the indexer; m_mapGroups must hold the same groups
		/// by Key, so AddGroup_ and RemoveGroup_ change both together.
		/// </summary>
		List<CFoundGroup> m_lstGroups;
		Dictionary<string, CFoundGroup> m_mapGroups;
		/// <summary>
		/// Loaded props per item Key, shared by every group; Reload does not clear it, so an item
		/// seen in an earlier load reuses the props loaded then.
		/// </summary>
		Dictionary<string, CFoundItemProps> m_mapCachedProps;

		public int Count { get { return m_lstGroups.Count; } }
		public CFoundGroup this[int index] { get { return m_lstGroups[index]; } }

		public CFoundGroups()
		{
			m_lstGroups = new List<CFoundGroup>();
			m_mapGroups = new Dictionary<string, CFoundGroup>();
			m_mapCachedProps = new Dictionary<string, CFoundItemProps>();
		}

		// CountItems
		public int DuplicateCount
		{
			// Counts duplicates only, not originals, so three groups each holding one original and
			// two duplicates give 6.
			get
			{
				int c = 0;
				for (int i = 0; i < m_lstGroups.Count; i++)
				{
					c += m_lstGroups[i].Duplicates.Count;
				}
				return c;
			}
		}
		public int Selected4ProcessingCount(bool bCountOriginals)
		{
			int c = 0;
			for (int i = 0; i < m_lstGroups.Count; i++) c += m_lstGroups[i].Selected4ProcessingCount(bCountOriginals);
			return c;
		}
		public int Selectable4ProcessingCount(bool bCountOriginals)
		{
			int c = 0;
			for (int i = 0; i < m_lstGroups.Count; i++) c += m_lstGroups[i].Selectable4ProcessingCount(bCountOriginals);
			return c;
		}
		/// <summary>
		/// Stops at the first group whose duplicates report a conflict, while ConflictsCount visits
		/// every group.
		/// </summary>
		public bool HasConflicts()
		{
			for (int i = 0; i < m_lstGroups.Count; i++)
				if (m_lstGroups[i].Duplicates.HasConflicts())
					return true;
			return false;
		}

		public int ConflictsCount()
		{
			int c = 0;
			for (int i = 0; i < m_lstGroups.Count; i++)
				c += m_lstGroups[i].Duplicates.ConflictsCount();
			return c;
		}


		/// <summary>
		/// Only selectable groups are touched. In each, the original is set without checking its
		/// own selectability, and each duplicate is set only if it is selectable itself. Passing
		/// false clears the same items.
		/// </summary>
		public void SelectAll(bool bSelected = true)
		{
			for (int i = 0; i < m_lstGroups.Count; i++)
			{
				var group = m_lstGroups[i];
				CFoundItem origin = group.Original;
				CFoundItems dups = group.Duplicates;
				if (group.IsSelectable4Processing)
				{
					origin.Selected = bSelected;
					for (int j = 0; j < dups.Count; j++)
					{
						CFoundItem dup = dups[j];
						if (dup.IsSelectable4Processing)
							dup.Selected = bSelected;
					}
				}
			}
		}

		/// <summary>
		/// Groups that are not selectable keep their current state.
		/// </summary>
		public void SkipUnselected()
		{
			for (int i = 0; i < m_lstGroups.Count; i++)
			{
				var group = m_lstGroups[i];
				if (group.IsSelectable4Processing)
					group.SkipUnselected();
			}
		}

		public CFoundGroup GetGroup(string GroupKey)
		{
			CFoundGroup grp = null;
			if (!m_mapGroups.TryGetValue(GroupKey, out grp))
				return null;
			return grp;
		}

		/// <summary>
		/// The map lookup rejects unknown keys early, but the position still needs a linear scan of
		/// the list, so each call costs O(n).
		/// </summary>
		public int GetGroupIndex(string GroupKey)
		{
			CFoundGroup grp = GetGroup(GroupKey);
			if (grp == null)
				return -1;

			for (int i = 0; i < m_lstGroups.Count; i++)
				if (GroupKey == m_lstGroups[i].Key)
					return i;

			return -1;
		}

		/// <summary>
		/// Appends a new group and registers it by key. A key already present is overwritten in the
		/// map while the list keeps both groups. With bCacheProps the original's props are cached,
		/// and peForceCachedPropsType matters only when that key is loaded for the first time.
		/// </summary>
		private CFoundGroup AddGroup_(string OriginalEntryID, string OriginalStoreID, bool bCacheProps, rdoItemType? peForceCachedPropsType)
		{
			CFoundGroup grp = new CFoundGroup(OriginalEntryID, OriginalStoreID);
			m_lstGroups.Add(grp);
			m_mapGroups[grp.Key] = grp;

			if (bCacheProps) CacheItemProps(grp.Original, peForceCachedPropsType);

			return grp;
		}

		private bool RemoveGroup_(string GroupKey)
		{
			return RemoveGroup_(GetGroupIndex(GroupKey));
		}

		/// <summary>
		/// An index of -1, as GetGroupIndex returns for an unknown key, takes this branch: it
		/// asserts and returns false without changing anything.
		/// </summary>
		private bool RemoveGroup_(int index)
		{
			CFoundGroup grp = null;
			if (index < 0 || index >= m_lstGroups.Count)
			{
				Globals.Log.Assert(false, dbgMODULENAME + ".RemoveGroup_", "index");
				return false;
			}
			grp = m_lstGroups[index];
			m_lstGroups.RemoveAt(index);
			m_mapGroups.Remove(grp.Key);
			return true;
		}
		/// <summary>
		/// A null index appends, otherwise the item is inserted at that position; DuplicateIndex is
		/// stored in the item separately from its position in the list.
		/// </summary>
		private void InsertGroupDuplicate_(CFoundGroup group, int? index, string DuplicateEntryID, string DuplicateStoreID, int DuplicateIndex, bool bCacheProps, rdoItemType? peForceCachedPropsType)
		{
			CFoundItem item = new CFoundItem(DuplicateEntryID, DuplicateStoreID, DuplicateIndex);
			if (index == null)
				group.Duplicates.Add(item);
			else
				group.Duplicates.Insert(item, index.Value);

			if (bCacheProps) CacheItemProps(item, peForceCachedPropsType);
		}

		/// <summary>
		/// Finds the group by the key built from the original's IDs and then the duplicate by its
		/// own IDs; a missing group or duplicate asserts and returns false.
		/// </summary>
		private bool RemoveGroupDuplicate_(string OriginalEntryID, string OriginalStoreID, string DuplicateEntryID, string DuplicateStoreID)
		{
			CFoundGroup group = GetGroup(EntryStoreID.GetKey(OriginalEntryID, OriginalStoreID));
			int index = -1;
			if (group == null)
			{
				Globals.Log.Assert(false, dbgMODULENAME + ".RemoveGroupDuplicate_", "group");
				return false;
			}
			index = group.Duplicates.FindItemIndex(DuplicateEntryID, DuplicateStoreID);
			if (index < 0)
			{
				Globals.Log.Assert(false, dbgMODULENAME + ".RemoveGroupDuplicate_", "index");
				return false;
			}
			group.Duplicates.Remove(index);
			return true;
		}

		/// <summary>
		/// Loads props only on the first request for an item key; any later item with the same key
		/// gets the same cached object.
		/// </summary>
		private void CacheItemProps(CFoundItem item, rdoItemType? peForceCachedPropsType)
		{
			CFoundItemProps itemProps = null;

			if (!m_mapCachedProps.TryGetValue(item.Key, out itemProps))
			{
				itemProps = CFoundItemProps.CreateAndLoad(item.EntryID, item.StoreID, peForceCachedPropsType);
				m_mapCachedProps[item.Key] = itemProps;
			}
			item.CachedProps = itemProps;
		}


		/// <summary>
		/// Replaces both group containers with new instances rather than clearing them, which lets
		/// ReloadAndVerify keep the previous map intact. A failing GetOriginal or GetDuplicate
		/// throws and leaves the groups read so far in place.
		/// </summary>
		public void Reload(CCompareLib oCompareLib, bool bCacheProps, rdoItemType? peForceCachedPropsType)
		{
			int groupsCount = oCompareLib.OriginalCount();
			string entryID = null, storeID = null;
			int duplicateCount = 0;

			// Reinitialize
			m_lstGroups = new List<CFoundGroup>();
			m_mapGroups = new Dictionary<string, CFoundGroup>();

			// Iterate and add founded groups
			for (int i = 0; i < groupsCount; i++)
			{
				CFoundGroup founded_group = null;
				if (!oCompareLib.GetOriginal(i, out entryID, out storeID))
					throw new Exception("oCompareLib.GetOriginal is failed");

				founded_group = AddGroup_(entryID, storeID, bCacheProps, peForceCachedPropsType);
				duplicateCount = oCompareLib.DuplicateCount(i);
				// The loop counter becomes each item's DuplicateIndex, so duplicates are numbered
				// 0, 1, 2 in the order the library returns them.
				for (int j = 0; j < duplicateCount; j++)
				{
					if (!oCompareLib.GetDuplicate(i, j, out entryID, out storeID))
						throw new Exception("oCompareLib.GetDuplicate is failed");
					// Create Duplicate item in current Group item
					InsertGroupDuplicate_(founded_group, null, entryID, storeID, j, bCacheProps, peForceCachedPropsType);
				}
			}
		}

		public void ReloadAndVerify(CCompareLib oCompareLib, bool bCacheProps, rdoItemType? peForceCachedPropsType)
		{
			// Captured before Reload, because Reload assigns a new dictionary to m_mapGroups and
			// this reference then still holds the old groups for Verify.
			Dictionary<string, CFoundGroup> old_mapGroups = m_mapGroups;
			Reload(oCompareLib, bCacheProps, peForceCachedPropsType);
			Verify(old_mapGroups);
		}

		/// <summary>
		/// Returns false if a DuplicateAdd names an unknown group or an exception occurs; changes
		/// applied before that point stay applied. A null or empty list asserts and returns true.
		/// </summary>
		public bool Update(List<TSearchBuildChange> lstChanges, bool bCacheProps, rdoItemType? peForceCachedPropsType)
		{
			CFoundGroup group = null;

			// NOTE: please be careful in making any changes in the algorithm of this function to avoid changing order of changes.
			//	Use different orders of changes deletion of groups and remove of duplicated items is working identically: first groups then items!

			try
			{
				if (lstChanges == null || lstChanges.Count == 0)
				{
					Globals.Log.Assert(false, dbgMODULENAME + ".Update", "No changes");
					return true;
				}
				// Remove duplicates
				for (int i = 0; i < lstChanges.Count; i++)
				{
					// The first pass applies only the removals from the whole list, before any
					// addition is made.
					TSearchBuildChange change = lstChanges[i];
					switch (change.eChangeType)
					{
						case ESearchBuildChange.OriginalAdd:
						case ESearchBuildChange.DuplicateAdd:
							{
								// do nothing
								break;
							}
						case ESearchBuildChange.OriginalRemove:
							{
								Globals.Log.Info2(dbgMODULENAME + ".Update", "ChangeType == OriginalRemove");
								// An unknown key makes GetGroupIndex return -1, so RemoveGroup_
								// asserts and this change is skipped.
								RemoveGroup_(EntryStoreID.GetKey(change.sOriginalEntryID, change.sOriginalStoreID));
								break;
							}
						case ESearchBuildChange.DuplicateRemove:
							{
								Globals.Log.Info2(dbgMODULENAME + ".Update", "nChangeType == DuplicateRemove");
								RemoveGroupDuplicate_(change.sOriginalEntryID, change.sOriginalStoreID, change.sDuplicateEntryID, change.sDuplicateStoreID);
								break;
							}
						default:
							{
								Globals.Log.Assert(false, dbgMODULENAME + ".Update", "eChangeType");
								break;
							}
					}
				}
				// Add duplicates
				for (int i = 0; i < lstChanges.Count; i++)
				{
					// The second pass applies additions in list order, so an OriginalAdd must come
					// before the DuplicateAdds for its group. Each duplicate is inserted at
					// nDuplicateIndex, a position in the list after all removals. For example,
					// removing the item at 0 and adding one at 0 puts the new item first,
					// whichever order the two changes arrive in.
					TSearchBuildChange change = lstChanges[i];
					switch (change.eChangeType)
					{
						case ESearchBuildChange.OriginalRemove:
						case ESearchBuildChange.DuplicateRemove:
							{
								// do nothing
								break;
							}
						case ESearchBuildChange.OriginalAdd:
							{
								Globals.Log.Info3(dbgMODULENAME + ".Update", "ChangeType == OriginalAdd");
								AddGroup_(change.sOriginalEntryID, change.sOriginalStoreID, bCacheProps, peForceCachedPropsType);
								break;
							}
						case ESearchBuildChange.DuplicateAdd:
							{
								Globals.Log.Info3(dbgMODULENAME + ".Update", "ChangeType == DuplicateAdd");
								group = GetGroup(EntryStoreID.GetKey(change.sOriginalEntryID, change.sOriginalStoreID));
								if (group == null)
								{
									Globals.Log.Assert(false, dbgMODULENAME + ".Update", "(DuplicateAdd): FindGroup != null");
									return false;
								}
								InsertGroupDuplicate_(group, change.nDuplicateIndex, change.sDuplicateEntryID, change.sDuplicateStoreID, change.nDuplicateIndex, bCacheProps, peForceCachedPropsType);
								break;
							}
						default:
							{
								Globals.Log.Assert(false, dbgMODULENAME + ".Update", "eChangeType");
								break;
							}
					}
				}
				return true;
			}
			catch (Exception excep)
			{
				Globals.Log.Error(dbgMODULENAME + ".Update", excep);
				return false;
			}
		}

		/// <summary>
		/// Compares the current groups with mapGroups, the map kept from before the reload. They
		/// must have the same number of groups and the same keys both ways, and each group must
		/// have the same original and the same duplicates in any order. Logs a numbered
		/// VERIFY_FAILED error at the first difference and returns false; an exception also returns
		/// false.
		/// </summary>
		private bool Verify(Dictionary<string, CFoundGroup> mapGroups)
		{
			try
			{
				if (mapGroups.Count != m_mapGroups.Count)
				{
					Globals.Log.Error("CFoundGroupsDR.Verify", 0, "VERIFY_FAILED(10)");
					return false;
				}
				foreach (KeyValuePair<string, CFoundGroup> kvp in m_mapGroups)
				{
					CFoundGroup grpCurrent = kvp.Value;
					CFoundGroup grpUpdated = null;
					if (!mapGroups.TryGetValue(grpCurrent.Key, out grpUpdated))
					{
						Globals.Log.Error("CFoundGroupsDR.Verify", 0, "VERIFY_FAILED(20)");
						return false;
					}
					if (grpCurrent.Original.Key != grpUpdated.Original.Key)
					{
						Globals.Log.Error("CFoundGroupsDR.Verify", 0, "VERIFY_FAILED(30)");
						return false;
					}
					if (grpCurrent.Duplicates.Count != grpUpdated.Duplicates.Count)
					{
						Globals.Log.Error("CFoundGroupsDR.Verify", 0, "VERIFY_FAILED(31)");
						return false;
					}

					// Checked in both directions, so that every item on each side must be found by
					// its IDs on the other side.
					for (int i = 0; i < grpCurrent.Duplicates.Count; i++)
					{
						var iCurrent = grpCurrent.Duplicates[i];
						var iUpdated = grpUpdated.Duplicates.FindItem(iCurrent.EntryID, iCurrent.StoreID);
						if (iUpdated == null)
						{
							Globals.Log.Error("CFoundGroupsDR.Verify", 0, "VERIFY_FAILED(40)");
							return false;
						}
					}
					for (int i = 0; i < grpUpdated.Duplicates.Count; i++)
					{
						var iUpdated = grpUpdated.Duplicates[i];
						var iCurrent = grpCurrent.Duplicates.FindItem(iUpdated.EntryID, iUpdated.StoreID);
						if (iCurrent == null)
						{
							Globals.Log.Error("CFoundGroupsDR.Verify", 0, "VERIFY_FAILED(50)");
							return false;
						}
					}
				}
				foreach (KeyValuePair<string, CFoundGroup> kvp in mapGroups)
				{
					CFoundGroup grpUpdated = kvp.Value;
					CFoundGroup grpCurrent = null;
					if (!m_mapGroups.TryGetValue(grpUpdated.Key, out grpCurrent))
					{
						Globals.Log.Error("CFoundGroupsDR.Verify", 0, "VERIFY_FAILED(60)");
						return false;
					}
				}
				return true;
			}
			catch (Exception excep)
			{
				Globals.Log.Error(dbgMODULENAME + ".Verify", excep);
				return false;
			}
		}

		//============================================================================================
		//============================================  SingleContact connect
		public bool AddGroupSC(string[] arEntries, string StoreID)
		{
			// Works with any array lower bound. Fewer than two entries cannot form an original
			// plus a duplicate, so the call asserts and returns false.
			int count = arEntries.GetUpperBound(0) - arEntries.GetLowerBound(0) + 1;
			if (count < 2)
			{
				Globals.Log.Assert(false, dbgMODULENAME + ".AddGroupSC", "0");
				return false;
			}

			// The first entry becomes the original and the rest become duplicates numbered from 0,
			// e.g. {A, B, C} gives original A with B at 0 and C at 1. No props are cached.
			CFoundGroup group = AddGroup_(arEntries[arEntries.GetLowerBound(0)], StoreID, false, null);
			for (int i = arEntries.GetLowerBound(0) + 1; i <= arEntries.GetUpperBound(0); i++)
				InsertGroupDuplicate_(group, null, arEntries[i], StoreID, i - (arEntries.GetLowerBound(0) + 1), false, null);

			return true;
		}
		/// <summary>
		/// True when some group has exactly as many items as arEntries, counting its original, and
		/// its original and every duplicate key are among the entries in StoreID. Order does not
		/// matter: {A, B, C} matches a group with original B and duplicates C and A.
		/// </summary>
		public bool GroupExistsSC(string[] arEntries, string StoreID)
		{
			bool bFounded = false;
			int nFoundedCountCurr = arEntries.GetUpperBound(0) - arEntries.GetLowerBound(0) + 1;

			Dictionary<string, bool> parEntriesMap = null;

			for (int i = 0; i < m_lstGroups.Count; i++)
			{
				CFoundGroup group = m_lstGroups[i];
				int iDuplicatesCount = group.Duplicates.Count;
				if (iDuplicatesCount + 1 != nFoundedCountCurr)
					continue;
				// Built lazily, once the first group of matching size is seen; Dictionary.Add
				// throws if arEntries repeats an entry.
				if (parEntriesMap == null)
				{
					parEntriesMap = new Dictionary<string, bool>(nFoundedCountCurr);
					for (int j = arEntries.GetLowerBound(0); j <= arEntries.GetUpperBound(0); j++)
						parEntriesMap.Add(EntryStoreID.GetKey(arEntries[j], StoreID), true);
				}

				if (!parEntriesMap.ContainsKey(group.Key))
					continue;

				bFounded = true;
				for (int j = 0; j < iDuplicatesCount && bFounded != false; j++)
					bFounded = parEntriesMap.ContainsKey(group.Duplicates[j].Key);

				if (bFounded)
					break;
			}

			return bFounded;
		}

		//============================================================================================
		//============================================  Dismissed contacts

		public void RegLoadDismissedState(out int cDismissedGroups, out int cDismissedDuplicates)
		{
			string sProfileName = Wizard.fp.RdoSession.ProfileName;
			// One hash instance is created for the whole pass and handed to every group.
			using (HashAlgorithm hash = new MD5CryptoServiceProvider())
			{
				cDismissedGroups = 0;
				cDismissedDuplicates = 0;
				// cDismissedGroups counts groups with at least one dismissed item and
				// cDismissedDuplicates sums those items, e.g. groups with 2, 0 and 1 dismissed
				// give 2 and 3.
				for (int i = Count - 1; i >= 0; i--)
				{
					CFoundGroup group = this[i];
					int cDismissed = 0;
					group.RegLoadDismissedState(hash, out cDismissed);
					if (cDismissed > 0)
					{
						cDismissedDuplicates += cDismissed;
						cDismissedGroups++;
					}
				}
			}
		}
	}
}
