/*
 * Tests the main contact wizard, FormWizard2, and the engine beneath it against the sample store
 * file. The first group starts the wizard through the AddIn's "wizard" command, clicks its buttons
 * and waits for pages with TestEnv.Pump. It then checks the shown numbers, Wizard.fp and the text
 * of the file. The second group sets up Wizard.fp itself and calls Wizard.DR.Init, Search and
 * Process directly, sometimes with a stub progress sink. Wizard.fp and the dismissed-groups
 * registry key are global, so the constructor resets both and Dispose leaves teardown to
 * TestEnv.EndRun.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using Redemption;
using Xunit;
using static DuplicateRemover.Tests.TestEnv;

namespace DuplicateRemover.Tests
{
	/// <summary>
	/// The main wizard: started as the host does (AddIn + "wizard"), driven by its buttons;
	/// then the search and processing rules through Wizard.DR as the progress page calls it.
	/// Sample Contacts: John Smith x3, Maria Garcia x2 (the second richer), Peter Brown x2, Anna Lee x2 (birthdays
	/// conflict) = 4 groups / 5 duplicates, plus the "Project Team" list with 2 repeated members.
	/// </summary>
	public class WizardSearchTests : IDisposable
	{
		/// <summary>
		/// Base entry ID for the sample items; Hex swaps its last two characters, so Hex("0E") is
		/// this ID ending in 0E instead of 00.
		/// </summary>
		const string ID = "000000001E8B3D2E1F4A5C6B7D00000000000000000000";
		RDOSession m_s;
		string m_sPath;
		AddIn m_addIn;
		/// <summary>
		/// Set by the AddIn's LastWindowClosed event, to see that a run really ended.
		/// </summary>
		bool m_bLastWindowClosed;

		public WizardSearchTests()
		{
			m_s = TestEnv.OpenSample(out m_sPath);
			// Fresh global state, and no groups dismissed by earlier tests.
			Wizard.fp = new Wizard.TFP();
			Registry.CurrentUser.DeleteSubKeyTree(CFoundGroup.REG_DISMISSED, false);
		}

		public void Dispose()
		{
			// m_addIn is null in tests that call Wizard.DR directly.
			TestEnv.EndRun(m_addIn);
		}

		static string Hex(string s) { return ID.Substring(0, ID.Length - 2) + s; }

		//*** driving the wizard

		FormWizard2 StartWizard()
		{
			m_addIn = new AddIn();
			m_addIn.OnConnection(m_s, Globals.Options.Filename);
			// The handler is attached before Exec so that it cannot miss the event.
			m_addIn.LastWindowClosed += (s, e) => m_bLastWindowClosed = true;
			Assert.True(m_addIn.Exec("wizard", new string[0]));
			FormWizard2 w = null;
			Assert.True(TestEnv.Pump(() => (w = Wizard.GetActiveWizardForm() as FormWizard2) != null && w.Visible && w.CurrentPage is CtlWizard2PageWelcome));
			return w;
		}

		static T WaitPage<T>(FormWizard2 w) where T : CtlWizardPageBase
		{
			// The failure message names the page actually shown.
			Assert.True(TestEnv.Pump(() => w.CurrentPage is T), "page " + typeof(T).Name + " not reached, on " + w.CurrentPage);
			return (T)w.CurrentPage;
		}

		/// <summary>Welcome -> Next -> results page (the search).</summary>
		static CtlWizard2PageDone Search(FormWizard2 w)
		{
			Click(w, EWizardButton.wbNext);
			CtlWizard2PageDone done = WaitPage<CtlWizard2PageDone>(w);
			// The mode stays epmSearching, which tells search results apart from results after
			// processing.
			Assert.Equal(EProgressMode.epmSearching, Wizard.fp.Progress_nMode);
			return done;
		}

		/// <summary>Runs act on the first visible T once it opens (e.g. a modal dialog).</summary>
		static void WhenOpen<T>(Action<T> act) where T : Form
		{
			TestEnv.When(null, act);
		}


		//*** jobs: search

		[Fact]
		public void Wizard_OpensOnSampleContactsFolder_WithItsPath()
		{
			FormWizard2 w = StartWizard();
			// The welcome page shows the path with a leading double backslash; the results page
			// shows it without one.
			Assert.Equal("\\\\Personal Folders\\Contacts", Find<CtlFolder>(w.CurrentPage, "ctlFolder").FolderPath);
			Assert.Equal("Contacts", Wizard.fp.oFolder.Name);
		}

		[Fact]
		public void FolderLink_OpensPicker_ChosenContactsFolderIsShownAndSearched()
		{
			FormWizard2 w = StartWizard();
			LinkLabel lnk = Find<LinkLabel>(w.CurrentPage, "lnkSetFolder");
			bool bPicked = false;
			// The action is registered before the click, because the picker is modal and the
			// invoke returns only after it closes; bPicked proves that the action ran.
			WhenOpen<PickFolder4Team.FormPickFolder>(f =>
			{
				f.Controls.OfType<TreeView>().Single().SelectedNode = TestEnv.FindNode(f.Controls.OfType<TreeView>().Single().Nodes, "Business Contacts");
				((Button)f.AcceptButton).PerformClick();
				bPicked = true;
			});
			typeof(LinkLabel).GetMethod("OnLinkClicked", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
				.Invoke(lnk, new object[] { new LinkLabelLinkClickedEventArgs(lnk.Links[0]) });
			Assert.True(bPicked);
			Assert.Equal("\\\\Personal Folders\\Contacts\\Business Contacts", Find<CtlFolder>(w.CurrentPage, "ctlFolder").FolderPath);
			CtlWizard2PageDone done = Search(w);
			Assert.Equal("1", Stat(done, "DupsFound"));        // Sarah Wilson x2
			Assert.Equal("Business Contacts", Wizard.fp.oFolder.Name);
		}

		[Fact]
		public void Next_SearchesFolder_ResultsPageShowsSampleNumbers()
		{
			FormWizard2 w = StartWizard();
			CtlWizard2PageDone done = Search(w);
			// 7 = 5 duplicate contacts + 2 repeated list members.
			Assert.Equal("7", Stat(done, "DupsFound"));        // 5 duplicate contacts + 2 repeated list members
			Assert.Equal(4, Wizard.fp.Stats.Originals);
			Assert.Equal(5, Wizard.fp.Stats.Duplicates);
			Assert.Equal(2, Wizard.fp.StatsDL_cMembersDuplicates);
			Assert.Contains("Search Results", w.Text);
			Assert.Equal("Personal Folders\\Contacts", Find<CtlFolder>(done, "ctlFolder").FolderPath);
			Assert.Equal(3, TestEnv.CountInFile(m_sPath, "<LastName>Smith</LastName>"));   // a search changes nothing
		}

		[Fact]
		public void CancelDuringSearch_EndsOnResultsPageAsCancelled()
		{
			FormWizard2 w = StartWizard();
			// The progress page is found among all pages before Next, so a handler can be hooked
			// to its label.
			CtlWizard2PageProgress progress = Enumerable.Range(0, w.PageCount).Select(i => w[i]).OfType<CtlWizard2PageProgress>().Single();
			bool bCancelled = false;
			// Runs on each progress update; once three items have been searched it clicks Cancel,
			// and bCancelled keeps that to one click.
			Find<Label>(progress, "lblProgress").TextChanged += (s, e) =>
			{
				if (bCancelled || Wizard.fp.Progress_SearchCur < 3) return;
				bCancelled = true;
				Click(w, EWizardButton.wbCancel);           // after the three John Smiths
			};
			Click(w, EWizardButton.wbNext);
			CtlWizard2PageDone done = WaitPage<CtlWizard2PageDone>(w);
			Assert.True(bCancelled);
			Assert.True(Wizard.fp.Progress_bCancelling);
			Assert.Contains("Cancelled", w.Text);
			// By then the extra two of the first group have been found, and the list has not been
			// reached yet.
			Assert.Equal(2, Wizard.fp.Stats.Duplicates);     // found so far
			Assert.Equal(0, Wizard.fp.StatsDL_cMembersDuplicates);
			Assert.True(w.Visible);
		}

		[Fact]
		public void CancelOnWelcome_ClosesWizard_AndTheRunEnds()
		{
			FormWizard2 w = StartWizard();
			Click(w, EWizardButton.wbCancel);
			// Cancel on the welcome page closes the last window and ends the run.
			Assert.True(TestEnv.Pump(() => m_bLastWindowClosed));
			Assert.True(w.IsDisposed || !w.Visible);
			Assert.False(Wizard.IsRunning);
			Assert.Null(Wizard.GetActiveWizardForm());
		}

		//*** jobs: processing

		[Fact]
		public void Unlicensed_NextOnResults_ShowsFreeVersionPage_AndRemovesNothing()
		{
			FormWizard2 w = StartWizard();
			Search(w);
			Click(w, EWizardButton.wbNext);
			CtlWizard2PageFreeVersionProcess page = WaitPage<CtlWizard2PageFreeVersionProcess>(w);
			// The count shown covers contacts and list members, and nothing is deleted without a
			// license.
			Assert.StartsWith("7 duplicates", Find<Label>(page, "lblText").Text);
			Assert.Equal(3, TestEnv.CountInFile(m_sPath, "<LastName>Smith</LastName>"));
			Assert.Equal(0, Wizard.fp.Stats.Deleted);
		}

		[Fact]
		public void Licensed_Processing_LeavesOneMergedContactPerGroup_ConflictsLeft_ResultsMatch()
		{
			TestEnv.SetLicensed();
			FormWizard2 w = StartWizard();
			Search(w);
			Click(w, EWizardButton.wbNext);
			CtlWizard2PageDone done = WaitPage<CtlWizard2PageDone>(w);
			Assert.Equal(EProgressMode.epmProcessing, Wizard.fp.Progress_nMode);

			// Each group that merges or deletes keeps one contact; the conflicting pair keeps
			// both, so its address occurs twice.
			Assert.Equal(1, TestEnv.CountInFile(m_sPath, "<LastName>Smith</LastName>"));
			Assert.Equal(1, TestEnv.CountInFile(m_sPath, "<LastName>Garcia</LastName>"));
			Assert.Equal(1, TestEnv.CountInFile(m_sPath, "<LastName>Brown</LastName>"));
			Assert.Equal(2, TestEnv.CountInFile(m_sPath, "anna.lee@contoso.com"));
			// Maria Garcia: the original (first in the folder) holds the fields of the deleted richer duplicate
			RDOSession s = new RDOSession();
			s.LogonFromFile(m_sPath);
			RDOContactItem maria = (RDOContactItem)s.GetMessageFromID(Hex("0E"));
			Assert.Equal("Marketing Director", maria.JobTitle);
			Assert.Equal("Madrid", maria.HomeAddressCity);
			Assert.Equal(0, TestEnv.CountInFile(m_sPath, Hex("0F")));
			// the list's repeated members are removed once
			Assert.Equal(1, TestEnv.CountInFile(m_sPath, "Member Name=\"John Smith\""));
			Assert.Equal(1, TestEnv.CountInFile(m_sPath, "Member Name=\"Peter Brown\""));
			Assert.Equal(1, TestEnv.CountInFile(m_sPath, "Member Name=\"Maria Garcia\""));

			// 7 found = 2 merged + 4 deleted + 1 conflict.
			Assert.Equal("7", Stat(done, "DupsFound"));
			Assert.Equal("2", Stat(done, "DupsMerged"));       // Maria, Peter
			Assert.Equal("4", Stat(done, "DupsDeleted"));      // John x2 (nothing to take over) + 2 list members
			Assert.Equal("1", Stat(done, "DupsConflicts"));    // Anna Lee
			Assert.True(Find<Label>(done, "lblStat_DupsConflicts_count").Visible);
		}

		[Fact]
		public void BackOnResults_RestartsWithZeroedStats()
		{
			FormWizard2 w = StartWizard();
			Search(w);
			// Back from the results page zeroes every counter and the found groups and sets the
			// mode back to Normal.
			Click(w, EWizardButton.wbBack);
			WaitPage<CtlWizard2PageWelcome>(w);
			Assert.Equal(0, Wizard.fp.Stats.Duplicates + Wizard.fp.Stats.Originals + Wizard.fp.StatsDL_cMembersDuplicates + Wizard.fp.StatsJC_Found);
			Assert.Equal(0, Wizard.fp.oFoundGroups.Count);
			Assert.Equal(EWizardMode.Normal, Wizard.fp.nMode);
			Assert.Equal("7", Stat(Search(w), "DupsFound"));   // and a new run searches again
		}

		//*** search rules (Wizard.DR as the progress page calls it)

		RDOFolder EmptyBusinessContacts()
		{
			// Emptying the Business Contacts subfolder lets a test decide exactly what it holds.
			RDOFolder f = m_s.GetDefaultFolder(rdoDefaultFolders.olFolderContacts).Folders.Item("Business Contacts");
			foreach (RDOMail m in f.Items) m.Delete();
			return f;
		}

		void AddContact(RDOFolder f, string sFirstLastCompany)
		{
			// The input is "first|last|company", and an empty part leaves that field empty. Every
			// contact gets the same email, so only these three fields can differ.
			string[] a = sFirstLastCompany.Split('|');
			RDOContactItem c = (RDOContactItem)f.Items.Add("IPM.Contact");
			c.FirstName = a[0]; c.LastName = a[1]; c.CompanyName = a[2];
			c.Email1Address = "x@example.com";
			c.Save();
		}

		bool DRSearch(RDOFolder f)
		{
			// A new TFP per search starts the statistics at zero; Search(null) runs without a
			// progress sink.
			Wizard.fp = new Wizard.TFP { RdoSession = m_s, oFolder = f };
			Assert.True(Wizard.DR.Init(Globals.ProfileTemplates.CreateFolderProfile(f)));
			return Wizard.DR.Search(null);
		}

		/// <summary>
		/// Rows give two contacts and the expected duplicate count, which is also the expected
		/// group count, because two contacts form at most one group.
		/// </summary>
		[Theory]
		[InlineData("John|Smith|Contoso", "john |  SMITH| Contoso ", 1)]   // case and spaces do not matter
		[InlineData("John|Smith|Contoso", "John|Smith|Fabrikam", 0)]       // another company
		[InlineData("John|Smith|", "Smith|John|", 0)]                      // swapped names
		[InlineData("John||", "John||", 1)]                                // one equal value is enough
		[InlineData("||", "||", 0)]                                        // nothing compared: never duplicates
		public void Search_ContactsAreDuplicates_WhenFirstLastCompanyEqual(string s1, string s2, int nDuplicates)
		{
			RDOFolder f = EmptyBusinessContacts();
			AddContact(f, s1);
			AddContact(f, s2);
			Assert.True(DRSearch(f));
			Assert.Equal(nDuplicates, Wizard.fp.Stats.Duplicates);
			Assert.Equal(nDuplicates, Wizard.fp.oFoundGroups.Count);
		}

		[Fact]
		public void Search_EmptyFolder_FindsNothing_AndResultsOfferTheNextStep()
		{
			Assert.True(DRSearch(EmptyBusinessContacts()));
			Assert.Equal(0, Wizard.fp.oFoundGroups.Count);
			Assert.Equal(0, Wizard.fp.Stats.Duplicates + Wizard.fp.StatsDL_cMembersDuplicates + Wizard.fp.StatsJC_Found);
			// With nothing found, the results page is not the final step.
			Assert.False(CtlWizard2PageDone.IsFinalStep);    // no duplicates: Next goes on to the similar search
		}

		[Fact]
		public void Search_LeavesOutGroupsDismissedInAnEarlierRun_UnlessAskedNotTo()
		{
			RDOFolder f = m_s.GetDefaultFolder(rdoDefaultFolders.olFolderContacts);
			// The group key is built from an item's entry ID and the default store's ID.
			string sJohn = EntryStoreID.GetKey(Hex("0B"), m_s.Stores.DefaultStore.EntryID);   // John Smith x3
			Assert.True(DRSearch(f));
			Wizard.fp.oFoundGroups.GetGroup(sJohn).DismissGroup();
			// The second search counts 3 = 5 minus the dismissed group's 2; the group is still
			// listed, marked Dismissed and not selectable.
			Assert.True(DRSearch(f));
			Assert.Equal(3, Wizard.fp.Stats.Duplicates);
			Assert.Equal(EFoundItemResult.Dismissed, Wizard.fp.oFoundGroups.GetGroup(sJohn).GetGroupResult());
			Assert.False(Wizard.fp.oFoundGroups.GetGroup(sJohn).IsSelectable4Processing);
			// With Debug_bDontSkipDismissed the dismissed group is searched again, so all 5 count.
			Wizard.fp = new Wizard.TFP { RdoSession = m_s, Debug_bDontSkipDismissed = true };
			Assert.True(Wizard.DR.Init(Globals.ProfileTemplates.CreateFolderProfile(f)));
			Assert.True(Wizard.DR.Search(null));
			Assert.Equal(5, Wizard.fp.Stats.Duplicates);
		}

		//*** processing rules

		class Progress : IWizardProgress
		{
			public Action OnChange;
			public void Progress_Init() { }
			public void Progress_OnChange() { if (OnChange != null) OnChange(); }
			public void Progress_DoEvents(int nWaitMs) { }
		}

		/// <summary>
		/// PostProcessStats runs after Process so that Stats reflect what was done.
		/// </summary>
		void Process(Progress progress = null)
		{
			Wizard.DR.Process(progress);
			Wizard.Tools.PostProcessStats();
		}

		[Theory]
		[InlineData(false, 2, 1)]   // conflicting group left as it is, reported as a conflict
		[InlineData(true, 1, 0)]    // mode "merge conflicts" (FormMergeContacts): merged, the original keeps its value
		public void Process_ConflictingGroup(bool bMergeConflicts, int nLeft, int nConflicts)
		{
			Assert.True(DRSearch(m_s.GetDefaultFolder(rdoDefaultFolders.olFolderContacts)));
			// In Normal mode the pair whose birthdays differ stays as a conflict. In
			// MergeConflicts mode it is merged into one, and the original's birthday is kept, so
			// that value occurs once either way.
			Wizard.fp.nMode = bMergeConflicts ? EWizardMode.MergeConflicts : EWizardMode.Normal;
			Process();
			Assert.Equal(nLeft, TestEnv.CountInFile(m_sPath, "<Email1Address>anna.lee@contoso.com</Email1Address>"));
			Assert.Equal(nConflicts, Wizard.fp.Stats.Conflicts);
			CFoundGroup lee = Wizard.fp.oFoundGroups.GetGroup(EntryStoreID.GetKey(Hex("36"), m_s.Stores.DefaultStore.EntryID));
			Assert.Equal("Contact.Birthday", lee.Duplicates[0].Conflicts.ToString());
			Assert.Equal(nConflicts == 1 ? EFoundItemResult.Conflict : EFoundItemResult.Deleted, lee.GetGroupResult());
			Assert.Equal(1, TestEnv.CountInFile(m_sPath, "<Birthday>1990-02-03"));
		}

		[Fact]
		public void Process_Cancelled_StopsAfterTheCurrentItem_StatsCountWhatWasDone()
		{
			Assert.True(DRSearch(m_s.GetDefaultFolder(rdoDefaultFolders.olFolderContacts)));
			// Cancelling at the first progress change stops after one item: one deletion, nothing
			// merged, and the first group still has no result.
			Process(new Progress { OnChange = () => Wizard.fp.Progress_bCancelling = true });
			Assert.Equal(2, TestEnv.CountInFile(m_sPath, "<LastName>Smith</LastName>"));
			Assert.Equal(2, TestEnv.CountInFile(m_sPath, "<LastName>Garcia</LastName>"));
			Assert.Equal(2, TestEnv.CountInFile(m_sPath, "Member Name=\"John Smith\""));
			Assert.Equal(1, Wizard.fp.Stats.Deleted);
			Assert.Equal(0, Wizard.fp.Stats.Merged + Wizard.fp.StatsDL_cMembersDeleted);
			Assert.Equal(EFoundItemResult.None, Wizard.fp.oFoundGroups[0].GetGroupResult());   // one duplicate still to go
		}

		[Fact]
		public void Process_LeaveDuplicatesOption_MergesIntoOriginals_DeletesNothing()
		{
			Assert.True(DRSearch(m_s.GetDefaultFolder(rdoDefaultFolders.olFolderContacts)));
			// Debug_bLeaveDuplicates still merges into the originals but deletes nothing, so no
			// item in the 4 groups is killed.
			Wizard.fp.Debug_bLeaveDuplicates = true;
			Process();
			Assert.Equal(3, TestEnv.CountInFile(m_sPath, "<LastName>Smith</LastName>"));
			Assert.Equal(2, TestEnv.CountInFile(m_sPath, "Marketing Director"));   // merged into the original, duplicate kept
			Assert.Equal(0, Wizard.fp.Stats.Deleted);
			Assert.Equal(2, Wizard.fp.Stats.Merged);
			Assert.DoesNotContain(Enumerable.Range(0, 4).SelectMany(i => Wizard.fp.oFoundGroups[i].GetAllItems(false, false)), it => it.IsKilled);
		}
	}
}
