/*
 * A hidden helper form that postpones showing the wizard and merge forms, and running commands,
 * until a later timer tick on its own thread. A caller stores the request in fields and enables a
 * 1 ms timer. The tick handler reads and clears the request, stops its timer and then builds the
 * form. Each timer holds only one pending request, so a second call made before the tick
 * overwrites the first.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace DuplicateRemover
{
	// =========================================================================

	class FormDummy : Form
	{	
		public FormDummy()
		{
			// If the tick runs while FormToShow is None, it falls into the default case and only
			// logs an error.
			this.FormToShow = EShowForm.None;
			InitializeComponent();
		}

		const string dbgMODULENAME = "FormDummy";

		/// <summary>
		/// Pending request read by timerShowForm_Tick. None means nothing is waiting.
		/// </summary>
		public enum EShowForm
		{
			None = 0,
			Wizard = 1,
			MergeSimilars = 2,
			Wizard2 = 3,
		}

		/// <summary>
		/// Holds the ShowFormWizard arguments until the tick passes them to the FormWizard or
		/// FormWizard2 constructor.
		/// </summary>
		private struct TFormWizard
		{
			public string keyStartPage;
			public Stack<string> stkHistory;
			public Rectangle? prcWizard;
			public Rectangle? prcParent;
			public bool btnBackVista_ForceVisible;
		}

		public EShowForm FormToShow { get; private set; }
		
		//*********************************************************************
		//*** Interfaces

		public void ShowFormWizard(EWizard eWizard, string keyStartPage, Stack<string> stkHistory, Rectangle? prcWizard, Rectangle? prcParent, bool btnBackVista_ForceVisible)
		{
			// Any value other than EWizard.FormWizard selects Wizard2.
			this.FormToShow = (eWizard == EWizard.FormWizard) ? EShowForm.Wizard : EShowForm.Wizard2;
			this.m_fpWizard.keyStartPage = keyStartPage;
			this.m_fpWizard.stkHistory = stkHistory;
			this.m_fpWizard.prcWizard = prcWizard;
			this.m_fpWizard.prcParent = prcParent;
			this.m_fpWizard.btnBackVista_ForceVisible = btnBackVista_ForceVisible;
			// The timer's interval is 1 ms, so the form is built on a later pass of the message
			// loop rather than inside this call.
			this.timerShowForm.Enabled = true;
		}
		private TFormWizard m_fpWizard;

		public void ShowFormMergeSimilars(Rectangle rcWizard)
		{
			this.FormToShow = EShowForm.MergeSimilars;
			// Passed to the FormMergeSimilars constructor on the tick.
			this.FormMergeSimilars_rcWizard = rcWizard;
			this.timerShowForm.Enabled = true;
		}
		private Rectangle FormMergeSimilars_rcWizard;

		//*********************************************************************

		private void timerShowForm_Tick(object sender, EventArgs ea)
		{
			try
			{
				// Captured before the reset below, so the switch acts on the request that caused
				// this tick.
				var eShow = this.FormToShow;

				// Disable the timer before showing a modal form, because
				// it will process some events before returning, including the tick event of the disabled timer.
				this.timerShowForm.Enabled = false;
				this.FormToShow = EShowForm.None;

				switch (eShow)
				{
					case EShowForm.MergeSimilars:
						{
							FormMergeSimilars fmsForm = null;
							// The owner is replaced with the active window only when the stored
							// one is not valid.
							if (!Wizard.fp.wndOwner_IsValid())
								Wizard.fp.wndOwner = WinApi.GetActiveWin32Window(true);
							fmsForm = new FormMergeSimilars(this.FormMergeSimilars_rcWizard);
							// A modeless merge form is shown without an owner and is not disposed
							// here.
							if (Wizard.fp.nModalMode != EWizardModalMode.wmmModeless)
							{
								fmsForm.ShowDialog(Wizard.fp.wndOwner);
								fmsForm.Dispose();	// a closed modal form is not disposed by itself
							}
							else
								fmsForm.Show();
							break;
						}
					case EShowForm.Wizard2:
					case EShowForm.Wizard:
						{
							CtlWizardBase wizardForm = null;
							if (!Wizard.fp.wndOwner_IsValid())
								Wizard.fp.wndOwner = WinApi.GetActiveWin32Window(true);
							// Both wizard kinds are built from the same saved snapshot. Only the
							// concrete class differs.
							wizardForm = (eShow == EShowForm.Wizard) ?
								  new FormWizard(this.m_fpWizard.keyStartPage, this.m_fpWizard.stkHistory, prcWizard: this.m_fpWizard.prcWizard, prcParent: this.m_fpWizard.prcParent)
								: (CtlWizardBase)new FormWizard2(this.m_fpWizard.keyStartPage, this.m_fpWizard.stkHistory, prcWizard: this.m_fpWizard.prcWizard, prcParent: this.m_fpWizard.prcParent);
							wizardForm.btnBackVista_ForceVisible = this.m_fpWizard.btnBackVista_ForceVisible;

							// A modeless first page returns at once. The modal path blocks in
							// ShowDialog until the wizard closes, then disposes it.
							if (!wizardForm.IsFirstPageModal())
								wizardForm.Show();
							else
							{
								if (Wizard.fp.wndOwner_IsValid())
									wizardForm.ShowDialog(Wizard.fp.wndOwner);
								else
									wizardForm.ShowDialog();
								wizardForm.Dispose();
							}
							break;
						}
					default:
						{
							// Caught below and logged, so nothing is shown.
							throw new System.Exception("Unknown nFormToShow(" + eShow.ToString() + ")");
						}
				}
			}
			catch (System.Exception e)
			{
				// The exception is not rethrown. The timer is already off, so the request is not
				// retried.
				Globals.Log.Error(dbgMODULENAME + ".timerShowForm_Tick", e);
			}
		}

		//*********************************************************************
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Delivers the pending FormToShow request.
		/// </summary>
		private System.Windows.Forms.Timer timerShowForm;
		/// <summary>
		/// Delivers the pending m_actExecRibbonControl.
		/// </summary>
		private Timer tmrExecRibbonControl;
		private Timer tmrLorlaRel_InitCompleteDelayed;
		private Timer tmrQuickStart;

		//*********************************************************************

		private void FormDummy_Load(object sender, EventArgs e)
		{
		}

		//*********************************************************************

		private void FormDummy_FormClosed(object sender, FormClosedEventArgs e)
		{
			// Stops any pending timer so no tick handler runs after the form has closed.
			this.tmrExecRibbonControl.Enabled = false;
			this.tmrLorlaRel_InitCompleteDelayed.Enabled = false;
			this.tmrQuickStart.Enabled = false;
		}

		/// <summary>Runs a host command later, on this window's thread (tmrExecRibbonControl).</summary>
		public void ExecRibbonControl(Action actCommand)
		{
			// Only the latest action is kept. An action that has not run yet is replaced.
			this.m_actExecRibbonControl = actCommand;
			this.tmrExecRibbonControl.Interval = 1;
			this.tmrExecRibbonControl.Enabled = true;
		}
		private Action m_actExecRibbonControl;

		private void ExecRibbonControl_OnTimer(object sender, EventArgs e)
{
			// The timer is stopped and the field cleared before the call, so an action that queues
			// another through ExecRibbonControl keeps it, and a throwing action does not repeat.
			this.tmrExecRibbonControl.Enabled = false;
			Action actCommand = this.m_actExecRibbonControl;
			this.m_actExecRibbonControl = null;
			try
			{
				if (actCommand != null)
					actCommand();
			}
			catch (System.Exception ex)
			{
				Globals.Log.Error(dbgMODULENAME + ".ExecRibbonControl_OnTimer", ex);
			}
		}

		private void LorlaRel_InitCompleteDelayed_Tick(object sender, EventArgs ea)
		{
		}

		//*********************************************************************

		private void tmrQuickStart_Tick(object sender, EventArgs e)
		{
		}

		//*********************************************************************

		#region Windows Form Designer generated code

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// The four timers were created with components as their container, so they are
			// disposed here with it.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.timerShowForm = new System.Windows.Forms.Timer(this.components);
			this.tmrExecRibbonControl = new System.Windows.Forms.Timer(this.components);
			this.tmrLorlaRel_InitCompleteDelayed = new System.Windows.Forms.Timer(this.components);
			this.tmrQuickStart = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();
			// 
			// timerShowForm
			// 
			this.timerShowForm.Interval = 1;
			this.timerShowForm.Tick += new System.EventHandler(this.timerShowForm_Tick);
			// 
			// tmrExecRibbonControl
			// 
			this.tmrExecRibbonControl.Tick += new System.EventHandler(this.ExecRibbonControl_OnTimer);
			// 
			// tmrLorlaRel_InitCompleteDelayed
			// 
			this.tmrLorlaRel_InitCompleteDelayed.Interval = 250;
			this.tmrLorlaRel_InitCompleteDelayed.Tick += new System.EventHandler(this.LorlaRel_InitCompleteDelayed_Tick);
			// 
			// tmrQuickStart
			// 
			this.tmrQuickStart.Interval = 250;
			this.tmrQuickStart.Tick += new System.EventHandler(this.tmrQuickStart_Tick);
			// 
			// FormDummy
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(386, 141);
			this.Name = "FormDummy";
			this.Text = "FormDummy";
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FormDummy_FormClosed);
			this.Load += new System.EventHandler(this.FormDummy_Load);
			this.ResumeLayout(false);

		}

		#endregion
	}
}
