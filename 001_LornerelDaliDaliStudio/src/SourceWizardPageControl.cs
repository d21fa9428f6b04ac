/*
 * A wizard page that asks whether to generate source code and, if so, which output folder and
 * language (C# or VB) to use. The check box enables or disables the panel that holds the folder
 * and language controls, and on Load all three inputs are bound two-way to BindingObject.
 * Validating handlers check the folder and the language only while generation is ticked,
 * cancelling the focus change on failure; the matching Validated handlers then clear the error.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Lornerel.Dali.DaliStudio
{
	public class SourceWizardPageControl : Lornerel.Dali.DaliStudio.WizardPageControl
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.CheckBox generateSourceCheckBox;
		private System.Windows.Forms.ComboBox languageComboBox;
		private Lornerel.Dali.DaliStudio.Controls.FileNameControl sourceFileNameControl;
		private System.Windows.Forms.Panel sourcePanel;

		public SourceWizardPageControl()
		{
			InitializeComponent();

			Header = "Source Location";
			Body = "Specify whether you would like DaliStudio to generate source code and if so, where you would like it to be placed.";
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
			this.generateSourceCheckBox = new System.Windows.Forms.CheckBox();
			this.languageComboBox = new System.Windows.Forms.ComboBox();
			this.sourceFileNameControl = new Lornerel.Dali.DaliStudio.Controls.FileNameControl();
			this.sourcePanel = new System.Windows.Forms.Panel();
			System.Windows.Forms.Label label2;
			label2 = new System.Windows.Forms.Label();
			this.sourcePanel.SuspendLayout();
			this.SuspendLayout();
			//
			// label2
			//
			label2.AutoSize = true;
			label2.Location = new System.Drawing.Point(0, 51);
			label2.Name = "label1";
			label2.Size = new System.Drawing.Size(55, 13);
			label2.TabIndex = 7;
			label2.Text = "Language";
			//
			// generateSourceCheckBox
			//
			this.generateSourceCheckBox.AutoSize = true;
			this.generateSourceCheckBox.CausesValidation = false;
			this.generateSourceCheckBox.Location = new System.Drawing.Point(50, 117);
			this.generateSourceCheckBox.Name = "generateSourceCheckBox";
			this.generateSourceCheckBox.Size = new System.Drawing.Size(132, 17);
			this.generateSourceCheckBox.TabIndex = 8;
			this.generateSourceCheckBox.Text = "Generate source code";
			this.generateSourceCheckBox.UseVisualStyleBackColor = true;
			this.generateSourceCheckBox.CheckedChanged += new System.EventHandler(this.generateSourceCheckBox_CheckedChanged);
			//
			// languageComboBox
			//
			this.languageComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.languageComboBox.FormattingEnabled = true;
			this.languageComboBox.Items.AddRange(new object[] {
			"C#",
			"VB"});
			this.languageComboBox.Location = new System.Drawing.Point(3, 67);
			this.languageComboBox.Name = "languageComboBox";
			this.languageComboBox.Size = new System.Drawing.Size(78, 21);
			this.languageComboBox.TabIndex = 5;
			this.languageComboBox.Validating += new System.ComponentModel.CancelEventHandler(this.languageComboBox_Validating);
			this.languageComboBox.Validated += new System.EventHandler(this.languageComboBox_Validated);
			//
			// sourceFileNameControl
			//
			this.sourceFileNameControl.DefaultExtension = null;
			this.sourceFileNameControl.FileName = "";
			this.sourceFileNameControl.Filter = "";
			this.sourceFileNameControl.Label = "Source code output folder";
			this.sourceFileNameControl.Location = new System.Drawing.Point(3, 3);
			this.sourceFileNameControl.Mode = Lornerel.Dali.DaliStudio.Controls.Mode.Folder;
			this.sourceFileNameControl.Name = "sourceFileNameControl";
			this.sourceFileNameControl.Size = new System.Drawing.Size(230, 36);
			this.sourceFileNameControl.TabIndex = 6;
			this.sourceFileNameControl.Validated += new System.EventHandler(this.sourceFileNameControl_Validated);
			this.sourceFileNameControl.Validating += new System.ComponentModel.CancelEventHandler(this.sourceFileNameControl_Validating);
			//
			// sourcePanel
			//
			this.sourcePanel.Controls.Add(this.sourceFileNameControl);
			this.sourcePanel.Controls.Add(this.languageComboBox);
			this.sourcePanel.Controls.Add(label2);
			this.sourcePanel.Location = new System.Drawing.Point(69, 140);
			this.sourcePanel.Name = "sourcePanel";
			this.sourcePanel.Size = new System.Drawing.Size(259, 104);
			this.sourcePanel.TabIndex = 9;
			//
			// SourceWizardPageControl
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.Controls.Add(this.sourcePanel);
			this.Controls.Add(this.generateSourceCheckBox);
			this.Name = "SourceWizardPageControl";
			this.Load += new System.EventHandler(this.SourceWizardPageControl_Load);
			this.sourcePanel.ResumeLayout(false);
			this.sourcePanel.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// The panel first follows the check box's designer state; if the binding below then
		/// changes Checked, CheckedChanged brings the panel back into step.
		/// </summary>
		private void SourceWizardPageControl_Load(object sender, System.EventArgs e)
		{
			// Set up the panel
			sourcePanel.Enabled = generateSourceCheckBox.Checked;

			// Set up the data bindings
			generateSourceCheckBox.DataBindings.Add(new Binding("Checked", BindingObject, "GenerateSource", false, DataSourceUpdateMode.OnPropertyChanged));
			sourceFileNameControl.DataBindings.Add(new Binding("FileName", BindingObject, "SourceOutputFolder", false, DataSourceUpdateMode.OnPropertyChanged));
			// A bound Language value that matches neither "C#" nor "VB" leaves the combo box with
			// no selection, which IsValidLanguage reports as missing.
			languageComboBox.DataBindings.Add(new Binding("SelectedItem", BindingObject, "Language", false, DataSourceUpdateMode.OnPropertyChanged));
		}

		/// <summary>
		/// The check box has CausesValidation set to false, so it can be unticked while the folder
		/// or language is still invalid without a cancelled Validating trapping focus.
		/// </summary>
		private void generateSourceCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			// Enable/Disable the panel
			sourcePanel.Enabled = generateSourceCheckBox.Checked;
		}

		/// <summary>
		/// The old error is cleared first so a fixed value stops showing it. An empty or all-spaces
		/// path fails; a path such as "C:\nope" that does not exist fails with the path in the
		/// message. Directory.Exists receives the untrimmed name.
		/// </summary>
		private bool IsValidFile()
		{
			ClearError(sourceFileNameControl);

			if( generateSourceCheckBox.Checked )
			{
				if( sourceFileNameControl.FileName.Trim().Length == 0 )
				{
					SetError(sourceFileNameControl, "Please provide a source output path.");
					return false;
				}
				else 
				{
					if( System.IO.Directory.Exists(sourceFileNameControl.FileName) == false )
					{
						SetError(sourceFileNameControl, String.Format("The path '{0}' is not valid.", sourceFileNameControl.FileName));
						return false;
					}
				}
			}

			return true;
		}

		/// <summary>
		/// SelectedIndex is -1 when no item is chosen.
		/// </summary>
		private bool IsValidLanguage()
		{
			ClearError(languageComboBox);

			if( generateSourceCheckBox.Checked && languageComboBox.SelectedIndex == -1)
			{
				SetError(languageComboBox, "Please select a language.");
				return false;
			}
			
			return true;
		}

		/// <summary>
		/// Setting Cancel keeps focus in the folder control until its value passes.
		/// </summary>
		private void sourceFileNameControl_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if( !IsValidFile() )
			{
				e.Cancel = true;
			}
		}

		/// <summary>
		/// Validated follows only a Validating that was not cancelled.
		/// </summary>
		private void sourceFileNameControl_Validated(object sender, System.EventArgs e)
		{
			ClearError(sourceFileNameControl);
		}

		private void languageComboBox_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if( !IsValidLanguage() )
			{
				e.Cancel = true;
			}
		}

		private void languageComboBox_Validated(object sender, System.EventArgs e)
		{
			ClearError(languageComboBox);
		}
	}
}
