using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using JaldaRel.Licensing.Wrapper;
using Microsoft.Win32;
using Redemption;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DuplicateRemover.Tests
{
	/// <summary>Shared set-up: the program's Globals over a fresh copy of the sample profile.</summary>
	internal static class TestEnv
	{
		static readonly string s_dir = Path.Combine(Path.GetTempPath(), "drtests-" + Guid.NewGuid().ToString("N"));
		static bool s_bInit;

		/// <summary>Creates Globals once (settings in a temp folder); licence off.</summary>
		public static void Init()
		{
			CLib4Team.Test_SetLicensed(false);
			if (s_bInit) return;
			Directory.CreateDirectory(s_dir);
			Globals.Init(Path.Combine(s_dir, "Options.xml"));
			s_bInit = true;
		}

		/// <summary>Opens a fresh copy of example/sample-profile.xml; ProfilePath is its data file.</summary>
		public static RDOSession OpenSample(out string sProfilePath)
		{
			Init();
			sProfilePath = Path.Combine(s_dir, Guid.NewGuid().ToString("N") + ".xml");
			File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample-profile.xml"), sProfilePath);
			RDOSession session = new RDOSession();
			session.LogonFromFile(sProfilePath);
			Globals.Sessions.AddSession(session);
			return session;
		}

		/// <summary>A test's own call: the licensing stand-in answers licensed until the next Init.</summary>
		public static void SetLicensed() { CLib4Team.Test_SetLicensed(true); }

		/// <summary>Closes the wizard windows left open, disconnects the add-in, forgets dismissed groups, resets the run.</summary>
		public static void EndRun(AddIn addIn)
		{
			Form frm;
			while ((frm = Wizard.GetActiveWizardForm()) != null)
			{
				frm.Close();
				Pump(() => frm.IsDisposed || !frm.Visible, 3000);
				if (!frm.IsDisposed && frm.Visible) break;
			}
			if (addIn != null)
			{
				string sOptions = Globals.Options.Filename;
				addIn.OnDisconnection();
				Globals.Init(sOptions);
			}
			Wizard.fp = new Wizard.TFP();
			Registry.CurrentUser.DeleteSubKeyTree(CFoundGroup.REG_DISMISSED, false);
			Init();
		}

		/// <summary>Runs the message loop until the condition holds (false on time-out).</summary>
		public static bool Pump(Func<bool> until, int nMaxMs = 15000)
		{
			DateTime end = DateTime.Now.AddMilliseconds(nMaxMs);
			while (!until())
			{
				if (DateTime.Now > end) return false;
				Application.DoEvents();
				System.Threading.Thread.Sleep(10);
			}
			return true;
		}

		/// <summary>
		/// Runs act on the first visible T that matches, once it opens (a modal dialog opens inside the caller's click).
		/// With onFail, an exception in act goes there with the form. The timer goes into lstTimers for the test's
		/// Dispose; without a list it is disposed once it has run.
		/// </summary>
		public static void When<T>(List<Timer> lstTimers, Action<T> act, Func<Form, bool> match = null, Action<Exception, T> onFail = null) where T : Form
		{
			Timer t = new Timer { Interval = 50 };
			if (lstTimers != null) lstTimers.Add(t);
			t.Tick += (s, e) =>
			{
				T f = Application.OpenForms.OfType<T>().FirstOrDefault(x => x.Visible && (match == null || match(x)));
				if (f == null) return;
				t.Stop();
				if (lstTimers == null) t.Dispose();
				if (onFail == null) { act(f); return; }
				try { act(f); }
				catch (Exception ex) { onFail(ex, f); }
			};
			t.Start();
		}

		/// <summary>The one control below parent with this name.</summary>
		public static T Find<T>(Control parent, string sName) where T : Control
		{
			return (T)parent.Controls.Find(sName, true).Single();
		}

		/// <summary>Clicks a wizard button, as a user can only when it is shown and enabled.</summary>
		public static void Click(CtlWizardBase w, EWizardButton eBtn)
		{
			Button btn = (Button)w.GetWizardButton(eBtn);
			Assert.True(btn.Visible && btn.Enabled, eBtn + " is not clickable");
			btn.PerformClick();
		}

		/// <summary>The count shown on a results page's stat line.</summary>
		public static string Stat(CtlWizardPageBase page, string sName)
		{
			return Find<Label>(page, "lblStat_" + sName + "_count").Text;
		}

		/// <summary>All controls below c, depth first.</summary>
		public static IEnumerable<Control> Descendants(Control c)
		{
			foreach (Control x in c.Controls)
			{
				yield return x;
				foreach (Control y in Descendants(x)) yield return y;
			}
		}

		/// <summary>The first node below nodes with this text, depth first (null: none).</summary>
		public static TreeNode FindNode(TreeNodeCollection nodes, string sText)
		{
			foreach (TreeNode n in nodes)
			{
				if (n.Text == sText) return n;
				TreeNode r = FindNode(n.Nodes, sText);
				if (r != null) return r;
			}
			return null;
		}

		/// <summary>Number of items in the profile data file whose element text contains the value.</summary>
		public static int CountInFile(string sProfilePath, string sValue)
		{
			string s = File.ReadAllText(sProfilePath);
			int n = 0, i = 0;
			while ((i = s.IndexOf(sValue, i, StringComparison.Ordinal)) >= 0) { n++; i += sValue.Length; }
			return n;
		}
	}
}
