/*
 * Keeps the application's settings as name/value strings in memory and in an XML file. The
 * constructor loads the file once. Each typed property reads its string through GetString and
 * parses it with GetBool, GetInt, GetEnum or GetSize, falling back to its default when the value
 * is missing or cannot be parsed. Setters go through SetValue, which rewrites the whole file by
 * Save only when a value actually changed. m_lock serializes access to the value map, the file
 * writes and the icon cache that MainIcon and FindIcon share.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Xml.Linq;
using JaldaRel.IO;

namespace DuplicateRemover
{
	/// <summary>
	/// Persistent settings (Globals.Options). Values live in an XML file,
	/// &lt;Options&gt;&lt;Option name="..." value="..."/&gt;...&lt;/Options&gt;, by default
	/// ApplicationData/DuplicateRemover/Options.xml; every change is saved at once.
	/// </summary>
	internal class COptions
	{
		private const string dbgMODULENAME = "COptions";
		/// <summary>
		/// Stores raw strings and parses on every read, so a bad stored value never throws; it only
		/// yields the default.
		/// </summary>
		private readonly Dictionary<string, string> m_mapValues = new Dictionary<string, string>();
		private readonly object m_lock = new object();
		/// <summary>
		/// Keyed by Icon.Handle as a number; the icons stay referenced as long as this object
		/// lives.
		/// </summary>
		private readonly Dictionary<long, Icon> m_mapIcons = new Dictionary<long, Icon>();

		public static string DefaultFilename
		{
			get
			{
				return Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "DuplicateRemover"), "Options.xml");
			}
		}

		public COptions() : this(DefaultFilename) { }

		public COptions(string sFilename)
		{
			Filename = sFilename;
			// A missing file leaves every setting at its default, and nothing is written until the
			// first change.
			Load();
		}

		/// <summary>Settings file; null keeps the values in memory only.</summary>
		public string Filename { get; private set; }

		#region Settings

		public bool DebugButton { get { return GetBool("DebugButton", false); } set { SetValue("DebugButton", value ? "1" : "0"); } }
		public bool PostEvents2GoogleAnalytics { get { return GetBool("PostEvents2GoogleAnalytics", false); } set { SetValue("PostEvents2GoogleAnalytics", value ? "1" : "0"); } }
		public Log.ELevel LogLevel { get { return GetEnum("LogLevel", Log.ELevel.Min); } set { SetValue("LogLevel", value.ToString()); } }
		public int CL_ExtraLogLevel { get { return GetInt("CL_ExtraLogLevel", 0); } set { SetInt("CL_ExtraLogLevel", value); } }
		public EWizardModalMode WizardModalMode { get { return GetEnum("WizardModalMode", EWizardModalMode.wmmModeless); } set { SetValue("WizardModalMode", value.ToString()); } }
		public EWizardsSwitching WizardsSwitching { get { return GetEnum("WizardsSwitching", EWizardsSwitching.Disabled); } set { SetValue("WizardsSwitching", value.ToString()); } }
		public string DebugFromName { get { return GetString("DebugFromName", ""); } set { SetValue("DebugFromName", value ?? ""); } }
		public int Fetch_MaxSeconds { get { return GetInt("Fetch_MaxSeconds", 30); } set { SetInt("Fetch_MaxSeconds", value); } }
		public string LangID { get { return GetString("LangID", "EN"); } set { SetValue("LangID", value ?? ""); } }
		/// <summary>FormDebug's "Mark localized !texts!" and form dump of Globals.Lang, kept for the next start.</summary>
		public bool LangDebugTexts { get { return GetBool("LangDebugTexts", false); } set { SetValue("LangDebugTexts", value ? "1" : "0"); } }
		public CLang.EDumpForm LangDumpFormMode { get { return GetEnum("LangDumpFormMode", CLang.EDumpForm.dumpNull); } set { SetValue("LangDumpFormMode", value.ToString()); } }
		/// <summary>Language file name without folder (the folder is Globals.AppPath).</summary>
		public string LangFilename
		{
			get { return GetString("LangFilename", ""); }
			set
			{
				string s = value ?? "";
				// Folder parts are dropped when storing, with either slash counting:
				// "C:\Lang\de.lng" gives "de.lng".
				int i = s.LastIndexOfAny(new char[] { '\\', '/' });
				SetValue("LangFilename", i >= 0 ? s.Substring(i + 1) : s);
			}
		}
		public bool ShowDeleteJunkWarning { get { return GetBool("ShowDeleteJunkWarning", true); } set { SetValue("ShowDeleteJunkWarning", value ? "1" : "0"); } }
		public int FormEditJunksWidth { get { return GetInt("FormEditJunksWidth", 0); } set { SetInt("FormEditJunksWidth", value); } }
		public int FormEditJunksHeight { get { return GetInt("FormEditJunksHeight", 0); } set { SetInt("FormEditJunksHeight", value); } }
		/// <summary>Column widths of the junk list (CtlEditJunks), e.g. "20,20,25,20,15"; "" = unset.</summary>
		public string FormEditJunksColumns { get { return GetString("FormEditJunksColumns", ""); } set { SetValue("FormEditJunksColumns", value ?? ""); } }
		public Size FormMergeContactsSize { get { return GetSize("FormMergeContactsSize"); } set { SetSize("FormMergeContactsSize", value); } }
		public Size FormMergeSimilarsSize { get { return GetSize("FormMergeSimilarsSize"); } set { SetSize("FormMergeSimilarsSize", value); } }
		public int FormMergeSimilars_SplitterDistance { get { return GetInt("FormMergeSimilars_SplitterDistance", 0); } set { SetInt("FormMergeSimilars_SplitterDistance", value); } }

		#endregion Settings

		/// <summary>
		/// Product icon of the given size (a blank placeholder). Icons are made once per size and
		/// kept, so their Handle stays valid and maps back to the Icon (see FindIcon).
		/// </summary>
		public Icon MainIcon(int cx, int cy, bool b = false)
		{
			lock (m_lock)
			{
				// Icons are reused by size, so each size is made only once per COptions.
				foreach (Icon ic in m_mapIcons.Values)
					if (ic.Width == cx && ic.Height == cy)
						return ic;
				Icon icon = CreateBlankIcon(cx, cy);
				// If reading the handle fails the icon is still returned, but FindIcon will not
				// find it.
				try { m_mapIcons[icon.Handle.ToInt64()] = icon; }
				catch (Exception ex) { Globals.Log?.Error(dbgMODULENAME + ".MainIcon", ex); }
				return icon;
			}
		}

		/// <summary>The icon MainIcon returned with this handle, or null.</summary>
		public Icon FindIcon(IntPtr hIcon)
		{
			lock (m_lock)
			{
				Icon icon;
				return m_mapIcons.TryGetValue(hIcon.ToInt64(), out icon) ? icon : null;
			}
		}

		/// <summary>A fully transparent icon (32-bit BMP entry inside an in-memory .ico).</summary>
		public static Icon CreateBlankIcon(int cx, int cy)
		{
			// The AND mask has one bit per pixel, with each row padded to 4 bytes. cx 16 gives 4
			// bytes per row, or 64 bytes for 16 rows.
			int nMask = ((cx + 31) / 32) * 4 * cy;
			// The image block is the 40-byte header, 4 bytes per pixel, and the mask: for 16x16
			// that is 40 + 1024 + 64 = 1128.
			int nImage = 40 + cx * cy * 4 + nMask;
			MemoryStream ms = new MemoryStream();
			BinaryWriter w = new BinaryWriter(ms);
			w.Write((short)0); w.Write((short)1); w.Write((short)1);				// ICONDIR
			// A size of 256 or more is written as 0, as the ICO format uses 0 for 256.
			w.Write((byte)(cx >= 256 ? 0 : cx)); w.Write((byte)(cy >= 256 ? 0 : cy));
			w.Write((byte)0); w.Write((byte)0); w.Write((short)1); w.Write((short)32);
			// The image data starts after the 6-byte ICONDIR and the single 16-byte entry.
			w.Write(nImage); w.Write(6 + 16);									// ICONDIRENTRY
			// The bitmap height is doubled because an icon bitmap covers both the color image and
			// the mask.
			w.Write(40); w.Write(cx); w.Write(cy * 2); w.Write((short)1); w.Write((short)32);
			w.Write(0); w.Write(0); w.Write(0); w.Write(0); w.Write(0); w.Write(0);	// BITMAPINFOHEADER
			w.Write(new byte[cx * cy * 4]);										// pixels (alpha 0)
			byte[] mask = new byte[nMask];
			for (int i = 0; i < mask.Length; i++) mask[i] = 0xFF;				// AND mask: transparent
			w.Write(mask);
			w.Flush();
			// Rewound so that Icon reads from the start; Icon then takes the entry that fits cx
			// and cy.
			ms.Position = 0;
			return new Icon(ms, cx, cy);
		}

		#region Storage

		private void Load()
		{
			if (string.IsNullOrEmpty(Filename) || !File.Exists(Filename))
				return;
			try
			{
				XDocument doc = XDocument.Load(Filename);
				lock (m_lock)
				{
					// A later entry with the same name overwrites an earlier one. A missing value
					// attribute becomes "", and entries without a name are ignored.
					foreach (XElement e in doc.Root.Elements("Option"))
					{
						string sName = (string)e.Attribute("name");
						if (!string.IsNullOrEmpty(sName))
							m_mapValues[sName] = (string)e.Attribute("value") ?? "";
					}
				}
			}
			catch (Exception ex)
			{
				// Read errors are logged; settings read before the error are kept.
				Globals.Log?.Error(dbgMODULENAME + ".Load", ex, Filename);
			}
		}

		public void Save()
		{
			if (string.IsNullOrEmpty(Filename))
				return;
			try
			{
				XElement root = new XElement("Options");
				lock (m_lock)
				{
					// Sorted ordinally, so the file keeps a stable order between saves.
					List<string> keys = new List<string>(m_mapValues.Keys);
					keys.Sort(StringComparer.Ordinal);
					foreach (string k in keys)
						root.Add(new XElement("Option", new XAttribute("name", k), new XAttribute("value", m_mapValues[k])));
					// Creates the folder on the first save.
					Directory.CreateDirectory(Path.GetDirectoryName(Filename));
					string sTmp = Filename + ".tmp";
					// Written to a side file first, so a failure while writing leaves the existing
					// file as it was. The delete and move then put the new file in place, all
					// under the lock, so two saves never share the .tmp file.
					new XDocument(root).Save(sTmp);
					if (File.Exists(Filename))
						File.Delete(Filename);
					File.Move(sTmp, Filename);
				}
			}
			catch (Exception ex)
			{
				Globals.Log?.Error(dbgMODULENAME + ".Save", ex, Filename);
			}
		}

		private string GetString(string sName, string sDefault)
		{
			lock (m_lock)
			{
				string s;
				return m_mapValues.TryGetValue(sName, out s) ? s : sDefault;
			}
		}

		private void SetValue(string sName, string sValue)
		{
			lock (m_lock)
			{
				string sOld;
				// An unchanged value returns early, so repeated sets do not rewrite the file.
				if (m_mapValues.TryGetValue(sName, out sOld) && sOld == sValue)
					return;
				m_mapValues[sName] = sValue;
			}
			// Called after the lock block; Save takes the lock itself.
			Save();
		}

		private bool GetBool(string sName, bool bDefault)
		{
			string s = GetString(sName, null);
			if (s == null) return bDefault;
			// Only "1" or "true" in any case gives true; any other stored text gives false, not
			// the default.
			return s == "1" || string.Equals(s, "true", StringComparison.OrdinalIgnoreCase);
		}

		private int GetInt(string sName, int nDefault)
		{
			int n;
			// A missing value passes null to TryParse, which fails, so the default is used.
			return int.TryParse(GetString(sName, null), NumberStyles.Integer, CultureInfo.InvariantCulture, out n) ? n : nDefault;
		}

		private void SetInt(string sName, int n)
		{
			SetValue(sName, n.ToString(CultureInfo.InvariantCulture));
		}

		private T GetEnum<T>(string sName, T tDefault) where T : struct
		{
			T t;
			string s = GetString(sName, null);
			// IsDefined rejects numbers that parse but name no member, e.g. "99"; names are
			// matched case-sensitively.
			return (s != null && Enum.TryParse(s, out t) && Enum.IsDefined(typeof(T), t)) ? t : tDefault;
		}

		private Size GetSize(string sName)
		{
			// A missing value gives "", which splits into one part and so gives Size.Empty;
			// "800,600" gives 800x600.
			string[] a = GetString(sName, "").Split(',');
			int w, h;
			if (a.Length == 2 &&
				int.TryParse(a[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out w) &&
				int.TryParse(a[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out h))
				return new Size(w, h);
			return Size.Empty;
		}

		private void SetSize(string sName, Size sz)
		{
			// Stored as "width,height" in the invariant culture, the format GetSize reads back.
			SetValue(sName, sz.Width.ToString(CultureInfo.InvariantCulture) + "," + sz.Height.ToString(CultureInfo.InvariantCulture));
		}

		#endregion Storage
	}
}
