using System.Windows.Forms;

namespace DuplicateRemover
{
	/// <summary>
	/// A page of a CtlWizardBase, found by its key. The wizard calls the virtual hooks.
	/// </summary>
	internal class CtlWizardPageBase : UserControl
	{
		protected CtlWizardBase m_wizard;
		private string m_sKey;

		protected CtlWizardPageBase()
		{
		}

		public CtlWizardPageBase(CtlWizardBase wizard, string key)
		{
			m_wizard = wizard;
			m_sKey = key;
		}

		public string Key
		{
			get { return m_sKey; }
		}

		/// <summary>Once, after the wizard was localized.</summary>
		public virtual void OnPageLocalized()
		{
		}

		public virtual void OnPageEnter()
		{
		}

		/// <param name="bWizardClosing">false = another page follows; true = the window closes</param>
		public virtual void OnPageLeave(bool bWizardClosing)
		{
		}

		/// <returns>true = handled, the wizard does nothing more</returns>
		public virtual bool OnWizardButtonClick(EWizardButton nBtn)
		{
			return false;
		}

		/// <summary>May set e.Cancel to keep the window open.</summary>
		public virtual void OnWizardClosing(object sender, FormClosingEventArgs e)
		{
		}

		/// <summary>After the Activate button was used.</summary>
		public virtual void OnActivateProduct()
		{
		}
	}
}
