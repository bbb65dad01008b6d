/*
 * Each public Show… method passes a fixed label name, default text, icon and buttons to Show. Show
 * builds the box, runs it modally over the active window, turns the answer into a plain result and
 * logs it. The constructor creates the controls and lets LocalizeForm replace texts by control
 * name. Only after that does DoLayout size the form to the final text, before DPI scaling, so
 * translated text of any length fits.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DuplicateRemover
{
	/// <summary>
	/// Small question/note boxes of the wizards: an icon, a text and Yes/No or OK buttons. The text label is named
	/// per message (lblSkippedSimilars, ...) so a language file can translate each one through LocalizeForm.
	/// bDemoMode (FormDebug previews) shows the box only: the answer is not logged as a user decision.
	/// Closing a Yes/No box any other way counts as No.
	/// </summary>
	internal class FormMsgbox : Form
	{
		private const string dbgMODULENAME = "FormMsgbox";
		private PictureBox picIcon;
		private Label lblText;
		private List<Button> m_lstButtons = new List<Button>();

		public static DialogResult ShowSkippedSimilarsQuestion(bool bDemoMode = false)
		{
			return Show("lblSkippedSimilars", "You skipped some groups of similar contacts.\nDo you want to review the skipped groups now?",
				SystemIcons.Question, MessageBoxButtons.YesNo, bDemoMode, "ShowSkippedSimilarsQuestion");
		}
		public static DialogResult ShowEmptyContactsQuestion(bool bDemoMode = false)
		{
			return Show("lblEmptyContacts", "Some contacts have no name, company, e-mail address or phone number.\nDo you want to remove these empty contacts?",
				SystemIcons.Question, MessageBoxButtons.YesNo, bDemoMode, "ShowEmptyContactsQuestion");
		}
		public static DialogResult ShowEditedJunksNote(bool bDemoMode = false)
		{
			return Show("lblEditedJunks", "Your changes to the edited contacts will now be saved.\nEdited contacts are no longer treated as junk and will not be deleted.",
				SystemIcons.Information, MessageBoxButtons.OK, bDemoMode, "ShowEditedJunksNote");
		}
		public static DialogResult ShowSuggestedStageQuestion(bool bDemoMode = false)
		{
			return Show("lblSuggestedStage", "We recommend continuing with the next step of the cleanup.\nDo you want to continue?",
				SystemIcons.Question, MessageBoxButtons.YesNo, bDemoMode, "ShowSuggestedStageQuestion");
		}

		private static DialogResult Show(string sLabelName, string sText, Icon icon, MessageBoxButtons buttons, bool bDemoMode, string sFunc)
		{
			// None is returned when building or showing the box throws.
			DialogResult res = DialogResult.None;
			try
			{
				// The form is disposed right after the modal call, which also frees its icon
				// bitmap.
				using (FormMsgbox frm = new FormMsgbox("FormMsgbox", sLabelName, sText, icon, buttons))
					res = frm.ShowDialog(WinApi.GetActiveWin32Window(true));
				// On a Yes/No box, Esc already gives No through CancelButton, and the close box
				// gives Cancel, which is turned into No here.
				if (buttons == MessageBoxButtons.YesNo && res != DialogResult.Yes) res = DialogResult.No;
				// The logged value is the result after that change.
				if (!bDemoMode) Globals.Log.Info(dbgMODULENAME + "." + sFunc, res.ToString());
			}
			catch (Exception ex)
			{
				Globals.Log.Error(dbgMODULENAME + "." + sFunc, ex);
			}
			return res;
		}

		/// <summary>
		/// Builds the box. The caption "{PN}" becomes the product name. AutoScaleMode is None, so the Scale call
		/// is the only DPI scaling.
		/// </summary>
		protected FormMsgbox(string sName, string sLabelName, string sText, Icon icon, MessageBoxButtons buttons)
		{
			SuspendLayout();
			picIcon = new PictureBox();
			picIcon.Name = "picIcon";
			picIcon.Location = new Point(16, 16);
			picIcon.Size = new Size(32, 32);
			picIcon.SizeMode = PictureBoxSizeMode.CenterImage;
			// The bitmap is created here and owned by this form; Dispose frees it.
			picIcon.Image = icon.ToBitmap();
			lblText = new Label();
			lblText.Name = sLabelName;
			lblText.AutoSize = false;
			lblText.Location = new Point(62, 16);
			lblText.Text = sText;
			Controls.Add(picIcon);
			Controls.Add(lblText);
			if (buttons == MessageBoxButtons.YesNo)
			{
				AddButton("btnYes", "Yes", DialogResult.Yes);
				AddButton("btnNo", "No", DialogResult.No);
			}
			else if (buttons == MessageBoxButtons.OKCancel)
			{
				AddButton("btnOK", "OK", DialogResult.OK);
				AddButton("btnCancel", "Cancel", DialogResult.Cancel);
			}
			else
				AddButton("btnOK", "OK", DialogResult.OK);
			// The first button is the default and the last one answers Esc: Yes and No, OK and
			// Cancel, or OK for both roles.
			AcceptButton = m_lstButtons[0];
			CancelButton = m_lstButtons[m_lstButtons.Count - 1];

			AutoScaleMode = AutoScaleMode.None;
			Font = new Font("Segoe UI", 10F, FontStyle.Regular, GraphicsUnit.Point);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowIcon = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Name = sName;
			// The "{PN}" placeholder passes through localization and is replaced by the product
			// name afterwards.
			Text = "{PN}";
			ResumeLayout(false);

			// Runs before DoLayout, so the measuring uses the translated text.
			Globals.Lang.LocalizeForm(this);
			// A null caption is taken as empty before the replacement.
			Text = (Text ?? string.Empty).Replace("{PN}", Globals.Lang["LID_PRODUCT_NAME"]);
			DoLayout();
			Scale(WinApi.PrimaryDPIScaleFactor);
		}

		private void AddButton(string sName, string sText, DialogResult dr)
		{
			Button btn = new Button();
			btn.Name = sName;
			btn.Text = sText;
			btn.DialogResult = dr;
			btn.Size = new Size(96, 30);
			btn.UseVisualStyleBackColor = true;
			btn.TabIndex = m_lstButtons.Count;
			m_lstButtons.Add(btn);
			Controls.Add(btn);
		}

		// Text width is limited to 440 px; the buttons sit right-aligned under the text.
		private void DoLayout()
		{
			// Measures the text wrapped at 440 px at most; NoPrefix keeps '&' as a literal
			// character, not a mnemonic.
			Size szText = TextRenderer.MeasureText(lblText.Text, Font, new Size(440, 0), TextFormatFlags.WordBreak | TextFormatFlags.NoPrefix);
			lblText.Size = new Size(szText.Width + 4, szText.Height + 4);
			// Buttons are 96 px wide with 8 px gaps; for example, two buttons need 2 × 96 + 8 =
			// 200 px.
			int nButtonsWidth = m_lstButtons.Count * 96 + (m_lstButtons.Count - 1) * 8;
			// The width is the text's right edge plus 20, or the buttons plus 16 px on each side,
			// whichever is wider. For example, text ending at 400 px with two buttons gives
			// max(420, 232) = 420.
			int cx = Math.Max(lblText.Right + 20, nButtonsWidth + 32);
			int y = Math.Max(picIcon.Bottom, lblText.Bottom) + 20;
			// The first button's x is chosen so that the last button ends 16 px from the right
			// edge.
			int x = cx - 16 - nButtonsWidth;
			foreach (Button btn in m_lstButtons)
			{
				btn.Location = new Point(x, y);
				x += btn.Width + 8;
			}
			// The height is the 30 px button row plus a 14 px bottom margin.
			ClientSize = new Size(cx, y + 30 + 14);
		}

		protected override void Dispose(bool disposing)
		{
			// Frees the bitmap made in the constructor; the PictureBox itself is disposed with the
			// other controls.
			if (disposing && picIcon != null && picIcon.Image != null)
			{
				picIcon.Image.Dispose();
				picIcon.Image = null;
			}
			base.Dispose(disposing);
		}
	}
}
