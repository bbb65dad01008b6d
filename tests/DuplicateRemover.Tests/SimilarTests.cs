using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Redemption;
using Xunit;
using static DuplicateRemover.Tests.TestEnv;

namespace DuplicateRemover.Tests
{
	/// <summary>
	/// Similar contacts searched after the junk step, shown group by group in FormMergeSimilars (list,
	/// preview, Merge, Skip, Skip all), the results page, and the host's "mergeselected" command.
	/// Sample Contacts, in search order: John Smith x3, Maria Garcia x2, Peter Brown x2 (duplicates, not removed
	/// here), Anna Schmidt / Schmidt Anna, Christopher / Cristopher Johnson, David Lee (Microsoft Corporation /
	/// Corp.), Anna Lee x2.
	/// </summary>
	public class SimilarTests : IDisposable
	{
		const string ID = "000000001E8B3D2E1F4A5C6B7D00000000000000000000";
		const BindingFlags NP = BindingFlags.NonPublic | BindingFlags.Instance;
		static readonly string[] s_arGroups = { "John Smith x3", "Maria Garcia x2", "Peter Brown x2", "Anna Schmidt, Schmidt Anna",
			"Christopher Johnson, Cristopher Johnson", "David Lee x2", "Anna Lee x2" };
		RDOSession m_s;
		string m_sPath;
		AddIn m_addIn;
		Exception m_ex;
		List<Timer> m_lstTimers = new List<Timer>();

		public SimilarTests() { m_s = TestEnv.OpenSample(out m_sPath); Wizard.fp = new Wizard.TFP(); }

		public void Dispose()
		{
			m_lstTimers.ForEach(t => t.Dispose());
			foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f is CtlWizardBase).ToList())
			{
				if (f is FormMergeSimilars) ((FormMergeSimilars)f).Close(); else f.Close();
				TestEnv.Pump(() => f.IsDisposed || !f.Visible, 3000);
			}
			if (m_addIn != null)
			{
				string sOptions = Globals.Options.Filename;
				m_addIn.OnDisconnection();
				Globals.Init(sOptions);
			}
			Wizard.fp = new Wizard.TFP();
			TestEnv.Init();
		}

		//*** helpers

		static string Hex(string s) { return ID.Substring(0, ID.Length - 2) + s; }

		/// <summary>Runs act on the first visible form that matches, once it opens (modal dialogs open inside a click).</summary>
		void When(Func<Form, bool> match, Action<Form> act)
		{
			TestEnv.When<Form>(m_lstTimers, act, match, (ex, f) => { if (m_ex == null) m_ex = ex; f.Close(); });
		}

		/// <summary>Answers the next message box with the button of this text.</summary>
		void Answer(string sButton)
		{
			When(f => f.GetType().Name == "MessageBoxForm", f => f.Controls.OfType<Button>().Single(b => b.Text.Replace("&", "") == sButton).PerformClick());
		}

		/// <summary>
		/// The wizard as the add-in starts it: search, Skip (duplicates stay), the junks page's Next (licensed: the
		/// marked junk is deleted; free: the offer is closed), then "Search Similar Contacts" on the results page.
		/// </summary>
		FormMergeSimilars StartToSimilars()
		{
			Assert.True(Wizard.RunWizardEx(m_s, EWizardMode.Normal, EWizard.FormWizard2, null, null, rdoDefaultFolders.olFolderContacts));
			CtlWizardBase w = null;
			Func<string> key = () => w.CurrentPage == null ? null : w.CurrentPage.Key;
			Assert.True(TestEnv.Pump(() => (w = Wizard.GetActiveWizardForm() as CtlWizardBase) != null && w.Visible && key() == "welcome"));
			Click(w, EWizardButton.wbNext);
			Assert.True(TestEnv.Pump(() => key() == "done"));
			Click(w, (EWizardButton)EWizard2Button.wbSkip);
			Assert.True(TestEnv.Pump(() => key() == "junks"));
			if (Globals.Lib.GetRest() != 0) When(f => f is FormFreeVersionWarning, f => f.Close());
			Click(w, EWizardButton.wbNext);
			Assert.True(TestEnv.Pump(() => key() == "done" && Wizard.fp.nMode == EWizardMode.JunkContacts));
			Click(w, EWizardButton.wbNext);
			FormMergeSimilars frm = null;
			Assert.True(TestEnv.Pump(() => (frm = Application.OpenForms.OfType<FormMergeSimilars>().FirstOrDefault(x => x.Visible)) != null));
			Assert.True(w.IsDisposed || !w.Visible, "the wizard stays open behind FormMergeSimilars");
			return frm;
		}

		/// <summary>The group shown: "Name xN" for equal names, else the names in list order.</summary>
		static string Group()
		{
			PreviewContactList lst = Wizard.fp.sc.oFoundSimilars;
			List<string> names = lst.Select(c => c.FirstName + " " + c.LastName).ToList();
			return names.Distinct().Count() == 1 ? names[0] + " x" + names.Count : string.Join(", ", names.ToArray());
		}

		static PreviewContact Preview(FormMergeSimilars frm) { return Find<CtlPreviewContact>(frm, "ctlPreview").PreviewContact; }

		/// <summary>A left click on the contact's row of the list: on its check box or on its "Set as target" link.</summary>
		static void ClickContact(FormMergeSimilars frm, int nContact, bool bLink)
		{
			CtlSimilarListBox lb = Find<CtlSimilarListBox>(frm, "lbContacts");
			int nRow = Enumerable.Range(0, lb.Items.Count).Single(i => (int)lb.Items[i].GetType().GetField("nContact").GetValue(lb.Items[i]) == nContact);
			System.Drawing.Rectangle rc = lb.GetItemRectangle(nRow);
			MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, bLink ? rc.Right - 14 : rc.Left + 12, rc.Top + rc.Height / 2, 0);
			typeof(Control).GetMethod("OnMouseDown", NP).Invoke(lb, new object[] { e });
			typeof(Control).GetMethod("OnMouseUp", NP).Invoke(lb, new object[] { e });
		}

		/// <summary>The contacts of the data file (a fresh logon), by last name.</summary>
		List<RDOContactItem> Stored(string sLastName)
		{
			RDOSession s = new RDOSession();
			s.LogonFromFile(m_sPath);
			List<RDOContactItem> lst = new List<RDOContactItem>();
			RDOItems items = s.GetDefaultFolder(rdoDefaultFolders.olFolderContacts).Items;
			for (RDOMail m = items.GetFirst(); m != null; m = items.GetNext())
				if (m is RDOContactItem && ((RDOContactItem)m).LastName == sLastName) lst.Add((RDOContactItem)m);
			return lst;
		}

		//*** the jobs

		[Fact]
		public void SearchAfterJunks_ShowsTheSimilarGroupsOneByOne_SkipGoesToTheNext()
		{
			FormMergeSimilars frm = StartToSimilars();
			int nErrors = TestEnv.CountInFile(Globals.Log.Filename, "ERROR");
			List<string> lstSeen = new List<string>();
			while (!frm.IsDisposed && frm.Visible)
			{
				lstSeen.Add(Group());
				Assert.Equal(0, Wizard.fp.sc.oFoundSimilars.SearchByIndex);
				Click(frm, EWizardButton.wbNext);	// "Skip this group"
				Assert.True(lstSeen.Count <= s_arGroups.Length, "more groups than expected: " + string.Join(" / ", lstSeen));
			}
			Assert.Equal(s_arGroups, lstSeen.ToArray());
			Assert.Equal(nErrors, TestEnv.CountInFile(Globals.Log.Filename, "ERROR"));	// the list box drew no row of a cleared group
			Assert.True(Wizard.fp.sc.bSkippedSimilars);
			CtlWizardBase w = null;
			Assert.True(TestEnv.Pump(() => (w = Wizard.GetActiveWizardForm() as CtlWizardBase) != null && w.Visible && w.CurrentPage != null && w.CurrentPage.Key == "done"));
			Assert.Equal(3, Stored("Smith").Count);	// skipping changes nothing
		}

		[Fact]
		public void Preview_ShowsTheMergedContact_AndFollowsChecksAndTarget()
		{
			FormMergeSimilars frm = StartToSimilars();
			Click(frm, EWizardButton.wbNext);
			Click(frm, EWizardButton.wbNext);
			Assert.Equal("Peter Brown x2", Group());	// 0: Sales Manager, phone; 1: Account Manager
			Assert.True(Find<CtlPreviewContact>(frm, "ctlPreview").Width > 300 && Find<CtlSimilarListBox>(frm, "lbContacts").Width > 300);	// laid out in their panes
			Assert.Equal(0, Wizard.fp.sc.oFoundSimilars.OriginalIndex);
			Assert.Equal("Sales Manager/Account Manager", Preview(frm).JobTitle);	// the target's title first
			Assert.Equal("+1 425 555 0199", Preview(frm).BusinessTelephoneNumber);

			ClickContact(frm, 1, true);		// "Set as target" on the other Peter Brown
			Assert.Equal(1, Wizard.fp.sc.oFoundSimilars.OriginalIndex);
			Assert.Equal("Account Manager/Sales Manager", Preview(frm).JobTitle);
			Assert.Equal("+1 425 555 0199", Preview(frm).BusinessTelephoneNumber);	// still merged in

			ClickContact(frm, 0, false);	// uncheck the searched-for contact
			Assert.False(Wizard.fp.sc.oFoundSimilars[0].Selected);
			Assert.True(string.IsNullOrEmpty(Preview(frm).BusinessTelephoneNumber));
			Assert.Equal("Account Manager", Preview(frm).JobTitle);
			Assert.False(Find<Button>(frm, "btnMerge").Enabled);	// one contact left to merge
		}

		[Fact]
		public void Merge_Licensed_LeavesOneContactWithTheMergedFields_AndShowsTheNextGroup()
		{
			TestEnv.SetLicensed();
			FormMergeSimilars frm = StartToSimilars();
			Click(frm, EWizardButton.wbNext);
			Click(frm, EWizardButton.wbNext);
			Click(frm, EWizardButton.wbNext);
			Click(frm, EWizardButton.wbNext);
			Assert.Equal("Christopher Johnson, Cristopher Johnson", Group());	// target: Christopher (phone), the other has the e-mail
			Find<Button>(frm, "btnMerge").PerformClick();
			Assert.Equal("David Lee x2", Group());
			List<RDOContactItem> lst = Stored("Johnson");
			Assert.Single(lst);
			Assert.Equal(Hex("14"), lst[0].EntryID);
			Assert.Equal("Christopher", lst[0].FirstName);
			Assert.Equal("+1 312 555 0142", lst[0].BusinessTelephoneNumber);
			Assert.Equal("chris.johnson@tailspin.com", lst[0].Email1Address);
		}

		[Fact]
		public void Merge_Free_OffersTheFullVersion_AndChangesNothing()
		{
			FormMergeSimilars frm = StartToSimilars();
			bool bOffered = false;
			When(f => f is FormFreeVersionWarning, f => { bOffered = true; f.Close(); });
			Find<Button>(frm, "btnMerge").PerformClick();
			Assert.True(bOffered);
			Assert.Null(m_ex);
			Assert.Equal("John Smith x3", Group());
			Assert.Equal(3, Stored("Smith").Count);
		}

		[Fact]
		public void SkipAll_AfterConfirming_ShowsResultsWithFoundMergedAndDeleted()
		{
			TestEnv.SetLicensed();
			FormMergeSimilars frm = StartToSimilars();
			Find<Button>(frm, "btnMerge").PerformClick();	// John Smith x3: nothing to take over, 2 deleted
			Click(frm, EWizardButton.wbNext);				// Maria Garcia skipped
			Find<Button>(frm, "btnMerge").PerformClick();	// Peter Brown: the gender taken over, 1 merged
			Assert.Equal("Anna Schmidt, Schmidt Anna", Group());

			Answer("No");
			Click(frm, EWizardButton.wbCancel);			// "Skip All", not confirmed
			Assert.True(frm.Visible && !frm.IsDisposed);
			Answer("Yes");
			Click(frm, EWizardButton.wbCancel);
			CtlWizardBase w = null;
			Assert.True(TestEnv.Pump(() => (w = Wizard.GetActiveWizardForm() as CtlWizardBase) != null && w.Visible && w.CurrentPage != null && w.CurrentPage.Key == "done"));
			Assert.Null(m_ex);
			Assert.Equal("5", Find<Label>(w, "lblStat_SimilarsFound_count").Text);	// 2 + 1 + 1 + 1 (Anna Schmidt)
			Assert.Equal("1", Find<Label>(w, "lblStat_SimilarsMerged_count").Text);
			Assert.Equal("2", Find<Label>(w, "lblStat_SimilarsDeleted_count").Text);
			Assert.Equal("3", Find<Label>(w, "lblStat2_Similars1_countProcessed").Text);
			Assert.Equal("5", Find<Label>(w, "lblStat2_Similars3_countFound").Text);
			Assert.Single(Stored("Smith"));
			Assert.Equal(2, Stored("Garcia").Count);
			Assert.Equal(rdoGender.olMale, Stored("Brown").Single().Gender);
		}

		[Fact]
		public void MergeSelected_Command_MergesTheSelectedContactsAsOneGroup()
		{
			TestEnv.SetLicensed();
			m_addIn = new AddIn();
			m_addIn.OnConnection(m_s, Globals.Options.Filename);
			TestEnv.SetLicensed();
			Assert.True(m_addIn.Exec("mergeselected", new[] { Hex("12"), Hex("13"), Hex("16") }));	// Anna Schmidt, Schmidt Anna, David Lee
			FormMergeSimilars frm = null;
			Assert.True(TestEnv.Pump(() => (frm = Application.OpenForms.OfType<FormMergeSimilars>().FirstOrDefault(x => x.Visible)) != null));
			Assert.Equal("Anna Schmidt, Schmidt Anna, David Lee", Group());
			Assert.Equal(0, Wizard.fp.sc.oFoundSimilars.OriginalIndex);	// the most filled
			Assert.False(Find<Button>(frm, "btnNext").Visible);			// one group: no Skip
			ClickContact(frm, 2, false);		// David Lee stays out
			Answer("OK");
			Find<Button>(frm, "btnMerge").PerformClick();
			Assert.True(TestEnv.Pump(() => frm.IsDisposed || !frm.Visible));
			Assert.Null(m_ex);
			Assert.Single(Stored("Schmidt"));
			Assert.Empty(Stored("Anna"));
			Assert.Equal(2, Stored("Lee").Count(c => c.FirstName == "David"));
		}

		//*** the similarity rules (Wizard.SC.Compare, as SearchNext applies them to two contacts)

		static PreviewContact Contact(string s)
		{
			string[] a = s.Split('|');
			return new PreviewContact("id", null) { FirstName = a[0], LastName = a[1], CompanyName = a[2], Email1Address = a[3], BusinessTelephoneNumber = a[4] };
		}

		/// <param name="x">first|last|company|e-mail|phone</param>
		/// <param name="sExpected">"" = not similar, else "strong:" or "weak:" (checked or not) and the fields</param>
		[Theory]
		[InlineData("John|Smith|||", "john | SMITH |||", "strong:FirstName,LastName")]
		[InlineData("Anna|Schmidt|||", "Schmidt|Anna|||", "strong:FirstName,LastName")]
		[InlineData("Anna|Schmidt|||", "Anna Schmidt||||", "strong:FirstName,LastName")]
		[InlineData("Christopher|Johnson|||", "Cristopher|Johnson|||", "strong:FirstName")]
		[InlineData("Peter|Brown|||", "Peter|Bron|||", "strong:LastName")]
		[InlineData("Peter|Brown|||", "Petra|Brawn|||", "")]
		[InlineData("Chris|Johnson|||", "Christopher|Johnson|||", "")]
		[InlineData("Anna|Lee||anna@x.com|", "|||ANNA@X.COM|", "strong:Email")]
		[InlineData("Anna|Lee||anna@x.com|", "Bob|Stone||anna@x.com|", "weak:Email")]
		[InlineData("Anna|Lee|||+1 (206) 555-0101", "||||206.555.0101", "strong:Phone")]
		[InlineData("||||555-01", "||||55501", "")]
		[InlineData("||Microsoft Corporation||", "||Microsoft Corp.||", "strong:CompanyName")]
		[InlineData("||Contoso, Ltd.||", "||Contosso||", "strong:CompanyName")]
		[InlineData("David|Lee|Contoso||", "Kevin|Walker|Contoso||", "")]
		public void SimilarityRules(string x, string y, string sExpected)
		{
			Wizard.SC.TReason r = Wizard.SC.Compare(Contact(x), Contact(y));
			Assert.Equal(sExpected, r == null ? "" : (r.bStrong ? "strong:" : "weak:") + string.Join(",", r.lstFields.ToArray()));
		}
	}
}
