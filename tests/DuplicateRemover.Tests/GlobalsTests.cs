/*
 * Exercises the add-in's global services end to end: language loading and form localization, the
 * options file across restarts, the log writer, the folder picker, the licence and junk-warning
 * dialogs, and the LinkLabel markup helper. The constructor saves the current options and keeps
 * their file text. Dispose closes every form except FormDummy, waits for the wizard to stop and
 * resets the wizard's folder state. It then restarts Globals over the restored file, so any test
 * may restart Globals freely. Modal dialogs are driven by timers registered through When, and each
 * test calls Rethrow after the modal call returns so a failure inside the dialog reaches the test
 * thread.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using JaldaRel.IO;
using PickFolder4Team;
using Redemption;
using Xunit;

namespace DuplicateRemover.Tests
{
	/// <summary>Languages, options, log, folder picker, licence dialogs, LinkLabel_SetLink.</summary>
	public class GlobalsTests : IDisposable
	{
		/// <summary>
		/// Lets the folder-picker test reach LinkLabel's protected OnLinkClicked by reflection.
		/// </summary>
		const BindingFlags NP = BindingFlags.NonPublic | BindingFlags.Instance;
		readonly string m_sOptions, m_sOptionsSaved;
		/// <summary>
		/// A unique folder per test instance, so the settings files, language files and logs of
		/// repeated runs never collide; the constructor creates it.
		/// </summary>
		readonly string m_sDir = Path.Combine(Path.GetTempPath(), "drtests-globals-" + Guid.NewGuid().ToString("N"));
		/// <summary>
		/// Every timer made by When, including those whose form never appeared, so Dispose can
		/// dispose all of them.
		/// </summary>
		readonly List<Timer> m_lstTimers = new List<Timer>();
		CtlWizardBase m_w;
		Exception m_ex;		// the first failure inside a modal dialog

		public GlobalsTests()
		{
			TestEnv.Init();
			m_sOptions = Globals.Options.Filename;
			// Saving first makes the file text read next match the in-memory options, which
			// Dispose writes back.
			Globals.Options.Save();
			m_sOptionsSaved = File.ReadAllText(m_sOptions);
			Directory.CreateDirectory(m_sDir);
		}

		public void Dispose()
		{
			m_lstTimers.ForEach(t => t.Dispose());
			// ToList copies the collection first, because closing a form changes
			// Application.OpenForms during the loop.
			foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => !(f is FormDummy)).ToList()) f.Close();
			// Waits up to 5000 ms for the wizard to finish before its folder state is reset.
			TestEnv.Pump(() => !Wizard.IsRunning, 5000);
			Wizard.fp = new Wizard.TFP();
			Globals.Done();		// back to the settings before the test: a new start over the saved file
			// Writing the kept text back undoes anything the test's own Done calls saved into the
			// default options file.
			File.WriteAllText(m_sOptions, m_sOptionsSaved);
			Globals.Init(m_sOptions);
		}

		//*** helpers

		/// <summary>A new start (Globals.Done, Globals.Init) over a settings file holding these options.</summary>
		string StartWith(params string[] arrNameValue)
		{
			// Values go into the XML unescaped, so callers pass plain names and values in
			// name/value pairs. With no arguments the file is just "<Options></Options>", a start
			// with every default; the path is returned so a test can restart over the same file.
			string sFile = Path.Combine(m_sDir, Guid.NewGuid().ToString("N") + ".xml");
			string s = "<Options>";
			for (int i = 0; i < arrNameValue.Length; i += 2)
				s += "<Option name=\"" + arrNameValue[i] + "\" value=\"" + arrNameValue[i + 1] + "\"/>";
			File.WriteAllText(sFile, s + "</Options>");
			// Done comes before Init, so the new start reads only this file.
			Globals.Done();
			Globals.Init(sFile);
			return sFile;
		}

		/// <summary>The wizard as the add-in's "wizard" command starts it, on its welcome page.</summary>
		void OpenWizard()
		{
			RDOSession s = TestEnv.OpenSample(out _);
			// Opens the wizard on the sample store with the contacts default folder; RunWizardEx
			// must report success.
			Assert.True(Wizard.RunWizardEx(s, EWizardMode.Normal, EWizard.FormWizard2, null, null, rdoDefaultFolders.olFolderContacts));
			// m_w is assigned inside the condition; polling goes on until the active wizard
			// exists, is visible and shows the "welcome" page.
			Assert.True(TestEnv.Pump(() => (m_w = (CtlWizardBase)Wizard.GetActiveWizardForm()) != null && m_w.Visible && Key() == "welcome"));
		}

		/// <summary>
		/// Returns null while no page is current, so Pump conditions can ask for the key before the
		/// wizard has a page.
		/// </summary>
		string Key() { return m_w.CurrentPage == null ? null : m_w.CurrentPage.Key; }

		/// <summary>
		/// Searches all descendants; First throws when no control has that name, which fails the
		/// test at once.
		/// </summary>
		static T Find<T>(Control c, string sName) where T : Control { return (T)c.Controls.Find(sName, true).First(); }

		/// <summary>
		/// Depth-first, each parent before its children, so FullPath lists come out in tree order,
		/// for example "Personal Folders", then "Personal Folders\Contacts", then its subfolder.
		/// </summary>
		static IEnumerable<TreeNode> Nodes(TreeNodeCollection nodes)
		{
			foreach (TreeNode n in nodes)
			{
				yield return n;
				foreach (TreeNode y in Nodes(n.Nodes)) yield return y;
			}
		}

		/// <summary>
		/// Matches texts containing "LID_", "{PN}" or a %UPPER_CASE% token, or a whole text that is
		/// one word with an underscore, such as "lbl_Top". For example "LID_TITLE" matches and
		/// "Search Results" does not.
		/// </summary>
		static readonly Regex s_rxKey = new Regex(@"LID_|\{PN\}|%[A-Z_]+%|^\w+_\w+$");

		/// <summary>Visible texts of the window that are language keys or unreplaced placeholders.</summary>
		static List<string> RawKeys(Form f)
		{
			// Takes the caption plus the texts of visible descendants; empty texts are skipped and
			// the rest are trimmed before matching.
			return new[] { f.Text }.Concat(TestEnv.Descendants(f).Where(c => c.Visible).Select(c => c.Text))
				.Where(s => !string.IsNullOrEmpty(s) && s_rxKey.IsMatch(s.Trim())).ToList();
		}

		/// <summary>Runs act once a form of type T is shown (a modal dialog opens inside the caller's call).</summary>
		void When<T>(Action<T> act) where T : Form
		{
			// The error handler keeps only the first exception and closes the form, so the test's
			// modal call returns instead of waiting forever.
			TestEnv.When<T>(m_lstTimers, act, null, (ex, f) => { if (m_ex == null) m_ex = ex; f.Close(); });
		}

		/// <summary>
		/// The dialog's exception is wrapped, not lost: it stays as InnerException.
		/// </summary>
		void Rethrow() { if (m_ex != null) throw new Exception("in a dialog: " + m_ex.Message, m_ex); }

		//*** jobs

		[Theory]
		[InlineData("EN", "Select where do you want to remove duplicates:", "Search Results")]
		[InlineData("DE", "Wählen Sie aus, wo Duplikate entfernt werden sollen:", "Suchergebnisse")]
		[InlineData("FR", "Choisissez où supprimer les doublons :", "Résultats de la recherche")]
		[InlineData("XX", "Select where do you want to remove duplicates:", "Search Results")]	// no such file: English
		public void Wizard_OpensWithTheTextsOfTheLanguageInOptions(string sLangID, string sTop, string sResults)
		{
			// "XX" has no language file, and its expected texts are the English ones, so a missing
			// language falls back to English.
			StartWith("LangID", sLangID);
			OpenWizard();
			Assert.Equal(sTop, Find<Label>(m_w, "lblTop").Text);
			Assert.Contains("Personal Folders\\Contacts", Find<Control>(m_w, "btnOutlook").Text);
			Assert.Empty(RawKeys(m_w));

			((Button)m_w.GetWizardButton(EWizardButton.wbNext)).PerformClick();
			// From the welcome page, Next leads straight to the "done" page.
			Assert.True(TestEnv.Pump(() => Key() == "done"));
			// The caption is the product name plus the results title in the chosen language.
			Assert.Equal("braveBex Duplicate Remover - " + sResults, m_w.Text);
			Assert.NotEqual("", Find<Label>(m_w, "lblNextHint").Text);
			Assert.Empty(RawKeys(m_w));
		}

		[Fact]
		public void FolderPicker_FromTheWelcomePage_ListsTheSampleFoldersAndReturnsTheChosenOne()
		{
			OpenWizard();
			List<string> lstShown = null;
			// Registered before the click, because the picker is modal and opens inside the Invoke
			// call below.
			When<FormPickFolder>(f =>
			{
				TreeView tv = Find<TreeView>(f, "tvFolders");
				lstShown = Nodes(tv.Nodes).Select(n => n.FullPath).ToList();
				tv.SelectedNode = Nodes(tv.Nodes).Single(n => n.Text == "Business Contacts");
				Find<Button>(f, "btnOK").PerformClick();
			});
			LinkLabel lnk = Find<LinkLabel>(m_w, "lnkSetFolder");
			// Raises LinkClicked on the label's first link as a user click would.
			typeof(LinkLabel).GetMethod("OnLinkClicked", NP).Invoke(lnk, new object[] { new LinkLabelLinkClickedEventArgs(lnk.Links[0]) });
			Rethrow();

			// wizard switching off (the default): the contact folders only
			Assert.Equal(new[] { "Personal Folders", "Personal Folders\\Contacts", "Personal Folders\\Contacts\\Business Contacts" }, lstShown);
			// The chosen folder lands in Wizard.fp, which Dispose resets.
			Assert.Equal("Business Contacts", Wizard.fp.oFolder.Name);
			Assert.Contains("Personal Folders\\Contacts\\Business Contacts", Find<Control>(m_w, "btnOutlook").Text);
		}

		[Fact]
		public void FreeVersionWarning_And_DeleteJunkWarning_OpenAndClose()
		{
			StartWith("LangID", "DE");
			string sCaption = null;
			// Cancel makes ShowBuyFullVersion return false.
			When<FormFreeVersionWarning>(f => { sCaption = f.Text; Find<Button>(f, "btnCancel").PerformClick(); });
			Assert.False(CForms.ShowBuyFullVersion(EBuyOnlineUtmSource._junkwizard, EBuyOnlineUtmMedium._junkwizard_button));
			Rethrow();
			// The caption uses German, the language set by StartWith.
			Assert.Equal("braveBex Duplicate Remover - Kostenlose Version", sCaption);

			When<FormDeleteJunkWarning>(f => { sCaption = f.Text; Find<Button>(f, "btnNo").PerformClick(); });
			// The No button maps to DialogResult.No.
			Assert.Equal(DialogResult.No, CForms.ShowDeleteJunkWarning(false));
			Rethrow();
			Assert.Equal("braveBex Duplicate Remover", sCaption);
			// Both dialogs closed through their buttons.
			Assert.DoesNotContain(Application.OpenForms.Cast<Form>(), f => f is FormFreeVersionWarning || f is FormDeleteJunkWarning);
		}

		[Fact]
		public void Settings_ChangedInARun_AreThereInTheNextRun()
		{
			// An empty settings file, so every option starts at its default.
			string sFile = StartWith();
			// the junk wizard's delete warning: "Do not show this warning again", then Yes
			When<FormDeleteJunkWarning>(f => { Find<CheckBox>(f, "chkDontShowAgain").Checked = true; Find<Button>(f, "btnYes").PerformClick(); });
			Assert.Equal(DialogResult.Yes, CForms.ShowDeleteJunkWarning(false));
			Rethrow();
			Globals.Options.FormMergeSimilarsSize = new Size(900, 640);
			Globals.Options.LangID = "FR";

			Globals.Done();		// the next start over the same settings file
			Globals.Init(sFile);
			// The checkbox choice, the size and the language set in memory are all read back, so
			// Done saved them to sFile.
			Assert.False(Globals.Options.ShowDeleteJunkWarning);
			Assert.Equal(new Size(900, 640), Globals.Options.FormMergeSimilarsSize);
			// The language saved in the options is the one Init loads.
			Assert.Equal("FR", Globals.Lang.LangID);
			bool bShown = false;
			When<FormDeleteJunkWarning>(f => { bShown = true; f.Close(); });
			Assert.Equal(DialogResult.Yes, CForms.ShowDeleteJunkWarning(false));	// not asked any more
			// The condition is never true, so this waits the full 300 ms, time for a dialog timer
			// to fire before bShown is checked.
			TestEnv.Pump(() => false, 300);
			Assert.False(bShown);
		}

		//*** rules

		[Theory]
		[InlineData("Duplicate(s) with <link>Conflicts</link> Detected", "Duplicate(s) with Conflicts Detected", 18, 9)]
		[InlineData("no tags at all", "no tags at all", 0, 14)]
		[InlineData("an <link>unclosed tag", "an <link>unclosed tag", 0, 21)]
		public void LinkLabel_SetLink_TaggedPartBecomesTheLink(string sMarkup, string sText, int nStart, int nLength)
		{
			// The tagged part becomes the link and the tags are dropped. "Duplicate(s) with " has
			// 18 characters, so the link starts at 18, and "Conflicts" gives a length of 9.
			// Without tags, or with an unclosed tag, the text stays as it is and all of it is the
			// link: 14 and 21 characters.
			using (LinkLabel lbl = new LinkLabel())
			{
				Globals.LinkLabel_SetLink(lbl, sMarkup);
				Assert.Equal(sText, lbl.Text);
				Assert.Equal(nStart, lbl.LinkArea.Start);
				Assert.Equal(nLength, lbl.LinkArea.Length);
			}
		}

		/// <summary>
		/// A form with known designer texts; LangTestForm derives from it, so sections can be found
		/// by the form's class and then by its base class.
		/// </summary>
		class LangTestBase : Form
		{
			public Button btnOk = new Button { Name = "btnOk", Text = "designer OK" };
			public Label lblA = new Label { Name = "lblA", Text = "designer A" };
			public Label lblB = new Label { Name = "lblB", Text = "designer B" };
			/// <summary>
			/// Entries split at the first '=', so "b=B=C" yields "B=C", and the "\n" escape in
			/// "x\ny" becomes a newline.
			/// </summary>
			public CLangControl lang = new CLangControl { Name = "lang", UnparsedTexts = new List<string> { "a=A", "b=B=C", "nl=x\\ny" } };
			/// <summary>
			/// A UserControl whose child is localized from the section named after its own class.
			/// </summary>
			public UserControl page = new LangTestPage { Name = "page" };
			public LangTestBase() { Text = "designer caption"; Controls.AddRange(new Control[] { btnOk, lblA, lblB, lang, page }); }
		}
		class LangTestForm : LangTestBase { }
		class LangTestPage : UserControl
		{
			public LangTestPage() { Controls.Add(new Label { Name = "lblP", Text = "designer P" }); }
		}

		[Fact]
		public void Lang_LocalizeForm_UsesClassSections_AndKeepsDesignerTextsForMissingKeys()
		{
			string sFile = Path.Combine(m_sDir, "Test_XX.lng");
			// The [Language] ID is lower case here, and LangID reports it as "XX".
			File.WriteAllText(sFile, "[Language]\nID=xx\n[DuplicateRemover]\nLID_HELLO=Hello\\nWorld\n" +
				"[LangTestBase]\nbtnOk=base OK\nlang.b=from base\n" +
				"[LangTestForm]\n$this=caption\nlblA=text A\nlang.a=AA\n[LangTestPage]\nlblP=text P\n");
			CLang l = new CLang();
			Assert.True(l.Init(sFile, "DuplicateRemover", false));
			Assert.Equal("XX", l.LangID);
			// The "\n" escape in a value becomes a real newline.
			Assert.Equal("Hello\nWorld", l["LID_HELLO"]);
			// A missing key returns the key itself.
			Assert.Equal("LID_MISSING", l["LID_MISSING"]);

			using (LangTestForm f = new LangTestForm())
			{
				l.LocalizeForm(f);
				// [LangTestForm] gives the caption and lblA, btnOk comes from the base-class
				// section, lblB is in neither and keeps its designer text, and lblP comes from
				// [LangTestPage].
				Assert.Equal(new[] { "caption", "base OK", "text A", "designer B", "text P" },
					new[] { f.Text, f.btnOk.Text, f.lblA.Text, f.lblB.Text, f.page.Controls[0].Text });
				// lang.a comes from the derived section and lang.b from the base section, nl keeps
				// the control's own text, and an unknown key "zz" returns itself.
				Assert.Equal(new[] { "AA", "from base", "x\ny", "zz" }, new[] { f.lang["a"], f.lang["b"], f.lang["nl"], f.lang["zz"] });

				new CLang().LocalizeForm(f);	// a language without these texts: the designer's again
				Assert.Equal(new[] { "designer caption", "designer OK", "designer A", "designer P" },
					new[] { f.Text, f.btnOk.Text, f.lblA.Text, f.page.Controls[0].Text });
				// The CLangControl goes back to its UnparsedTexts values.
				Assert.Equal(new[] { "A", "B=C" }, new[] { f.lang["a"], f.lang["b"] });
			}

			File.WriteAllText(sFile, "[DuplicateRemover]\nLID_HELLO=Hello\n");	// no [Language] ID
			// Init fails without the ID and also drops the texts loaded before, so the lookup
			// returns the key.
			Assert.False(l.Init(sFile, "DuplicateRemover", false));
			Assert.Equal("LID_HELLO", l["LID_HELLO"]);
		}

		[Theory]
		[InlineData("EN")]
		[InlineData("DE")]
		[InlineData("FR")]
		public void LanguageFiles_HoldEveryGlobalTextTheCodeReads(string sLangID)
		{
			CLang l = new CLang();
			Assert.True(l.Init(Globals.AppPath + "\\DuplicateRemover_" + sLangID + ".lng", "DuplicateRemover", true));
			Assert.Equal(sLangID, l.LangID);
			// The folder scan must find the same file under that ID.
			Assert.Contains(CLang.GetAvailableLangs(Globals.AppPath), t => t.sLangID == sLangID);
			string[] keys = { "LID_PRODUCT_NAME", "LID_TITLE", "LID_FREE_LIMITS_CAPTION", "LID_FREE_LIMITS_BODY", "LID_SAVE_DIRTY_JUNKS",
				"LID_NEED_CONTACT_FOLDER", "LID_SELECT_SIMILAR_CONTACTS", "LID_PHONE_MOBILE", "LID_ADDRESS_HOME" };
			// A lookup that returns its own key means the text is missing from the file.
			Assert.DoesNotContain(keys, k => l[k] == k);
		}

		[Theory]
		[InlineData(0x60FF04, "Contacts,Business Contacts", "Contacts,Business Contacts")]	// the wizard, switching off
		[InlineData(0x60FFFF, "Inbox,Contacts,Business Contacts,Calendar,Tasks,Notes,Journal,Sent Items,Deleted Items",
			"Inbox,Contacts,Business Contacts,Calendar,Tasks,Notes,Journal,Sent Items,Deleted Items")]
		[InlineData(0x0401, "Inbox,Calendar,Tasks,Notes,Journal,Sent Items,Deleted Items", "Inbox,Sent Items,Deleted Items")]
		public void FolderPicker_Flags_FilterShownAndPickableFolders(int nFlags, string sShown, string sPickable)
		{
			RDOSession s = TestEnv.OpenSample(out _);
			using (FormPickFolder f = new FormPickFolder(s, null, (EPickFolderFlags)nFlags))
			{
				// Parent != null skips the root node, so only folders are compared.
				List<TreeNode> folders = Nodes(Find<TreeView>(f, "tvFolders").Nodes).Where(n => n.Parent != null).ToList();
				Assert.Equal(sShown, string.Join(",", folders.Select(n => n.Text)));
				// A pickable folder is one not drawn in GrayText.
				Assert.Equal(sPickable, string.Join(",", folders.Where(n => n.ForeColor != SystemColors.GrayText).Select(n => n.Text)));
			}
		}

		[Fact]
		public void Options_MissingOrBadValues_GiveTheDefaults()
		{
			string sFile = Path.Combine(m_sDir, "bad.xml");
			File.WriteAllText(sFile, "<Options><Option name=\"LogLevel\" value=\"Bogus\"/><Option name=\"WizardModalMode\" value=\"99\"/>" +
				"<Option name=\"Fetch_MaxSeconds\" value=\"x\"/><Option name=\"FormMergeContactsSize\" value=\"1,2,3\"/></Options>");
			// Read directly into a COptions, leaving Globals untouched.
			COptions o = new COptions(sFile);
			// An unknown enum name, an out-of-range number, a non-number and a size with three
			// parts each give the default.
			Assert.Equal(Log.ELevel.Min, o.LogLevel);
			Assert.Equal(EWizardModalMode.wmmModeless, o.WizardModalMode);
			Assert.Equal(30, o.Fetch_MaxSeconds);
			Assert.Equal(Size.Empty, o.FormMergeContactsSize);
			// Options absent from the file take their defaults too.
			Assert.True(o.ShowDeleteJunkWarning);
			Assert.Equal("EN", o.LangID);

			File.WriteAllText(sFile, "not xml");
			// A file that is not XML also gives defaults.
			Assert.Equal(EWizardsSwitching.Disabled, new COptions(sFile).WizardsSwitching);
		}

		[Theory]
		[InlineData(Log.ELevel.None, 0)]
		[InlineData(Log.ELevel.Min, 3)]
		[InlineData(Log.ELevel.Average, 4)]
		[InlineData(Log.ELevel.Full, 6)]
		public void Log_WritesWhatItsLevelAllows_AndNeverThrows(Log.ELevel eLevel, int nLines)
		{
			// The Logs subfolder does not exist yet; at Min and above lines are written, so the
			// log creates it.
			string sFile = Path.Combine(m_sDir, "Logs", eLevel + ".log");
			Log log = new Log(sFile, () => eLevel);
			log.Error("M", new InvalidOperationException("e"));
			log.Warning("M", "w");
			log.Info("M", "i");
			log.Info2("M", "i2");
			log.Info3("M", "i3");
			log.InfoFormat1("M", "f{0}", 1);
			// At None the file may not exist at all, which counts as 0 lines; each higher level
			// lets more of the six calls through.
			Assert.Equal(nLines, File.Exists(sFile) ? File.ReadAllLines(sFile).Count(x => x.Contains(" M: ")) : 0);

			File.WriteAllText(Path.Combine(m_sDir, "afile"), "");
			// "afile" is a file, so no folder can be made under it; the test passes only if Error
			// returns without throwing.
			new Log(Path.Combine(m_sDir, "afile", "x.log"), () => Log.ELevel.Full).Error("M", 1, "no folder there");
		}
	}
}
