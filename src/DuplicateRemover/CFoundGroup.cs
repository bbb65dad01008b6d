/*
 * Holds one group of found items together with the user's choices and the processing results, and
 * sums them up as the group's state. IsSelectable4Processing and IsSelected4Processing decide
 * whether the group can be merged, and SkipUnselected marks what the user left out. GetGroupResult
 * folds the item results into one value for the group. DismissGroup marks the group and records it
 * in the current user's registry under a hash of the mail profile and a hash of the group's item
 * keys. RegLoadDismissedState reads that record back when a later search finds the same items.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;
using Redemption;

namespace DuplicateRemover
{
	/// <summary>
	/// A found group: the original (merge target) and its duplicates. Key is the key of the
	/// original at creation and never changes, also not on SwapOriginal.
	/// </summary>
	class CFoundGroup
	{
		private const string dbgMODULENAME = "CFoundGroupDR";
		/// <summary>
		/// This is under HKEY_CURRENT_USER, with one subkey per profile hash and one value per
		/// group hash.
		/// </summary>
		internal const string REG_DISMISSED = @"Software\DuplicateRemover\DismissedGroups";

		/// <summary>
		/// Set only through SetDismissed; nothing here clears it again.
		/// </summary>
		private bool m_bDismissed;

		public string Key { get; private set; }
		public CFoundItem Original { get; private set; }
		public CFoundItems Duplicates { get; private set; }

		public CFoundGroup(string OriginalEntryID, string OriginalStoreID)
		{
			// -1 is the DuplicateIndex given to the original.
			Original = new CFoundItem(OriginalEntryID, OriginalStoreID, -1);
			Duplicates = new CFoundItems();
			Key = Original.Key;
		}

		private int SelectableDuplicates(bool bSelectedOnly)
		{
			int c = 0;
			for (int i = 0; i < Duplicates.Count; i++)
				if (Duplicates[i].IsSelectable4Processing && (!bSelectedOnly || Duplicates[i].Selected)) c++;
			return c;
		}

		/// <summary>Not dismissed, the original still usable and at least one duplicate left to process.</summary>
		public bool IsSelectable4Processing
		{
			get { return !m_bDismissed && Original.IsSelectable4Processing && SelectableDuplicates(false) > 0; }
		}
		/// <summary>The original and at least one duplicate are selected: the group can be merged.</summary>
		public bool IsSelected4Processing
		{
			get { return IsSelectable4Processing && Original.Selected && SelectableDuplicates(true) > 0; }
		}

		public int Selected4ProcessingCount(bool bCountOriginals)
		{
			if (!IsSelected4Processing) return 0;
			// One is added for the original when asked, e.g. two selected duplicates with
			// bCountOriginals true give 3. A group that cannot be merged gives 0.
			return SelectableDuplicates(true) + (bCountOriginals ? 1 : 0);
		}
		public int Selectable4ProcessingCount(bool bCountOriginals)
		{
			if (!IsSelectable4Processing) return 0;
			return SelectableDuplicates(false) + (bCountOriginals ? 1 : 0);
		}

		public void SkipUnselected()
		{
			bool bAnyDuplicate = false;
			for (int i = 0; i < Duplicates.Count; i++)
			{
				CFoundItem dup = Duplicates[i];
				if (!dup.IsSelectable4Processing) continue;
				// A duplicate is skipped when it or the original is unselected. Items that are
				// already finished, killed or in error keep their result.
				if (!dup.Selected || !Original.Selected) dup.Result = EFoundItemResult.Skipped;
				else bAnyDuplicate = true;
			}
			// The original is skipped only when no duplicate is left to merge into it.
			if (!bAnyDuplicate && Original.IsSelectable4Processing && !Original.Selected)
				Original.Result = EFoundItemResult.Skipped;
		}

		public List<CFoundItem> GetAllItems(bool bIncludeOriginal, bool bSelectableOnly)
		{
			List<CFoundItem> lst = new List<CFoundItem>();
			// bSelectableOnly drops killed and already finished items; when the original is
			// included, it always comes first.
			if (bIncludeOriginal && (!bSelectableOnly || Original.IsSelectable4Processing)) lst.Add(Original);
			for (int i = 0; i < Duplicates.Count; i++)
				if (!bSelectableOnly || Duplicates[i].IsSelectable4Processing) lst.Add(Duplicates[i]);
			return lst;
		}

		public void SwapOriginal(int iDuplicateIndex)
		{
			// Key keeps the old original's key, and the registry group hash does not change
			// either, because it sorts all item keys.
			CFoundItem item = Duplicates[iDuplicateIndex];
			Duplicates[iDuplicateIndex] = Original;
			Original = item;
		}

		/// <summary>
		/// Dismissed first, then errors, conflicts, and when no duplicate is left to process:
		/// Merged, Deleted or Skipped.
		/// </summary>
		public EFoundItemResult GetGroupResult()
		{
			// Dismissed wins over every item result.
			if (m_bDismissed) return EFoundItemResult.Dismissed;
			bool bConflict = false, bPending = false, bMerged = false, bDeleted = false;
			EFoundItemResult eError = EFoundItemResult.None;
			foreach (CFoundItem item in GetAllItems(true, false))
			{
				switch (item.Result)
				{
					case EFoundItemResult.Error:
					case EFoundItemResult.ErrorOpen:
					case EFoundItemResult.ErrorBackup:
					case EFoundItemResult.ErrorMerge:
					case EFoundItemResult.ErrorDelete:
						// Only the first error in item order, starting with the original, is
						// reported.
						if (eError == EFoundItemResult.None) eError = item.Result;
						break;
					case EFoundItemResult.Conflict: bConflict = true; break;
					case EFoundItemResult.Merged: bMerged = true; break;
					case EFoundItemResult.Deleted: bDeleted = true; break;
					case EFoundItemResult.None:
					case EFoundItemResult.Modified:
						// Only duplicates make the group pending; an untouched or modified
						// original does not.
						if (item != Original) bPending = true;
						break;
				}
			}
			// The priority is error, conflict, pending, merged, deleted, then skipped. Example:
			// one duplicate Merged and one Deleted give Merged, while one Merged and one None give
			// None.
			if (eError != EFoundItemResult.None) return eError;
			if (bConflict) return EFoundItemResult.Conflict;
			if (bPending) return EFoundItemResult.None;
			if (bMerged) return EFoundItemResult.Merged;
			if (bDeleted) return EFoundItemResult.Deleted;
			// When no duplicate is pending and none was merged or deleted, the result is Skipped;
			// a group without duplicates gives None.
			return Duplicates.Count > 0 ? EFoundItemResult.Skipped : EFoundItemResult.None;
		}

		/// <summary>The user dismissed the group: it is left alone now and in later searches of this profile.</summary>
		public void DismissGroup()
		{
			// The in-memory state is set first, so the group stays dismissed for this session even
			// if writing the registry fails; that failure is only logged.
			SetDismissed();
			try
			{
				// The value name is the group hash and its data is 1; RegLoadDismissedState checks
				// only that the value exists.
				using (RegistryKey key = Registry.CurrentUser.CreateSubKey(REG_DISMISSED + "\\" + ProfileHash(new MD5CryptoServiceProvider())))
					key.SetValue(GroupHash(new MD5CryptoServiceProvider()), 1);
			}
			catch (Exception ex)
			{
				Globals.Log.Error(dbgMODULENAME + ".DismissGroup", ex);
			}
		}

		public void RegLoadDismissedState(HashAlgorithm hash, out int cDismissed)
		{
			cDismissed = 0;
			try
			{
				using (RegistryKey key = Registry.CurrentUser.OpenSubKey(REG_DISMISSED + "\\" + ProfileHash(hash)))
				{
					// DismissGroup writes these names with MD5, so a lookup finds them only with a
					// hash that gives the same output.
					if (key == null || key.GetValue(GroupHash(hash)) == null) return;
				}
				// Reports how many duplicates the dismissal covers.
				cDismissed = Duplicates.Count;
				SetDismissed();
			}
			catch (Exception ex)
			{
				Globals.Log.Error(dbgMODULENAME + ".RegLoadDismissedState", ex);
			}
		}

		private void SetDismissed()
		{
			m_bDismissed = true;
			// Only items that are still selectable are marked, so merged, deleted, killed or
			// failed items keep their result.
			foreach (CFoundItem item in GetAllItems(true, true))
				item.Result = EFoundItemResult.Dismissed;
		}

		private static string Hex(HashAlgorithm hash, string s)
		{
			byte[] ar = hash.ComputeHash(Encoding.UTF8.GetBytes(s));
			StringBuilder sb = new StringBuilder();
			// Lowercase hex, two characters per byte.
			foreach (byte b in ar) sb.Append(b.ToString("x2"));
			return sb.ToString();
		}
		private static string ProfileHash(HashAlgorithm hash)
		{
			// Without a session, every profile shares the hash of "".
			string sProfile = Wizard.fp == null || Wizard.fp.RdoSession == null ? "" : Wizard.fp.RdoSession.ProfileName;
			return Hex(hash, sProfile ?? "");
		}
		/// <summary>Hash of the sorted keys of all items, so the order and the original do not matter.</summary>
		private string GroupHash(HashAlgorithm hash)
		{
			List<string> keys = new List<string>();
			foreach (CFoundItem item in GetAllItems(true, false)) keys.Add(item.Key);
			keys.Sort(StringComparer.Ordinal);
			// The sorted keys are joined with '\n' before hashing.
			return Hex(hash, string.Join("\n", keys.ToArray()));
		}
	}
}
