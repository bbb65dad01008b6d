namespace DuplicateRemover
{
	/// <summary>
	/// What the engines (Wizard.DR/SC/JC) drive while they work: the progress values are in
	/// Wizard.fp.Progress_*, Cancel sets Wizard.fp.Progress_bCancelling.
	/// </summary>
	internal interface IWizardProgress
	{
		/// <summary>Resets the bar and texts for the current Wizard.fp.nMode / Progress_nMode.</summary>
		void Progress_Init();
		/// <summary>Redraws from Progress_SearchCur/Max (searching) or Progress_ProcessCur/Max (processing).</summary>
		void Progress_OnChange();
		/// <summary>Pumps messages so Cancel can be clicked; nWaitMs &gt; 0 also waits that long.</summary>
		void Progress_DoEvents(int nWaitMs);
	}
}
