using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Lornerel.Dali.DaliStudio
{
	/// <summary>
	/// Base of the wizard pages. A page sets Header and Body in its constructor, binds its
	/// controls to BindingObject in its Load and shows its validation errors through SetError
	/// and ClearError.
	/// </summary>
	public class WizardPageControl : System.Windows.Forms.UserControl, IWizardPageControl
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ErrorProvider errorProvider;
		private string header = "";
		private string body = "";
		private object bindingObject;
		private IWizardPageControl previousPage;

		public WizardPageControl()
		{
			InitializeComponent();
		}

		#region Properties

		public string Header
		{
			get { return header; }
			set { header = value; }
		}

		public string Body
		{
			get { return body; }
			set { body = value; }
		}

		/// <summary>
		/// The object the page's controls bind to; WizardForm sets it before the page loads.
		/// </summary>
		public object BindingObject
		{
			get { return bindingObject; }
			set { bindingObject = value; }
		}

		/// <summary>
		/// The page before this one in WizardForm.WizardControls, null for the first.
		/// </summary>
		public IWizardPageControl PreviousPage
		{
			get { return previousPage; }
			set { previousPage = value; }
		}

		/// <summary>
		/// Pages that depend on an earlier choice override this to be skipped.
		/// </summary>
		public virtual bool Display
		{
			get { return true; }
		}

		/// <summary>
		/// For checks shared with other forms that take the ErrorProvider itself.
		/// </summary>
		protected ErrorProvider ErrorProvider
		{
			get { return errorProvider; }
		}

		#endregion

		protected void SetError(Control control, string message)
		{
			errorProvider.SetError(control, message);
		}

		protected void ClearError(Control control)
		{
			errorProvider.SetError(control, "");
		}

		#region Dispose
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Designer Methods
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
			this.SuspendLayout();
			//
			// errorProvider
			//
			this.errorProvider.ContainerControl = this;
			//
			// WizardPageControl
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.Name = "WizardPageControl";
			this.Size = new System.Drawing.Size(500, 290);
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
