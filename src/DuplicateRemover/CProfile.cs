/*
 * Describes and builds the setup of a duplicate search in one folder. CProfile holds the folder's
 * identity, the item type and the keys whose values must all be equal.
 * CProfileTemplates.CreateFolderProfile fills a profile from a folder and copies the default keys
 * for its item type. For contact folders it also checks that each default key exists in the
 * contact property catalogue.
 */
using System;
using System.Collections.Generic;
using Redemption;

namespace DuplicateRemover
{
	/// <summary>
	/// What a duplicate search compares in one folder: items of ItemType are duplicates when the
	/// values of all CompareKeys are equal (see CCompareLib.GetValue for the keys).
	/// </summary>
	internal class CProfile
	{
		public rdoItemType ItemType;
		public string FolderEntryID, FolderStoreID, FolderName;
		public List<string> CompareKeys = new List<string>();

		/// <summary>
		/// Computed on every read, so it follows any later change to ItemType.
		/// </summary>
		public string[] AvailableKeys { get { return CCompareLib.GetKeys(ItemType); } }

		public RDOFolder OpenFolder(RDOSession session)
		{
			// The store ID finds the store and the entry ID finds the folder inside it, so both
			// must come from the same folder, as CreateFolderProfile sets them.
			return session.Stores.GetStoreFromID(FolderStoreID).GetFolderFromID(FolderEntryID);
		}
	}

	internal class CProfileTemplates
	{
		private const string dbgMODULENAME = "CProfileTemplates";

		/// <summary>Default compared keys per item type.</summary>
		private static readonly Dictionary<rdoItemType, string[]> s_mapTemplates = new Dictionary<rdoItemType, string[]> {
			{ rdoItemType.olContactItem, new string[] { "Contact.FirstName", "Contact.LastName", "Contact.CompanyName" } },
			{ rdoItemType.olMailItem, new string[] { "Mail.Subject", "Mail.SenderEmailAddress", "Mail.SentOn", "Mail.Body" } },
			{ rdoItemType.olAppointmentItem, new string[] { "Appointment.Subject", "Appointment.Start", "Appointment.End", "Appointment.Location" } },
			{ rdoItemType.olTaskItem, new string[] { "Task.Subject", "Task.DueDate", "Task.Body" } },
			{ rdoItemType.olNoteItem, new string[] { "Note.Body" } },
			{ rdoItemType.olJournalItem, new string[] { "Journal.Subject", "Journal.Start", "Journal.Type" } },
			{ rdoItemType.olPostItem, new string[] { "Post.Subject", "Post.SenderEmailAddress", "Post.Body" } },
			{ rdoItemType.olDistributionListItem, new string[] { "DistList.DLName" } },
		};

		public CProfile CreateFolderProfile(RDOFolder oFolder)
		{
			CProfile profile = new CProfile();
			profile.ItemType = (rdoItemType)oFolder.DefaultItemType;
			profile.FolderEntryID = oFolder.EntryID;
			profile.FolderStoreID = oFolder.StoreID;
			profile.FolderName = oFolder.Name;
			string[] keys;
			// Item types with no template throw here, so callers must handle the failure.
			if (!s_mapTemplates.TryGetValue(profile.ItemType, out keys))
				throw new Exception("Unsupported item type " + profile.ItemType);
			// The keys are copied into the list, so editing CompareKeys leaves the shared template
			// array unchanged.
			profile.CompareKeys.AddRange(keys);

			// contact keys are those of the merge property catalogue
			if (profile.ItemType == rdoItemType.olContactItem)
			{
				// This check only logs a missing key or an error; the profile is returned either
				// way.
				try
				{
					CCompareProperties props = Props.GetProperties(rdoItemType.olContactItem, false);
					foreach (string key in keys)
						Globals.Log.Assert(props[key] != null, dbgMODULENAME + ".CreateFolderProfile", key);
				}
				catch (Exception ex)
				{
					Globals.Log.Error(dbgMODULENAME + ".CreateFolderProfile", ex);
				}
			}
			return profile;
		}
	}

	internal static partial class Globals
	{
		internal static CProfileTemplates ProfileTemplates = new CProfileTemplates();
		internal static CCompareLib CompareLib = new CCompareLib();
	}
}
