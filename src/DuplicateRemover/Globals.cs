using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using JaldaRel.IO;
using JaldaRel.Licensing.Wrapper;
using Redemption;

namespace DuplicateRemover
{
	/// <summary>
	/// Program-wide objects and helpers. Other parts (wizard, search, junk/similar engine, folder
	/// picker) add their members in their own partial files.
	/// </summary>
	internal static partial class Globals
	{
		private const string dbgMODULENAME = "Globals";

		/// <summary>Page of the purchase site; UTM tags are appended by BuyOnline.</summary>
		public const string BuyOnlineURL = "http://www.duplicateremover.example/buy/";

		private static Log m_log;
		private static CLang m_lang;

		public static Log Log
		{
			get { return m_log ?? (m_log = Log.CreateDummyLog()); }
			set { m_log = value; }
		}

		public static COptions Options;

		public static CLib4Team Lib;

		public static CLang Lang
		{
			get { return m_lang ?? (m_lang = new CLang()); }
			set
			{
				m_lang = value;
				// FormDebug's text marks and form dump are kept in the settings and go with the current language.
				if (value != null && Options != null) { value.DebugTexts = Options.LangDebugTexts; value.DumpFormMode = Options.LangDumpFormMode; }
			}
		}

		public static FormDummy frmDummy;

		/// <summary>
		/// The folder selected in the host's active explorer, handed in by the start; null when
		/// there is none (GetActiveExplorerFolder returns it).
		/// </summary>
		public static RDOFolder ActiveExplorerFolder;

		#region Init / Done

		/// <summary>
		/// Creates Options (settings file, default location unless sOptionsFilename is given),
		/// Log, Lang, Lib and frmDummy. Call once on the UI thread before anything else.
		/// </summary>
		public static void Init(string sOptionsFilename = null)
		{
			Options = sOptionsFilename == null ? new COptions() : new COptions(sOptionsFilename);
			Log = new Log(Path.Combine(LogFolder, "DuplicateRemover.log"), () => Options != null ? Options.LogLevel : Log.ELevel.None);
			Log.Info(dbgMODULENAME + ".Init", "Start, AppPath=" + AppPath);

			CLang oLang = new CLang();
			string sLangFile = Options.LangFilename;
			if (string.IsNullOrEmpty(sLangFile))
				sLangFile = "DuplicateRemover_" + (string.IsNullOrEmpty(Options.LangID) ? "EN" : Options.LangID) + ".lng";
			// Same form as FormDebug builds (AppPath + '\\' + name), so its file-name comparison matches.
			if (!oLang.Init(AppPath + '\\' + sLangFile, "DuplicateRemover", true))
			{
				oLang = new CLang();
				if (!oLang.Init(AppPath + '\\' + "DuplicateRemover_EN.lng", "DuplicateRemover", true))
					oLang = new CLang();
			}
			Lang = oLang;
			CompareLib.ConfigLogEx((int)Options.LogLevel, Options.CL_ExtraLogLevel);

			Lib = new CLorlaRel(LogFolder, Path.Combine(AppPath, "help"), Lang["LID_PRODUCT_NAME"]);
			frmDummy = new FormDummy();
		}

		/// <summary>Saves the settings and releases what Init created.</summary>
		public static void Done()
		{
			try
			{
				Options?.Save();
				if (frmDummy != null && !frmDummy.IsDisposed)
					frmDummy.Dispose();
				frmDummy = null;
				Log.Info(dbgMODULENAME + ".Done", "End");
			}
			catch (Exception ex)
			{
				Log.Error(dbgMODULENAME + ".Done", ex);
			}
		}

		#endregion Init / Done

		#region Helpers

		/// <summary>True in debug builds.</summary>
		public static bool IsDebug
		{
			get
			{
#if DEBUG
				return true;
#else
				return false;
#endif
			}
		}

		/// <summary>
		/// Folder of the DuplicateRemover assembly, without a trailing separator. CodeBase, not Location:
		/// a host may run a shadow copy, and the files beside the assembly stay in its original folder.
		/// </summary>
		public static string AppPath
		{
			get
			{
				try
				{
					string s = Path.GetDirectoryName(new Uri(typeof(Globals).Assembly.CodeBase).LocalPath);
					if (string.IsNullOrEmpty(s) || !Directory.Exists(s))
						s = Path.GetDirectoryName(typeof(Globals).Assembly.Location);
					if (!string.IsNullOrEmpty(s))
						return s.TrimEnd(Path.DirectorySeparatorChar);
				}
				catch { }
				return AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);
			}
		}

		/// <summary>Folder for log files and form dumps (next to the settings file).</summary>
		public static string LogFolder
		{
			get
			{
				string sBase = null;
				try
				{
					if (Options != null && !string.IsNullOrEmpty(Options.Filename))
						sBase = Path.GetDirectoryName(Options.Filename);
				}
				catch { }
				if (string.IsNullOrEmpty(sBase))
					sBase = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "DuplicateRemover");
				return Path.Combine(sBase, "Logs");
			}
		}

		/// <summary>Releases a COM object; any other object (or null) is left alone. Never throws.</summary>
		public static void ReleaseCOM(object o, bool bHard = false)
		{
			try
			{
				if (o != null && Marshal.IsComObject(o))
				{
					if (bHard) Marshal.FinalReleaseComObject(o);
					else Marshal.ReleaseComObject(o);
				}
			}
			catch (Exception ex)
			{
				Log.Error(dbgMODULENAME + ".ReleaseCOM", ex);
			}
		}

		public static rdoItemType GetDefaultItemType(RDOFolder f)
		{
			return (rdoItemType)f.DefaultItemType;
		}

		/// <summary>True for folders the wizard can process: a folder holding one of the Outlook item types.</summary>
		public static bool SupportedFolder(RDOFolder f)
		{
			if (f == null)
				return false;
			try
			{
				int n = f.DefaultItemType;
				return n >= (int)rdoItemType.olMailItem && n <= (int)rdoItemType.olDistributionListItem;
			}
			catch (Exception ex)
			{
				Log.Error(dbgMODULENAME + ".SupportedFolder", ex);
				return false;
			}
		}

		public static bool IsContactFolder(RDOFolder f)
		{
			try
			{
				return f != null && GetDefaultItemType(f) == rdoItemType.olContactItem;
			}
			catch (Exception ex)
			{
				Log.Error(dbgMODULENAME + ".IsContactFolder", ex);
				return false;
			}
		}

		/// <summary>Outlook-style path "\\Store\Folder\Sub".</summary>
		public static string GetFolderPath(RDOFolder f)
		{
			return GetFolderPath(f, false);
		}

		/// <summary>With bDisplay the leading backslashes are left out ("Store\Folder\Sub").</summary>
		public static string GetFolderPath(RDOFolder f, bool bDisplay)
		{
			if (f == null)
				return "";
			RDOFolder2 f2 = f as RDOFolder2;
			string s = f2 != null ? f2.FolderPath : null;
			if (string.IsNullOrEmpty(s))
				s = "\\\\" + f.Name;
			return bDisplay ? s.TrimStart('\\') : s;
		}

		public static RDOFolder GetActiveExplorerFolder()
		{
			return ActiveExplorerFolder;
		}

		/// <summary>Opens the purchase page with the UTM tags (enum names without the leading '_').</summary>
		public static void BuyOnline(EBuyOnlineUtmSource eSource, EBuyOnlineUtmMedium eMedium, EBuyOnlineCampaign eCampaign)
		{
			ShellExecute(BuyOnlineURL +
				"?utm_source=" + eSource.ToString().TrimStart('_') +
				"&utm_campaign=" + eCampaign.ToString().TrimStart('_') +
				"&utm_medium=" + eMedium.ToString().TrimStart('_'));
		}

		/// <summary>Last argument handed to ShellExecute (kept for checks).</summary>
		public static string LastShellExecute { get; private set; }

		/// <summary>Opens an address, file or folder with the system opener. Never throws.</summary>
		public static void ShellExecute(string sFileOrUrl)
		{
			try
			{
				if (string.IsNullOrEmpty(sFileOrUrl))
					return;
				string s = sFileOrUrl;
				bool bUrl = s.IndexOf("://", StringComparison.Ordinal) > 0 || s.StartsWith("mailto:", StringComparison.OrdinalIgnoreCase);
				if (Environment.OSVersion.Platform == PlatformID.Win32NT)
				{
					LastShellExecute = s;
					Process.Start(new ProcessStartInfo(s) { UseShellExecute = true });
					return;
				}
				if (!bUrl)
				{
					s = s.Replace('\\', '/');
					if (s.Length > 1) s = s.TrimEnd('/');
				}
				LastShellExecute = s;
				ProcessStartInfo psi = new ProcessStartInfo("xdg-open") { UseShellExecute = false };
				psi.Arguments = "\"" + s.Replace("\"", "\\\"") + "\"";
				using (Process.Start(psi)) { }
			}
			catch (Exception ex)
			{
				Log.Error(dbgMODULENAME + ".ShellExecute", ex, sFileOrUrl);
			}
		}

		/// <summary>
		/// Sets lbl.Text to sMarkup without the &lt;link&gt;...&lt;/link&gt; tags and makes the tagged part the link.
		/// Without tags the whole text becomes the link.
		/// </summary>
		public static void LinkLabel_SetLink(LinkLabel lbl, string sMarkup)
		{
			if (lbl == null)
				return;
			string s = sMarkup ?? "";
			int iStart = s.IndexOf("<link>", StringComparison.OrdinalIgnoreCase);
			int iEnd = iStart < 0 ? -1 : s.IndexOf("</link>", iStart + 6, StringComparison.OrdinalIgnoreCase);
			if (iStart < 0 || iEnd < 0)
			{
				lbl.Text = s;
				lbl.LinkArea = new LinkArea(0, s.Length);
				return;
			}
			string sLink = s.Substring(iStart + 6, iEnd - iStart - 6);
			lbl.Text = s.Substring(0, iStart) + sLink + s.Substring(iEnd + 7);
			lbl.LinkArea = new LinkArea(iStart, sLink.Length);
		}

		#endregion Helpers
	}
}
