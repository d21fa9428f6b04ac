/*
 * A wizard page with one text box for the namespace of the generated classes. The constructor sets
 * the texts WizardForm shows above the page. Load binds the box to the Namespace property of
 * BindingObject. Validating checks the box with PreferencesForm.ValidateNamespace and the page's
 * ErrorProvider.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Lornerel.Dali.DaliStudio
{
	/// <summary>
	/// First page of the settings wizard: the namespace of the generated classes, checked as the
	/// Build tab of PreferencesForm checks it.
	/// </summary>
	public class NamespaceWizardPageControl : Lornerel.Dali.DaliStudio.WizardPageControl
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.TextBox namespaceTextBox;

		public NamespaceWizardPageControl()
		{
			InitializeComponent();

			Header = "Namespace";
			Body = "Specify the namespace the generated classes will be placed in. It is a good practice to always use a namespace other than the default.";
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
			this.namespaceTextBox = new System.Windows.Forms.TextBox();
			System.Windows.Forms.Label label1;
			label1 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			//
			// label1
			//
			label1.AutoSize = true;
			label1.Location = new System.Drawing.Point(47, 140);
			label1.Name = "label1";
			label1.Size = new System.Drawing.Size(64, 13);
			label1.TabIndex = 0;
			label1.Text = "Namespace";
			//
			// namespaceTextBox
			//
			this.namespaceTextBox.Location = new System.Drawing.Point(50, 156);
			this.namespaceTextBox.Name = "namespaceTextBox";
			this.namespaceTextBox.Size = new System.Drawing.Size(291, 20);
			this.namespaceTextBox.TabIndex = 1;
			this.namespaceTextBox.Validating += new System.ComponentModel.CancelEventHandler(this.namespaceTextBox_Validating);
			//
			// NamespaceWizardPageControl
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.Controls.Add(this.namespaceTextBox);
			this.Controls.Add(label1);
			this.Name = "NamespaceWizardPageControl";
			this.Load += new System.EventHandler(this.NamespaceWizardPageControl_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private void NamespaceWizardPageControl_Load(object sender, System.EventArgs e)
		{
			// Binding waits for Load because WizardForm hands BindingObject over only before the
			// page is first shown.
			namespaceTextBox.DataBindings.Add(new Binding("Text", BindingObject, "Namespace", false, DataSourceUpdateMode.OnPropertyChanged));
		}

		/// <summary>
		/// Cancelling keeps the wizard on this page until the namespace passes; the check clears
		/// its own earlier error.
		/// </summary>
		private void namespaceTextBox_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// The same check the preferences form uses, so both places accept the same namespaces.
			if( !PreferencesForm.ValidateNamespace(namespaceTextBox, ErrorProvider) )
			{
				e.Cancel = true;
			}
		}
	}
}
