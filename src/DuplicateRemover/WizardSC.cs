using System;
using System.Collections.Generic;
using System.Text;
using Redemption;

namespace DuplicateRemover
{
	internal static partial class Globals
	{
		internal partial class fWizard
		{
			/// <summary>
			/// Similar contacts: contacts alike without being duplicates (names swapped, a missing
			/// character, the full name in one field, the same e-mail or phone, another spelling of
			/// the company). SearchNext puts one group at a time into fp.sc.oFoundSimilars; Kill
			/// merges its checked contacts into the original and deletes them.
			/// The contacts of fp.oFolder are read once per run into a cache with a key index.
			/// </summary>
			internal static partial class SC
			{
				private const string dbgMODULENAME = "Wizard.SC";

				private static TFP m_fpCache;					// the run and search the cache belongs to
				private static CFoundGroups m_oGroupsCache;
				private static string m_sFolderID;
				private static string m_sStoreID;
				private static List<PreviewContact> m_lstCache;	// null entry = dropped (reloaded on use)
				private static List<string> m_lstIDs;
				private static Dictionary<string, List<int>> m_mapIndex;
				private static HashSet<string> m_setKilled = new HashSet<string>();
				private static List<HashSet<string>> m_lstShown = new List<HashSet<string>>();
				private static int m_iNext;

				#region Search
				/// <summary>
				/// Fills fp.sc.oFoundSimilars with the next group: the search-by contact (Selected),
				/// then its similar contacts (Selected when the reason is strong), OriginalIndex = the
				/// selected one with most filled fields. An empty list means no more groups.
				/// bSkipSameGroups skips groups inside a group shown before. False on an error.
				/// </summary>
				public static bool SearchNext(IWizardProgress progress, bool bSkipSameGroups)
				{
					try
					{
						fp.Progress_bCancelling = false;
						PreviewContactList lst = fp.sc.oFoundSimilars;
						lst.Clear();
						if (!EnsureCache(progress)) return true;	// cancelled
						fp.Progress_SearchMax = m_lstIDs.Count;
						for (; m_iNext < m_lstIDs.Count && !fp.Progress_bCancelling; m_iNext++)
						{
							fp.Progress_SearchCur = m_iNext;
							if (progress != null && m_iNext % 20 == 0) { progress.Progress_OnChange(); progress.Progress_DoEvents(0); }
							PreviewContact x = GetContact(m_iNext);
							if (x == null) continue;
							List<int> lstFound = new List<int>();
							List<TReason> lstReasons = new List<TReason>();
							foreach (int j in Candidates(x))
							{
								if (j == m_iNext) continue;
								PreviewContact y = GetContact(j);
								if (y == null) continue;
								TReason r = Compare(x, y);
								if (r == null) continue;
								lstFound.Add(j);
								lstReasons.Add(r);
							}
							if (lstFound.Count == 0) continue;
							HashSet<string> setGroup = new HashSet<string> { m_lstIDs[m_iNext] };
							foreach (int j in lstFound) setGroup.Add(m_lstIDs[j]);
							if (bSkipSameGroups && m_lstShown.Exists(s => s.IsSupersetOf(setGroup))) continue;
							m_lstShown.Add(setGroup);

							PreviewContact oBy = x.Clone();
							oBy.Selected = true;
							oBy.SimilarReasonFields = oBy.SimilarReasonLog = "";
							lst.AddSearchByItem(oBy);
							for (int k = 0; k < lstFound.Count; k++)
							{
								PreviewContact y = GetContact(lstFound[k]).Clone();
								y.Selected = lstReasons[k].bStrong;
								y.SimilarReasonFields = "Similar: " + string.Join(", ", lstReasons[k].lstFields.ToArray());
								y.SimilarReasonLog = string.Join("\n", lstReasons[k].lstLog.ToArray());
								lst.AddItem(y);
							}
							lst.OriginalIndex = BestOriginal(lst);
							fp.StatsSC_cFound += lst.Count - 1;
							m_iNext++;
							break;
						}
						fp.Progress_SearchCur = m_iNext;
						if (progress != null) progress.Progress_OnChange();
						return true;
					}
					catch (Exception ex)
					{
						Globals.Log.Error(dbgMODULENAME + ".SearchNext", ex);
						return false;
					}
				}

				/// <summary>The selected contact with most filled fields (the first such on a tie); -1 if none is selected.</summary>
				private static int BestOriginal(PreviewContactList lst)
				{
					int iBest = -1;
					for (int i = 0; i < lst.Count; i++)
						if (lst[i].Selected && (iBest < 0 || lst[i].FilledProps > lst[iBest].FilledProps)) iBest = i;
					return iBest;
				}

				/// <summary>
				/// "Merge selected contacts": fills fp.sc.oFoundSimilars with these contacts as one
				/// group, all selected, the one with most filled fields as original.
				/// </summary>
				public static bool LoadSelection(string[] arrEntryIDs)
				{
					try
					{
						PreviewContactList lst = fp.sc.oFoundSimilars;
						lst.Clear();
						foreach (string sEntryID in arrEntryIDs)
						{
							RDOMail oItem = null;
							try
							{
								oItem = fp.RdoSession.GetMessageFromID(sEntryID);
								RDOContactItem c = oItem as RDOContactItem;
								if (c == null) continue;
								PreviewContact o = PreviewContact.Load(c, c.Parent.StoreID);
								o.Selected = true;
								lst.AddItem(o);
							}
							finally { Globals.ReleaseCOM(oItem); }
						}
						lst.OriginalIndex = BestOriginal(lst);
						return lst.Count >= 2;
					}
					catch (Exception ex)
					{
						Globals.Log.Error(dbgMODULENAME + ".LoadSelection", ex);
						return false;
					}
				}

				/// <summary>Frees the cache and the index; the next SearchNext starts over.</summary>
				public static void SearchDone()
				{
					m_fpCache = null;
					m_oGroupsCache = null;
					m_lstCache = null;
					m_lstIDs = null;
					m_mapIndex = null;
					m_setKilled.Clear();
					m_lstShown.Clear();
					m_iNext = 0;
				}

				/// <summary>Drops the cached data of a contact (the user may edit it); it is read again when needed.</summary>
				public static void RemoveFromCache(string EntryID)
				{
					if (m_lstIDs == null) return;
					int i = m_lstIDs.IndexOf(EntryID);
					if (i >= 0) m_lstCache[i] = null;
				}

				/// <summary>
				/// Reads the contacts of fp.oFolder once per search (a new run, another folder or a new
				/// duplicate search/reset, which replaces fp.oFoundGroups, start over). False when cancelled.
				/// </summary>
				private static bool EnsureCache(IWizardProgress progress)
				{
					string sFolderID = fp.oFolder == null ? null : fp.oFolder.EntryID;
					if (m_lstCache != null && m_fpCache == fp && m_oGroupsCache == fp.oFoundGroups && m_sFolderID == sFolderID)
						return true;
					SearchDone();
					RDOItems oItems = null;
					try
					{
						m_sFolderID = sFolderID;
						m_sStoreID = fp.oFolder == null ? null : fp.oFolder.StoreID;
						List<PreviewContact> lst = new List<PreviewContact>();
						oItems = fp.oFolder == null ? null : fp.oFolder.Items;
						fp.Progress_SearchCur = 0;
						fp.Progress_SearchMax = oItems == null ? 0 : oItems.Count;
						if (progress != null) progress.Progress_OnChange();
						for (RDOMail oItem = oItems == null ? null : oItems.GetFirst(); oItem != null && !fp.Progress_bCancelling; oItem = oItems.GetNext())
						{
							try
							{
								RDOContactItem c = oItem as RDOContactItem;
								if (c != null) lst.Add(PreviewContact.Load(c, m_sStoreID));
							}
							catch (Exception ex) { Globals.Log.Error(dbgMODULENAME + ".EnsureCache", ex, "item"); }
							Globals.ReleaseCOM(oItem);
							fp.Progress_SearchCur++;
							if (progress != null && fp.Progress_SearchCur % 20 == 0) { progress.Progress_OnChange(); progress.Progress_DoEvents(0); }
						}
						if (fp.Progress_bCancelling) return false;
						m_lstCache = lst;
						m_lstIDs = lst.ConvertAll(o => o.EntryID);
						m_mapIndex = new Dictionary<string, List<int>>();
						for (int i = 0; i < lst.Count; i++) AddToIndex(i, lst[i]);
						m_fpCache = fp;
						m_oGroupsCache = fp.oFoundGroups;
						return true;
					}
					finally
					{
						Globals.ReleaseCOM(oItems);
					}
				}

				/// <summary>The cached contact i, read again if it was dropped; null if it is gone or merged away.</summary>
				private static PreviewContact GetContact(int i)
				{
					if (m_setKilled.Contains(m_lstIDs[i])) return null;
					if (m_lstCache[i] != null) return m_lstCache[i];
					RDOMail oItem = null;
					try
					{
						oItem = fp.RdoSession.GetMessageFromID(m_lstIDs[i], m_sStoreID);
						RDOContactItem c = oItem as RDOContactItem;
						if (c == null) { m_setKilled.Add(m_lstIDs[i]); return null; }
						m_lstCache[i] = PreviewContact.Load(c, m_sStoreID);
						AddToIndex(i, m_lstCache[i]);
					}
					catch (Exception ex)
					{
						Globals.Log.Error(dbgMODULENAME + ".GetContact", ex, m_lstIDs[i]);
						m_setKilled.Add(m_lstIDs[i]);
					}
					finally { Globals.ReleaseCOM(oItem); }
					return m_lstCache[i];
				}
				#endregion

				#region Rules
				internal class TReason
				{
					public bool bStrong;
					public List<string> lstFields = new List<string>();
					public List<string> lstLog = new List<string>();
					public void Add(string sFields, string sLog)
					{
						foreach (string s in sFields.Split(','))
							if (!lstFields.Contains(s)) lstFields.Add(s);
						lstLog.Add(sLog);
					}
				}

				private static readonly string[] s_arLegalForms = { "inc", "ltd", "llc", "gmbh", "corp", "co", "ag", "sa", "plc", "limited", "corporation", "company", "kg", "bv", "srl", "oy", "ab" };

				/// <summary>Trimmed, lower case, inner white space collapsed.</summary>
				internal static string Norm(string s)
				{
					if (string.IsNullOrEmpty(s)) return "";
					return string.Join(" ", s.Trim().ToLowerInvariant().Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries));
				}

				/// <summary>The last 9 digits of a phone number (so "+1 555..." and "555..." match); "" below 6 digits.</summary>
				internal static string PhoneKey(string s)
				{
					StringBuilder sb = new StringBuilder();
					foreach (char ch in s ?? "") if (char.IsDigit(ch)) sb.Append(ch);
					if (sb.Length < 6) return "";
					return sb.Length > 9 ? sb.ToString(sb.Length - 9, 9) : sb.ToString();
				}

				/// <summary>The company name without case, punctuation, spaces and a trailing legal form ("ACME, Inc." = "acme").</summary>
				internal static string CompanyKey(string s)
				{
					List<string> lst = new List<string>();
					StringBuilder sb = new StringBuilder();
					foreach (char ch in Norm(s) + " ")
					{
						if (char.IsLetterOrDigit(ch)) { sb.Append(ch); continue; }
						if (sb.Length > 0) { lst.Add(sb.ToString()); sb.Length = 0; }
					}
					while (lst.Count > 1 && Array.IndexOf(s_arLegalForms, lst[lst.Count - 1]) >= 0) lst.RemoveAt(lst.Count - 1);
					return string.Join("", lst.ToArray());
				}

				private static string NoSpace(string s)
				{
					return s.Replace(" ", "");
				}

				/// <summary>The strings with one character removed (none below nMinLen characters).</summary>
				private static IEnumerable<string> Deletions(string s, int nMinLen)
				{
					if (s.Length < Math.Max(2, nMinLen)) yield break;
					for (int i = 0; i < s.Length; i++) yield return s.Remove(i, 1);
				}

				private static List<string> Emails(PreviewContact c)
				{
					List<string> lst = new List<string>();
					foreach (string s in new[] { c.Email1Address, c.Email2Address, c.Email3Address })
						if (Norm(s).Length > 0 && !lst.Contains(Norm(s))) lst.Add(Norm(s));
					return lst;
				}

				private static List<string> Phones(PreviewContact c)
				{
					List<string> lst = new List<string>();
					foreach (string s in new[] { c.AssistantTelephoneNumber, c.BusinessTelephoneNumber, c.Business2TelephoneNumber, c.BusinessFaxNumber,
						c.CallbackTelephoneNumber, c.CarTelephoneNumber, c.CompanyMainTelephoneNumber, c.HomeTelephoneNumber, c.Home2TelephoneNumber,
						c.HomeFaxNumber, c.ISDNNumber, c.MobileTelephoneNumber, c.OtherTelephoneNumber, c.OtherFaxNumber, c.PagerNumber,
						c.PrimaryTelephoneNumber, c.RadioTelephoneNumber, c.TelexNumber, c.TTYTDDTelephoneNumber })
						if (PhoneKey(s).Length > 0 && !lst.Contains(PhoneKey(s))) lst.Add(PhoneKey(s));
					return lst;
				}

				/// <summary>Index keys of a contact: names (and their one-deletion variants), full name, e-mails, phones, company.</summary>
				private static IEnumerable<string> Keys(PreviewContact c, bool bQuery)
				{
					string f = Norm(c.FirstName), l = Norm(c.LastName), ck = CompanyKey(c.CompanyName);
					foreach (string t in new[] { f, l })
					{
						if (t.Length == 0) continue;
						yield return "N:" + t;
						foreach (string d in Deletions(t, 3)) yield return (bQuery ? "N:" : "D:") + d;
						if (bQuery) yield return "D:" + t;
					}
					if (f.Length + l.Length > 0) { yield return "F:" + NoSpace(f + l); yield return "F:" + NoSpace(l + f); }
					foreach (string e in Emails(c)) yield return "E:" + e;
					foreach (string p in Phones(c)) yield return "P:" + p;
					if (ck.Length > 0)
					{
						yield return "C:" + ck;
						foreach (string d in Deletions(ck, 4)) yield return (bQuery ? "C:" : "CD:") + d;
						if (bQuery) yield return "CD:" + ck;
					}
				}

				private static void AddToIndex(int i, PreviewContact c)
				{
					foreach (string k in Keys(c, false))
					{
						List<int> lst;
						if (!m_mapIndex.TryGetValue(k, out lst)) m_mapIndex[k] = lst = new List<int>();
						if (lst.Count == 0 || lst[lst.Count - 1] != i) lst.Add(i);
					}
				}

				private static IEnumerable<int> Candidates(PreviewContact c)
				{
					SortedSet<int> set = new SortedSet<int>();
					foreach (string k in Keys(c, true))
					{
						List<int> lst;
						if (m_mapIndex.TryGetValue(k, out lst)) set.UnionWith(lst);
					}
					return set;
				}

				/// <summary>
				/// Why y is similar to x, or null. Name rules (same name, names swapped, full name in
				/// one field, one character missing) and a company spelling between contacts without
				/// names are strong; a shared e-mail or phone is strong unless both have unrelated names.
				/// </summary>
				internal static TReason Compare(PreviewContact x, PreviewContact y)
				{
					TReason r = new TReason();
					string fx = Norm(x.FirstName), lx = Norm(x.LastName), fy = Norm(y.FirstName), ly = Norm(y.LastName);
					bool bNameX = fx.Length + lx.Length > 0, bNameY = fy.Length + ly.Length > 0, bName = false;
					if (bNameX && bNameY)
					{
						bName = true;
						if (fx == fy && lx == ly) r.Add("FirstName,LastName", "Same name");
						else if (fx == ly && lx == fy) r.Add("FirstName,LastName", "First and last name swapped");
						else if (NoSpace(fx + lx) == NoSpace(fy + ly) || NoSpace(fx + lx) == NoSpace(ly + fy)) r.Add("FirstName,LastName", "Full name in one field");
						else if (fx == fy && fx.Length > 0 && MergeDR.StrOneMissChar(lx, ly)) r.Add("LastName", "One character missing in the last name");
						else if (lx == ly && lx.Length > 0 && MergeDR.StrOneMissChar(fx, fy)) r.Add("FirstName", "One character missing in the first name");
						else bName = false;
					}
					List<string> ey = Emails(y), py = Phones(y);
					bool bContact = false;
					foreach (string e in Emails(x))
						if (ey.Contains(e)) { r.Add("Email", "Same e-mail address " + e); bContact = true; break; }
					foreach (string p in Phones(x))
						if (py.Contains(p)) { r.Add("Phone", "Same phone number"); bContact = true; break; }
					bool bCompany = false;
					if (!bNameX && !bNameY)
					{
						string cx = CompanyKey(x.CompanyName), cy = CompanyKey(y.CompanyName);
						if (cx.Length > 0 && (cx == cy || MergeDR.StrOneMissChar(cx, cy)))
						{
							r.Add("CompanyName", Norm(x.CompanyName) == Norm(y.CompanyName) ? "Same company" : "Different spelling of the company");
							bCompany = true;
						}
					}
					if (r.lstLog.Count == 0) return null;
					r.bStrong = bName || bCompany || (bContact && !(bNameX && bNameY));
					return r;
				}
				#endregion

				#region Kill
				/// <summary>
				/// Merges the selected contacts of fp.sc.oFoundSimilars into the original
				/// (MergeDR.MergeSimilars, one set of options per group), saves the original once and
				/// deletes the merged contacts unless fp.Debug_bLeaveDuplicates. StatsSC_cMerged counts
				/// contacts whose data was taken over, StatsSC_cDeleted the others deleted.
				/// </summary>
				public static void Kill(IWizardProgress progress)
				{
					RDOContactItem oOrig = null;
					try
					{
						fp.Progress_bCancelling = false;
						PreviewContactList lst = fp.sc.oFoundSimilars.GetMergeOrderList();
						if (lst.Count < 2 || lst.OriginalIndex != 0) return;
						fp.Progress_ProcessCur = 0;
						fp.Progress_ProcessMax = lst.Count - 1;
						if (progress != null) progress.Progress_OnChange();

						oOrig = (RDOContactItem)fp.RdoSession.GetMessageFromID(lst[0].EntryID, lst[0].StoreID);
						TSimilarContactsMergeOptions options = new TSimilarContactsMergeOptions();
						List<RDOContactItem> lstKill = new List<RDOContactItem>();
						List<bool> lstMerged = new List<bool>();
						bool bChanged = false;
						for (int i = 1; i < lst.Count && !fp.Progress_bCancelling; i++)
						{
							RDOContactItem oDup = null;
							try
							{
								oDup = (RDOContactItem)fp.RdoSession.GetMessageFromID(lst[i].EntryID, lst[i].StoreID);
								EMergeItemsResult nResult = MergeDR.MergeSimilars(oOrig, oDup, options);
								if (nResult == EMergeItemsResult.mirOK || nResult == EMergeItemsResult.mirDirty || nResult == EMergeItemsResult.mirNone)
								{
									bool bMerged = nResult != EMergeItemsResult.mirNone;
									bChanged |= bMerged;
									lstKill.Add(oDup);
									lstMerged.Add(bMerged);
									oDup = null;
								}
								else Globals.Log.Error(dbgMODULENAME + ".Kill", 0, "MergeSimilars returned " + nResult + " for " + lst[i].EntryID);
							}
							catch (Exception ex) { Globals.Log.Error(dbgMODULENAME + ".Kill", ex, lst[i].EntryID); }
							Globals.ReleaseCOM(oDup);
							fp.Progress_ProcessCur = i;
							if (progress != null) { progress.Progress_OnChange(); progress.Progress_DoEvents(0); }
						}
						if (bChanged) oOrig.Save();
						RemoveFromCache(lst[0].EntryID);

						for (int i = 0; i < lstKill.Count; i++)
						{
							try
							{
								if (!fp.Debug_bLeaveDuplicates)
								{
									string sEntryID = lstKill[i].EntryID;
									lstKill[i].Delete();
									m_setKilled.Add(sEntryID);
									if (!lstMerged[i]) fp.StatsSC_cDeleted++;
								}
								if (lstMerged[i]) fp.StatsSC_cMerged++;
							}
							catch (Exception ex) { Globals.Log.Error(dbgMODULENAME + ".Kill.Delete", ex); }
							Globals.ReleaseCOM(lstKill[i]);
						}
					}
					catch (Exception ex)
					{
						Globals.Log.Error(dbgMODULENAME + ".Kill", ex);
					}
					finally
					{
						Globals.ReleaseCOM(oOrig);
					}
				}

				/// <summary>Ends the merge phase of a group window.</summary>
				public static void KillDone()
				{
					Globals.Log.Info2(dbgMODULENAME + ".KillDone", string.Format("merged={0} deleted={1}", fp.StatsSC_cMerged, fp.StatsSC_cDeleted));
				}
				#endregion
			}

			internal static partial class Tools
			{
				/// <summary>Final similar-contacts stats: keeps merged + deleted within found, no conflicts.</summary>
				public static void PostSimilarStats()
				{
					fp.StatsSC_cConflicts = 0;
					if (fp.StatsSC_cFound < fp.StatsSC_cMerged + fp.StatsSC_cDeleted)
						fp.StatsSC_cFound = fp.StatsSC_cMerged + fp.StatsSC_cDeleted;
					Globals.Log.Info2("Wizard.Tools.PostSimilarStats", string.Format("found={0} merged={1} deleted={2}",
						fp.StatsSC_cFound, fp.StatsSC_cMerged, fp.StatsSC_cDeleted));
				}
			}
		}
	}
}
