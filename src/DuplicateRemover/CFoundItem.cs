/*
 * Defines the per-item model of the found groups. It covers the processing result codes, the
 * "StoreID|EntryID" key that identifies an item, and one found item with its selection, result and
 * conflict list. It also holds the list type for a group's duplicates and the record for one
 * incremental change of a search result. CConflicts turns a ';'-separated list of conflicting
 * property keys into grouped, readable text for display.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace DuplicateRemover
{
	/// <summary>
	/// Only None, Modified and Conflict leave an item selectable for processing, and the Error
	/// values outrank all other results in CFoundGroup.GetGroupResult.
	/// </summary>
	enum EFoundItemResult
	{
		None,
		Modified,
		Merged,
		Deleted,
		Conflict,
		Dismissed,
		Skipped,
		Error,
		ErrorOpen,
		ErrorBackup,
		ErrorMerge,
		ErrorDelete
	}

	static class EntryStoreID
	{
		public static string GetKey(string EntryID, string StoreID)
		{
			// Null IDs become "", so a key always exists; the store comes first, e.g. store "S"
			// and entry "E" give "S|E".
			return (StoreID ?? "") + "|" + (EntryID ?? "");
		}
	}

	/// <summary>
	/// One item of a found group: the original or a duplicate.
	/// </summary>
	class CFoundItem
	{
		public string EntryID { get; private set; }
		public string StoreID { get; private set; }
		public string Key { get; private set; }
		public int DuplicateIndex { get; private set; }
		public CFoundItemProps CachedProps { get; set; }
		public CConflicts Conflicts { get; set; }
		public EFoundItemResult Result { get; set; }
		public bool Selected { get; set; }
		public bool IsKilled { get; set; }
		public bool IsSkipped { get { return Result == EFoundItemResult.Skipped; } }
		public bool IsSelectable4Processing
		{
			// Conflict stays selectable, so the item can be processed again. Merged, Deleted,
			// Dismissed, Skipped, the error results and IsKilled all end processing.
			get { return !IsKilled && (Result == EFoundItemResult.None || Result == EFoundItemResult.Modified || Result == EFoundItemResult.Conflict); }
		}

		public CFoundItem(string EntryID, string StoreID, int DuplicateIndex)
		{
			this.EntryID = EntryID;
			this.StoreID = StoreID;
			this.DuplicateIndex = DuplicateIndex;
			// Computed once from the constructor IDs, which cannot change later.
			Key = EntryStoreID.GetKey(EntryID, StoreID);
			// Starts with no conflicts, and Selected starts true, so new items take part unless
			// the user deselects them.
			Conflicts = new CConflicts(null);
			Selected = true;
		}

		/// <summary>
		/// Conflicting property keys as MergeDR reports them (';'-separated, e.g. "Contact.FirstName;Contact.AnyPhone"),
		/// grouped for display: names, dates, company, addresses/e-mails/phones and other.
		/// </summary>
		public class CConflicts
		{
			/// <summary>
			/// Element 0 of each row is the display label and the rest are member keys; the last
			/// row has no members and takes every key not listed above.
			/// </summary>
			private static readonly string[][] s_arGroups = new string[][] {
				new string[] { "Different name: ", "Contact.Type", "Contact.FirstName", "Contact.MiddleName", "Contact.LastName", "Contact.Title", "Contact.Suffix", "Contact.NickName" },
				new string[] { "Different date: ", "Contact.Birthday", "Contact.Anniversary" },
				new string[] { "Different company: ", "Contact.CompanyName", "Contact.Department", "Contact.OfficeLocation" },
				new string[] { "Too many values: ", "Contact.AnyAddress", "Contact.AnyEmailAddress", "Contact.AnyPhone", "Contact.IMAddress" },
				new string[] { "Different value: " } // everything else
			};
			private List<string> m_lstKeys = new List<string>();
			private List<string> m_lstDesc = new List<string>();
			private List<string> m_lstNames = new List<string>();

			public CConflicts(string sConflicts)
			{
				if (!string.IsNullOrEmpty(sConflicts))
					foreach (string s in sConflicts.Split(';'))
						if (s.Trim().Length > 0 && !m_lstKeys.Contains(s.Trim())) m_lstKeys.Add(s.Trim());
				// Groups come out in table order, and names within a group in key order. Example:
				// "Contact.Gender;Contact.AnyPhone;Contact.FirstName" gives "Different name: "
				// with "first name", "Too many values: " with "phones", and "Different value: "
				// with "gender".
				for (int g = 0; g < s_arGroups.Length; g++)
				{
					List<string> names = new List<string>();
					foreach (string key in m_lstKeys)
					{
						int iGroup = s_arGroups.Length - 1;
						for (int k = 0; k < s_arGroups.Length - 1; k++)
							if (Array.IndexOf(s_arGroups[k], key, 1) >= 1) { iGroup = k; break; }
						if (iGroup == g) names.Add(PropDisplayName(key));
					}
					// Empty groups are left out, so index i of GrouppedDescF and
					// GrouppedPropNamesF is not an index into s_arGroups.
					if (names.Count == 0) continue;
					m_lstDesc.Add(s_arGroups[g][0]);
					m_lstNames.Add(string.Join(", ", names.ToArray()));
				}
			}

			public int Count { get { return m_lstKeys.Count; } }
			public int GrouppedCountF { get { return m_lstDesc.Count; } }
			public string GrouppedPropNamesF(int i) { return m_lstNames[i]; }
			public string GrouppedDescF(int i) { return m_lstDesc[i]; }
			/// <summary>
			/// An exact, case-sensitive match against the trimmed keys; null gives -1.
			/// </summary>
			public int FindKey(string key) { return key == null ? -1 : m_lstKeys.IndexOf(key); }
			public override string ToString() { return string.Join(";", m_lstKeys.ToArray()); }

			public string GrouppedDescFull4All(CFoundItem original)
			{
				StringBuilder sb = new StringBuilder();
				CFoundItemProps4Contact props = original == null ? null : original.CachedProps as CFoundItemProps4Contact;
				// Uses the original's cached contact title when one was loaded, and then puts each
				// group on its own line.
				sb.Append("Conflicts with " + (props != null && !string.IsNullOrEmpty(props.DisplayTitle) ? props.DisplayTitle : "the original") + ":");
				for (int i = 0; i < GrouppedCountF; i++)
					sb.Append("\n" + GrouppedDescF(i) + GrouppedPropNamesF(i));
				return sb.ToString();
			}

			private static readonly Dictionary<string, string> s_mapNames = new Dictionary<string, string> {
				{ "Contact.Type", "contact type" }, { "Contact.FirstName", "first name" }, { "Contact.MiddleName", "middle name" },
				{ "Contact.LastName", "last name" }, { "Contact.Title", "title" }, { "Contact.Suffix", "suffix" },
				{ "Contact.NickName", "nickname" }, { "Contact.Birthday", "birthday" }, { "Contact.Anniversary", "anniversary" },
				{ "Contact.CompanyName", "company" }, { "Contact.Department", "department" }, { "Contact.OfficeLocation", "office" },
				{ "Contact.AnyAddress", "addresses" }, { "Contact.AnyEmailAddress", "e-mails" }, { "Contact.AnyPhone", "phones" },
				{ "Contact.IMAddress", "IM address" }, { "Contact.CustomerID", "customer ID" },
				{ "Contact.GovernmentIDNumber", "government ID" }, { "Contact.Gender", "gender" } };

			/// <summary>"Contact.FirstName" -> "first name"</summary>
			public static string PropDisplayName(string key)
			{
				string s;
				if (key != null && s_mapNames.TryGetValue(key, out s)) return s;
				// Unmapped keys show the part after the first '.', e.g. "Contact.JobTitle" gives
				// "JobTitle"; null gives "".
				return key == null ? "" : key.Substring(key.IndexOf('.') + 1);
			}
		}
	}

	class CFoundItems
	{
		private List<CFoundItem> m_lst = new List<CFoundItem>();

		public int Count { get { return m_lst.Count; } }
		/// <summary>
		/// The setter replaces an entry in place, as CFoundGroup.SwapOriginal needs.
		/// </summary>
		public CFoundItem this[int index] { get { return m_lst[index]; } set { m_lst[index] = value; } }
		public void Add(CFoundItem item) { m_lst.Add(item); }
		/// <summary>
		/// The argument order is item then index, the reverse of List.Insert.
		/// </summary>
		public void Insert(CFoundItem item, int index) { m_lst.Insert(index, item); }
		public void Remove(int index) { m_lst.RemoveAt(index); }

		public int FindItemIndex(string EntryID, string StoreID)
		{
			return FindItemIndexByKey(EntryStoreID.GetKey(EntryID, StoreID));
		}
		public CFoundItem FindItem(string EntryID, string StoreID)
		{
			int i = FindItemIndex(EntryID, StoreID);
			return i < 0 ? null : m_lst[i];
		}
		public int FindItemIndexByKey(string key)
		{
			// A linear search in which the first match wins.
			for (int i = 0; i < m_lst.Count; i++)
				if (m_lst[i].Key == key) return i;
			return -1;
		}
		public bool HasConflicts() { return ConflictsCount() > 0; }
		public int ConflictsCount()
		{
			int c = 0;
			for (int i = 0; i < m_lst.Count; i++)
				if (m_lst[i].Result == EFoundItemResult.Conflict) c++;
			return c;
		}
	}

	enum ESearchBuildChange
	{
		OriginalAdd,
		OriginalRemove,
		DuplicateAdd,
		DuplicateRemove
	}

	/// <summary>One incremental change of the search result, applied by CFoundGroups.Update.</summary>
	class TSearchBuildChange
	{
		public ESearchBuildChange eChangeType;
		public string sOriginalEntryID, sOriginalStoreID;
		public string sDuplicateEntryID, sDuplicateStoreID;
		public int nDuplicateIndex;
	}
}
