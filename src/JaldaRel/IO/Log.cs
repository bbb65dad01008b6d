/*
 * Appends lines to one file, each stamped with the time, the managed thread id and a kind such as
 * ERROR or TIMING, filtered by a level taken from a caller's delegate. The level is read in the
 * constructor and again only on Level_Reload, so a changed setting has no effect until then. Every
 * public writer ends in Write, which drops the line when needed and swallows any I/O failure.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace JaldaRel.IO
{
	/// <summary>
	/// Process log: appends lines to one file. Errors, warnings and failed asserts are written at
	/// every level except None; Info at Min, Info2 at Average, Info3 and InfoFormat1 at Full.
	/// No method throws.
	/// </summary>
	public class Log
	{
		/// <summary>
		/// Compared with &lt; in Write: a line is written only when the current level is at or
		/// above that line's minimum.
		/// </summary>
		public enum ELevel
		{
			None = 0,
			Min = 1,
			Average = 2,
			Full = 3
		}

		private readonly object m_lock = new object();
		private readonly string m_sFilename;	// null: a dummy log that discards everything
		private ELevel m_nLevel;
		private readonly Func<ELevel> m_fnLevel;
		private readonly Stopwatch m_swTiming = new Stopwatch();

		/// <param name="sFilename">log file (created on the first write); null discards everything</param>
		/// <param name="fnLevel">source of the level, read now and by Level_Reload</param>
		public Log(string sFilename, Func<ELevel> fnLevel)
		{
			m_sFilename = sFilename;
			m_fnLevel = fnLevel;
			Level_Reload();
		}

		public static Log CreateDummyLog()
		{
			return new Log(null, null);
		}

		public string Filename { get { return m_sFilename; } }

		public void Level_Reload()
		{
			// Logging is turned off, not failed, when there is no delegate or the delegate throws.
			try { m_nLevel = m_fnLevel == null ? ELevel.None : m_fnLevel(); }
			catch { m_nLevel = ELevel.None; }
		}

		public void Error(string module, Exception ex, string detail = null)
		{
			string s = ex == null ? "(null exception)" : ex.GetType().FullName + ": " + ex.Message;
			if (!string.IsNullOrEmpty(detail))
				s += " [" + detail + "]";
			if (ex != null && ex.StackTrace != null)
				s += Environment.NewLine + ex.StackTrace;
			Write(ELevel.Min, "ERROR", module, s);
		}

		public void Error(string module, int code, string detail)
		{
			Write(ELevel.Min, "ERROR", module, "code " + code + ": " + detail);
		}

		public void Assert(bool condition, string module, string detail)
		{
			if (!condition)
				Write(ELevel.Min, "ASSERT", module, detail);
		}

		public void Warning(string module, string text)
		{
			Write(ELevel.Min, "WARN", module, text);
		}

		public void Info(string module, string text)
		{
			Write(ELevel.Min, "INFO", module, text);
		}

		public void Info2(string module, string text)
		{
			Write(ELevel.Average, "INFO2", module, text);
		}

		public void Info3(string module, string text)
		{
			Write(ELevel.Full, "INFO3", module, text);
		}

		public void InfoFormat1(string module, string format, params object[] args)
		{
			// The level is checked before formatting, so a dropped line costs no string.Format.
			// With no args the format is taken as-is, so literal braces can't throw, and a bad
			// format falls back to the raw text.
			if (m_nLevel < ELevel.Full || m_sFilename == null)
				return;
			string s;
			try { s = (args == null || args.Length == 0) ? format : string.Format(format, args); }
			catch { s = format; }
			Write(ELevel.Full, "INFO", module, s);
		}

		public void TimingStart()
		{
			// One shared stopwatch, so only one measurement at a time. TimingEnd reads it without
			// stopping it.
			m_swTiming.Restart();
		}

		public void TimingEnd(string module, string action)
		{
			Write(ELevel.Min, "TIMING", module, action + ": " + m_swTiming.ElapsedMilliseconds + " ms");
		}

		private void Write(ELevel nMinLevel, string sKind, string module, string text)
		{
			if (m_sFilename == null || m_nLevel == ELevel.None || m_nLevel < nMinLevel)
				return;
			try
			{
				string sLine = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " [" +
					System.Threading.Thread.CurrentThread.ManagedThreadId + "] " + sKind + " " +
					module + ": " + text + Environment.NewLine;
				// Serializes appends made by threads that share this instance.
				lock (m_lock)
				{
					Directory.CreateDirectory(Path.GetDirectoryName(m_sFilename));
					File.AppendAllText(m_sFilename, sLine, Encoding.UTF8);
				}
			}
			catch { }
		}
	}
}
