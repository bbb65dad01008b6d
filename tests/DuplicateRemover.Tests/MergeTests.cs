/*
 * Tests merging contacts through MergeDR: MergeItems in its DetectOnly, Merge and
 * MergeSkipConflicts modes, MergeSimilars on stored items, and MergeSimilarsPreview on
 * PreviewContact copies. Each test instance opens the sample store afresh. It reads fixed sample
 * contacts by the last two hex digits of their EntryID, or makes new ones in the Contacts folder
 * from "Property=value" strings. The asserts check the result code, the semicolon-joined conflict
 * keys and the target's fields. The log test changes the shared global log level and restores it
 * in finally.
 */
using System;
using System.IO;
using JaldaRel.IO;
using Redemption;
using Xunit;

namespace DuplicateRemover.Tests
{
	/// <summary>Contact merge through MergeDR's entry points: MergeItems (duplicate removal), MergeSimilars (SC.Kill), MergeSimilarsPreview (FormMergeSimilars).</summary>
	public class MergeTests
	{
		const string ID = "000000001E8B3D2E1F4A5C6B7D00000000000000000000";   // sample EntryIDs end in two hex digits
		RDOSession m_s;
		string m_sPath;

		public MergeTests() { m_s = TestEnv.OpenSample(out m_sPath); }

		/// <summary>
		/// Replaces the last two characters of ID with sHex, for example "0E".
		/// </summary>
		RDOContactItem Open(string sHex) { return (RDOContactItem)m_s.GetMessageFromID(ID.Substring(0, ID.Length - 2) + sHex); }
		/// <summary>
		/// Reopens by EntryID, so reads come from the store.
		/// </summary>
		RDOContactItem Open(RDOContactItem c) { return (RDOContactItem)m_s.GetMessageFromID(c.EntryID); }

		/// <summary>A saved contact in the sample's Contacts folder: "Name=value" pairs (property names of RDOContactItem).</summary>
		RDOContactItem Make(params string[] aProps)
		{
			RDOContactItem c = (RDOContactItem)m_s.GetDefaultFolder(rdoDefaultFolders.olFolderContacts).Items.Add("IPM.Contact");
			foreach (string s in aProps)
			{
				int i = s.IndexOf('=');
				// Splits at the first '=', so a value may itself contain '='; only string
				// properties can be set this way.
				typeof(RDOContactItem).GetProperty(s.Substring(0, i)).SetValue(c, s.Substring(i + 1), null);
			}
			c.Save();
			// Returns a reopened copy holding exactly the saved values.
			return Open(c);
		}

		static EMergeItemsResult Merge(RDOContactItem c1, RDOContactItem c2, EMergeItemsMode eMode, out string sConflicts)
		{
			return MergeDR.MergeItems(c1, c2, eMode, out sConflicts);
		}

		static PreviewContact Preview(RDOContactItem c) { return PreviewContact.Load(c, null); }

		[Fact]
		public void MergeItems_FillsEmptyFieldsFromSource_AndSavedTargetHasThem()
		{
			RDOContactItem e = Open("0E"), f = Open("0F");   // Maria Garcia: f has job title, birthday, home address, photo, ...
			string sConflicts;
			// mirOK when fields were copied; sConflicts stays null when nothing conflicts.
			Assert.Equal(EMergeItemsResult.mirOK, Merge(e, f, EMergeItemsMode.Merge, out sConflicts));
			Assert.Null(sConflicts);
			// Saved and reopened, so the asserts read stored values.
			e.Save();
			RDOContactItem r = Open("0E");
			Assert.Equal("Marketing Director", r.JobTitle);
			Assert.Equal(new DateTime(1982, 5, 17), r.Birthday.Date);
			Assert.Equal("Madrid", r.HomeAddressCity);
			Assert.Equal("Customers", r.Categories);
			Assert.Equal("Met at the trade fair.", r.Body);
			Assert.Equal(1, r.Attachments.Count);
			Assert.Equal("maria.garcia@fabrikam.com", r.Email1Address);
		}

		[Fact]
		public void MergeItems_KeepsTargetValues_WhenSourceHasLessOrEqual()
		{
			RDOContactItem f = Open("0F"), e = Open("0E");   // the rich contact is the target
			string sConflicts;
			// mirNone: the source had nothing the target lacked, so nothing changed.
			Assert.Equal(EMergeItemsResult.mirNone, Merge(f, e, EMergeItemsMode.Merge, out sConflicts));
			Assert.Null(sConflicts);
			Assert.Equal("Marketing Director", f.JobTitle);
			Assert.Equal("Calle Mayor 5", f.HomeAddressStreet);
			Assert.Equal("Met at the trade fair.", f.Body);
			Assert.Equal("+34 600 123 456", f.MobileTelephoneNumber);
		}

		[Fact]
		public void MergeItems_ReportsConflictingKeys_AndMergeStopsWritingAtFirstConflict()
		{
			RDOContactItem c1 = Make("FirstName=Anna", "LastName=Lee", "MiddleName=B", "Suffix=Jr.", "Title=Dr.");
			RDOContactItem c2 = Make("FirstName=Anna", "LastName=Lee", "MiddleName=C", "Suffix=Sr.", "Title=Prof", "NickName=Annie");
			string sConflicts;
			Assert.Equal(EMergeItemsResult.mirConflict, Merge(c1, c2, EMergeItemsMode.DetectOnly, out sConflicts));
			// The keys come in the merge's own checking order, not in the order the properties
			// were set.
			Assert.Equal("Contact.MiddleName;Contact.Title;Contact.Suffix", sConflicts);
			Assert.Equal(EMergeItemsResult.mirConflict, Merge(c1, c2, EMergeItemsMode.Merge, out sConflicts));
			Assert.Equal("Contact.MiddleName;Contact.Title;Contact.Suffix", sConflicts);
			Assert.True(string.IsNullOrEmpty(c1.NickName));   // downgraded to DetectOnly at MiddleName
			Assert.Equal("B", c1.MiddleName);
		}

		[Fact]
		public void MergeItems_PutsPhonesEmailsAddressesIntoFreeSlots()
		{
			RDOContactItem c1 = Make("FirstName=Ina", "LastName=Roe", "Email1Address=ina@a.com", "BusinessTelephoneNumber=+1 206 555 0101",
				"BusinessAddressStreet=1 Main St", "BusinessAddressCity=Seattle");
			// Email2 differs from the target's Email1 only in case and a trailing space.
			RDOContactItem c2 = Make("FirstName=Ina", "LastName=Roe", "Email1Address=ina@b.com", "Email2Address=INA@A.COM ",
				"BusinessTelephoneNumber=+1 425 555 0199", "MobileTelephoneNumber=(1) 206-555-0101", "PagerNumber=123",
				"BusinessAddressStreet=9 Pine Rd", "BusinessAddressCity=Tacoma", "HomeAddressStreet=5 Oak Ave", "HomeAddressCity=Everett");
			string sConflicts;
			Assert.Equal(EMergeItemsResult.mirOK, Merge(c1, c2, EMergeItemsMode.Merge, out sConflicts));
			Assert.Null(sConflicts);
			Assert.Equal("ina@a.com", c1.Email1Address);
			Assert.Equal("ina@b.com", c1.Email2Address);
			Assert.True(string.IsNullOrEmpty(c1.Email3Address));                 // same address in another slot/case: not copied
			Assert.Equal("+1 206 555 0101", c1.BusinessTelephoneNumber);
			// The second business number goes to the free Business2 slot.
			Assert.Equal("+1 425 555 0199", c1.Business2TelephoneNumber);
			Assert.Equal("(1) 206-555-0101", c1.MobileTelephoneNumber);          // different digits ("1" vs "+1"): a new number
			Assert.Equal("123", c1.PagerNumber);
			Assert.Equal("Seattle", c1.BusinessAddressCity);
			Assert.Equal("Everett", c1.HomeAddressCity);
			Assert.Equal("Tacoma", c1.OtherAddressCity);                          // conflicting business address goes to the free Other slot
		}

		[Theory]
		[InlineData("emails", "Contact.AnyEmailAddress", "c@x.com")]
		[InlineData("phones", "Contact.AnyPhone", "222")]
		[InlineData("addresses", "Contact.AnyAddress", "B")]
		public void FullSlots_AreAConflict_AndKeepTarget(string sKind, string sKey, string sKept)
		{
			string[] a1, a2;
			// Each case fills every target slot of that kind, so the source's value has nowhere to
			// go.
			switch (sKind)
			{
				case "emails":
					a1 = new[] { "Email1Address=a@x.com", "Email2Address=b@x.com", "Email3Address=c@x.com" };
					a2 = new[] { "Email1Address=d@x.com" }; break;
				case "phones":
					a1 = new[] { "HomeTelephoneNumber=111", "Home2TelephoneNumber=222" };
					a2 = new[] { "HomeTelephoneNumber=333" }; break;
				default:
					a1 = new[] { "BusinessAddressCity=A", "HomeAddressCity=B", "OtherAddressCity=C" };
					a2 = new[] { "HomeAddressCity=D" }; break;
			}
			RDOContactItem c1 = Make(a1), c2 = Make(a2);
			string sConflicts;
			Assert.Equal(EMergeItemsResult.mirConflict, Merge(c1, c2, EMergeItemsMode.DetectOnly, out sConflicts));
			Assert.Equal(sKey, sConflicts);
			// Only the conflicting value differed, so the skip-conflicts merge changes nothing and
			// returns mirNone, yet still reports the key.
			Assert.Equal(EMergeItemsResult.mirNone, Merge(c1, c2, EMergeItemsMode.MergeSkipConflicts, out sConflicts));
			Assert.Equal(sKey, sConflicts);
			Assert.Equal(sKept, sKind == "emails" ? c1.Email3Address : sKind == "phones" ? c1.Home2TelephoneNumber : c1.HomeAddressCity);
		}

		[Fact]
		public void MergeLog_IsWrittenAtTheLevelSet()
		{
			COptions o = Globals.Options;
			// The level lives in the shared global options, so it is restored in finally.
			Log.ELevel nOld = o.LogLevel;
			try
			{
				string sLog = Globals.Log.Filename;
				Func<string, int> fnCount = s => File.Exists(sLog) ? TestEnv.CountInFile(sLog, s) : 0;
				RDOContactItem e = Open("0E"), f = Open("0F");
				foreach (Log.ELevel n in new[] { Log.ELevel.None, Log.ELevel.Min, Log.ELevel.Full })
				{
					o.LogLevel = n; Globals.Log.Level_Reload();
					// Counts are taken before each merge, because the log file may already hold
					// earlier runs.
					int nReal = fnCount("Merge start (DetectOnly)"), nPrev = fnCount("Merge preview start");
					string sConflicts;
					MergeDR.MergeItems(e, f, EMergeItemsMode.DetectOnly, out sConflicts);
					// The last merge's log text is kept in memory at every level, even None.
					Assert.Contains("Merge end (DetectOnly): mirOK", MergeDR.g_sLastMergeLog);
					Assert.Equal(nReal + (n >= Log.ELevel.Min ? 1 : 0), fnCount("Merge start (DetectOnly)"));   // real merges: logged at Min
					MergeDR.MergeSimilarsPreview(Preview(e), Preview(f), new TSimilarContactsMergeOptions());
					Assert.Contains("JobTitle: Merge '' + 'Marketing Director'", MergeDR.g_sLastMergeLog);
					Assert.Equal(nPrev + (n == Log.ELevel.Full ? 1 : 0), fnCount("Merge preview start"));        // previews: only at Full
				}
			}
			finally { o.LogLevel = nOld; Globals.Log.Level_Reload(); }
		}

		/// <summary>All readable simple property values of the item, one line each.</summary>
		static string Snapshot(RDOContactItem c)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			foreach (System.Reflection.PropertyInfo pi in typeof(RDOContactItem).GetProperties())
				if (pi.GetIndexParameters().Length == 0 && (pi.PropertyType.IsPrimitive || pi.PropertyType.IsEnum || pi.PropertyType == typeof(string) || pi.PropertyType == typeof(DateTime)))
					sb.Append(pi.Name).Append('=').Append(pi.GetValue(c, null)).Append('\n');
			// Attachments are counted on their own, because the loop takes only simple property
			// types.
			return sb.Append("Attachments=").Append(c.Attachments.Count).ToString();
		}

		[Fact]
		public void DetectOnly_ChangesNothing()
		{
			RDOContactItem c1 = Open("0E"), c2 = Make("FirstName=Maria", "LastName=Garcia", "MiddleName=Q", "Email1Address=m@b.com",
				"HomeTelephoneNumber=5", "Categories=VIP", "Body=y", "Title=Dr", "Account=acc", "User1=u", "Spouse=Al");
			// Set before the snapshot, so the codepage is part of what must not change.
			c1.InternetCodepage = 65001;
			string sBefore = Snapshot(c1), sConflicts;
			Assert.Equal(EMergeItemsResult.mirOK, Merge(c1, Open("0F"), EMergeItemsMode.DetectOnly, out sConflicts));
			// The made contact differs from the target in many fields; DetectOnly still returns
			// mirOK with no conflicts and writes nothing.
			Assert.Equal(EMergeItemsResult.mirOK, Merge(c1, c2, EMergeItemsMode.DetectOnly, out sConflicts));
			Assert.Null(sConflicts);
			Assert.Equal(sBefore, Snapshot(c1));
		}

		[Fact]
		public void MergeSkipConflicts_MergesAllButConflictingFields()
		{
			RDOContactItem c1 = Make("FirstName=Anna", "LastName=Lee", "MiddleName=B", "Email1Address=a@x.com", "Email2Address=b@x.com", "Email3Address=c@x.com");
			RDOContactItem c2 = Make("FirstName=Anna", "LastName=Lee", "MiddleName=C", "NickName=Annie", "Email1Address=d@x.com", "MobileTelephoneNumber=7", "Profession=Vet");
			string sConflicts;
			// mirOK despite the conflicts, because other fields were copied.
			Assert.Equal(EMergeItemsResult.mirOK, Merge(c1, c2, EMergeItemsMode.MergeSkipConflicts, out sConflicts));
			Assert.Equal("Contact.MiddleName;Contact.AnyEmailAddress", sConflicts);
			Assert.Equal("B", c1.MiddleName);
			Assert.Equal("c@x.com", c1.Email3Address);
			Assert.Equal("Annie", c1.NickName);
			Assert.Equal("7", c1.MobileTelephoneNumber);
			Assert.Equal("Vet", c1.Profession);
		}

		[Theory]
		[InlineData("12", "13", null)]                    // sample: Anna Schmidt / Schmidt Anna
		[InlineData("12", "Anna|Schmid", "Contact.LastName")]
		[InlineData("12", "Schmid|Anna", "Contact.LastName")]         // swapped, then compared
		[InlineData("12", "Anne|Smith", "Contact.FirstName;Contact.LastName")]
		public void FirstAndLastNameSwapped_IsNoConflict(string s1, string s2, string sExpected)
		{
			// "First|Last" makes a new contact; any other value opens a sample item.
			RDOContactItem c1 = Open(s1), c2 = s2.Contains("|") ? Make("FirstName=" + s2.Split('|')[0], "LastName=" + s2.Split('|')[1]) : Open(s2);
			string sConflicts;
			MergeDR.MergeItems(c1, c2, EMergeItemsMode.DetectOnly, out sConflicts);
			// For "Schmid|Anna", the swapped names match on the first name, and the last names
			// Schmidt and Schmid conflict.
			Assert.Equal(sExpected, sConflicts);
			// DetectOnly leaves the target's names as they were.
			Assert.Equal("Anna", c1.FirstName);
			Assert.Equal("Schmidt", c1.LastName);
		}

		/// <summary>Similar rules (Kill: one options object per group; the original had no first name): keep/take the longer of close names.</summary>
		[Theory]
		[InlineData("Cristopher", "Christopher", "Christopher", false)]  // one missing character: take the longer
		[InlineData("Christopher", "Cristopher", "Christopher", false)]  // ... or keep it
		[InlineData("Chris", "Christopher", "Christopher", false)]       // starts with
		[InlineData("Christopher", "Chris", "Christopher", false)]
		[InlineData("Jon", "Jim", "Jon", true)]                          // neither: conflict, keep the target
		[InlineData("Jon", "Jonny", "Jonny", false)]
		[InlineData("Jonn", "Jon", "Jonn", false)]
		[InlineData("Jno", "Jon", "Jno", true)]                          // swapped characters are no missing character
		public void SimilarRules_OneMissingCharacter_InMergeSimilarsAndPreview(string sFirst1, string sFirst2, string sExpected, bool bConflict)
		{
			// The target o has no first name, so the first merge fills it from d1 and the second
			// compares it with d2.
			RDOContactItem o = Make("LastName=Johnson"), d1 = Make("FirstName=" + sFirst1, "LastName=Johnson"), d2 = Make("FirstName=" + sFirst2, "LastName=Johnson");
			// The preview target is cloned before any merge, so it starts from the same state as
			// o.
			PreviewContact p = Preview(o).Clone(), p1 = Preview(d1), p2 = Preview(d2);
			// One options object per run is shared by both merges, as for one group.
			TSimilarContactsMergeOptions opt = new TSimilarContactsMergeOptions(), optPrev = new TSimilarContactsMergeOptions();
			Assert.Equal(EMergeItemsResult.mirOK, MergeDR.MergeSimilars(o, d1, opt));
			MergeDR.MergeSimilars(o, d2, opt);
			// "Cristopher" plus the 'h' becomes "Christopher", the longer, so it is taken. "Jno"
			// and "Jon" have the same length, so neither lacks a character and they conflict.
			Assert.Equal(bConflict, MergeDR.g_sLastMergeLog.Contains("FirstName: Conflict"));
			Assert.Equal(sExpected, o.FirstName);
			Assert.Equal(EMergeItemsResult.mirOK, MergeDR.MergeSimilarsPreview(p, p1, optPrev));
			// The second preview may conflict, so it is only required not to fail.
			Assert.NotEqual(EMergeItemsResult.mirError, MergeDR.MergeSimilarsPreview(p, p2, optPrev));
			Assert.Equal(sExpected, p.FirstName);
		}

		[Fact]
		public void Merges_PutBothCodepagesBack()
		{
			RDOContactItem c1 = Make("LastName=Roe"), c2 = Make("LastName=Roe", "JobTitle=Clerk"), c3 = Make("LastName=Roe", "MiddleName=J");
			c1.InternetCodepage = 1252;
			c2.InternetCodepage = 65001;
			Assert.Equal(EMergeItemsResult.mirOK, MergeDR.MergeSimilars(c1, c2, new TSimilarContactsMergeOptions()));
			string sConflicts;
			Assert.Equal(EMergeItemsResult.mirOK, Merge(c2, c3, EMergeItemsMode.Merge, out sConflicts));
			// c2 is the source of the first merge and the target of the second; each contact keeps
			// its own codepage.
			Assert.Equal(new[] { 1252, 65001 }, new[] { c1.InternetCodepage, c2.InternetCodepage });
		}

		[Theory]
		[InlineData("", "B", "B", false)]
		[InlineData("   ", "B", "B", false)]
		[InlineData("A", "", "A", false)]
		[InlineData("A", "  ", "A", false)]
		[InlineData("john", " John ", "john", false)]     // case and surrounding spaces: equal
		[InlineData("A", "B", "A", true)]
		public void EmptyValues_FillButNeverOverwrite(string v1, string v2, string sExpected, bool bConflict)
		{
			RDOContactItem c1 = Make("LastName=Roe", "MiddleName=" + v1), c2 = Make("LastName=Roe", "MiddleName=" + v2);
			string sConflicts;
			EMergeItemsResult n = Merge(c1, c2, EMergeItemsMode.MergeSkipConflicts, out sConflicts);
			Assert.Equal(bConflict ? "Contact.MiddleName" : null, sConflicts);
			Assert.Equal(sExpected, c1.MiddleName);
			// Blank or space-only values count as empty, so "   " is filled with "B" (mirOK).
			// "john" and " John " are equal after trimming and ignoring case, so the target is
			// kept (mirNone).
			Assert.Equal(sExpected == v1 ? EMergeItemsResult.mirNone : EMergeItemsResult.mirOK, n);
		}
	}
}
