/*
 * Wizard page asking whether generated classes should derive from DaliObject, through one checkbox
 * that starts checked. On load, the checkbox is bound to the ExtendDaliObject property of the base
 * page's BindingObject.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Lornerel.Dali;

namespace Lornerel.Dali.DaliStudio
{
	public class DaliObjectWizardPageControl : WizardPageControl
	{
		private IContainer components;
		private CheckBox extendDaliObjectCheckBox;

		public DaliObjectWizardPageControl()
		{
			InitializeComponent();

			Header = "Derive from DaliObject";
			Body = "While it is not required to derive your data objects from DaliObject, doing so provides benefits in efficiency and features.";
		}


		/// <summary>
		/// Reads and writes the checkbox directly, so it shares the value that the binding keeps in
		/// sync.
		/// </summary>
		public bool ExtendDaliObject
		{
			get { return extendDaliObjectCheckBox.Checked; }
			set { extendDaliObjectCheckBox.Checked = value; }
		}

		private void DaliObjectWizardPageControl_Load(object sender, EventArgs e)
		{
			// OnPropertyChanged pushes every click to BindingObject at once, not on validation.
			extendDaliObjectCheckBox.DataBindings.Add(new Binding("Checked", BindingObject, "ExtendDaliObject", false, DataSourceUpdateMode.OnPropertyChanged));
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			extendDaliObjectCheckBox = new CheckBox();
			this.SuspendLayout();
			// 
			// extendDaliObjectCheckBox
			// 
			extendDaliObjectCheckBox.AutoSize = true;
			extendDaliObjectCheckBox.Checked = true;
			extendDaliObjectCheckBox.CheckState = CheckState.Checked;
			extendDaliObjectCheckBox.Location = new Point(50, 163);
			extendDaliObjectCheckBox.Name = "extendDaliObjectCheckBox";
			extendDaliObjectCheckBox.Size = new Size(260, 17);
			extendDaliObjectCheckBox.TabIndex = 2;
			extendDaliObjectCheckBox.Text = "Derive classes from DaliObject?  (Recommended)";
			extendDaliObjectCheckBox.UseVisualStyleBackColor = true;
			// 
			// DaliObjectWizardPageControl
			// 
			this.AutoScaleDimensions = new SizeF(6f, 13f);
			this.Controls.Add(extendDaliObjectCheckBox);
			this.Name = "DaliObjectWizardPageControl";
			this.Load += new EventHandler(DaliObjectWizardPageControl_Load);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
