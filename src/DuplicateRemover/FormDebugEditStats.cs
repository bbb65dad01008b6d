/*
 * Builds its controls in code in two columns, with one row per statistic. Each row pairs a
 * NumericUpDown with a setter closure over Wizard.fp, so the form needs no field per value.
 * Nothing is written while editing; OK runs every setter in order and closes the dialog.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DuplicateRemover
{
	/// <summary>
	/// Debug editor for the wizard statistics shown on the results page: Wizard.fp.Stats, StatsDL_*, StatsJC_* and
	/// StatsSC_*. OK writes every value back; Cancel leaves them unchanged.
	/// </summary>
	internal class FormDebugEditStats : Form
	{
		private const string dbgMODULENAME = "FormDebugEditStats";

		/// <summary>
		/// Ties an editor to the closure that writes its value back into Wizard.fp.
		/// </summary>
		private class TRow
		{
			public NumericUpDown num;
			public Action<int> fnSet;
		}
		private List<TRow> m_lstRows = new List<TRow>();
		private Button btnOK;
		private Button btnCancel;

		public FormDebugEditStats()
		{
			var fp = Wizard.fp;
			SuspendLayout();
			// y is the top of the next row; AddHeader and AddRow advance it by reference, by 26 px
			// and 28 px.
			int y = 12;
			AddHeader("Duplicates", 16, ref y);
			// Each lambda captures fp, the same object the values were read from, so OK writes
			// back into it.
			AddRow("Stats.Originals", fp.Stats.Originals, v => fp.Stats.Originals = v, 16, ref y);
			AddRow("Stats.Duplicates", fp.Stats.Duplicates, v => fp.Stats.Duplicates = v, 16, ref y);
			AddRow("Stats.Merged", fp.Stats.Merged, v => fp.Stats.Merged = v, 16, ref y);
			AddRow("Stats.Deleted", fp.Stats.Deleted, v => fp.Stats.Deleted = v, 16, ref y);
			AddRow("Stats.Conflicts_", fp.Stats.Conflicts_, v => fp.Stats.Conflicts_ = v, 16, ref y);
			AddHeader("Distribution lists", 16, ref y);
			AddRow("StatsDL_cItemsFound", fp.StatsDL_cItemsFound, v => fp.StatsDL_cItemsFound = v, 16, ref y);
			AddRow("StatsDL_cItemsProcessed", fp.StatsDL_cItemsProcessed, v => fp.StatsDL_cItemsProcessed = v, 16, ref y);
			AddRow("StatsDL_cMembersDuplicates", fp.StatsDL_cMembersDuplicates, v => fp.StatsDL_cMembersDuplicates = v, 16, ref y);
			AddRow("StatsDL_cMembersDeleted", fp.StatsDL_cMembersDeleted, v => fp.StatsDL_cMembersDeleted = v, 16, ref y);
			// The left column's bottom is kept, so the buttons end up below whichever column is
			// taller.
			int yLeft = y;
			y = 12;
			AddHeader("Junk contacts", 330, ref y);
			AddRow("StatsJC_Found", fp.StatsJC_Found, v => fp.StatsJC_Found = v, 330, ref y);
			AddRow("StatsJC_Edited", fp.StatsJC_Edited, v => fp.StatsJC_Edited = v, 330, ref y);
			AddRow("StatsJC_Deleted", fp.StatsJC_Deleted, v => fp.StatsJC_Deleted = v, 330, ref y);
			AddHeader("Similar contacts", 330, ref y);
			AddRow("StatsSC_cFound", fp.StatsSC_cFound, v => fp.StatsSC_cFound = v, 330, ref y);
			AddRow("StatsSC_cMerged", fp.StatsSC_cMerged, v => fp.StatsSC_cMerged = v, 330, ref y);
			AddRow("StatsSC_cDeleted", fp.StatsSC_cDeleted, v => fp.StatsSC_cDeleted = v, 330, ref y);
			AddRow("StatsSC_cConflicts", fp.StatsSC_cConflicts, v => fp.StatsSC_cConflicts = v, 330, ref y);
			// The buttons go 12 px under the taller column.
			y = Math.Max(y, yLeft) + 12;

			btnOK = new Button();
			btnOK.Name = "btnOK";
			btnOK.Text = "OK";
			btnOK.Location = new Point(428, y);
			btnOK.Size = new Size(90, 28);
			btnOK.Click += new EventHandler(btnOK_Click);
			btnCancel = new Button();
			btnCancel.Name = "btnCancel";
			btnCancel.Text = "Cancel";
			// Cancel closes through DialogResult alone, so no setter runs.
			btnCancel.DialogResult = DialogResult.Cancel;
			btnCancel.Location = new Point(526, y);
			btnCancel.Size = new Size(90, 28);
			Controls.Add(btnOK);
			Controls.Add(btnCancel);
			AcceptButton = btnOK;
			CancelButton = btnCancel;

			AutoScaleMode = AutoScaleMode.None;
			// The client height leaves room for the 28 px button row plus a 12 px margin.
			ClientSize = new Size(632, y + 28 + 12);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowIcon = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Name = "FormDebugEditStats";
			Text = "DEBUG - Edit Stats";
			ResumeLayout(false);
			// AutoScaleMode is None, so this Scale call is the only DPI scaling; all layout above
			// is in unscaled pixels.
			Scale(WinApi.PrimaryDPIScaleFactor);
		}

		private void AddHeader(string sText, int x, ref int y)
		{
			Label lbl = new Label();
			lbl.Text = sText;
			lbl.Font = new Font(Font, FontStyle.Bold);
			lbl.Location = new Point(x, y + 4);
			lbl.Size = new Size(280, 20);
			Controls.Add(lbl);
			y += 26;
		}

		private void AddRow(string sName, int nValue, Action<int> fnSet, int x, ref int y)
		{
			Label lbl = new Label();
			lbl.Text = sName + ":";
			lbl.Location = new Point(x + 8, y + 3);
			lbl.Size = new Size(184, 20);
			NumericUpDown num = new NumericUpDown();
			// Dots are removed from the control name; for example, "Stats.Merged" gives
			// "numStatsMerged".
			num.Name = "num" + sName.Replace(".", "");
			num.Minimum = -1000000;
			num.Maximum = 1000000;
			// The value is clamped to ±1000000 because NumericUpDown throws when set outside its
			// range; an out-of-range statistic is therefore written back clamped on OK.
			num.Value = Math.Max(num.Minimum, Math.Min(num.Maximum, nValue));
			num.Location = new Point(x + 196, y);
			num.Size = new Size(90, 22);
			Controls.Add(lbl);
			Controls.Add(num);
			m_lstRows.Add(new TRow { num = num, fnSet = fnSet });
			y += 28;
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			try
			{
				// Every row is written, changed or not. A setter that throws stops the remaining
				// rows, the error is logged, and the dialog still closes as OK.
				foreach (TRow row in m_lstRows)
					row.fnSet((int)row.num.Value);
			}
			catch (Exception ex)
			{
				Globals.Log.Error(dbgMODULENAME + ".btnOK_Click", ex);
			}
			DialogResult = DialogResult.OK;
		}
	}
}
