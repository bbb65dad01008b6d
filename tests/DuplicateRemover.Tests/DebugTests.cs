/*
 * Drives the debug window through WinForms against a sample store that TestEnv opens, and checks
 * its form list, options, contact bases and language. Each test builds the window with Open and
 * finds controls by name. Where the window opens dialogs, a timer-driven closer answers them and
 * records each one's type and caption in m_lstSeen. The constructor keeps a copy of the options
 * file, and Dispose closes leftover forms, deletes the profile's saved contact base and restarts
 * Globals over that copy, so each test starts from the same settings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Redemption;
using Xunit;

namespace DuplicateRemover.Tests
{
	/// <summary>The debug window (add-in command "debug") and its form list, options, contact bases, language.</summary>
	public class DebugTests : IDisposable
	{
		readonly RDOSession m_s;
		/// <summary>
		/// m_sOptionsSaved holds the options file's text as it stood before the test; Dispose
		/// writes it back.
		/// </summary>
		readonly string m_sPath, m_sOptions, m_sOptionsSaved;
		FormDebug m_frm;
		Timer m_tmr;
		readonly List<string> m_lstSeen = new List<string>();	// "Type|Caption" of each dialog the closer answered

		public DebugTests()
		{
			TestEnv.Init();
			m_sOptions = Globals.Options.Filename;
			// Saving first makes the file match the options in memory, so the copy read next is
			// exactly what Dispose restores.
			Globals.Options.Save();
			m_sOptionsSaved = File.ReadAllText(m_sOptions);
			m_s = TestEnv.OpenSample(out m_sPath);
		}

		public void Dispose()
		{
			if (m_tmr != null) m_tmr.Dispose();
			// ToList takes a snapshot because closing a form removes it from Application.OpenForms
			// during the loop; FormDummy instances stay open.
			foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => !(f is FormDummy)).ToList()) f.Close();
			// Waits up to 5000 ms for any wizard to stop before the wizard state is reset.
			TestEnv.Pump(() => !Wizard.IsRunning, 5000);
			Wizard.fp = new Wizard.TFP();
			ContactBases bases = Globals.Sessions.GetBases(m_s.ProfileName, false);
			// Deleting the saved base keeps a sync saved by one test from being loaded by the
			// next.
			if (bases != null && File.Exists(bases.Filename)) File.Delete(bases.Filename);
			// back to the settings, language and log levels before the test: a new start over the saved file
			Globals.Done();
			File.WriteAllText(m_sOptions, m_sOptionsSaved);
			Globals.Init(m_sOptions);
		}

		//*** helpers: the window as the "debug" command shows it, its controls, a closer for the dialogs it opens

		void Open()
		{
			m_frm = new FormDebug(m_s);
			m_frm.Show();
			// The Pump result is asserted, so a window that never becomes visible fails here
			// rather than in a later lookup.
			Assert.True(TestEnv.Pump(() => m_frm.Visible));
		}

		/// <summary>
		/// Find with true also searches nested containers; Single throws if the name is missing or
		/// found twice, so a renamed control fails loudly.
		/// </summary>
		T Ctl<T>(string sName) where T : Control { return (T)m_frm.Controls.Find(sName, true).Single(); }
		void Click(string sName) { Ctl<Button>(sName).PerformClick(); }
		void Select(string sCombo, string sItem)
		{
			ComboBox cbo = Ctl<ComboBox>(sCombo);
			// FindStringExact gives -1 when no item matches, and the assertion message then names
			// the missing item.
			int i = cbo.FindStringExact(sItem);
			Assert.True(i >= 0, sItem);
			// Setting SelectedIndex raises the combo's change event, so the window reacts as it
			// would to a user's choice.
			cbo.SelectedIndex = i;
		}
		string Contacts() { return Ctl<Label>("lblContactCount").Text; }

		/// <summary>
		/// Answers each dialog that opens over the debug window (No/Cancel, else Yes/OK; wizards closed) and records it.
		/// The answer runs after the tick: Mono does not raise a timer's Tick again while its handler runs.
		/// </summary>
		void StartCloser()
		{
			Dictionary<Form, DateTime> mapAnswered = new Dictionary<Form, DateTime>();
			m_tmr = new Timer { Interval = 50 };
			m_tmr.Tick += (s, e) =>
			{
				// LastOrDefault picks the most recently opened visible form other than the debug
				// window.
				Form f = Application.OpenForms.Cast<Form>().LastOrDefault(x => x.Visible && x != m_frm && !(x is FormDummy));
				DateTime t;
				// A form answered less than 500 ms ago is skipped, so a dialog still closing after
				// its click is not clicked twice; if it is still open after that, it is answered
				// again.
				if (f == null || (mapAnswered.TryGetValue(f, out t) && DateTime.Now < t.AddMilliseconds(500))) return;
				mapAnswered[f] = DateTime.Now;
				string sSeen = f.GetType().Name + "|" + f.Text;
				// Only consecutive repeats are dropped, so a dialog answered twice is recorded
				// once.
				if (m_lstSeen.LastOrDefault() != sSeen) m_lstSeen.Add(sSeen);
				List<Button> btns = TestEnv.Descendants(f).OfType<Button>().Where(b => b.Visible && b.Enabled).ToList();
				// Wizards get no button and are closed. Other forms get No or Cancel by name
				// first, then Yes, OK or btnOK; a Yes/No box is answered No. With no match, the
				// form is closed.
				Button btn = f is CtlWizardBase ? null : btns.FirstOrDefault(b => b.Name == "btnNo" || b.Name == "btnCancel")
					?? btns.FirstOrDefault(b => b.Text == "Yes" || b.Text == "OK" || b.Name == "btnOK");
				// BeginInvoke queues the answer so the tick handler returns before a click that
				// may start another modal loop.
				f.BeginInvoke(new MethodInvoker(() => { if (btn != null) btn.PerformClick(); else f.Close(); }));
			};
			m_tmr.Start();
		}

		bool NoDialogs() { return !Application.OpenForms.Cast<Form>().Any(x => x.Visible && x != m_frm && !(x is FormDummy)); }

		//*** jobs

		[Theory]
		[InlineData("FormWizard", "FormWizard|")]
		[InlineData("FormWizard2", "FormWizard2|")]
		[InlineData("FormFreeVersionWarning", "FormFreeVersionWarning|")]
		[InlineData("Lib4Team.ShowLimits(LID_FREE_LIMITS)", "MessageBoxForm|")]
		[InlineData("FormMergeWarning", "FormMergeWarning|")]
		[InlineData("FormContactBase", "FormContactBase|")]
		[InlineData("FormEditJunks (Editable, Wizard1)", "FormEditJunks|")]
		[InlineData("FormEditJunks (ReadOnly, Wizard1)", "FormEditJunks|")]
		[InlineData("FormEditJunks (Editable, Wizard2)", "FormEditJunks|")]
		[InlineData("FormEditJunks (ReadOnly, Wizard2)", "FormEditJunks|")]
		[InlineData("FormMergeSimilars (Wizard1)", "FormMergeSimilars|")]
		[InlineData("FormMergeSimilars (Wizard2)", "FormMergeSimilars|")]
		[InlineData("FormMergeContacts", "MessageBoxForm|Show FormMergeContacts")]
		[InlineData("FormCustomProgress(SearchSimilars)", "FormCustomProgress|")]
		[InlineData("FormCustomProgress(MergeSimilars)", "FormCustomProgress|")]
		[InlineData("FormCustomProgress(SaveDirtyJunks)", "FormCustomProgress|")]
		[InlineData("FormMsgbox(SkippedSimilarsQuestion)", "FormMsgbox|")]
		[InlineData("FormMsgbox(SkippedEmptiesQuestion)", "FormMsgbox|")]
		[InlineData("FormMsgbox(EditedJunksNote)", "FormMsgbox|")]
		[InlineData("FormMsgbox(SuggestedStageQuestion)", "FormMsgbox|")]
		[InlineData("FormPickFolder", "FormPickFolder|")]
		[InlineData("Lib4Team.About", "MessageBoxForm|About")]
		[InlineData("FormDeleteJunkWarning", "FormDeleteJunkWarning|")]
		public void FormList_ShowForm_OpensTheEntrysForm(string sEntry, string sExpected)
		{
			Open();
			StartCloser();
			Select("cboForm", sEntry);
			Click("btnShowForm");
			// Waits until something was recorded and every dialog has closed, since one answered
			// dialog can open another.
			Assert.True(TestEnv.Pump(() => m_lstSeen.Count > 0 && NoDialogs()));
			// Only the first recorded dialog is checked; for most entries the expected text is
			// just "Type|", so any caption passes.
			Assert.StartsWith(sExpected, m_lstSeen[0]);
		}

		[Fact]
		public void Options_SetInWindow_InForceAfterCloseAndInNextStart()
		{
			Open();
			StartCloser();		// answers the form dump's notice
			Ctl<CheckBox>("chkDebugButton").Checked = true;
			Ctl<CheckBox>("chkPostEvents2GoogleAnalytics").Checked = true;
			Select("cboLogLevel", "Full");
			Select("cboCLExtraLogLevel", "2");
			Select("cboWizardModalMode", "Modal");
			Select("cboWizardsSwitching", "OnNext");
			Ctl<CheckBox>("chkLangDebugTexts").Checked = true;
			Select("cboDumpForm", "only texts");
			Select("cboForm", "FormPickFolder");
			Ctl<TextBox>("txtFetchMaxSeconds").Text = "45";
			// Closing the window is what moves its controls into the options checked below.
			m_frm.Close();

			Action<string> inForce = sMark =>
			{
				COptions o = Globals.Options;
				Assert.True(o.DebugButton && o.PostEvents2GoogleAnalytics);
				Assert.Equal(EWizardModalMode.wmmModal, o.WizardModalMode);
				Assert.Equal(EWizardsSwitching.OnNext, o.WizardsSwitching);
				Assert.Equal("FormPickFolder", o.DebugFromName);
				Assert.Equal(45, o.Fetch_MaxSeconds);
				Assert.True(Globals.Lang.DebugTexts);
				Assert.Equal(CLang.EDumpForm.dumpTexts, Globals.Lang.DumpFormMode);
				Globals.Log.Info3("DebugTests", sMark);		// written only at log level Full
				// The Guid makes the mark unique, so a count of exactly one shows this very call
				// was written.
				Assert.Equal(1, TestEnv.CountInFile(Globals.Log.Filename, sMark));
				// The extra log level is private to CCompareLib and is read by reflection.
				Assert.Equal(2, (int)typeof(CCompareLib).GetField("m_nExtraLogLevel", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Globals.CompareLib));
			};
			inForce("after close " + Guid.NewGuid());

			Globals.Done();		// next start over the same settings file
			// A fresh CCompareLib means level 2 can only come from the settings file that Init
			// reads.
			Globals.CompareLib = new CCompareLib();
			Globals.Init(m_sOptions);
			inForce("next start " + Guid.NewGuid());
			Open();
			Assert.Equal("Full", Ctl<ComboBox>("cboLogLevel").Text);
			Assert.Equal("FormPickFolder", Ctl<ComboBox>("cboForm").Text);
			Assert.True(Ctl<CheckBox>("chkLangDebugTexts").Checked);
		}

		[Theory]
		[InlineData("0", 0)]
		[InlineData("-5", 30)]		// negative: the limit before stays
		[InlineData("abc", 30)]
		public void FetchMaxSeconds_OnClose_TakesOnlyANumberFromZeroUp(string sText, int nExpected)
		{
			// 30 is the baseline, so a rejected entry shows as 30 remaining after close.
			Globals.Options.Fetch_MaxSeconds = 30;
			Open();
			Ctl<TextBox>("txtFetchMaxSeconds").Text = sText;
			m_frm.Close();
			Assert.Equal(nExpected, Globals.Options.Fetch_MaxSeconds);
		}

		[Fact]
		public void ContactBases_SyncSaveLoad_FindByFirstName()
		{
			Open();
			Click("btnResetBase");		// the bases of the sample's profile may hold an earlier test's sync
			Assert.Equal("Contacts: 0", Contacts());
			Click("btnSyncBase");
			Assert.Equal("Contacts: 30", Contacts());			// the store's contacts and the Inbox's senders
			Click("btnSaveBase");
			Assert.True(File.Exists(Globals.Sessions.GetBases(m_s.ProfileName, false).Filename));
			Click("btnResetBase");
			Click("btnLoadBase");
			Assert.Equal("Contacts: 23", Contacts());			// the Inbox's senders are not kept in the file

			Ctl<ComboBox>("cboFirstName").Text = "Laura";
			Click("btnFind");
			// The find fills the other combos from the first matching contact in the loaded base.
			Assert.Equal("Chen", Ctl<ComboBox>("cboLastName").Text);
			Assert.Equal("laura.chen@fabrikam.com", Ctl<ComboBox>("cboEmail").Text);
			Assert.Equal("Fabrikam", Ctl<ComboBox>("cboCompany").Text);

			Click("btnClear");
			StartCloser();
			Ctl<ComboBox>("cboFirstName").Text = "Nobody";
			Click("btnFind");
			// Single also proves that exactly one dialog opened for the failed search.
			Assert.Equal("MessageBoxForm|", m_lstSeen.Single());	// "No contacts found"
			// After Clear, a failed search leaves the other fields empty.
			Assert.Equal("", Ctl<ComboBox>("cboLastName").Text);
		}

		[Fact]
		public void Lang_ChosenInWindow_RelocalizesTheWizards()
		{
			Open();
			Select("cboLang", "DuplicateRemover_DE.lng");
			Assert.Equal("DE", Globals.Lang.LangID);
			Select("cboForm", "FormWizard2");
			Click("btnShowForm");
			Form w = null;
			// The assignment inside the condition keeps the wizard form that Pump found, for use
			// below.
			Assert.True(TestEnv.Pump(() => (w = Wizard.GetActiveWizardForm()) != null && w.Visible));
			// Find can return several lblTop controls, so the first visible one is read.
			Assert.Equal("Wählen Sie aus, wo Duplikate entfernt werden sollen:", w.Controls.Find("lblTop", true).First(c => c.Visible).Text);
			w.Close();
			// The language chosen in the window is also stored in the options, not only in
			// Globals.Lang.
			Assert.Equal("DE", Globals.Options.LangID);
		}
	}
}
