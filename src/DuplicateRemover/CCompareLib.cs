/*
 * Finds groups of items in one folder whose chosen property values match. Search walks the folder
 * once and builds a normalized match key for each item with GetMatchKey. GetValue reads each
 * "Type.Property" value, Normalize folds case and whitespace, and Date formats dates. Item IDs are
 * bucketed by that key, and buckets holding one item are dropped at the end. The groups stay in
 * m_lstGroups until the next Search or Clear, and callers read them through OriginalCount,
 * DuplicateCount, GetOriginal and GetDuplicate. ItemTypeFromMessageClass limits the folder to the
 * profile's item type, and GetKeys lists the compared keys for each type.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Redemption;

namespace DuplicateRemover
{
	/// <summary>
	/// The duplicate search over one folder. Items of the profile's type whose compared values are
	/// all equal (case- and whitespace-insensitive, at least one value not empty) form a group;
	/// the first item in folder order is the original, the others its duplicates.
	/// Results are item IDs only (EntryID + StoreID).
	/// </summary>
	internal class CCompareLib
	{
		private const string dbgMODULENAME = "CCompareLib";

		/// <summary>
		/// Only the two IDs are kept, so no COM object outlives Search; StoreID is taken from the
		/// folder, so it is the same for every item of one search.
		/// </summary>
		private struct TItemID { public string EntryID, StoreID; }
		/// <summary>
		/// Each inner list is one group in folder order: index 0 is the original and the rest are
		/// its duplicates. After a successful Search every list has at least two entries.
		/// </summary>
		private List<List<TItemID>> m_lstGroups = new List<List<TItemID>>();
		private int m_nLogLevel = 1, m_nExtraLogLevel = 0;

		public void Clear()
		{
			// Called at the start of Search and after a failed Search, so results of two runs
			// never mix.
			m_lstGroups = new List<List<TItemID>>();
		}

		public int OriginalCount() { return m_lstGroups.Count; }
		/// <summary>
		/// Count minus the original; an out-of-range iGroup throws here, unlike GetOriginal and
		/// GetDuplicate, which return false.
		/// </summary>
		public int DuplicateCount(int iGroup) { return m_lstGroups[iGroup].Count - 1; }

		public bool GetOriginal(int iGroup, out string EntryID, out string StoreID)
		{
			return Get(iGroup, 0, out EntryID, out StoreID);
		}
		public bool GetDuplicate(int iGroup, int iDup, out string EntryID, out string StoreID)
		{
			// Duplicates start at index 1 of the group list, so iDup 0 is the second item found in
			// the folder.
			return Get(iGroup, iDup + 1, out EntryID, out StoreID);
		}
		private bool Get(int iGroup, int i, out string EntryID, out string StoreID)
		{
			// Both outs are null whenever the method returns false, so a caller may test either
			// one.
			EntryID = StoreID = null;
			if (iGroup < 0 || iGroup >= m_lstGroups.Count || i < 0 || i >= m_lstGroups[iGroup].Count) return false;
			EntryID = m_lstGroups[iGroup][i].EntryID;
			StoreID = m_lstGroups[iGroup][i].StoreID;
			return true;
		}

		/// <summary>nLogLevel: Log.ELevel of the search; nExtraLogLevel 0..2: 1 logs each group, 2 also each item's match key.</summary>
		public void ConfigLogEx(int nLogLevel, int nExtraLogLevel)
		{
			m_nLogLevel = nLogLevel;
			m_nExtraLogLevel = nExtraLogLevel;
			Globals.Log.Info2(dbgMODULENAME + ".ConfigLogEx", "LogLevel=" + nLogLevel + " ExtraLogLevel=" + nExtraLogLevel);
		}

		/// <summary>
		/// Searches the profile's folder. Honours Progress_bCancelling (stops, keeping the groups
		/// found so far) and updates Progress_SearchCur/Max. False on error.
		/// </summary>
		public bool Search(CProfile profile, IWizardProgress progress)
		{
			RDOFolder folder = null;
			RDOItems items = null;
			Clear();
			try
			{
				folder = profile.OpenFolder(Wizard.fp.RdoSession);
				items = folder.Items;
				Wizard.fp.Progress_SearchCur = 0;
				// Max counts every item in the folder, including items of other types, and Cur is
				// raised for each of them below, so a full pass ends with Cur equal to Max.
				Wizard.fp.Progress_SearchMax = items.Count;
				if (progress != null) progress.Progress_OnChange();

				// The value list is the same object that is added to m_lstGroups, so appending to
				// it fills the result directly. A group enters m_lstGroups when its first item is
				// seen, so groups come out in the folder order of their originals.
				Dictionary<string, List<TItemID>> map = new Dictionary<string, List<TItemID>>();
				for (RDOMail item = items.GetFirst(); item != null; item = items.GetNext())
				{
					try
					{
						// Items of other types are skipped here but are still counted for
						// progress.
						if (ItemTypeFromMessageClass(item.MessageClass) == profile.ItemType)
						{
							string sMatch = GetMatchKey(item, profile.CompareKeys);
							if (m_nExtraLogLevel >= 2) Globals.Log.Info3(dbgMODULENAME + ".Search", item.EntryID + " " + sMatch);
							// Null means every compared value is empty, and such an item never
							// joins a group.
							if (sMatch != null)
							{
								List<TItemID> group;
								if (!map.TryGetValue(sMatch, out group))
								{
									group = new List<TItemID>();
									map.Add(sMatch, group);
									m_lstGroups.Add(group);
								}
								group.Add(new TItemID { EntryID = item.EntryID, StoreID = folder.StoreID });
							}
						}
					}
					finally
					{
						// The item is released in finally even when reading a property throws;
						// that exception then ends the whole search in the outer catch.
						Globals.ReleaseCOM(item);
					}
					Wizard.fp.Progress_SearchCur++;
					if (progress != null)
					{
						progress.Progress_OnChange();
						progress.Progress_DoEvents(0);
					}
					// Cancel is checked only after the current item is fully handled and counted;
					// the groups found so far are still trimmed below, and true is returned.
					if (Wizard.fp.Progress_bCancelling) break;
				}
				// A key seen only once has no duplicate. Example: items 1 to 4 with keys A, B, A,
				// C give groups [1,3], [2] and [4], and only [1,3] stays.
				m_lstGroups.RemoveAll(g => g.Count < 2);
				if (m_nExtraLogLevel >= 1)
					for (int i = 0; i < m_lstGroups.Count; i++)
						Globals.Log.Info2(dbgMODULENAME + ".Search", "group " + i + ": " + m_lstGroups[i].Count + " items");
				return true;
			}
			catch (Exception ex)
			{
				Globals.Log.Error(dbgMODULENAME + ".Search", ex);
				// Any error discards the partial groups, so callers never see half a search.
				Clear();
				return false;
			}
			finally
			{
				// These are released on every path, including after an error or a cancel.
				Globals.ReleaseCOM(items);
				Globals.ReleaseCOM(folder);
			}
		}

		/// <summary>Normalized compared values, or null when all are empty (such items are never duplicates).</summary>
		public static string GetMatchKey(RDOMail item, List<string> keys)
		{
			StringBuilder sb = new StringBuilder();
			bool bAny = false;
			foreach (string key in keys)
			{
				string v = Normalize(GetValue(item, key));
				// One non-empty value is enough, but empty values still take part in the
				// comparison. Items match only when all their values are equal, empty ones
				// included.
				bAny |= v.Length > 0;
				sb.Append(v).Append('\u0001');
			}
			return bAny ? sb.ToString() : null;
		}

		public static string Normalize(string s)
		{
			// Null and "" both give "", which GetMatchKey treats as empty.
			if (string.IsNullOrEmpty(s)) return "";
			StringBuilder sb = new StringBuilder();
			bool bSpace = false;
			// Trimming first keeps leading and trailing whitespace from producing a space. Inner
			// runs of spaces, tabs or line breaks collapse into one space, e.g. "  Hello\t\n World
			// " gives "hello world".
			foreach (char ch in s.Trim())
			{
				if (char.IsWhiteSpace(ch)) { bSpace = true; continue; }
				if (bSpace) sb.Append(' ');
				bSpace = false;
				sb.Append(char.ToLowerInvariant(ch));
			}
			return sb.ToString();
		}

		private static string Date(DateTime dt)
		{
			// Dates are formatted in the invariant culture to the minute, so times that differ
			// only in seconds match. DateTime.MinValue and years 4500 or later give "", which
			// counts as empty.
			return dt == DateTime.MinValue || dt.Year >= 4500 ? "" : dt.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
		}

		private static readonly string[] s_arContactKeys = { "Contact.FirstName", "Contact.MiddleName", "Contact.LastName", "Contact.Suffix",
			"Contact.Title", "Contact.NickName", "Contact.CompanyName", "Contact.Department", "Contact.JobTitle", "Contact.FileAs",
			"Contact.Email1Address", "Contact.Email2Address", "Contact.Email3Address", "Contact.MobileTelephoneNumber",
			"Contact.BusinessTelephoneNumber", "Contact.HomeTelephoneNumber", "Contact.Birthday" };

		/// <summary>
		/// Contacts share one static array, while every other type gets a new array on each call;
		/// an unknown type gets an empty array.
		/// </summary>
		public static string[] GetKeys(rdoItemType eType)
		{
			switch (eType)
			{
				case rdoItemType.olContactItem: return s_arContactKeys;
				case rdoItemType.olMailItem: return new string[] { "Mail.Subject", "Mail.SenderEmailAddress", "Mail.SentOn", "Mail.ReceivedTime", "Mail.Body" };
				case rdoItemType.olAppointmentItem: return new string[] { "Appointment.Subject", "Appointment.Start", "Appointment.End", "Appointment.Location", "Appointment.Body" };
				case rdoItemType.olTaskItem: return new string[] { "Task.Subject", "Task.StartDate", "Task.DueDate", "Task.Body" };
				case rdoItemType.olNoteItem: return new string[] { "Note.Subject", "Note.Body" };
				case rdoItemType.olJournalItem: return new string[] { "Journal.Subject", "Journal.Start", "Journal.End", "Journal.Type", "Journal.Body" };
				case rdoItemType.olPostItem: return new string[] { "Post.Subject", "Post.SenderEmailAddress", "Post.Body" };
				case rdoItemType.olDistributionListItem: return new string[] { "DistList.DLName", "DistList.Members" };
				default: return new string[0];
			}
		}

		/// <summary>The value of a profile key ("Type.Property") on an item.</summary>
		public static string GetValue(RDOMail item, string key)
		{
			// Only the part after the first '.' picks the property, so "Mail.Subject" and
			// "Post.Subject" both read Subject. A key without '.' is used whole, because IndexOf
			// returns -1 and Substring(0) is the full key.
			string prop = key.Substring(key.IndexOf('.') + 1);
			switch (prop)
			{
				case "Subject": return item.Subject;
				case "Body": return item.Body;
				case "SenderEmailAddress": return item.SenderEmailAddress;
				case "SentOn": return Date(item.SentOn);
				case "ReceivedTime": return Date(item.ReceivedTime);
			}
			RDOContactItem c = item as RDOContactItem;
			if (c != null)
			{
				switch (prop)
				{
					case "FirstName": return c.FirstName;
					case "MiddleName": return c.MiddleName;
					case "LastName": return c.LastName;
					case "Suffix": return c.Suffix;
					case "Title": return c.Title;
					case "NickName": return c.NickName;
					case "CompanyName": return c.CompanyName;
					case "Department": return c.Department;
					case "JobTitle": return c.JobTitle;
					case "FileAs": return c.FileAs;
					case "Email1Address": return c.Email1Address;
					case "Email2Address": return c.Email2Address;
					case "Email3Address": return c.Email3Address;
					case "MobileTelephoneNumber": return c.MobileTelephoneNumber;
					case "BusinessTelephoneNumber": return c.BusinessTelephoneNumber;
					case "HomeTelephoneNumber": return c.HomeTelephoneNumber;
					case "Birthday": return Date(c.Birthday);
				}
			}
			RDOAppointmentItem a = item as RDOAppointmentItem;
			if (a != null)
			{
				switch (prop)
				{
					case "Start": return Date(a.Start);
					case "End": return Date(a.End);
					case "Location": return a.Location;
				}
			}
			RDOTaskItem t = item as RDOTaskItem;
			if (t != null)
			{
				switch (prop)
				{
					case "StartDate": return Date(t.StartDate);
					case "DueDate": return Date(t.DueDate);
				}
			}
			RDOJournalItem j = item as RDOJournalItem;
			if (j != null)
			{
				switch (prop)
				{
					case "Start": return Date(j.Start);
					case "End": return Date(j.End);
					case "Type": return j.Type;
				}
			}
			RDODistListItem dl = item as RDODistListItem;
			if (dl != null)
			{
				switch (prop)
				{
					case "DLName": return dl.DLName;
					// Member keys are sorted ordinally and joined with ';', so the same members in
					// a different order give the same value.
					case "Members":
						List<string> lst = new List<string>();
						// GetMember is 1-based and runs up to MemberCount.
						for (int i = 1; i <= dl.MemberCount; i++) lst.Add(CFoundDLs.MemberKey(dl.GetMember(i)));
						lst.Sort(StringComparer.Ordinal);
						return string.Join(";", lst.ToArray());
				}
			}
			// An unknown key, or one that does not fit the item's type, ends here; the null
			// becomes "" in Normalize.
			Globals.Log.Assert(false, dbgMODULENAME + ".GetValue", key);
			return null;
		}

		public static rdoItemType ItemTypeFromMessageClass(string sClass)
		{
			// The comparison ignores case, and a null class is treated as "", which falls through
			// to mail.
			string s = (sClass ?? "").ToUpperInvariant();
			// Any class that matches none of these prefixes is classed as a mail item.
			if (Is(s, "IPM.CONTACT")) return rdoItemType.olContactItem;
			if (Is(s, "IPM.DISTLIST")) return rdoItemType.olDistributionListItem;
			if (Is(s, "IPM.APPOINTMENT")) return rdoItemType.olAppointmentItem;
			if (Is(s, "IPM.TASK")) return rdoItemType.olTaskItem;
			if (Is(s, "IPM.STICKYNOTE")) return rdoItemType.olNoteItem;
			if (Is(s, "IPM.ACTIVITY")) return rdoItemType.olJournalItem;
			if (Is(s, "IPM.POST")) return rdoItemType.olPostItem;
			return rdoItemType.olMailItem;
		}
		private static bool Is(string s, string sClass)
		{
			// This matches the exact class or a subclass after a dot: "IPM.CONTACT.X" matches
			// IPM.CONTACT, but "IPM.CONTACTX" does not.
			return s == sClass || s.StartsWith(sClass + ".");
		}
	}
}
