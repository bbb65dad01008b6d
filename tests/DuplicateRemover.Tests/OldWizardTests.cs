/*
 * Tests the non-contact FormWizard from start to finish against a sample store that is loaded from
 * a file. Each test drives the wizard by clicking its buttons, or by timer ticks that act from
 * inside modal loops, and then checks the visible page, the statistics in Wizard.fp and the text
 * of the sample file. Wizard.fp, the options and the dismissed-groups registry key are shared
 * static state. So the constructor records or clears them, and Dispose closes every form, waits
 * for the run to end and restores them. The last theory calls Wizard.DR directly, as the progress
 * page does, to check the search keys and deletion for each item type.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using Redemption;
using Xunit;
using static DuplicateRemover.Tests.TestEnv;

namespace DuplicateRemover.Tests
{
	/// <summary>
	/// FormWizard, the wizard for folders without contacts. Sample Inbox: "Quarterly report" x2, "Team lunch on
	/// Friday" x3 = 2 groups / 3 duplicate mails; Calendar "Dentist" x2, Tasks "Submit expense report" x2, Notes
	/// "Call the bank" x2, Journal one item.
	/// </summary>
	public class OldWizardTests : IDisposable
	{
		/// <summary>
		/// m_sPath is the sample file behind m_s; asserts count text in it to see what was saved.
		/// </summary>
		RDOSession m_s;
		string m_sPath;
		AddIn m_addIn;
		/// <summary>
		/// Options that tests overwrite are recorded here so that Dispose can put them back.
		/// </summary>
		readonly EWizardsSwitching m_eSwitching;
		readonly EWizardModalMode m_eModal;
		/// <summary>
		/// Polls for forms that open modally; Dispose disposes it.
		/// </summary>
		Timer m_tmr;

		public OldWizardTests()
		{
			// OpenSample returns both the session and the path of the file it reads, so later
			// asserts can inspect that file.
			m_s = TestEnv.OpenSample(out m_sPath);
			m_eSwitching = Globals.Options.WizardsSwitching;
			m_eModal = Globals.Options.WizardModalMode;
			// A fresh TFP means no folder, mode or statistics carry over from an earlier test.
			Wizard.fp = new Wizard.TFP();
			// The false argument makes a missing key no error. Without this step, groups dismissed
			// in another test would be left out of this test's search.
			Registry.CurrentUser.DeleteSubKeyTree(CFoundGroup.REG_DISMISSED, false);
		}

		public void Dispose()
		{
			// The timer goes first so that its Tick cannot act on forms that are being closed.
			if (m_tmr != null) m_tmr.Dispose();
			// ToList copies the list first, because closing a form removes it from OpenForms
			// during enumeration; FormDummy is left open.
			foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => !(f is FormDummy)).ToList()) f.Close();
			// Waits up to 5000 ms until no wizard run and no wizard form remain.
			TestEnv.Pump(() => !Wizard.IsRunning && Wizard.GetActiveWizardForm() == null, 5000);
			if (m_addIn != null)
			{
				// The options file name is read before OnDisconnection and passed to Globals.Init
				// afterwards, so the globals are set up again from the same file.
				string sOptions = Globals.Options.Filename;
				m_addIn.OnDisconnection();
				Globals.Init(sOptions);
			}
			// The recorded options are restored only after Globals.Init, so the reload cannot
			// overwrite them.
			Globals.Options.WizardsSwitching = m_eSwitching;
			Globals.Options.WizardModalMode = m_eModal;
			Wizard.fp = new Wizard.TFP();
			Registry.CurrentUser.DeleteSubKeyTree(CFoundGroup.REG_DISMISSED, false);
			TestEnv.Init();
		}

		//*** helpers

		/// <summary>FormWizard on the Inbox, as the debug window starts it; waits for its welcome page.</summary>
		FormWizard StartOnInbox()
		{
			// The last argument makes the Inbox the folder to search; RunWizardEx returns true
			// when the run starts.
			Assert.True(Wizard.RunWizardEx(m_s, EWizardMode.Normal, EWizard.FormWizard, null, null, rdoDefaultFolders.olFolderInbox));
			return WaitWizard<CtlWizardPageWelcome>();
		}

		/// <summary>
		/// Pump polls until a visible FormWizard shows page T; the assignment inside the lambda
		/// keeps that form to return, and a timeout fails with the page name.
		/// </summary>
		static FormWizard WaitWizard<T>() where T : CtlWizardPageBase
		{
			FormWizard w = null;
			Assert.True(TestEnv.Pump(() => (w = Application.OpenForms.OfType<FormWizard>().FirstOrDefault(f => f.Visible && f.CurrentPage is T)) != null),
				typeof(T).Name + " not reached");
			return w;
		}


		/// <summary>Welcome -> Next -> finish (the search).</summary>
		static FormWizard Search(FormWizard w)
		{
			// Next on the welcome page runs the search, which ends on the finish page.
			Click(w, EWizardButton.wbNext);
			return WaitWizard<CtlWizardPageFinish>();
		}

		/// <summary>
		/// Counts the exact Subject element in the sample file, so a subject present three times
		/// gives 3 until something is removed.
		/// </summary>
		int Subjects(string sSubject) { return TestEnv.CountInFile(m_sPath, "<Subject>" + sSubject + "</Subject>"); }

		//*** jobs

		[Theory]
		[InlineData((int)EWizardsSwitching.OnPickFolder)]
		[InlineData((int)EWizardsSwitching.OnNext)]
		public void MainWizard_InboxPicked_SwitchesToFormWizardOnInbox(int nSwitching)
		{
			// Theory data holds the enum as an int; it is cast back here.
			EWizardsSwitching eSwitching = (EWizardsSwitching)nSwitching;
			Globals.Options.WizardsSwitching = eSwitching;
			// Starts as the host does: the AddIn is connected to the sample session, and its
			// "wizard" command opens the contacts wizard FormWizard2.
			m_addIn = new AddIn();
			m_addIn.OnConnection(m_s, Globals.Options.Filename);
			Assert.True(m_addIn.Exec("wizard", new string[0]));
			FormWizard2 w2 = null;
			Assert.True(TestEnv.Pump(() => (w2 = Wizard.GetActiveWizardForm() as FormWizard2) != null && w2.Visible && w2.CurrentPage is CtlWizard2PageWelcome));
			// The folder picker is modal, so the invoke below returns only after it closes. This
			// timer ticks inside that modal loop, selects Inbox, presses the accept button and
			// stops itself, so it acts once.
			m_tmr = new Timer { Interval = 50 };
			m_tmr.Tick += (s, e) =>
			{
				PickFolder4Team.FormPickFolder f = Application.OpenForms.OfType<PickFolder4Team.FormPickFolder>().FirstOrDefault(x => x.Visible);
				if (f == null) return;
				m_tmr.Stop();
				TreeView tv = f.Controls.OfType<TreeView>().Single();
				tv.SelectedNode = TestEnv.FindNode(tv.Nodes, "Inbox");
				((Button)f.AcceptButton).PerformClick();
			};
			m_tmr.Start();
			LinkLabel lnk = Find<LinkLabel>(w2.CurrentPage, "lnkSetFolder");
			// OnLinkClicked is protected, so reflection raises it with the first link, as a user
			// click would.
			typeof(LinkLabel).GetMethod("OnLinkClicked", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
				.Invoke(lnk, new object[] { new LinkLabelLinkClickedEventArgs(lnk.Links[0]) });

			FormWizard w;
			// With OnPickFolder, picking a non-contact folder switches at once to FormWizard's
			// welcome page. With OnNext, the main wizard stays until Next, and the search then
			// finishes in FormWizard with 3 duplicates.
			if (eSwitching == EWizardsSwitching.OnPickFolder)
			{
				w = WaitWizard<CtlWizardPageWelcome>();
				Assert.Equal("Personal Folders\\Inbox", Find<CtlFolder>(w.CurrentPage, "ctlFolder").FolderPath);
			}
			else
			{
				Assert.True(w2.Visible && w2.CurrentPage is CtlWizard2PageWelcome);   // stays until Next
				Click(w2, EWizardButton.wbNext);
				w = WaitWizard<CtlWizardPageFinish>();
				Assert.Equal("3", Stat(w.CurrentPage, "DupsFound"));
			}
			// In both modes the main wizard is gone and the run goes on in FormWizard on the
			// Inbox.
			Assert.True(w2.IsDisposed || !w2.Visible);
			Assert.Equal(EWizard.FormWizard, Wizard.fp.eWizard);
			Assert.Equal("Inbox", Wizard.fp.oFolder.Name);
			Assert.True(Wizard.IsRunning);
		}

		[Fact]
		public void Next_SearchesInbox_FinishShowsDuplicateMails()
		{
			FormWizard w = Search(StartOnInbox());
			// 3 duplicates in 2 groups: one extra mail in the group of two and two extra in the
			// group of three.
			Assert.Equal("3", Stat(w.CurrentPage, "DupsFound"));
			Assert.Equal(2, Wizard.fp.Stats.Originals);
			Assert.Contains("Search Results", w.Text);
			Assert.Equal("Personal Folders\\Inbox", Find<CtlFolder>(w.CurrentPage, "ctlFolder").FolderPath);
			Assert.Equal(3, Subjects("Team lunch on Friday"));    // a search changes nothing
		}

		[Fact]
		public void FinishBanner_TagsTheBuyLinkAsNonContactWizard()
		{
			FormWizard w = Search(StartOnInbox());
			PictureBox pic = Find<PictureBox>(w.CurrentPage, "picBanner");
			// OnClick is protected, so reflection invokes it; Globals.LastShellExecute then holds
			// the link that was opened.
			typeof(Control).GetMethod("OnClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
				.Invoke(pic, new object[] { EventArgs.Empty });
			Assert.Contains("utm_source=noncontactwizard&", Globals.LastShellExecute);
			Assert.EndsWith("utm_medium=noncontactwizard_button", Globals.LastShellExecute);
		}

		[Fact]
		public void Licensed_Remove_LeavesOneMailOfEachGroup()
		{
			// With a license, Next on the finish page removes items instead of showing the free
			// version page.
			TestEnv.SetLicensed();
			FormWizard w = Search(StartOnInbox());
			Click(w, EWizardButton.wbNext);
			// Processing is over once the mode is epmProcessing and the finish page is shown
			// again.
			Assert.True(TestEnv.Pump(() => Wizard.fp.Progress_nMode == EProgressMode.epmProcessing && w.CurrentPage is CtlWizardPageFinish));
			Assert.Equal(1, Subjects("Quarterly report"));
			Assert.Equal(1, Subjects("Team lunch on Friday"));
			// The file's entry IDs show which item survived: the ID ending in 05 remains and the
			// one ending in 07 is gone.
			Assert.Equal(1, TestEnv.CountInFile(m_sPath, "000000001E8B3D2E1F4A5C6B7D00000000000000000005"));   // the first of the group stays
			Assert.Equal(0, TestEnv.CountInFile(m_sPath, "000000001E8B3D2E1F4A5C6B7D00000000000000000007"));
			// A mail without duplicates is left untouched.
			Assert.Equal(1, Subjects("Project kickoff"));
			// 3 deleted = 1 + 2 extra mails; Merged stays 0 because mails are deleted, not merged.
			Assert.Equal("3", Stat(w.CurrentPage, "DupsDeleted"));
			Assert.Equal(0, Wizard.fp.Stats.Merged);
		}

		[Fact]
		public void Unlicensed_Remove_ShowsFreeVersionPage_SkipReturnsToWelcomeOnInbox()
		{
			FormWizard w = Search(StartOnInbox());
			Click(w, EWizardButton.wbNext);
			w = WaitWizard<CtlWizard2PageFreeVersionProcess>();
			// The label starts with the number of duplicates found, and nothing is removed.
			Assert.StartsWith("3 duplicates", Find<Label>(w.CurrentPage, "lblText").Text);
			Assert.Equal(3, Subjects("Team lunch on Friday"));
			Click(w, EWizardButton.wbNext);                      // Skip: nothing else to do in a mail folder
			w = WaitWizard<CtlWizardPageWelcome>();
			Assert.Equal("Personal Folders\\Inbox", Find<CtlFolder>(w.CurrentPage, "ctlFolder").FolderPath);
			// Skip zeroes the statistics and goes back to the welcome page on the same folder.
			Assert.Equal(0, Wizard.fp.Stats.Duplicates);
			Assert.Equal(3, Subjects("Team lunch on Friday"));
		}

		[Fact]
		public void ContactsFolder_SkipAfterSearch_LeadsToTheJunkStep()
		{
			// A contacts folder in FormWizard finds 7. After Skip it goes on to the junk step in
			// JunkContacts mode, unlike a mail folder.
			Assert.True(Wizard.RunWizardEx(m_s, EWizardMode.Normal, EWizard.FormWizard, null, null, rdoDefaultFolders.olFolderContacts));
			FormWizard w = Search(WaitWizard<CtlWizardPageWelcome>());
			Assert.Equal("7", Stat(w.CurrentPage, "DupsFound"));
			Click(w, EWizardButton.wbNext);
			Click(WaitWizard<CtlWizard2PageFreeVersionProcess>(), EWizardButton.wbNext);   // Skip
			WaitWizard<CtlWizardPageJunks>();
			Assert.Equal(EWizardMode.JunkContacts, Wizard.fp.nMode);
		}

		/// <summary>welcome -> Next -> finish in each modal mode; only ModalExceptFinish changes windows, the run goes on.</summary>
		[Theory]
		[InlineData((int)EWizardModalMode.wmmModal)]
		[InlineData((int)EWizardModalMode.wmmModeless)]
		[InlineData((int)EWizardModalMode.wmmModalExceptFinish)]
		public void ModalModes_HandOverToFinish_KeepsTheRun(int nMode)
		{
			EWizardModalMode eMode = (EWizardModalMode)nMode;
			Globals.Options.WizardModalMode = eMode;
			FormWizard wWelcome = null, wFinish = null;
			bool bModalWelcome = false, bModalFinish = false, bRunning = false;
			int nDuplicates = -1;
			// a modal window runs its own loop: the timer drives it from inside
			m_tmr = new Timer { Interval = 50 };
			m_tmr.Tick += (s, e) =>
			{
				// Only a visible form that is not disposed counts, since a closed welcome window
				// may still be listed.
				FormWizard f = Application.OpenForms.OfType<FormWizard>().FirstOrDefault(x => x.Visible && !x.IsDisposed);
				if (f == null) return;
				// The welcome page is recorded once, and Next is clicked only then.
				if (wWelcome == null && f.CurrentPage is CtlWizardPageWelcome)
				{
					wWelcome = f;
					bModalWelcome = f.Modal;
					Click(f, EWizardButton.wbNext);
				}
				else if (wWelcome != null && f.CurrentPage is CtlWizardPageFinish)
				{
					m_tmr.Stop();
					wFinish = f;
					bModalFinish = f.Modal;
					bRunning = Wizard.IsRunning;
					nDuplicates = Wizard.fp.Stats.Duplicates;
					f.Close();
				}
			};
			m_tmr.Start();
			// In the modal modes RunWizardEx blocks inside the form's loop until the timer closes
			// the finish page; modeless, it returns at once and the Pump below waits.
			Assert.True(Wizard.RunWizardEx(m_s, EWizardMode.Normal, EWizard.FormWizard, null, null, rdoDefaultFolders.olFolderInbox));
			Assert.True(TestEnv.Pump(() => wFinish != null && !Wizard.IsRunning));
			// The welcome page is modal unless the mode is modeless, and the finish page is modal
			// only in wmmModal. Only wmmModalExceptFinish shows the finish page in a new window.
			Assert.Equal(eMode != EWizardModalMode.wmmModeless, bModalWelcome);
			Assert.Equal(eMode == EWizardModalMode.wmmModal, bModalFinish);
			Assert.Equal(eMode == EWizardModalMode.wmmModalExceptFinish, wWelcome != wFinish);
			Assert.True(bRunning);
			Assert.Equal(3, nDuplicates);
		}

		[Fact]
		public void DebugWindow_FormWizardEntry_StartsItOnInbox()
		{
			// The debug window's combo entry and Show button start FormWizard on the Inbox, as
			// StartOnInbox does.
			FormDebug frm = new FormDebug(m_s);
			frm.Show();
			ComboBox cbo = Find<ComboBox>(frm, "cboForm");
			cbo.SelectedIndex = cbo.FindStringExact("FormWizard");
			Find<Button>(frm, "btnShowForm").PerformClick();
			FormWizard w = WaitWizard<CtlWizardPageWelcome>();
			Assert.Equal("Personal Folders\\Inbox", Find<CtlFolder>(w.CurrentPage, "ctlFolder").FolderPath);
			Assert.Equal("3", Stat(Search(w).CurrentPage, "DupsFound"));
		}

		//*** rules: each item type is searched on its own keys; items other than contacts are deleted, the first kept

		[Theory]
		[InlineData(rdoDefaultFolders.olFolderCalendar, "Dentist", "25", "26", null, null, 1)]
		[InlineData(rdoDefaultFolders.olFolderTasks, "Submit expense report", "29", "2A", null, null, 1)]
		[InlineData(rdoDefaultFolders.olFolderNotes, "Call the bank", "2D", "2E", null, null, 1)]
		[InlineData(rdoDefaultFolders.olFolderJournal, "Call with Peter Brown", "31", null, null, null, 0)]
		[InlineData(rdoDefaultFolders.olFolderCalendar, "Dentist", "25", null, "<Location>Dr. Adams</Location>", "<Location>Dr. Baker</Location>", 0)]   // the location is compared
		[InlineData(rdoDefaultFolders.olFolderTasks, "Submit expense report", "29", null, "<DueDate>2024-04-15T00:00:00</DueDate>", "<DueDate>2024-04-16T00:00:00</DueDate>", 0)]
		[InlineData(rdoDefaultFolders.olFolderNotes, "Call the bank", "2D", "2E", "<Body>Call the bank about the card</Body>", "<Body>  CALL the bank   about the card </Body>", 1)]   // case and spaces do not count
		public void Engine_SearchesAndDeletesEachType(rdoDefaultFolders eFolder, string sSubject, string sKept, string sDeleted, string sFind, string sReplace, int nDuplicates)
		{
			// When a row gives sFind, its last occurrence in the file is replaced by sReplace.
			// CRLF is turned into LF first so that the search text matches. A new session then
			// logs on from the edited file so the change takes effect; for example, two different
			// locations give 0 calendar duplicates.
			if (sFind != null)
			{
				string sXml = File.ReadAllText(m_sPath).Replace("\r\n", "\n");
				int i = sXml.LastIndexOf(sFind, StringComparison.Ordinal);
				Assert.True(i >= 0, sFind);
				File.WriteAllText(m_sPath, sXml.Substring(0, i) + sReplace + sXml.Substring(i + sFind.Length));
				m_s = new RDOSession();
				m_s.LogonFromFile(m_sPath);
			}
			TestEnv.SetLicensed();
			Wizard.fp.RdoSession = m_s;
			Wizard.fp.oFolder = m_s.GetDefaultFolder(eFolder);
			int nBefore = Subjects(sSubject);
			// Init with a profile built for the folder, then Search and Process with null
			// progress, run without any wizard page; PostProcessStats fills in Deleted.
			Assert.True(Wizard.DR.Init(Globals.ProfileTemplates.CreateFolderProfile(Wizard.fp.oFolder)));
			Assert.True(Wizard.DR.Search(null));
			Assert.Equal(nDuplicates, Wizard.fp.Stats.Duplicates);
			Wizard.DR.Process(null);
			Wizard.Tools.PostProcessStats();
			Assert.Equal(nDuplicates, Wizard.fp.Stats.Deleted);
			Assert.Equal(0, Wizard.fp.Stats.Merged);
			// The kept ID stays exactly once and the deleted ID is gone, so two Dentist entries
			// become one.
			Assert.Equal(1, TestEnv.CountInFile(m_sPath, "000000001E8B3D2E1F4A5C6B7D000000000000000000" + sKept));
			if (sDeleted != null)
				Assert.Equal(0, TestEnv.CountInFile(m_sPath, "000000001E8B3D2E1F4A5C6B7D000000000000000000" + sDeleted));
			Assert.Equal(nBefore - nDuplicates, Subjects(sSubject));
		}
	}
}
