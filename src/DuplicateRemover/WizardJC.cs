using System;
using System.Collections.Generic;
using Redemption;

namespace DuplicateRemover
{
	internal static partial class Globals
	{
		internal partial class fWizard
		{
			/// <summary>
			/// Junk contacts: the search (fp.oFoundJunks, StatsJC_Found), the save of the contacts
			/// edited in FormEditJunks (StatsJC_Edited) and the deletion of the marked ones (StatsJC_Deleted).
			/// </summary>
			internal static partial class JC
			{
				private const string dbgMODULENAME = "Wizard.JC";
				private const int MAPI_E_NOT_FOUND = unchecked((int)0x8004010F);

				/// <summary>
				/// Classifies every contact of fp.oFolder (JunkContact.GetJunkType). The duplicates of
				/// the found groups are left out: the duplicate step merges them into their originals
				/// and deletes them, and the original is judged by itself. A cancel keeps what was found.
				/// </summary>
				public static bool Search(IWizardProgress progress)
				{
					RDOItems oItems = null;
					try
					{
						JunkContacts junks = new JunkContacts();
						fp.oFoundJunks = junks;
						fp.StatsJC_Found = fp.StatsJC_Edited = fp.StatsJC_Deleted = 0;
						if (fp.oFolder == null || Globals.GetDefaultItemType(fp.oFolder) != rdoItemType.olContactItem)
							return true;

						Dictionary<string, bool> mapDups = new Dictionary<string, bool>();
						if (fp.oFoundGroups != null)
							for (int i = 0; i < fp.oFoundGroups.Count; i++)
								for (int j = 0; j < fp.oFoundGroups[i].Duplicates.Count; j++)
									mapDups[fp.oFoundGroups[i].Duplicates[j].Key] = true;

						string sStoreID = fp.oFolder.StoreID;
						oItems = fp.oFolder.Items;
						fp.Progress_SearchCur = 0;
						fp.Progress_SearchMax = oItems.Count;
						if (progress != null) progress.Progress_OnChange();
						for (RDOMail oItem = oItems.GetFirst(); oItem != null && !fp.Progress_bCancelling; oItem = oItems.GetNext())
						{
							try
							{
								RDOContactItem c = oItem as RDOContactItem;
								if (c != null && !mapDups.ContainsKey(EntryStoreID.GetKey(c.EntryID, sStoreID)))
								{
									JunkContact jc = JunkContact.Create(c, sStoreID);
									if (jc != null) junks.Items.Add(jc);
								}
							}
							catch (Exception ex) { Globals.Log.Error(dbgMODULENAME + ".Search", ex, "item"); }
							Globals.ReleaseCOM(oItem);
							fp.Progress_SearchCur++;
							if (progress != null && fp.Progress_SearchCur % 20 == 0)
							{
								progress.Progress_OnChange();
								progress.Progress_DoEvents(0);
							}
						}
						fp.StatsJC_Found = junks.Items.Count;
						Globals.Log.Info2(dbgMODULENAME + ".Search", "junks=" + junks.Items.Count + " cancelled=" + fp.Progress_bCancelling);
						return true;
					}
					catch (Exception ex)
					{
						Globals.Log.Error(dbgMODULENAME + ".Search", ex);
						return false;
					}
					finally
					{
						Globals.ReleaseCOM(oItems);
					}
				}

				/// <summary>
				/// Writes the five edited values of each Dirty contact back and saves it. Saved
				/// contacts are Processed (no junk any more, never deleted) and count as edited.
				/// </summary>
				public static void SaveDirty(IWizardProgress progress, List<JunkContact> lst)
				{
					if (lst == null) return;
					fp.Progress_bCancelling = false;
					fp.Progress_ProcessCur = 0;
					fp.Progress_ProcessMax = lst.Count;
					if (progress != null) { progress.Progress_Init(); progress.Progress_OnChange(); }
					foreach (JunkContact jc in lst)
					{
						if (fp.Progress_bCancelling) break;
						if (jc.Dirty && !jc.Processed)
						{
							RDOContactItem c = null;
							try
							{
								c = (RDOContactItem)fp.RdoSession.GetMessageFromID(jc.EntryID, jc.StoreID);
								jc.WriteValues(c);
								c.Save();
								jc.Dirty = false;
								jc.Processed = true;
								jc.Marked4Delete = false;
								fp.StatsJC_Edited++;
							}
							catch (Exception ex) { Globals.Log.Error(dbgMODULENAME + ".SaveDirty", ex, jc.EntryID); }
							Globals.ReleaseCOM(c);
						}
						fp.Progress_ProcessCur++;
						if (progress != null) { progress.Progress_OnChange(); progress.Progress_DoEvents(0); }
					}
				}

				/// <summary>
				/// Deletes the unprocessed contacts of fp.oFoundJunks marked for delete. Returns false on an error.
				/// </summary>
				public static bool DeleteMarked(IWizardProgress progress)
				{
					bool bOK = true;
					if (fp.oFoundJunks == null) return true;
					List<JunkContact> lst = new List<JunkContact>();
					foreach (JunkContact jc in fp.oFoundJunks.Items)
						if (jc.Marked4Delete && !jc.Processed) lst.Add(jc);
					fp.Progress_bCancelling = false;
					fp.Progress_ProcessCur = 0;
					fp.Progress_ProcessMax = lst.Count;
					if (progress != null) { progress.Progress_Init(); progress.Progress_OnChange(); }
					foreach (JunkContact jc in lst)
					{
						if (fp.Progress_bCancelling) break;
						RDOMail oItem = null;
						try
						{
							oItem = fp.RdoSession.GetMessageFromID(jc.EntryID, jc.StoreID);
							oItem.Delete();
							jc.Processed = true;
							fp.StatsJC_Deleted++;
						}
						catch (System.Runtime.InteropServices.COMException ex) when (ex.ErrorCode == MAPI_E_NOT_FOUND)
						{
							jc.Processed = true;	// gone already (e.g. deleted as a duplicate)
						}
						catch (Exception ex)
						{
							Globals.Log.Error(dbgMODULENAME + ".DeleteMarked", ex, jc.EntryID);
							bOK = false;
						}
						Globals.ReleaseCOM(oItem);
						fp.Progress_ProcessCur++;
						if (progress != null) { progress.Progress_OnChange(); progress.Progress_DoEvents(0); }
					}
					return bOK;
				}
			}
		}
	}
}
