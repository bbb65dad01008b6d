using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using Redemption;
using Xunit;
using static DuplicateRemover.Tests.TestEnv;

namespace DuplicateRemover.Tests
{
	/// <summary>
	/// Review &amp; Merge: the results page's button opens FormMergeContacts over the found groups of the
	/// sample (rows: John Smith 0-3 (0B,0C,0D), Maria Garcia 4-6 (0E,0F), Peter Brown 7-9, Anna Lee 10-12 (36,37),
	/// birthdays conflicting). The list is clicked where a user clicks: mouse messages at a row's checkbox, title,
	/// Dismiss or Merge button.
	/// </summary>
	public class ReviewMergeTests : IDisposable
	{
		const string ID = "000000001E8B3D2E1F4A5C6B7D00000000000000000000";
		const BindingFlags NP = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;
		RDOSession m_s;
		string m_sPath;
		AddIn m_addIn;
		FormWizard2 m_w;
		List<Timer> m_lstTimers = new List<Timer>();

		public ReviewMergeTests()
		{
			m_s = TestEnv.OpenSample(out m_sPath);
			Wizard.fp = new Wizard.TFP();
			Registry.CurrentUser.DeleteSubKeyTree(CFoundGroup.REG_DISMISSED, false);
		}

		public void Dispose()
		{
			m_lstTimers.ForEach(t => t.Dispose());
			TestEnv.EndRun(m_addIn);
		}

		string Key(string s) { return EntryStoreID.GetKey(ID.Substring(0, ID.Length - 2) + s, m_s.Stores.DefaultStore.EntryID); }

		//*** driving the program

		/// <summary>AddIn + "wizard", Next: the search, then the results page.</summary>
		CtlWizard2PageDone StartAndSearch()
		{
			m_addIn = new AddIn();
			m_addIn.OnConnection(m_s, Globals.Options.Filename);
			Assert.True(m_addIn.Exec("wizard", new string[0]));
			Assert.True(TestEnv.Pump(() => (m_w = Wizard.GetActiveWizardForm() as FormWizard2) != null && m_w.Visible && m_w.CurrentPage is CtlWizard2PageWelcome));
			((Button)m_w.GetWizardButton(EWizardButton.wbNext)).PerformClick();
			Assert.True(TestEnv.Pump(() => m_w.CurrentPage is CtlWizard2PageDone));
			return (CtlWizard2PageDone)m_w.CurrentPage;
		}

		/// <summary>Clicks "Review &amp; Merge", runs act in the dialog, then clicks its Cancel unless act closed it.</summary>
		void Review(Action<FormMergeContacts, CtlContactsDuplicates> act)
		{
			Exception err = null;
			bool bOpened = false;
			WhenOpen<FormMergeContacts>(f =>
			{
				bOpened = true;
				try { act(f, f.Controls.Find("lbContacts", true).OfType<CtlContactsDuplicates>().Single()); }
				catch (Exception ex) { err = ex; }
				if (!f.IsDisposed && f.Visible) ((Button)f.GetWizardButton(EWizardButton.wbCancel)).PerformClick();
			});
			Button btn = (Button)m_w.GetWizardButton((EWizardButton)EWizard2Button.wbReviewAndMerge);
			Assert.True(btn.Visible && btn.Enabled, "Review & Merge is not clickable");
			btn.PerformClick();
			Assert.True(bOpened);
			if (err != null) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(err).Throw();
		}

		/// <summary>Runs act on the first visible form that matches once it opens (e.g. a modal dialog).</summary>
		void WhenOpen<T>(Action<T> act, Func<Form, bool> match = null) where T : Form
		{
			TestEnv.When(m_lstTimers, act, match);
		}

		/// <summary>Answers the next message box with the button of that text.</summary>
		void AnswerMessageBox(string sButton)
		{
			WhenOpen<Form>(f => f.Controls.OfType<Button>().Single(b => b.Text.Replace("&", "") == sButton).PerformClick(),
				f => f.GetType().Name == "MessageBoxForm");
		}

		static object Get(object o, string sName) { return o.GetType().GetProperty(sName, NP).GetValue(o, null); }
		static List<object> Rows(CtlContactsDuplicates lb) { return lb.Items.Cast<object>().ToList(); }
		static bool IsHeader(object row) { return Get(row, "eType").ToString() == "Header"; }
		static CFoundItem Item(object row) { return (CFoundItem)Get(row, "GroupItem"); }
		static CFoundGroup Group(object row) { return (CFoundGroup)Get(row, "Group"); }

		/// <summary>The rectangle of a part of row i as the list lays it out (rcCheckbox, rcMergeButton, rcResultLabel...).</summary>
		static Rectangle Part(CtlContactsDuplicates lb, int i, string sPart)
		{
			object m = typeof(CtlContactsDuplicates).GetMethod("GetItemMetrics", NP).Invoke(lb, new object[] { i, null, false });
			return (Rectangle)m.GetType().GetField(sPart).GetValue(m);
		}

		/// <summary>Scrolls row i (or row nTop) to the top and clicks (mouse move, down, up) on a part of row i.</summary>
		static void ClickRow(CtlContactsDuplicates lb, int i, string sPart, int nTop = -1)
		{
			lb.TopIndex = (nTop < 0 ? i : nTop);
			lb.Refresh();
			Rectangle rc = Part(lb, i, sPart);
			Assert.True(rc.Width > 0 && lb.ClientRectangle.Contains(rc.Location), sPart + " of row " + i + " is not shown");
			IntPtr lParam = (IntPtr)(((rc.Top + rc.Height / 2) << 16) | (rc.Left + Math.Min(rc.Width / 2, 6)));
			MethodInfo wndProc = typeof(CtlContactsDuplicates).GetMethod("WndProc", NP);
			foreach (int msg in new[] { 0x200, 0x201, 0x202 })   // WM_MOUSEMOVE, WM_LBUTTONDOWN, WM_LBUTTONUP
				wndProc.Invoke(lb, new object[] { Message.Create(lb.Handle, msg, (IntPtr)(msg == 0x201 ? 1 : 0), lParam) });
			Application.DoEvents();
		}

		static string MergeAllText(FormMergeContacts f) { return f.GetWizardButton(EWizardButton.wbNext).Text; }

		/// <summary>True when the screen shows dark (text) pixels in a part of row i.</summary>
		static bool Drawn(CtlContactsDuplicates lb, int i, string sPart)
		{
			lb.Refresh();
			Rectangle rc = lb.RectangleToScreen(Part(lb, i, sPart));
			using (Bitmap bmp = new Bitmap(rc.Width, rc.Height))
			{
				using (Graphics g = Graphics.FromImage(bmp)) g.CopyFromScreen(rc.Location, Point.Empty, rc.Size);
				for (int x = 0; x < bmp.Width; x++)
					for (int y = 0; y < bmp.Height; y++)
						if (bmp.GetPixel(x, y).GetBrightness() < 0.4f) return true;
			}
			return false;
		}

		//*** jobs

		[Fact]
		public void ReviewAndMerge_ListsEveryGroupWithItsContactsAndFields()
		{
			StartAndSearch();
			Review((f, lb) =>
			{
				List<object> rows = Rows(lb);
				Assert.Equal(new[] { "John Smith", "Maria Garcia", "Peter Brown", "Anna Lee" }, rows.Where(IsHeader).Select(r => (string)Get(r, "DisplayTitle")));
				Assert.Equal(new[] { 3, 2, 2, 2 }, rows.Where(IsHeader).Select(r => rows.Count(x => !IsHeader(x) && Group(x) == Group(r))));
				Assert.All(rows, r => Assert.True(lb.GetItemRectangle(rows.IndexOf(r)).Height > 0));
				Assert.True(Drawn(lb, 1, "rcPropsBounds"), "the contact's fields are not drawn");
				// Maria's richer duplicate with its fields and photo
				var maria = (CFoundItemProps4Contact)Item(rows[6]).CachedProps;
				List<string> props = maria.GetDisplayProps(20, 5, true).Select(p => p.Value + (p.ValueNote == null ? "" : " " + p.ValueNote)).ToList();
				Assert.Contains("Marketing Director", props);
				Assert.Contains("+34 600 123 456 (mobile)", props);
				Assert.NotNull(maria.PhotoPreview);
				Assert.Equal("Merge All (9)", MergeAllText(f));
			});
			Assert.Equal(2, TestEnv.CountInFile(m_sPath, "<LastName>Garcia</LastName>"));
		}

		[Fact]
		public void Merge_Licensed_ChangesTheFileByTheMergeRules_ConflictsMarked_GroupShownMerged()
		{
			TestEnv.SetLicensed();
			StartAndSearch();
			Review((f, lb) =>
			{
				ClickRow(lb, 4, "rcMergeButton");              // Maria Garcia
				Assert.Equal(1, TestEnv.CountInFile(m_sPath, "<LastName>Garcia</LastName>"));
				RDOSession s = new RDOSession();
				s.LogonFromFile(m_sPath);
				RDOContactItem maria = (RDOContactItem)s.GetMessageFromID(ID.Substring(0, ID.Length - 2) + "0E");
				Assert.Equal("Marketing Director", maria.JobTitle);   // the richer duplicate's fields taken over
				List<object> rows = Rows(lb);
				Assert.Equal(12, rows.Count);                  // the deleted duplicate's row is gone
				Assert.Equal(EFoundItemResult.Merged, Group(rows[4]).GetGroupResult());
				Assert.True(Part(lb, 4, "rcResultLabel").Width > 0);
				Assert.Equal("Merge All (7)", MergeAllText(f));

				ClickRow(lb, 9, "rcMergeButton");              // Anna Lee: birthdays conflict
				Assert.Equal(2, TestEnv.CountInFile(m_sPath, "anna.lee@contoso.com"));
				Assert.Equal(EFoundItemResult.Conflict, Item(Rows(lb)[11]).Result);
				Assert.True(Part(lb, 11, "rcResultLabel").Width > 0);
				Assert.Equal("Contact.Birthday", Item(Rows(lb)[11]).Conflicts.ToString());

				ClickRow(lb, 9, "rcMergeButton");              // again: merged skipping the conflict, the original keeps its value
				Assert.Equal(1, TestEnv.CountInFile(m_sPath, "anna.lee@contoso.com"));
				Assert.Equal(1, TestEnv.CountInFile(m_sPath, "<Birthday>1990-02-03"));
				Assert.Equal(EFoundItemResult.Deleted, Group(Rows(lb)[9]).GetGroupResult());   // nothing else to take over
			});
		}

		[Fact]
		public void OriginalUncheckAndDismiss_ShowAtOnce()
		{
			TestEnv.SetLicensed();
			StartAndSearch();
			Review((f, lb) =>
			{
				ClickRow(lb, 1, "rcCheckbox");                 // John Smith's original unchecked: the next checked one is the original
				List<object> rows = Rows(lb);
				Assert.False((bool)Get(rows[1], "Checked"));
				Assert.Equal(Key("0C"), Item(rows[0]).Key);    // the header shows the new original
				Assert.True((bool)Get(rows[0], "IsMergeButtonEnabled"));

				AnswerMessageBox("Yes");
				ClickRow(lb, 7, "rcDismissButton");            // Peter Brown
				Assert.Equal(new[] { "John Smith", "Maria Garcia", "Anna Lee" }, Rows(lb).Where(IsHeader).Select(r => (string)Get(r, "DisplayTitle")));
				Assert.Equal("Merge All (7)", MergeAllText(f));
			});
			Assert.Equal(2, TestEnv.CountInFile(m_sPath, "<LastName>Brown</LastName>"));
		}

		[Theory]
		[InlineData("rcMergeButton")]
		[InlineData("rcDismissButton")]
		[InlineData("MergeAll")]
		public void Unlicensed_MergeOrDismissOffersTheFullVersion_AndChangesNothing(string sPart)
		{
			StartAndSearch();
			string sBefore = System.IO.File.ReadAllText(m_sPath);
			Review((f, lb) =>
			{
				bool bOffered = false;
				WhenOpen<FormFreeVersionWarning>(w => { bOffered = true; ((Button)w.CancelButton).PerformClick(); });
				if (sPart == "MergeAll") ((Button)f.GetWizardButton(EWizardButton.wbNext)).PerformClick();
				else ClickRow(lb, 0, sPart);
				Assert.True(bOffered);
				Assert.True(f.Visible);
				Assert.Equal(13, lb.Items.Count);
				Assert.Equal("Merge All (9)", MergeAllText(f));
			});
			Assert.Equal(sBefore, System.IO.File.ReadAllText(m_sPath));
			Assert.Equal(0, Wizard.fp.Stats.Merged + Wizard.fp.Stats.Deleted);
		}

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void Closing_ReturnsToResultsPage_WithItsNumbersUpdated(bool bWithList)
		{
			if (!bWithList) m_s.GetMessageFromID(ID.Substring(0, ID.Length - 2) + "1F").Delete();   // the list with repeated members
			TestEnv.SetLicensed();
			CtlWizard2PageDone done = StartAndSearch();
			Review((f, lb) =>
			{
				foreach (int i in new[] { 0, 2, 4, 6, 6 })     // every group, Anna Lee twice
					ClickRow(lb, i, "rcMergeButton");
			});
			Assert.Same(done, m_w.CurrentPage);
			Assert.False(m_w.GetWizardButton((EWizardButton)EWizard2Button.wbReviewAndMerge).Visible);
			if (bWithList)
			{   // the list's repeated members are left: the page offers to remove them, then counts the dialog's merges too
				Assert.Equal("Remove Duplicates", m_w.GetWizardButton(EWizardButton.wbNext).Text.Trim());
				((Button)m_w.GetWizardButton(EWizardButton.wbNext)).PerformClick();
				Assert.True(TestEnv.Pump(() => Stat(done, "DupsDeleted") == "5"));
			}
			Assert.Equal(bWithList ? "7" : "5", Stat(done, "DupsFound"));
			Assert.Equal("2", Stat(done, "DupsMerged"));       // Maria, Peter
			Assert.Equal(bWithList ? "5" : "3", Stat(done, "DupsDeleted"));
			Assert.True(Find<Label>(done, "lblStat_DupsMerged_count").Visible);
		}

		[Fact]
		public void MergeAll_Licensed_ClosesTheDialog_AndThePageProcessesEveryGroup()
		{
			TestEnv.SetLicensed();
			CtlWizard2PageDone done = StartAndSearch();
			Review((f, lb) =>
			{
				ClickRow(lb, 1, "rcCheckbox");                 // unchecked contacts are merged all the same
				((Button)f.GetWizardButton(EWizardButton.wbNext)).PerformClick();
				Assert.False(f.Visible);
				Assert.True(f.MergeAllScheduled);
			});
			Assert.True(TestEnv.Pump(() => Wizard.fp.Progress_nMode == EProgressMode.epmProcessing && m_w.CurrentPage is CtlWizard2PageDone));
			Assert.Equal(1, TestEnv.CountInFile(m_sPath, "<LastName>Smith</LastName>"));
			Assert.Equal("2", Stat(done, "DupsMerged"));
			Assert.Equal("4", Stat(done, "DupsDeleted"));
			Assert.Equal("1", Stat(done, "DupsConflicts"));    // Anna Lee, left for a later review
		}

		//*** rules

		[Theory]
		[InlineData(new[] { 1 }, "0C", true)]        // the original unchecked: the first checked one becomes the original
		[InlineData(new[] { 2 }, "0B", true)]        // a duplicate unchecked: the original stays
		[InlineData(new[] { 1, 2 }, "0D", false)]    // only one left checked: it is the original, nothing to merge
		[InlineData(new[] { 5 }, "0E", false)]       // in a group of two both go off together
		public void Checkbox_SwapsTheOriginal_SelectableCountStays(int[] arRows, string sOriginal, bool bMergeEnabled)
		{
			StartAndSearch();
			Review((f, lb) =>
			{
				foreach (int i in arRows) ClickRow(lb, i, "rcCheckbox");
				object header = Rows(lb)[arRows[0] < 4 ? 0 : 4];
				Assert.Equal(Key(sOriginal), Group(header).Original.Key);
				Assert.Equal(bMergeEnabled, (bool)Get(header, "IsMergeButtonEnabled"));
				Assert.Equal("Merge All (9)", MergeAllText(f));   // unchecked contacts stay selectable for Merge All
			});
			Assert.Equal(9, Wizard.fp.oFoundGroups.Selected4ProcessingCount(true));   // the page selects everything again
		}

		[Fact]
		public void Merge_AfterSwap_MergesIntoTheNewOriginal_LeavesTheUncheckedContact()
		{
			TestEnv.SetLicensed();
			StartAndSearch();
			Review((f, lb) =>
			{
				ClickRow(lb, 1, "rcCheckbox");
				ClickRow(lb, 0, "rcMergeButton");
				Assert.Equal(EFoundItemResult.Skipped, Wizard.fp.oFoundGroups[0].Duplicates.FindItem(ID.Substring(0, ID.Length - 2) + "0B", m_s.Stores.DefaultStore.EntryID).Result);
			});
			Assert.Equal(1, TestEnv.CountInFile(m_sPath, ID.Substring(0, ID.Length - 2) + "0B"));
			Assert.Equal(1, TestEnv.CountInFile(m_sPath, ID.Substring(0, ID.Length - 2) + "0C"));
			Assert.Equal(0, TestEnv.CountInFile(m_sPath, ID.Substring(0, ID.Length - 2) + "0D"));
		}

		[Fact]
		public void Dismiss_IsRememberedForTheNextSearch()
		{
			TestEnv.SetLicensed();
			StartAndSearch();
			Review((f, lb) => { AnswerMessageBox("Yes"); ClickRow(lb, 7, "rcDismissButton"); });
			((Button)m_w.GetWizardButton(EWizardButton.wbBackClassic)).PerformClick();
			Assert.True(TestEnv.Pump(() => m_w.CurrentPage is CtlWizard2PageWelcome));
			((Button)m_w.GetWizardButton(EWizardButton.wbNext)).PerformClick();
			Assert.True(TestEnv.Pump(() => m_w.CurrentPage is CtlWizard2PageDone));
			Assert.Equal("6", Stat((CtlWizard2PageDone)m_w.CurrentPage, "DupsFound"));
			Review((f, lb) => Assert.DoesNotContain("Peter Brown", Rows(lb).Where(IsHeader).Select(r => (string)Get(r, "DisplayTitle"))));
		}

		[Fact]
		public void ClickOnTitle_OpensTheContact_ItsChangesShowAfterwards()
		{
			StartAndSearch();
			Review((f, lb) =>
			{
				List<string> shown = null;
				WhenOpen<Form>(w =>
				{
					shown = w.Controls.OfType<ListView>().Single().Items.Cast<ListViewItem>().Select(it => it.SubItems[1].Text).ToList();
					RDOContactItem c = (RDOContactItem)Wizard.fp.RdoSession.GetMessageFromID(ID.Substring(0, ID.Length - 2) + "0F");
					c.JobTitle = "Chief Marketing Officer";    // edited while open
					c.Save();
					w.Close();
				}, w => w.GetType() == typeof(Form));        // the session's plain contact window
				ClickRow(lb, 6, "rcDisplayTitleMax");
				Assert.Contains("Marketing Director", shown);
				Assert.Contains(((CFoundItemProps4Contact)Item(Rows(lb)[6]).CachedProps).GetDisplayProps(20, 5, false), p => p.Value == "Chief Marketing Officer");
			});
		}

		[Fact]
		public void FirstClickOnALowerRow_Acts_TheListStays()
		{
			StartAndSearch();
			Review((f, lb) =>
			{
				bool bOpened = false;
				WhenOpen<Form>(w => { bOpened = true; w.Close(); }, w => w.GetType() == typeof(Form));
				ClickRow(lb, 3, "rcDisplayTitleMax", 0);		// the third John Smith, below two rows of his group
				Assert.True(bOpened);
				Assert.Equal(0, lb.TopIndex);
			});
		}
	}
}
