/*
 * xUnit tests that drive the junk-contact part of the wizard through its real forms. They work on
 * a fresh sample copy and reach non-public members by reflection. Each test opens the wizard and
 * runs the search, and on the junks page it clicks a kind's link. The modal FormEditJunks then
 * runs inside that click, so the checks go in actions that TestEnv.When timers fire once the form
 * shows. A failure inside a dialog is stored in m_ex and the open dialogs are dismissed by Bail.
 * Rethrow raises it after the click returns. Dispose restores the option, the wizard state and the
 * environment.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Redemption;
using Xunit;
using static DuplicateRemover.Tests.TestEnv;

namespace DuplicateRemover.Tests
{
	/// <summary>Junk contacts found, reviewed by kind, edited and deleted through the wizard.</summary>
	public class JunkTests : IDisposable
	{
		/// <summary>
		/// Binding flags used to invoke protected or private instance members of WinForms controls.
		/// </summary>
		const BindingFlags NP = BindingFlags.NonPublic | BindingFlags.Instance;
		string m_sPath;
		CtlWizardBase m_w;
		bool m_bWarn = true;
		Exception m_ex;		// the first failure inside a dialog, rethrown by Rethrow()
		/// <summary>
		/// Kept so that Dispose can stop every timer a test created, including those Bail adds.
		/// </summary>
		System.Collections.Generic.List<Timer> m_lstTimers = new System.Collections.Generic.List<Timer>();

		/// <summary>
		/// The delete-warning option is saved here because tests change it and Dispose puts it
		/// back.
		/// </summary>
		public JunkTests() { TestEnv.Init(); m_bWarn = Globals.Options.ShowDeleteJunkWarning; }

		public void Dispose()
		{
			// Timers go first so that none clicks into forms that are being closed.
			m_lstTimers.ForEach(t => t.Dispose());
			foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f is FormEditJunks).ToList()) f.Close();
			Globals.Options.ShowDeleteJunkWarning = m_bWarn;
			// Closing is asynchronous for the wizard, so the test waits up to 5000 ms for it to be
			// disposed.
			if (m_w != null && !m_w.IsDisposed) { m_w.Close(); TestEnv.Pump(() => m_w.IsDisposed, 5000); }
			// Clears the found junks and counters left by this test before the next one.
			Wizard.fp = new Wizard.TFP();
			TestEnv.Init();
		}

		//*** helpers: the wizard as the add-in starts it, clicks, modal dialogs

		/// <summary>AddIn "wizard" on a fresh sample copy, Start clicked: on the results page after the search.</summary>
		void StartToResults()
		{
			RDOSession s = TestEnv.OpenSample(out m_sPath);
			Assert.True(Wizard.RunWizardEx(s, EWizardMode.Normal, EWizard.FormWizard2, null, null, rdoDefaultFolders.olFolderContacts));
			// Waits until the add-in's wizard is visible on its first page, and keeps it in m_w.
			Assert.True(TestEnv.Pump(() => (m_w = (CtlWizardBase)Wizard.GetActiveWizardForm()) != null && m_w.Visible && Key() == "welcome"));
			Click(EWizardButton.wbNext);
			// Next starts the search, and the results page has the key "done".
			Assert.True(TestEnv.Pump(() => Key() == "done"));
		}

		/// <summary>Results page, Skip: the junks page.</summary>
		void StartToJunks()
		{
			StartToResults();
			// The Skip button is listed in EWizard2Button, and the cast lets GetWizardButton take
			// it.
			Click((EWizardButton)EWizard2Button.wbSkip);
			Assert.True(TestEnv.Pump(() => Key() == "junks"));
		}

		string Key() { return m_w.CurrentPage == null ? null : m_w.CurrentPage.Key; }

		void Click(EWizardButton b) { ((Button)m_w.GetWizardButton(b)).PerformClick(); }

		/// <summary>Runs act once a form of type T is shown (modal dialogs open inside the caller's click).</summary>
		void When<T>(Action<T> act) where T : Form
		{
			// The error handler keeps only the first exception, so a later failure caused by the
			// first one does not hide it.
			TestEnv.When<T>(m_lstTimers, act, null, (ex, f) => { if (m_ex == null) m_ex = ex; Bail(); });
		}

		/// <summary>After a failure in a dialog: answers No/Cancel to (or closes) the open dialogs, one timer each
		/// (a timer does not tick again while its own tick waits in a nested dialog).</summary>
		void Bail()
		{
			// Each timer handles one dialog. It is stopped before it acts, because clicking No can
			// run a nested modal loop in which this tick would otherwise be waiting.
			Timer t = new Timer { Interval = 100 };
			t.Tick += (s, e) =>
			{
				Form f = Application.OpenForms.Cast<Form>().LastOrDefault(x => x.Visible && x.Modal);
				t.Stop();
				if (f == null) return;
				// Another timer is scheduled before this dialog is dismissed, so the next dialog
				// underneath is handled after it. The chain stops at the first tick that finds no
				// visible modal form.
				Bail();
				// The button is chosen by its No or Cancel result, or by the text "No". A dialog
				// without such a button is closed.
				Button b = TestEnv.Descendants(f).OfType<Button>().FirstOrDefault(x => x.DialogResult == DialogResult.No || x.Text == "No" || x.DialogResult == DialogResult.Cancel);
				if (b != null) b.PerformClick(); else f.Close();
			};
			t.Start();
			m_lstTimers.Add(t);
		}

		/// <summary>Clicks a kind's link on the junks page (null = "Review all"); act runs in FormEditJunks.</summary>
		void ReviewJunks(int? nKind, Action<FormEditJunks, CtlEditJunks> act)
		{
			bool bSeen = false;
			When<FormEditJunks>(f => { bSeen = true; act(f, Find<CtlEditJunks>(f, "lvJunks")); });
			LinkLabel lnk = Find<LinkLabel>(m_w.CurrentPage, nKind.HasValue ? "lnkType" + nKind : "lnkAll");
			// LinkLabel has no PerformClick, so OnLinkClicked is invoked instead. The edit
			// window's modal loop runs inside this call, and act runs there from a timer.
			typeof(LinkLabel).GetMethod("OnLinkClicked", NP).Invoke(lnk, new object[] { new LinkLabelLinkClickedEventArgs(lnk.Links[0]) });
			// Rethrow comes before the bSeen check, so a failure inside the dialog is reported
			// rather than hidden behind "not seen".
			Rethrow();
			// Fails when the link opened no edit window.
			Assert.True(bSeen);
		}

		void Rethrow()
		{
			if (m_ex != null) throw new Exception("in a dialog: " + m_ex.Message, m_ex);
		}

		static int Row(CtlEditJunks lv, string sFirst) { return lv.Items.Cast<ListViewItem>().First(i => i.Text == sFirst).Index; }

		/// <summary>
		/// Double-clicks the cell (the second press reaches the list's item area, which toggles the check
		/// there) and types the text, committed as the form does (EndEdit); null cancels as Escape does.
		/// </summary>
		static void EditCell(CtlEditJunks lv, int nRow, int nCol, string sText)
		{
			// The x position is the middle of column nCol. For widths 100, 80, 120 and 90 and nCol
			// 3, x is the row's left edge plus 300 plus 45. The y position is 3 pixels below the
			// top of the row.
			int x = lv.GetItemRect(nRow).Left + lv.Columns[nCol].Width / 2;
			for (int n = 0; n < nCol; n++) x += lv.Columns[n].Width;
			int y = lv.GetItemRect(nRow).Top + 3;
			lv.Items[nRow].Selected = true;
			// A private ListView field that holds the child control for the item area, which
			// receives the presses.
			Control items = (Control)typeof(ListView).GetField("item_control", NP).GetValue(lv);
			Cursor.Position = lv.PointToScreen(new System.Drawing.Point(x, y));	// the list reads the press's place from the pointer
			System.Drawing.Point pt = items.PointToClient(Cursor.Position);
			// Both presses carry a click count of 2, like the second half of a real double-click.
			foreach (string sMethod in new[] { "OnMouseDown", "OnMouseUp" })
				typeof(Control).GetMethod(sMethod, NP).Invoke(items, new object[] { new MouseEventArgs(MouseButtons.Left, 2, pt.X, pt.Y, 0) });
			typeof(ListView).GetMethod("OnMouseDoubleClick", NP).Invoke(lv, new object[] { new MouseEventArgs(MouseButtons.Left, 2, x, y, 0) });
			// Makes sure the double-click started an in-place editor before the test types.
			Assert.True(lv.IsEditing());
			// The editor is looked for as the one visible TextBox among the siblings of the list.
			TextBox edit = lv.Parent.Controls.OfType<TextBox>().Single(t => t.Visible);
			if (sText == null)
			{
				Message m = Message.Create(edit.Handle, 0x100, (IntPtr)(int)Keys.Escape, IntPtr.Zero);	// WM_KEYDOWN
				// Escape goes through ProcessCmdKey, which is the path a real key press takes for
				// the editor.
				typeof(Control).GetMethod("ProcessCmdKey", NP).Invoke(edit, new object[] { m, Keys.Escape });
				return;
			}
			edit.Text = sText;
			lv.EndEdit();
		}

		static void ClickIn(Form f, string sButton) { Find<Button>(f, sButton).PerformClick(); }

		/// <summary>A mouse click (Undo/Redo are not selectable, so PerformClick ignores them).</summary>
		static void MouseClick(Control c) { typeof(Control).GetMethod("OnClick", NP).Invoke(c, new object[] { EventArgs.Empty }); }

		/// <summary>
		/// A hidden label returns "(hidden)", so an assertion shows that the label was hidden
		/// instead of showing stale text.
		/// </summary>
		string DoneCount(string sStat)
		{
			Label lbl = Find<Label>(m_w.CurrentPage, "lblStat_Junks" + sStat + "_count");
			return lbl.Visible ? lbl.Text : "(hidden)";
		}

		//*** one test per job

		[Fact]
		public void ResultsPage_CountsTheSampleJunks()
		{
			StartToResults();
			// The sample profile holds five junk contacts.
			Assert.Equal(5, Wizard.fp.StatsJC_Found);
			Assert.Equal("5", DoneCount("Found"));
		}

		[Fact]
		public void JunksPage_ShowsThemByKind()
		{
			StartToJunks();
			// NameOnly, PhoneOnly, EmailOnly, OnlyOneOtherField, OtherPossibleJunk, EmptyJunk
			string[] ar = Enumerable.Range(0, 6).Select(i => Find<Label>(m_w.CurrentPage, "lblCount" + i).Text).ToArray();
			// Counts per kind in the order above. OtherPossibleJunk has none, so its link must be
			// disabled.
			Assert.Equal(new[] { "1", "1", "1", "1", "0", "1" }, ar);
			Assert.False(Find<LinkLabel>(m_w.CurrentPage, "lnkType4").Enabled);
		}

		[Fact]
		public void FormEditJunks_ListsThem_EditUndoRedo()
		{
			StartToJunks();
			ReviewJunks(null, (f, lv) =>
			{
				Assert.Equal(5, lv.Items.Count);
				// One group for each kind that has contacts, which is five here.
				Assert.Equal(5, lv.Groups.Count);
				// Every found junk starts checked, which means marked for deletion.
				Assert.True(lv.Items.Cast<ListViewItem>().All(i => i.Checked));
				int n = Row(lv, "Kevin");
				EditCell(lv, n, 3, "Acme Inc");
				Assert.Equal("Acme Inc", lv.Items[n].SubItems[3].Text);
				Assert.False(lv.Items[n].Checked);						// an edited contact is kept
				Button btnUndo = Find<Button>(f, "btnUndo"), btnRedo = Find<Button>(f, "btnRedo");
				Assert.True(btnUndo.Enabled);
				MouseClick(btnUndo);
				// Undo restores both the empty company and the check mark in one step.
				Assert.Equal("", lv.Items[n].SubItems[3].Text);
				Assert.True(lv.Items[n].Checked);
				Assert.True(btnRedo.Enabled);
				MouseClick(btnRedo);
				Assert.Equal("Acme Inc", lv.Items[n].SubItems[3].Text);
				Assert.False(lv.Items[n].Checked);
				MouseClick(btnUndo);
				// After edit, undo, redo and undo the list is back to what it loaded.
				Assert.False(lv.HasAnyChanges());
				ClickIn(f, "btnCancel");
			});
			// Cancel writes nothing to the profile.
			Assert.Equal(0, TestEnv.CountInFile(m_sPath, "Acme Inc"));
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void EditedJunk_IsSavedToTheProfile_OnlyWhenLicensed(bool bLicensed)
		{
			StartToJunks();
			if (bLicensed) TestEnv.SetLicensed();		// after OpenSample (its Init sets it unlicensed)
			bool bNote = false, bOffer = false;
			ReviewJunks(0, (f, lv) =>
			{
				EditCell(lv, Row(lv, "Kevin"), 3, "Acme Inc");
				// These handlers are registered inside the dialog, so that Next's message boxes
				// are answered. Licensed runs show FormMsgbox, and free runs offer the upgrade
				// instead.
				When<FormMsgbox>(m => { bNote = true; ClickIn(m, "btnOK"); });
				When<FormFreeVersionWarning>(m => { bOffer = true; ClickIn(m, "btnCancel"); });
				((Button)f.GetWizardButton(EWizardButton.wbNext)).PerformClick();
			});
			Assert.True(TestEnv.Pump(() => Application.OpenForms.OfType<FormEditJunks>().Count() == 0));
			Assert.Equal(bLicensed, bNote);
			Assert.Equal(!bLicensed, bOffer);
			// The company reaches the profile file only in the licensed run.
			Assert.Equal(bLicensed ? 1 : 0, TestEnv.CountInFile(m_sPath, "<CompanyName>Acme Inc</CompanyName>"));
			Assert.Equal(bLicensed ? 1 : 0, Wizard.fp.StatsJC_Edited);
			// Saved (licensed) or only unchecked (free version): Kevin is no longer marked for deletion.
			Assert.False(Wizard.fp.oFoundJunks.Items.Single(j => j.FirstName == "Kevin").Marked4Delete);
		}

		[Fact]
		public void MarkedJunks_AreDeleted_ResultsShowFoundEditedDeleted()
		{
			StartToJunks();
			TestEnv.SetLicensed();
			Globals.Options.ShowDeleteJunkWarning = true;
			ReviewJunks(null, (f, lv) =>
			{
				EditCell(lv, Row(lv, "Kevin"), 3, "Acme Inc");
				When<FormMsgbox>(m => ClickIn(m, "btnOK"));
				((Button)f.GetWizardButton(EWizardButton.wbNext)).PerformClick();
			});
			Assert.True(TestEnv.Pump(() => Application.OpenForms.OfType<FormEditJunks>().Count() == 0));
			// The edit window only saves edits. Nothing is deleted until the wizard's Next.
			Assert.Equal(1, TestEnv.CountInFile(m_sPath, "info@example.org"));
			bool bAsked = false;
			When<FormDeleteJunkWarning>(m => { bAsked = true; ClickIn(m, "btnYes"); });
			Click(EWizardButton.wbNext);
			Assert.True(TestEnv.Pump(() => Key() == "done"));
			Rethrow();
			Assert.False(bAsked);		// that warning is the edit window's, about one edited contact
			Assert.Equal(0, TestEnv.CountInFile(m_sPath, "info@example.org"));
			Assert.Equal(0, TestEnv.CountInFile(m_sPath, "+1 555 0100"));
			Assert.Equal(0, TestEnv.CountInFile(m_sPath, "www.example.net"));
			Assert.Equal(1, TestEnv.CountInFile(m_sPath, "<FirstName>Kevin</FirstName>"));
			// Five junks were found, Kevin was edited and kept, and the other four were deleted.
			Assert.Equal(new[] { "5", "1", "4" }, new[] { DoneCount("Found"), DoneCount("Edited"), DoneCount("Deleted") });
		}

		//*** rules the jobs rest on

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void CheckingAnEditedRow_AsksFirst_YesDropsTheEdits(bool bYes)
		{
			StartToJunks();
			bool bAsked = false;
			string sCompany = null;
			bool bChecked = false, bFocused = false;
			ReviewJunks(0, (f, lv) =>
			{
				int n = Row(lv, "Kevin");
				EditCell(lv, n, 3, "Acme Inc");
				When<FormDeleteJunkWarning>(m => { bAsked = true; ClickIn(m, bYes ? "btnYes" : "btnNo"); });
				// Checking an edited row marks it for deletion again, and this raises the warning.
				// Yes drops the edit (company "" and row checked). No keeps "Acme Inc" and leaves
				// the row unchecked.
				lv.Items[n].Checked = true;
				sCompany = lv.Items[n].SubItems[3].Text;
				bChecked = lv.Items[n].Checked;
				bFocused = lv.Focused;		// F2 and a click on the selected row edit again at once
				// Leftover changes are undone, so that Cancel closes without asking.
				if (lv.HasAnyChanges()) lv.Undo();
				ClickIn(f, "btnCancel");
			});
			Assert.True(bAsked);
			Assert.Equal(bYes ? "" : "Acme Inc", sCompany);
			Assert.Equal(bYes, bChecked);
			Assert.True(bFocused);
		}

		[Fact]
		public void EditedJunk_NotSaved_KeepsTheWindowOpen_NextSavesItAgain()
		{
			StartToJunks();
			TestEnv.SetLicensed();
			JunkContact jc = Wizard.fp.oFoundJunks.Items.Single(j => j.FirstName == "Kevin");
			string sEntryID = jc.EntryID;
			bool bChanges = false;
			ReviewJunks(0, (f, lv) =>
			{
				EditCell(lv, Row(lv, "Kevin"), 3, "Acme Inc");
				When<FormMsgbox>(m => ClickIn(m, "btnOK"));
				jc.EntryID = "00" + sEntryID;		// the contact can't be opened: its save fails
				((Button)f.GetWizardButton(EWizardButton.wbNext)).PerformClick();
				bChanges = lv.HasAnyChanges();		// still to save (Cancel asks)
				jc.EntryID = sEntryID;
				When<FormMsgbox>(m => ClickIn(m, "btnOK"));
				((Button)f.GetWizardButton(EWizardButton.wbNext)).PerformClick();
			});
			Assert.True(TestEnv.Pump(() => Application.OpenForms.OfType<FormEditJunks>().Count() == 0));
			Assert.True(bChanges);
			Assert.Equal(1, TestEnv.CountInFile(m_sPath, "<CompanyName>Acme Inc</CompanyName>"));		// the window stayed open for it
		}

		[Fact]
		public void DoubleClickEditCancelled_LeavesTheMark()
		{
			StartToJunks();
			bool[] ar = null;
			ReviewJunks(null, (f, lv) =>
			{
				int n = Row(lv, "Kevin");
				lv.Items[n].Checked = false;		// kept
				// A cancelled edit leaves the check states as they were and adds no undo step. So
				// after one Undo, the uncheck, nothing is left to undo, and the expected result is
				// false, true, false, false.
				EditCell(lv, n, 3, null);
				EditCell(lv, n + 1, 3, null);		// the next one stays marked
				ar = new[] { lv.Items[n].Checked, lv.Items[n + 1].Checked, lv.IsEditing(), true };
				lv.Undo();
				ar[3] = lv.HasAnyChanges();		// the one undo step was the uncheck
				ClickIn(f, "btnCancel");
			});
			Assert.Equal(new[] { false, true, false, false }, ar);
		}

		[Fact]
		public void EditingAName_FillsTheOtherFieldsFromTheContactBase()
		{
			StartToJunks();
			string[] ar = null;
			// Kind 5 is EmptyJunk, whose only row is 0.
			ReviewJunks(5, (f, lv) =>
			{
				// Typing a first name in column 0 fills the last name, e-mail and company from a
				// matching contact in the profile.
				EditCell(lv, 0, 0, "Laura");
				ar = lv.Items[0].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(x => x.Text).ToArray();
				lv.Undo();
				ClickIn(f, "btnCancel");
			});
			Assert.Equal(new[] { "Laura", "Chen", "laura.chen@fabrikam.com", "Fabrikam", "" }, ar);
		}

		[Fact]
		public void DeleteMarked_KeepsUnmarked_SkipsContactsAlreadyGone()
		{
			RDOSession s = TestEnv.OpenSample(out m_sPath);
			TestEnv.SetLicensed();
			// Runs the engine directly, without the wizard UI, on a fresh profile state.
			Wizard.fp = new Wizard.TFP { RdoSession = s, oFolder = s.GetDefaultFolder(rdoDefaultFolders.olFolderContacts) };
			Assert.True(Wizard.DR.Init(Globals.ProfileTemplates.CreateFolderProfile(Wizard.fp.oFolder)));
			Assert.True(Wizard.DR.Search(null));
			JunkContact[] ar = Wizard.fp.oFoundJunks.Items.ToArray();
			ar.Single(j => j.FirstName == "Kevin").Marked4Delete = false;
			JunkContact jcGone = ar.Single(j => j.JunkType == EJunkContactType.PhoneOnly);
			// The PhoneOnly contact is deleted behind the engine's back. DeleteMarked must skip it
			// and still mark it processed.
			s.GetMessageFromID(jcGone.EntryID, jcGone.StoreID).Delete();
			Assert.True(Wizard.JC.DeleteMarked(null));
			// Of the five found, Kevin is unmarked and the PhoneOnly contact is gone, so three are
			// deleted.
			Assert.Equal(3, Wizard.fp.StatsJC_Deleted);
			Assert.True(jcGone.Processed);
			Assert.Equal(1, TestEnv.CountInFile(m_sPath, "<FirstName>Kevin</FirstName>"));
			Assert.Equal(0, TestEnv.CountInFile(m_sPath, "info@example.org"));
			// Nothing stays marked after a successful delete.
			Assert.False(Wizard.fp.oFoundJunks.IsAnyMarked4Delete());
		}

		//*** the junk rules

		[Theory]
		[InlineData("", "EmptyJunk")]
		[InlineData("FirstName=  ", "EmptyJunk")]
		[InlineData("FirstName=Kevin;LastName=Walker", "NameOnly")]
		[InlineData("MobileTelephoneNumber=+1 555 0100;HomeFaxNumber=+1 555 0101", "PhoneOnly")]
		[InlineData("Email1Address=info@example.org;Email3Address=x@example.org", "EmailOnly")]
		[InlineData("BusinessHomePage=www.example.net", "OnlyOneOtherField")]
		[InlineData("Body=met once", "OnlyOneOtherField")]
		[InlineData("FirstName=Peter;LastName=Miller;CompanyName=Contoso", "OtherPossibleJunk")]
		[InlineData("CompanyName=Contoso;JobTitle=Buyer", "OtherPossibleJunk")]
		[InlineData("FirstName=Anna;Email1Address=anna@example.de", "NotJunk")]
		[InlineData("FirstName=Peter;CompanyName=Contoso;HomeAddress=1 Main St", "NotJunk")]
		[InlineData("FirstName=John;LastName=Smith;CompanyName=Contoso;Email1Address=j@contoso.com;BusinessTelephoneNumber=+1 206 555 0101", "NotJunk")]
		public void JunkRules(string sProps, string sExpected)
		{
			RDOSession s = TestEnv.OpenSample(out m_sPath);
			RDOContactItem c = (RDOContactItem)s.GetDefaultFolder(rdoDefaultFolders.olFolderContacts).Items.Add("IPM.Contact");
			// sProps is "Name=Value" pairs split on ';'. An empty string gives no pairs, which
			// leaves a blank contact.
			foreach (string sProp in sProps.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
				typeof(RDOContactItem).GetProperty(sProp.Split('=')[0]).SetValue(c, sProp.Split('=')[1]);
			// The expected kind is compared by the name of the enum value.
			Assert.Equal(sExpected, JunkContact.GetJunkType(c).ToString());
		}
	}
}
