/*
 * A wizard page for choosing whether to generate a compiled assembly and, if so, its output folder
 * and file name. On load, the checkbox, folder picker and file-name box are bound two-way to
 * properties of the page's BindingObject. The panel holding the folder and file inputs follows the
 * checkbox's state. Each input's Validating handler cancels the focus change while its check fails
 * and shows a message through SetError, and its Validated handler clears that message.
 */
using System;
using System.Windows.Forms;
using Lornerel.Dali.DaliStudio.Controls;
using System.ComponentModel;

namespace Lornerel.Dali.DaliStudio {
	public class AssemblyWizardPageControl : WizardPageControl {
		#region Initialization ...
		private IContainer components;
		private TextBox assemblyFilenameTextBox;
		private CheckBox generateAssemblyCheckBox;
		private FileNameControl assemblyFolderNameControl;
		private Panel assemblyPanel;

		public AssemblyWizardPageControl() {
			this.InitializeComponent();
			this.Header = "Assembly Location";
			this.Body = "Specify whether you would like DaliStudio to generate an assembly and if so, where you would like it to be placed.";
		}

		/// <summary>
		/// The panel state is set from the checkbox before the bindings exist; if the Checked
		/// binding then changes the box, CheckedChanged keeps the panel in step.
		/// </summary>
		private void AssemblyWizardPageControl_Load(object sender, EventArgs e) {
			// enable or disable the assembly panel
			this.assemblyPanel.Enabled = this.generateAssemblyCheckBox.Checked;

			// setup bindings
			this.generateAssemblyCheckBox.DataBindings.Add(new Binding("Checked", this.BindingObject, "GenerateAssembly", false, DataSourceUpdateMode.OnPropertyChanged));
			// OnPropertyChanged writes each edit to BindingObject as it happens, not only once the
			// control passes validation.
			this.assemblyFolderNameControl.DataBindings.Add(new Binding("FileName", this.BindingObject, "AssemblyOutputFolder", false, DataSourceUpdateMode.OnPropertyChanged));
			this.assemblyFilenameTextBox.DataBindings.Add(new Binding("Text", this.BindingObject, "AssemblyOutputFile", false, DataSourceUpdateMode.OnPropertyChanged));
		}
		#endregion

		private void generateAssemblyCheckBox_CheckedChanged(object sender, EventArgs e) {
			// The checkbox has CausesValidation set to false, so clicking it does not run
			// validation on the input that had focus. Unchecking it can therefore disable the
			// panel without first raising an error there.
			this.assemblyPanel.Enabled = this.generateAssemblyCheckBox.Checked;
		}

		#region Validation ...
		private bool IsValidFolder() {
			// clear all of the error
			this.ClearError(this.assemblyFolderNameControl);

			// A folder is required only while generating; a value of only spaces counts as empty
			// after Trim.
			if ((this.generateAssemblyCheckBox.Checked) && (this.assemblyFolderNameControl.FileName.Trim().Length == 0)) {
				this.SetError(this.assemblyFolderNameControl, "Please provide an assembly output path.");
				return false;
			}

			return true;
		}

		private bool IsValidFile() {
			// clear all of the error
			this.ClearError(this.assemblyFilenameTextBox);

			if (this.generateAssemblyCheckBox.Checked) {
				if (this.assemblyFilenameTextBox.Text.Trim().Length == 0) {
					this.SetError(this.assemblyFilenameTextBox, "Please provide an assembly file name.");
					return false;
				}

				// make sure that the name is valid for windows
				int invalidChar = this.assemblyFilenameTextBox.Text.IndexOfAny(System.IO.Path.GetInvalidFileNameChars());
				// Only the first invalid character is reported even when there are several.
				if (invalidChar > -1) {
					this.SetError(this.assemblyFilenameTextBox, String.Format("The character '{0}' is not valid in a file name.", this.assemblyFilenameTextBox.Text[invalidChar]));
					return false;
				}
			}

			return true;
		}

		private void assemblyFolderNameControl_Validating(object sender, CancelEventArgs e) {
			if (!this.IsValidFolder())
				e.Cancel = true;
		}

		private void assemblyFolderNameControl_Validated(object sender, EventArgs e) {
			this.ClearError(this.assemblyFolderNameControl);
		}

		private void assemblyFilenameTextBox_Validating(object sender, CancelEventArgs e) {
			if (!this.IsValidFile())
				e.Cancel = true;
		}

		private void assemblyFilenameTextBox_Validated(object sender, EventArgs e) {
			this.ClearError(this.assemblyFilenameTextBox);
		}
		#endregion

		#region Designer Code ...
		protected override void Dispose(bool disposing) {
			if (disposing && (this.components != null)) {
				this.components.Dispose();
			}

			base.Dispose(disposing);
		}

		// Required method for Designer support - do not modify
		// the contents of this method with the code editor.
		private void InitializeComponent() {
			this.assemblyFilenameTextBox = new System.Windows.Forms.TextBox();
			this.generateAssemblyCheckBox = new System.Windows.Forms.CheckBox();
			this.assemblyFolderNameControl = new Lornerel.Dali.DaliStudio.Controls.FileNameControl();
			this.assemblyPanel = new System.Windows.Forms.Panel();
			System.Windows.Forms.Label label4;
			label4 = new System.Windows.Forms.Label();
			this.assemblyPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// label4
			// 
			label4.AutoSize = true;
			label4.Location = new System.Drawing.Point(-3, 44);
			label4.Name = "label2";
			label4.Size = new System.Drawing.Size(130, 13);
			label4.TabIndex = 8;
			label4.Text = "Output assembly file name";
			// 
			// assemblyFilenameTextBox
			// 
			this.assemblyFilenameTextBox.Location = new System.Drawing.Point(0, 60);
			this.assemblyFilenameTextBox.Name = "assemblyFilenameTextBox";
			this.assemblyFilenameTextBox.Size = new System.Drawing.Size(228, 20);
			this.assemblyFilenameTextBox.TabIndex = 9;
			this.assemblyFilenameTextBox.Validated += new System.EventHandler(this.assemblyFilenameTextBox_Validated);
			this.assemblyFilenameTextBox.Validating += new System.ComponentModel.CancelEventHandler(this.assemblyFilenameTextBox_Validating);
			// 
			// generateAssemblyCheckBox
			// 
			this.generateAssemblyCheckBox.AutoSize = true;
			this.generateAssemblyCheckBox.CausesValidation = false;
			this.generateAssemblyCheckBox.Location = new System.Drawing.Point(50, 120);
			this.generateAssemblyCheckBox.Name = "generateAssemblyCheckBox";
			this.generateAssemblyCheckBox.Size = new System.Drawing.Size(161, 17);
			this.generateAssemblyCheckBox.TabIndex = 7;
			this.generateAssemblyCheckBox.Text = "Generate compiled assembly";
			this.generateAssemblyCheckBox.UseVisualStyleBackColor = true;
			this.generateAssemblyCheckBox.CheckedChanged += new System.EventHandler(this.generateAssemblyCheckBox_CheckedChanged);
			// 
			// assemblyFolderNameControl
			// 
			this.assemblyFolderNameControl.DefaultExtension = null;
			this.assemblyFolderNameControl.FileName = "";
			this.assemblyFolderNameControl.Filter = ".NET Assembly Files|*.dll|All Files|*.*";
			this.assemblyFolderNameControl.Label = "Output assembly folder";
			this.assemblyFolderNameControl.Location = new System.Drawing.Point(0, 3);
			this.assemblyFolderNameControl.Mode = Lornerel.Dali.DaliStudio.Controls.Mode.Folder;
			this.assemblyFolderNameControl.Name = "assemblyFolderNameControl";
			this.assemblyFolderNameControl.Size = new System.Drawing.Size(230, 38);
			this.assemblyFolderNameControl.TabIndex = 6;
			this.assemblyFolderNameControl.Validated += new System.EventHandler(this.assemblyFolderNameControl_Validated);
			this.assemblyFolderNameControl.Validating += new System.ComponentModel.CancelEventHandler(this.assemblyFolderNameControl_Validating);
			// 
			// assemblyPanel
			// 
			this.assemblyPanel.Controls.Add(this.assemblyFolderNameControl);
			this.assemblyPanel.Controls.Add(this.assemblyFilenameTextBox);
			this.assemblyPanel.Controls.Add(label4);
			this.assemblyPanel.Location = new System.Drawing.Point(71, 143);
			this.assemblyPanel.Name = "assemblyPanel";
			this.assemblyPanel.Size = new System.Drawing.Size(275, 115);
			this.assemblyPanel.TabIndex = 10;
			// 
			// AssemblyWizardPageControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.Controls.Add(this.assemblyPanel);
			this.Controls.Add(this.generateAssemblyCheckBox);
			this.Name = "AssemblyWizardPageControl";
			this.Load += new System.EventHandler(this.AssemblyWizardPageControl_Load);
			this.assemblyPanel.ResumeLayout(false);
			this.assemblyPanel.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
