namespace DuplicateRemover
{
	/// <summary>Buttons of the wizard frame. Both back buttons report wbBack when clicked.</summary>
	internal enum EWizardButton
	{
		wbBack = 0,
		wbBackClassic = 1,
		wbBackVista = 2,
		wbNext = 3,
		wbCancel = 4,
		wbHelp = 5,
		wbActivate = 6,
		wbDebug = 7,
	}

	/// <summary>Extra buttons of FormWizard2, cast to and from EWizardButton (CtlWizard2PageDone uses 200/201).</summary>
	internal enum EWizard2Button
	{
		wbSkip = 200,
		wbReviewAndMerge = 201,
	}

	internal enum EWizardMode
	{
		Normal,
		MergeConflicts,
		JunkContacts,
		SimilarContacts,
		SimilarContactsSel,
	}

	/// <summary>The order matches the combo box of FormDebug (0..2).</summary>
	internal enum EWizardModalMode
	{
		wmmModeless = 0,
		wmmModal = 1,
		wmmModalExceptFinish = 2,
	}

	internal enum EProgressMode
	{
		epmNone,
		epmSearching,
		epmProcessing,
		epmDone,
	}

	internal enum EWizard
	{
		FormWizard,
		FormWizard2,
	}

	internal enum EWizardsSwitching
	{
		Disabled,
		OnPickFolder,
		OnNext,
	}
}
