using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;

namespace DuplicateRemover
{
	/// <summary>
	/// A language. Language files are UTF-8 INI-like text:
	///   ; comment
	///   [Language]            ID=EN, Name=English
	///   [DuplicateRemover]    global texts: LID_xxx=text (section = the appSection given to Init)
	///   [FormX]               texts of form/page class FormX (or of a base class):
	///                         $this=caption, controlName=text, lang.key=text (CLangControl "lang")
	/// In texts the two characters \n mean a newline. Missing keys keep the designer text.
	/// </summary>
	internal class CLang
	{
		private const string dbgMODULENAME = "CLang";
		public const string LangSection = "Language";

		public enum EDumpForm
		{
			dumpNull = 0,
			dumpAllProps = 1,
			dumpTexts = 2,
			dumpNonEmptyTexts = 3,
		}

		public class TLang
		{
			public string sLangID;
			public string sNameExt;
			public override string ToString() { return sNameExt; }
		}

		private readonly Dictionary<string, Dictionary<string, string>> m_mapSections =
			new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
		private string m_sAppSection = "DuplicateRemover";
		// designer texts of controls, kept so a later localization can start from them again
		private static readonly ConditionalWeakTable<object, string> s_mapOriginalTexts = new ConditionalWeakTable<object, string>();

		public CLang()
		{
			LangID = "EN";
			Filename = "";
		}

		public string LangID { get; private set; }
		/// <summary>The file name exactly as given to Init.</summary>
		public string Filename { get; private set; }
		private bool m_bDebugTexts;
		private EDumpForm m_eDumpFormMode;
		/// <summary>Marks localized texts (!text!). While this is Globals.Lang the value is kept in the settings.</summary>
		public bool DebugTexts
		{
			get { return m_bDebugTexts; }
			set { m_bDebugTexts = value; if (Globals.Options != null && ReferenceEquals(Globals.Lang, this)) Globals.Options.LangDebugTexts = value; }
		}
		/// <summary>Dump of each localized form. While this is Globals.Lang the value is kept in the settings.</summary>
		public EDumpForm DumpFormMode
		{
			get { return m_eDumpFormMode; }
			set { m_eDumpFormMode = value; if (Globals.Options != null && ReferenceEquals(Globals.Lang, this)) Globals.Options.LangDumpFormMode = value; }
		}

		#region Loading

		/// <summary>
		/// Loads a language file. False (and the object left empty) when the file is missing or
		/// has no [Language] ID or no [appSection] section; bReportErrors logs why.
		/// </summary>
		public bool Init(string filename, string appSection, bool bReportErrors)
		{
			m_mapSections.Clear();
			Filename = filename ?? "";
			try
			{
				Dictionary<string, Dictionary<string, string>> map = ReadFile(MapPath(filename));
				Dictionary<string, string> secLang, secApp;
				string sID = null;
				if (map.TryGetValue(LangSection, out secLang))
					secLang.TryGetValue("ID", out sID);
				if (string.IsNullOrEmpty(sID) || !map.TryGetValue(appSection ?? "", out secApp))
				{
					if (bReportErrors)
						Globals.Log.Error(dbgMODULENAME + ".Init", 0, "bad language file \"" + filename + "\" (no [Language] ID or no [" + appSection + "])");
					return false;
				}
				foreach (KeyValuePair<string, Dictionary<string, string>> kv in map)
					m_mapSections[kv.Key] = kv.Value;
				m_sAppSection = appSection;
				LangID = sID.Trim().ToUpperInvariant();
				return true;
			}
			catch (Exception ex)
			{
				m_mapSections.Clear();
				if (bReportErrors)
					Globals.Log.Error(dbgMODULENAME + ".Init", ex, filename);
				return false;
			}
		}

		/// <summary>Language files (*.lng with a [Language] ID) in the folder, sorted by file name.</summary>
		public static List<TLang> GetAvailableLangs(string folder)
		{
			List<TLang> lst = new List<TLang>();
			try
			{
				string sFolder = MapPath(folder);
				if (!Directory.Exists(sFolder))
					return lst;
				string[] files = Directory.GetFiles(sFolder, "*.lng");
				Array.Sort(files, StringComparer.OrdinalIgnoreCase);
				foreach (string f in files)
				{
					try
					{
						Dictionary<string, string> sec;
						string sID;
						if (ReadFile(f).TryGetValue(LangSection, out sec) && sec.TryGetValue("ID", out sID) && sID.Trim().Length > 0)
							lst.Add(new TLang { sLangID = sID.Trim().ToUpperInvariant(), sNameExt = Path.GetFileName(f) });
					}
					catch (Exception ex)
					{
						Globals.Log.Error(dbgMODULENAME + ".GetAvailableLangs", ex, f);
					}
				}
			}
			catch (Exception ex)
			{
				Globals.Log.Error(dbgMODULENAME + ".GetAvailableLangs", ex, folder);
			}
			return lst;
		}

		/// <summary>Callers build paths with '\'; elsewhere than Windows that is '/'.</summary>
		internal static string MapPath(string s)
		{
			if (s == null || Path.DirectorySeparatorChar == '\\')
				return s;
			return s.Replace('\\', Path.DirectorySeparatorChar);
		}

		private static Dictionary<string, Dictionary<string, string>> ReadFile(string sFile)
		{
			Dictionary<string, Dictionary<string, string>> map =
				new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
			Dictionary<string, string> sec = null;
			foreach (string sRaw in File.ReadAllLines(sFile, Encoding.UTF8))
			{
				string s = sRaw.TrimStart();
				if (s.Length == 0 || s[0] == ';' || s[0] == '#')
					continue;
				if (s[0] == '[')
				{
					int iEnd = s.IndexOf(']');
					string sName = (iEnd > 0 ? s.Substring(1, iEnd - 1) : s.Substring(1)).Trim();
					if (!map.TryGetValue(sName, out sec))
						map[sName] = sec = new Dictionary<string, string>(StringComparer.Ordinal);
					continue;
				}
				int i = s.IndexOf('=');
				if (i <= 0 || sec == null)
					continue;
				sec[s.Substring(0, i).Trim()] = Unescape(s.Substring(i + 1).TrimEnd('\r'));
			}
			return map;
		}

		/// <summary>The two characters \n become a newline.</summary>
		internal static string Unescape(string s)
		{
			return s == null ? null : s.Replace("\\n", "\n");
		}

		#endregion Loading

		#region Texts

		/// <summary>Global text (section [appSection]); the key itself when missing.</summary>
		public string this[string key]
		{
			get
			{
				string s = Lookup(m_sAppSection, key);
				return s == null ? key : Mark(s);
			}
		}

		private string Lookup(string sSection, string key)
		{
			Dictionary<string, string> sec;
			string s;
			if (key != null && sSection != null && m_mapSections.TryGetValue(sSection, out sec) && sec.TryGetValue(key, out s))
				return s;
			return null;
		}

		/// <summary>Text for key in the section of type t or of its base classes (up to the WinForms types).</summary>
		private string LookupType(Type t, string key)
		{
			for (; t != null && t.Assembly != typeof(Form).Assembly; t = t.BaseType)
			{
				string s = Lookup(t.Name, key);
				if (s != null)
					return s;
			}
			return null;
		}

		/// <summary>Entries "prefix.key" of the sections of type t and its base classes (nearest class wins), marked.</summary>
		private Dictionary<string, string> CollectPrefixed(Type t, string sPrefix)
		{
			Dictionary<string, string> map = new Dictionary<string, string>(StringComparer.Ordinal);
			for (; t != null && t.Assembly != typeof(Form).Assembly; t = t.BaseType)
			{
				Dictionary<string, string> sec;
				if (!m_mapSections.TryGetValue(t.Name, out sec))
					continue;
				foreach (KeyValuePair<string, string> kv in sec)
				{
					if (kv.Key.Length > sPrefix.Length && kv.Key.StartsWith(sPrefix, StringComparison.Ordinal))
					{
						string key = kv.Key.Substring(sPrefix.Length);
						if (!map.ContainsKey(key))
							map[key] = Mark(kv.Value);
					}
				}
			}
			return map;
		}

		private string Mark(string s)
		{
			return DebugTexts ? "!" + s + "!" : s;
		}

		#endregion Texts

		#region LocalizeForm

		/// <summary>
		/// Applies the language to the form: the form's caption ($this), the Text of every child
		/// control by name, and the entries of every CLangControl (in place). Controls inside a
		/// UserControl use the section of that UserControl's class. Writes a dump when
		/// DumpFormMode is set. Never throws.
		/// </summary>
		public void LocalizeForm(Form frm)
		{
			if (frm == null)
				return;
			try
			{
				StringBuilder sbDump = DumpFormMode == EDumpForm.dumpNull ? null : new StringBuilder();
				if (sbDump != null)
					sbDump.AppendLine("; dump of " + frm.GetType().FullName + " (" + DumpFormMode + ", lang " + LangID + ")");
				LocalizeContainer(frm, sbDump);
				if (sbDump != null)
					WriteDump(frm, sbDump.ToString());
			}
			catch (Exception ex)
			{
				Globals.Log.Error(dbgMODULENAME + ".LocalizeForm", ex, frm.GetType().Name);
			}
		}

		private void LocalizeContainer(Control root, StringBuilder sbDump)
		{
			Type t = root.GetType();
			if (sbDump != null)
				sbDump.AppendLine().AppendLine("[" + t.Name + "]");
			if (root is Form)
				ApplyText(root, t, "$this", sbDump);
			foreach (Control c in root.Controls)
				LocalizeControl(c, t, sbDump);
		}

		private void LocalizeControl(Control c, Type tSection, StringBuilder sbDump)
		{
			CLangControl lang = c as CLangControl;
			if (lang != null)
			{
				string sPrefix = c.Name + ".";
				lang.Localize(CollectPrefixed(tSection, sPrefix));
				if (sbDump != null)
				{
					Dictionary<string, string> map = lang.GetDictionary();
					List<string> keys = new List<string>(map.Keys);
					keys.Sort(StringComparer.Ordinal);
					foreach (string key in keys)
						DumpLine(sbDump, sPrefix + key, map[key], c, false);
				}
				return;
			}
			if (!string.IsNullOrEmpty(c.Name))
				ApplyText(c, tSection, c.Name, sbDump);
			ToolStrip ts = c as ToolStrip;
			if (ts != null)
				LocalizeItems(ts.Items, tSection, sbDump);
			if (c is UserControl)
			{
				LocalizeContainer(c, sbDump);
				return;
			}
			foreach (Control child in c.Controls)
				LocalizeControl(child, tSection, sbDump);
		}

		private void LocalizeItems(ToolStripItemCollection items, Type tSection, StringBuilder sbDump)
		{
			foreach (ToolStripItem it in items)
			{
				if (!string.IsNullOrEmpty(it.Name))
				{
					string sOrig = OriginalText(it, it.Text);
					string s = LookupType(tSection, it.Name);
					it.Text = s == null ? sOrig : Mark(s);
					if (sbDump != null)
						DumpLine(sbDump, it.Name, it.Text, null, false);
				}
				ToolStripDropDownItem dd = it as ToolStripDropDownItem;
				if (dd != null && dd.HasDropDownItems)
					LocalizeItems(dd.DropDownItems, tSection, sbDump);
			}
		}

		private void ApplyText(Control c, Type tSection, string key, StringBuilder sbDump)
		{
			string sOrig = OriginalText(c, c.Text);
			string s = LookupType(tSection, key);
			string sNew = s == null ? sOrig : Mark(s);
			if (c.Text != sNew)
				c.Text = sNew;
			if (sbDump != null)
				DumpLine(sbDump, key, c.Text, c, true);
		}

		private static string OriginalText(object o, string sCurrent)
		{
			string s;
			if (s_mapOriginalTexts.TryGetValue(o, out s))
				return s;
			s_mapOriginalTexts.Add(o, sCurrent ?? "");
			return sCurrent ?? "";
		}

		private void DumpLine(StringBuilder sb, string key, string text, Control c, bool bControl)
		{
			if (DumpFormMode == EDumpForm.dumpNonEmptyTexts && string.IsNullOrEmpty(text))
				return;
			if (DumpFormMode == EDumpForm.dumpAllProps && c != null && bControl)
				sb.AppendLine("; " + key + ": " + c.GetType().Name + " Bounds=" + c.Bounds + " Visible=" + c.Visible + " Font=" + c.Font.Name + " " + c.Font.SizeInPoints + "pt");
			sb.AppendLine(key + "=" + (text ?? "").Replace("\r", "").Replace("\n", "\\n"));
		}

		private void WriteDump(Form frm, string sText)
		{
			try
			{
				string sFolder = Globals.LogFolder;
				Directory.CreateDirectory(sFolder);
				File.WriteAllText(Path.Combine(sFolder, "Dump_" + frm.GetType().Name + "_" + LangID + ".lng.txt"), sText, Encoding.UTF8);
			}
			catch (Exception ex)
			{
				Globals.Log.Error(dbgMODULENAME + ".WriteDump", ex);
			}
		}

		#endregion LocalizeForm
	}
}
