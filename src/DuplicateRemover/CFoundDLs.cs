using System;
using System.Collections.Generic;
using Redemption;

namespace DuplicateRemover
{
	/// <summary>
	/// Distribution lists of the searched folder whose members repeat. A member repeats when its
	/// address (or its name, when it has no address) occurs earlier in the same list.
	/// </summary>
	internal class CFoundDLs
	{
		private const string dbgMODULENAME = "CFoundDLs";

		public class CFoundDL
		{
			public string EntryID, StoreID, Name;
			public int cDuplicateMembers;
			public bool Processed;
		}

		public List<CFoundDL> Items = new List<CFoundDL>();

		public int Count { get { return Items.Count; } }
		public int UnProcessedCount
		{
			get { int c = 0; foreach (CFoundDL dl in Items) if (!dl.Processed) c++; return c; }
		}
		public int DuplicateMembersCount
		{
			get { int c = 0; foreach (CFoundDL dl in Items) c += dl.cDuplicateMembers; return c; }
		}

		public static string MemberKey(RDOAddressEntry member)
		{
			string s = member == null ? null : (string.IsNullOrEmpty(member.SMTPAddress) ? member.Address : member.SMTPAddress);
			if (string.IsNullOrEmpty(s) && member != null) s = "name:" + member.Name;
			return CCompareLib.Normalize(s);
		}

		/// <summary>1-based indexes of the members that repeat an earlier member.</summary>
		private static List<int> RepeatedMembers(RDODistListItem dl)
		{
			List<int> lst = new List<int>();
			HashSet<string> seen = new HashSet<string>();
			int count = dl.MemberCount;
			for (int i = 1; i <= count; i++)
				if (!seen.Add(MemberKey(dl.GetMember(i)))) lst.Add(i);
			return lst;
		}

		/// <summary>Collects the distribution lists of the folder that have repeated members.</summary>
		public bool Search(RDOFolder folder, IWizardProgress progress)
		{
			Items.Clear();
			RDOItems items = null;
			try
			{
				items = folder.Items;
				for (RDOMail item = items.GetFirst(); item != null; item = items.GetNext())
				{
					try
					{
						RDODistListItem dl = item as RDODistListItem;
						if (dl == null) continue;
						int c = RepeatedMembers(dl).Count;
						if (c > 0)
							Items.Add(new CFoundDL { EntryID = dl.EntryID, StoreID = folder.StoreID, Name = dl.DLName, cDuplicateMembers = c });
					}
					finally
					{
						Globals.ReleaseCOM(item);
					}
					if (progress != null) progress.Progress_DoEvents(0);
					if (Wizard.fp.Progress_bCancelling) break;
				}
				return true;
			}
			catch (Exception ex)
			{
				Globals.Log.Error(dbgMODULENAME + ".Search", ex);
				return false;
			}
			finally
			{
				Globals.ReleaseCOM(items);
			}
		}

		/// <summary>
		/// Removes each repeated member once (the first occurrence stays) and saves the list.
		/// Returns the number of members removed. Honours Progress_bCancelling.
		/// </summary>
		public int Process(IWizardProgress progress)
		{
			int cRemoved = 0;
			foreach (CFoundDL fdl in Items)
			{
				if (fdl.Processed) continue;
				if (Wizard.fp.Progress_bCancelling) break;
				RDODistListItem dl = null;
				try
				{
					dl = (RDODistListItem)Wizard.fp.RdoSession.GetMessageFromID(fdl.EntryID, fdl.StoreID);
					List<int> lst = RepeatedMembers(dl);
					for (int i = lst.Count - 1; i >= 0; i--) dl.RemoveMember(lst[i]);
					if (lst.Count > 0) dl.Save();
					cRemoved += Math.Min(lst.Count, fdl.cDuplicateMembers);
					fdl.Processed = true;
					Wizard.fp.StatsDL_cItemsProcessed++;
					Wizard.fp.StatsDL_cMembersDeleted += Math.Min(lst.Count, fdl.cDuplicateMembers);
				}
				catch (Exception ex)
				{
					Globals.Log.Error(dbgMODULENAME + ".Process", ex);
				}
				finally
				{
					Globals.ReleaseCOM(dl);
				}
				Wizard.fp.Progress_ProcessCur++;
				if (progress != null)
				{
					progress.Progress_OnChange();
					progress.Progress_DoEvents(0);
				}
			}
			return cRemoved;
		}
	}
}
