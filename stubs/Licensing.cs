// STAND-IN for the licensing library (JaldaRel.Licensing.Wrapper: CLib4Team / CLorlaRel). It ALWAYS answers
// "unlicensed" (GetRest() != 0); activation is not possible here. Only a test's own call to Test_SetLicensed may change that.
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Windows.Forms;

namespace JaldaRel.Licensing.Wrapper
{
	public class CLib4Team
	{
		const int TRIAL_DAYS_LEFT = 14;
		static bool s_bTestLicensed;

		/// <summary>Folder whose files CompressLogs packs.</summary>
		public string LogFolder;
		/// <summary>Folder of the help topics (*.htm); ShowContextHelp opens files from here.</summary>
		public string HelpFolder;
		public string ProductName;

		public CLib4Team(string sLogFolder = null, string sHelpFolder = null, string sProductName = "Duplicate Remover")
		{
			LogFolder = sLogFolder;
			HelpFolder = sHelpFolder ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "help");
			ProductName = sProductName;
		}

		/// <summary>Only for a test's own call: makes GetRest() answer 0 (licensed) or back to unlicensed.</summary>
		public static void Test_SetLicensed(bool bLicensed) { s_bTestLicensed = bLicensed; }

		/// <summary>0 = licensed; otherwise the remaining trial days (always non-zero here).</summary>
		public int GetRest() => s_bTestLicensed ? 0 : TRIAL_DAYS_LEFT;
		public int GetRest(bool bReal) => GetRest();
		/// <summary>Debug simulation of trial/full: not available in this stand-in; changes nothing.</summary>
		public bool SetRest(int n) => false;

		public void Activate()
		{
			MessageBox.Show("Activation is not possible in this build.\nThe program runs as the free version.", ProductName + " - Activation", MessageBoxButtons.OK, MessageBoxIcon.Information);
		}
		public void ShowAbout()
		{
			MessageBox.Show(ProductName + "\n" + (GetRest() == 0 ? "Licensed" : "Free version (not activated)"), "About " + ProductName);
		}
		public void ShowContextHelp(string sTopic)
		{
			string s = Path.Combine(HelpFolder ?? "", sTopic ?? "");
			try
			{
				if (File.Exists(s)) { Process.Start(s); return; }
			}
			catch (Exception) { }
			MessageBox.Show("Help topic \"" + sTopic + "\" is not available here.", ProductName + " - Help");
		}
		/// <summary>Zips the files of LogFolder into packedFilename (a temp name when empty; bOverwrite replaces an existing archive).
		/// Returns the number of files packed, 0 when none, -1 on failure.</summary>
		public int CompressLogs(ref string packedFilename, bool bOverwrite, object oReserved)
		{
			try
			{
				if (string.IsNullOrEmpty(LogFolder) || !Directory.Exists(LogFolder)) return 0;
				string[] files = Directory.GetFiles(LogFolder);
				if (files.Length == 0) return 0;
				if (string.IsNullOrEmpty(packedFilename))
					packedFilename = Path.Combine(Path.GetTempPath(), "Logs-" + DateTime.Now.ToString("yyyyMMdd-HHmmss") + ".zip");
				if (File.Exists(packedFilename))
				{
					if (!bOverwrite) return -1;
					File.Delete(packedFilename);
				}
				int n = 0;
				using (var zip = ZipFile.Open(packedFilename, ZipArchiveMode.Create))
					foreach (string f in files)
					{
						if (string.Equals(Path.GetFullPath(f), Path.GetFullPath(packedFilename), StringComparison.OrdinalIgnoreCase)) continue;
						using (var src = new FileStream(f, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
						using (var dst = zip.CreateEntry(Path.GetFileName(f)).Open())
							src.CopyTo(dst);
						n++;
					}
				return n;
			}
			catch (Exception)
			{
				return -1;
			}
		}
	}

	public class CLorlaRel : CLib4Team
	{
		public CLorlaRel(string sLogFolder = null, string sHelpFolder = null, string sProductName = "Duplicate Remover") : base(sLogFolder, sHelpFolder, sProductName) { }

		/// <summary>The free-version limits notice.</summary>
		public void ShowLimits(string sCaption, string sBody, int n)
		{
			MessageBox.Show(sBody, sCaption, MessageBoxButtons.OK, MessageBoxIcon.Information);
		}
	}
}
