/*
 * Carries a command and its arguments received from another window. It also has index-checked
 * accessors that return a caller-chosen default instead of throwing.
 */
using System;
using Microsoft.Win32;

namespace JaldaRel.Windows.Forms
{
	class CopyDataEventArgs : EventArgs
	{
		public readonly IntPtr hwndFrom;
		public readonly string CmdAndArgs;
		public readonly string Cmd;
		public readonly int cArgs;
		public readonly string[] arArgs;
		public IntPtr Result;

		public CopyDataEventArgs(IntPtr hwndFrom, string sCmd, string[] arArgs, string sCmdAndArgs)
		{
			this.hwndFrom = hwndFrom;
			this.CmdAndArgs = sCmdAndArgs;
			this.Cmd = sCmd;
			// A null array gives zero arguments, so every accessor returns its default.
			this.cArgs = (arArgs == null ? 0 : arArgs.GetLength(0));
			this.arArgs = arArgs;
			// Result starts at -1 until a handler sets it.
			this.Result = new IntPtr(-1);
		}

		public string SafeArgs(int iArg, string sDefault = null)
		{
			// With two arguments, iArg 2 or -1 returns sDefault.
			return (iArg >= 0 && iArg < this.cArgs) ? this.arArgs[iArg] : sDefault;
		}

		public int SafeArgs_GetInt(int iArg, int nDefault = 0)
		{
			int n;
			// "12" gives 12, and "abc" gives nDefault.
			return (iArg >= 0 && iArg < this.cArgs && int.TryParse(this.arArgs[iArg], out n)) ? n : nDefault;
		}

		public bool SafeArgs_GetBool(int iArg, bool bDefault = false)
		{
			bool b = bDefault;
			if (iArg >= 0 && iArg < this.cArgs)
			{
				string s = this.arArgs[iArg];
				// Matching is case-insensitive, and a nonzero integer is true. "TRUE" gives true,
				// "0" gives false and "yes" gives bDefault.
				if (String.Compare(s, "true", true) == 0)
					b = true;
				else if (String.Compare(s, "false", true) == 0)
					b = false;
				else
				{
					int n;
					if (int.TryParse(s, out n))
						b = n != 0;
					else
						b = bDefault;
				}
			}
			return b;
		}
	}
}
