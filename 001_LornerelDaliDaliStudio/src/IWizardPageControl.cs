using System;

namespace Lornerel.Dali.DaliStudio
{
	/// <summary>
	/// What WizardForm needs of a page: the texts it shows above the page, whether the page is
	/// shown at all, the object and the page before it that it is handed before it is first
	/// shown, and the check run when Next is pressed. A page must also be a Control.
	/// </summary>
	public interface IWizardPageControl
	{
		string Header { get; }
		string Body { get; }
		/// <summary>
		/// Read when the wizard moves onto the page; false skips it.
		/// </summary>
		bool Display { get; }
		object BindingObject { set; }
		IWizardPageControl PreviousPage { set; }
		/// <summary>
		/// Runs the Validating handlers of the page's controls; false keeps the wizard on the page.
		/// </summary>
		bool ValidateChildren();
	}
}
