namespace DuplicateRemover
{
	// UTM tags of the purchase page; the value sent is the name without the leading '_'.
	internal enum EBuyOnlineUtmSource
	{
		_1stwizardstep,
		_2ndwizardstep,
		_3rdwizardstep,
		_junkwizard,
		_noncontactwizard,
		_similarswizard,
	}

	internal enum EBuyOnlineUtmMedium
	{
		_1stwizardstep_button,
		_2ndwizardstep_button,
		_3rdwizardstep_button,
		_junkwizard_button,
		_noncontactwizard_button,
		_similarswizard_button,
	}

	internal enum EBuyOnlineCampaign
	{
		_duplicateremoveraddin,
	}
}
