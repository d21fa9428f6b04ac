/*
 * A modal preferences dialog that binds its controls to a Preferences object and checks each tab's
 * input before the user may leave that tab or accept with OK. Load binds the controls and records
 * the first tab as current. The tab control's Selecting event and the OK button both call
 * ValidateControls, which checks the page held in currentTabPage and, on success, moves
 * currentTabPage to the selected tab. Failures appear through one ErrorProvider beside the
 * offending control. Cancel closes the dialog with no checks.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.CodeDom.Compiler;
using System.IO;

namespace Lornerel.Dali.DaliStudio
{
	public class PreferencesForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// The tab whose inputs are checked next. It is set in Load and advanced only when
		/// validation passes, so after a rejected switch it still names the tab being edited.
		/// </summary>
		System.Windows.Forms.TabPage currentTabPage;
		/// <summary>
		/// Bindings to this instance are made once in Load, so a caller that swaps in its own
		/// object must assign it before the form is shown.
		/// </summary>
		public Preferences Preferences = new Preferences();

		public PreferencesForm()
		{
			InitializeComponent();
		}

		#region Properties

		public string Title
		{
			get { return Text; }
			set { Text = value; }
		}

		#endregion

		private void PreferencesForm_Load(object sender, EventArgs e)
		{
			// Matches SelectedIndex = 0 from InitializeComponent, so the Build tab is the first
			// page validated.
			currentTabPage = preferencesTabControl.TabPages[0];

			// Each binding uses OnPropertyChanged, so edits reach Preferences as the bound control
			// property changes, not only when the control loses focus.
			generateSourceCheckBox.DataBindings.Add("Checked", Preferences, "GenerateSource", false, DataSourceUpdateMode.OnPropertyChanged);
			sourceFileNameControl.DataBindings.Add("FileName", Preferences, "SourceOutputFolder", false, DataSourceUpdateMode.OnPropertyChanged);
			generateAssemblyCheckBox.DataBindings.Add("Checked", Preferences, "GenerateAssembly", false, DataSourceUpdateMode.OnPropertyChanged);
			assemblyFolderNameControl.DataBindings.Add("FileName", Preferences, "AssemblyOutputFolder", false, DataSourceUpdateMode.OnPropertyChanged);
			assemblyFilenameTextBox.DataBindings.Add("Text", Preferences, "AssemblyOutputFile", false, DataSourceUpdateMode.OnPropertyChanged);
			extendDaliObjectCheckBox.DataBindings.Add("Checked", Preferences, "ExtendDaliObject", false, DataSourceUpdateMode.OnPropertyChanged);
			abortedCheckBox.DataBindings.Add("Checked", Preferences, "AbortedEvent", false, DataSourceUpdateMode.OnPropertyChanged);
			fieldChangedCheckBox.DataBindings.Add("Checked", Preferences, "FieldChangedEvent", false, DataSourceUpdateMode.OnPropertyChanged);
			loadingEventCheckBox.DataBindings.Add("Checked", Preferences, "LoadingEvent", false, DataSourceUpdateMode.OnPropertyChanged);
			loadedEventCheckBox.DataBindings.Add("Checked", Preferences, "LoadedEvent", false, DataSourceUpdateMode.OnPropertyChanged);
			savingEventCheckBox.DataBindings.Add("Checked", Preferences, "SavingEvent", false, DataSourceUpdateMode.OnPropertyChanged);
			savedEventCheckBox.DataBindings.Add("Checked", Preferences, "SavedEvent", false, DataSourceUpdateMode.OnPropertyChanged);
			insertingEventCheckBox.DataBindings.Add("Checked", Preferences, "InsertingEvent", false, DataSourceUpdateMode.OnPropertyChanged);
			insertedEventCheckBox.DataBindings.Add("Checked", Preferences, "InsertedEvent", false, DataSourceUpdateMode.OnPropertyChanged);
			updatingEventCheckBox.DataBindings.Add("Checked", Preferences, "UpdatingEvent", false, DataSourceUpdateMode.OnPropertyChanged);
			updatedEventCheckBox.DataBindings.Add("Checked", Preferences, "UpdatedEvent", false, DataSourceUpdateMode.OnPropertyChanged);
			deletingEventCheckBox.DataBindings.Add("Checked", Preferences, "DeletingEvent", false, DataSourceUpdateMode.OnPropertyChanged);
			deletedEventCheckBox.DataBindings.Add("Checked", Preferences, "DeletedEvent", false, DataSourceUpdateMode.OnPropertyChanged);
			languageComboBox.DataBindings.Add("Text", Preferences, "Language", false, DataSourceUpdateMode.OnPropertyChanged);
			namespaceTextBox.DataBindings.Add("Text", Preferences, "Namespace", false, DataSourceUpdateMode.OnPropertyChanged);
		}

		private void extendDaliObjectCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			// The designer sets Checked before this handler is attached. The group box is first
			// disabled only when the Load binding pushes in a false value.
			eventHandlersGroupBox.Enabled = extendDaliObjectCheckBox.Checked;
		}

		private void preferencesTabControl_Selecting(object sender, TabControlCancelEventArgs e)
		{
			// Cancelling keeps the user on the current tab until its input passes.
			if (!ValidateControls()) e.Cancel = true;
		}

		private bool ValidateControls()
		{
			// Pages are matched by their visible Text. "DaliObject" has no case and always passes,
			// and renaming a tab in the designer would silently drop its checks.
			switch (currentTabPage.Text)
			{
				case "Build": if (!ValidateBuildTab()) return false;
					break;
				case "Source": if (!ValidateSourceTab()) return false;
					break;
				case "Assembly": if (!ValidateAssemblyTab()) return false;
					break;
			}

			// Runs only after the page passed. It records whatever SelectedTab reports at this
			// moment.
			currentTabPage = preferencesTabControl.SelectedTab;
			return true;
		}

		private bool ValidateBuildTab()
		{
			return ValidateNamespace(namespaceTextBox, errorProvider);
		}

		/// <summary>
		/// The Build tab's namespace check, also run by the wizard's NamespaceWizardPageControl.
		/// </summary>
		internal static bool ValidateNamespace(TextBox namespaceTextBox, ErrorProvider errorProvider)
		{
			// Clears any earlier message first, so a corrected value no longer shows a stale
			// error.
			errorProvider.SetError(namespaceTextBox, "");

			if (namespaceTextBox.Text.Trim().Length == 0)
			{
				errorProvider.SetError(namespaceTextBox, "Please provide a namespace.");
				return false;
			}

			// Allows only letters, digits and '.'. For example, "My_App" fails at '_' and " Abc"
			// fails at the leading space, even though that text is not blank after Trim.
			foreach (char c in namespaceTextBox.Text)
			{
				if (!char.IsLetterOrDigit(c) && c != '.')
				{
					errorProvider.SetError(namespaceTextBox, string.Format("The character '{0}' is not valid in a namespace.", c));
					return false;
				}
			}

			// Text has at least one character here because the blank check has already returned.
			// "1Abc" passes the character loop but fails this check.
			if (!char.IsLetter(namespaceTextBox.Text[0]))
			{
				errorProvider.SetError(namespaceTextBox, "The namespace must begin with a letter.");
				return false;
			}

			return true;
		}

		private bool ValidateSourceTab()
		{
			errorProvider.SetError(sourceFileNameControl, "");

			// With generation unchecked, any path, including an empty one, is accepted.
			if (generateSourceCheckBox.Checked)
			{
				if (sourceFileNameControl.FileName.Trim().Length == 0)
				{
					errorProvider.SetError(sourceFileNameControl, "Please provide a source output path.");
					return false;
				}

				// The folder must already exist; nothing here creates it.
				if (!Directory.Exists(sourceFileNameControl.FileName))
				{
					errorProvider.SetError(sourceFileNameControl, string.Format("The path '{0}' is not valid.", sourceFileNameControl.FileName));
					return false;
				}
			}

			return true;
		}

		private bool ValidateAssemblyTab()
		{
			errorProvider.SetError(assemblyFolderNameControl, "");
			errorProvider.SetError(assemblyFilenameTextBox, "");

			if (generateAssemblyCheckBox.Checked)
			{
				if (assemblyFolderNameControl.FileName.Trim().Length == 0)
				{
					errorProvider.SetError(assemblyFolderNameControl, "Please provide an assembly output path.");
					return false;
				}

				if (!Directory.Exists(assemblyFolderNameControl.FileName))
				{
					errorProvider.SetError(assemblyFolderNameControl, string.Format("The path '{0}' is not valid.", assemblyFolderNameControl.FileName));
					return false;
				}

				// Writes the trimmed name back into the box, and through its binding into
				// Preferences.AssemblyOutputFile.
				assemblyFilenameTextBox.Text = assemblyFilenameTextBox.Text.Trim();
				if (assemblyFilenameTextBox.Text.Trim().Length == 0)
				{
					errorProvider.SetError(assemblyFilenameTextBox, "Please provide an assembly file name.");
					return false;
				}

				// The comparison ignores case, so "Model.DLL" is kept as typed, while "Model"
				// becomes "Model.dll".
				if (!assemblyFilenameTextBox.Text.EndsWith(".dll", true, System.Globalization.CultureInfo.CurrentCulture))
				{
					assemblyFilenameTextBox.Text += ".dll";
				}

				// Runs after the extension is appended, so it checks the final name. The error
				// reports the first invalid character found.
				int badCharIndex = assemblyFilenameTextBox.Text.IndexOfAny(Path.GetInvalidFileNameChars());
				if (badCharIndex > -1)
				{
					errorProvider.SetError(assemblyFilenameTextBox, string.Format("The character '{0}' is not valid in a file name.", assemblyFilenameTextBox.Text[badCharIndex]));
					return false;

				}
			}

			return true;
		}

		private void okButton_Click(object sender, EventArgs e)
		{
			// Only the tab recorded as current is checked here. Other tabs are checked by the
			// Selecting handler when the user leaves them.
			if (ValidateControls())
			{
				// Setting DialogResult and then closing ends ShowDialog with OK. Cancel needs no
				// handler because its designer DialogResult closes the form.
				DialogResult = System.Windows.Forms.DialogResult.OK;
				Close();
			}
		}

		#region Windows Form Designer generated code
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// components holds errorProvider, so disposing the container also disposes the
				// ErrorProvider.
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		/// <summary>
		/// Builds the four tab pages and their controls, then wires the Selecting, CheckedChanged,
		/// Click and Load handlers that the validation flow relies on.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.preferencesTabControl = new System.Windows.Forms.TabControl();
			this.buildTabPage = new System.Windows.Forms.TabPage();
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.namespaceGroupBox = new System.Windows.Forms.GroupBox();
			this.namespaceTextBox = new System.Windows.Forms.TextBox();
			this.daliObjectTabPage = new System.Windows.Forms.TabPage();
			this.textBox2 = new System.Windows.Forms.TextBox();
			this.extendDaliObjectCheckBox = new System.Windows.Forms.CheckBox();
			this.eventHandlersGroupBox = new System.Windows.Forms.GroupBox();
			this.deletedEventCheckBox = new System.Windows.Forms.CheckBox();
			this.savingEventCheckBox = new System.Windows.Forms.CheckBox();
			this.fieldChangedCheckBox = new System.Windows.Forms.CheckBox();
			this.abortedCheckBox = new System.Windows.Forms.CheckBox();
			this.insertingEventCheckBox = new System.Windows.Forms.CheckBox();
			this.deletingEventCheckBox = new System.Windows.Forms.CheckBox();
			this.loadedEventCheckBox = new System.Windows.Forms.CheckBox();
			this.updatingEventCheckBox = new System.Windows.Forms.CheckBox();
			this.updatedEventCheckBox = new System.Windows.Forms.CheckBox();
			this.savedEventCheckBox = new System.Windows.Forms.CheckBox();
			this.loadingEventCheckBox = new System.Windows.Forms.CheckBox();
			this.insertedEventCheckBox = new System.Windows.Forms.CheckBox();
			this.sourceTabPage = new System.Windows.Forms.TabPage();
			this.textBox3 = new System.Windows.Forms.TextBox();
			this.codeGenGroupBox = new System.Windows.Forms.GroupBox();
			this.label1 = new System.Windows.Forms.Label();
			this.generateSourceCheckBox = new System.Windows.Forms.CheckBox();
			this.languageComboBox = new System.Windows.Forms.ComboBox();
			this.sourceFileNameControl = new Lornerel.Dali.DaliStudio.Controls.FileNameControl();
			this.assemblyTabPage = new System.Windows.Forms.TabPage();
			this.textBox4 = new System.Windows.Forms.TextBox();
			this.compileAssemblyGroupBox = new System.Windows.Forms.GroupBox();
			this.assemblyFilenameTextBox = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.generateAssemblyCheckBox = new System.Windows.Forms.CheckBox();
			this.assemblyFolderNameControl = new Lornerel.Dali.DaliStudio.Controls.FileNameControl();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
			this.preferencesTabControl.SuspendLayout();
			this.buildTabPage.SuspendLayout();
			this.namespaceGroupBox.SuspendLayout();
			this.daliObjectTabPage.SuspendLayout();
			this.eventHandlersGroupBox.SuspendLayout();
			this.sourceTabPage.SuspendLayout();
			this.codeGenGroupBox.SuspendLayout();
			this.assemblyTabPage.SuspendLayout();
			this.compileAssemblyGroupBox.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
			this.SuspendLayout();
			// 
			// preferencesTabControl
			// 
			this.preferencesTabControl.Controls.Add(this.buildTabPage);
			this.preferencesTabControl.Controls.Add(this.daliObjectTabPage);
			this.preferencesTabControl.Controls.Add(this.sourceTabPage);
			this.preferencesTabControl.Controls.Add(this.assemblyTabPage);
			this.preferencesTabControl.Location = new System.Drawing.Point(12, 12);
			this.preferencesTabControl.Name = "preferencesTabControl";
			this.preferencesTabControl.SelectedIndex = 0;
			this.preferencesTabControl.Size = new System.Drawing.Size(348, 247);
			this.preferencesTabControl.TabIndex = 0;
			this.preferencesTabControl.Selecting += new System.Windows.Forms.TabControlCancelEventHandler(this.preferencesTabControl_Selecting);
			// 
			// buildTabPage
			// 
			this.buildTabPage.Controls.Add(this.textBox1);
			this.buildTabPage.Controls.Add(this.namespaceGroupBox);
			this.buildTabPage.Location = new System.Drawing.Point(4, 22);
			this.buildTabPage.Name = "buildTabPage";
			this.buildTabPage.Padding = new System.Windows.Forms.Padding(3);
			this.buildTabPage.Size = new System.Drawing.Size(340, 221);
			this.buildTabPage.TabIndex = 0;
			this.buildTabPage.Text = "Build";
			this.buildTabPage.UseVisualStyleBackColor = true;
			// 
			// textBox1
			// 
			this.textBox1.BackColor = System.Drawing.SystemColors.Control;
			this.textBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBox1.CausesValidation = false;
			this.textBox1.Location = new System.Drawing.Point(6, 173);
			this.textBox1.Multiline = true;
			this.textBox1.Name = "textBox1";
			this.textBox1.ReadOnly = true;
			this.textBox1.Size = new System.Drawing.Size(328, 42);
			this.textBox1.TabIndex = 5;
			this.textBox1.Text = "Specify the namespace you would like to use. Leave it blank to use the default na" +
				"mespace.  It is a good practice to always use a namespace other than the default" +
				".";
			// 
			// namespaceGroupBox
			// 
			this.namespaceGroupBox.Controls.Add(this.namespaceTextBox);
			this.namespaceGroupBox.Location = new System.Drawing.Point(6, 7);
			this.namespaceGroupBox.Name = "namespaceGroupBox";
			this.namespaceGroupBox.Size = new System.Drawing.Size(328, 52);
			this.namespaceGroupBox.TabIndex = 2;
			this.namespaceGroupBox.TabStop = false;
			this.namespaceGroupBox.Text = "Namespace";
			// 
			// namespaceTextBox
			// 
			this.namespaceTextBox.Location = new System.Drawing.Point(6, 19);
			this.namespaceTextBox.Name = "namespaceTextBox";
			this.namespaceTextBox.Size = new System.Drawing.Size(291, 20);
			this.namespaceTextBox.TabIndex = 0;
			// 
			// daliObjectTabPage
			// 
			this.daliObjectTabPage.Controls.Add(this.textBox2);
			this.daliObjectTabPage.Controls.Add(this.extendDaliObjectCheckBox);
			this.daliObjectTabPage.Controls.Add(this.eventHandlersGroupBox);
			this.daliObjectTabPage.Location = new System.Drawing.Point(4, 22);
			this.daliObjectTabPage.Name = "daliObjectTabPage";
			this.daliObjectTabPage.Padding = new System.Windows.Forms.Padding(3);
			this.daliObjectTabPage.Size = new System.Drawing.Size(340, 221);
			this.daliObjectTabPage.TabIndex = 1;
			this.daliObjectTabPage.Text = "DaliObject";
			this.daliObjectTabPage.UseVisualStyleBackColor = true;
			// 
			// textBox2
			// 
			this.textBox2.BackColor = System.Drawing.SystemColors.Control;
			this.textBox2.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBox2.CausesValidation = false;
			this.textBox2.Location = new System.Drawing.Point(6, 182);
			this.textBox2.Multiline = true;
			this.textBox2.Name = "textBox2";
			this.textBox2.ReadOnly = true;
			this.textBox2.Size = new System.Drawing.Size(328, 33);
			this.textBox2.TabIndex = 2;
			this.textBox2.Text = "If you derive your objects from DaliObject you can use event handlers to execute " +
				"code when various events occur.";
			// 
			// extendDaliObjectCheckBox
			// 
			this.extendDaliObjectCheckBox.AutoSize = true;
			this.extendDaliObjectCheckBox.Checked = true;
			this.extendDaliObjectCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
			this.extendDaliObjectCheckBox.Location = new System.Drawing.Point(7, 7);
			this.extendDaliObjectCheckBox.Name = "extendDaliObjectCheckBox";
			this.extendDaliObjectCheckBox.Size = new System.Drawing.Size(254, 17);
			this.extendDaliObjectCheckBox.TabIndex = 0;
			this.extendDaliObjectCheckBox.Text = "Derive classes from DaliObject  (Recommended)";
			this.extendDaliObjectCheckBox.UseVisualStyleBackColor = true;
			this.extendDaliObjectCheckBox.CheckedChanged += new System.EventHandler(this.extendDaliObjectCheckBox_CheckedChanged);
			// 
			// eventHandlersGroupBox
			// 
			this.eventHandlersGroupBox.Controls.Add(this.deletedEventCheckBox);
			this.eventHandlersGroupBox.Controls.Add(this.savingEventCheckBox);
			this.eventHandlersGroupBox.Controls.Add(this.fieldChangedCheckBox);
			this.eventHandlersGroupBox.Controls.Add(this.abortedCheckBox);
			this.eventHandlersGroupBox.Controls.Add(this.insertingEventCheckBox);
			this.eventHandlersGroupBox.Controls.Add(this.deletingEventCheckBox);
			this.eventHandlersGroupBox.Controls.Add(this.loadedEventCheckBox);
			this.eventHandlersGroupBox.Controls.Add(this.updatingEventCheckBox);
			this.eventHandlersGroupBox.Controls.Add(this.updatedEventCheckBox);
			this.eventHandlersGroupBox.Controls.Add(this.savedEventCheckBox);
			this.eventHandlersGroupBox.Controls.Add(this.loadingEventCheckBox);
			this.eventHandlersGroupBox.Controls.Add(this.insertedEventCheckBox);
			this.eventHandlersGroupBox.Location = new System.Drawing.Point(7, 31);
			this.eventHandlersGroupBox.Name = "eventHandlersGroupBox";
			this.eventHandlersGroupBox.Size = new System.Drawing.Size(327, 145);
			this.eventHandlersGroupBox.TabIndex = 1;
			this.eventHandlersGroupBox.TabStop = false;
			this.eventHandlersGroupBox.Text = "Event handlers to generate";
			// 
			// deletedEventCheckBox
			// 
			this.deletedEventCheckBox.AutoSize = true;
			this.deletedEventCheckBox.Checked = true;
			this.deletedEventCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
			this.deletedEventCheckBox.Location = new System.Drawing.Point(117, 102);
			this.deletedEventCheckBox.Name = "deletedEventCheckBox";
			this.deletedEventCheckBox.Size = new System.Drawing.Size(63, 17);
			this.deletedEventCheckBox.TabIndex = 4;
			this.deletedEventCheckBox.Text = "Deleted";
			this.deletedEventCheckBox.UseVisualStyleBackColor = true;
			// 
			// savingEventCheckBox
			// 
			this.savingEventCheckBox.AutoSize = true;
			this.savingEventCheckBox.Checked = true;
			this.savingEventCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
			this.savingEventCheckBox.Location = new System.Drawing.Point(11, 30);
			this.savingEventCheckBox.Name = "savingEventCheckBox";
			this.savingEventCheckBox.Size = new System.Drawing.Size(59, 17);
			this.savingEventCheckBox.TabIndex = 5;
			this.savingEventCheckBox.Text = "Saving";
			this.savingEventCheckBox.UseVisualStyleBackColor = true;
			// 
			// fieldChangedCheckBox
			// 
			this.fieldChangedCheckBox.AutoSize = true;
			this.fieldChangedCheckBox.Checked = true;
			this.fieldChangedCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
			this.fieldChangedCheckBox.Location = new System.Drawing.Point(223, 78);
			this.fieldChangedCheckBox.Name = "fieldChangedCheckBox";
			this.fieldChangedCheckBox.Size = new System.Drawing.Size(69, 17);
			this.fieldChangedCheckBox.TabIndex = 7;
			this.fieldChangedCheckBox.Text = "Changed";
			this.fieldChangedCheckBox.UseVisualStyleBackColor = true;
			// 
			// abortedCheckBox
			// 
			this.abortedCheckBox.AutoSize = true;
			this.abortedCheckBox.Checked = true;
			this.abortedCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
			this.abortedCheckBox.Location = new System.Drawing.Point(223, 102);
			this.abortedCheckBox.Name = "abortedCheckBox";
			this.abortedCheckBox.Size = new System.Drawing.Size(63, 17);
			this.abortedCheckBox.TabIndex = 4;
			this.abortedCheckBox.Text = "Aborted";
			this.abortedCheckBox.UseVisualStyleBackColor = true;
			// 
			// insertingEventCheckBox
			// 
			this.insertingEventCheckBox.AutoSize = true;
			this.insertingEventCheckBox.Checked = true;
			this.insertingEventCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
			this.insertingEventCheckBox.Location = new System.Drawing.Point(11, 76);
			this.insertingEventCheckBox.Name = "insertingEventCheckBox";
			this.insertingEventCheckBox.Size = new System.Drawing.Size(66, 17);
			this.insertingEventCheckBox.TabIndex = 5;
			this.insertingEventCheckBox.Text = "Inserting";
			this.insertingEventCheckBox.UseVisualStyleBackColor = true;
			// 
			// deletingEventCheckBox
			// 
			this.deletingEventCheckBox.AutoSize = true;
			this.deletingEventCheckBox.Checked = true;
			this.deletingEventCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
			this.deletingEventCheckBox.Location = new System.Drawing.Point(117, 78);
			this.deletingEventCheckBox.Name = "deletingEventCheckBox";
			this.deletingEventCheckBox.Size = new System.Drawing.Size(65, 17);
			this.deletingEventCheckBox.TabIndex = 7;
			this.deletingEventCheckBox.Text = "Deleting";
			this.deletingEventCheckBox.UseVisualStyleBackColor = true;
			// 
			// loadedEventCheckBox
			// 
			this.loadedEventCheckBox.AutoSize = true;
			this.loadedEventCheckBox.Checked = true;
			this.loadedEventCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
			this.loadedEventCheckBox.Location = new System.Drawing.Point(223, 54);
			this.loadedEventCheckBox.Name = "loadedEventCheckBox";
			this.loadedEventCheckBox.Size = new System.Drawing.Size(62, 17);
			this.loadedEventCheckBox.TabIndex = 6;
			this.loadedEventCheckBox.Text = "Loaded";
			this.loadedEventCheckBox.UseVisualStyleBackColor = true;
			// 
			// updatingEventCheckBox
			// 
			this.updatingEventCheckBox.AutoSize = true;
			this.updatingEventCheckBox.Checked = true;
			this.updatingEventCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
			this.updatingEventCheckBox.Location = new System.Drawing.Point(117, 30);
			this.updatingEventCheckBox.Name = "updatingEventCheckBox";
			this.updatingEventCheckBox.Size = new System.Drawing.Size(69, 17);
			this.updatingEventCheckBox.TabIndex = 5;
			this.updatingEventCheckBox.Text = "Updating";
			this.updatingEventCheckBox.UseVisualStyleBackColor = true;
			// 
			// updatedEventCheckBox
			// 
			this.updatedEventCheckBox.AutoSize = true;
			this.updatedEventCheckBox.Checked = true;
			this.updatedEventCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
			this.updatedEventCheckBox.Location = new System.Drawing.Point(117, 54);
			this.updatedEventCheckBox.Name = "updatedEventCheckBox";
			this.updatedEventCheckBox.Size = new System.Drawing.Size(67, 17);
			this.updatedEventCheckBox.TabIndex = 6;
			this.updatedEventCheckBox.Text = "Updated";
			this.updatedEventCheckBox.UseVisualStyleBackColor = true;
			// 
			// savedEventCheckBox
			// 
			this.savedEventCheckBox.AutoSize = true;
			this.savedEventCheckBox.Checked = true;
			this.savedEventCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
			this.savedEventCheckBox.Location = new System.Drawing.Point(11, 54);
			this.savedEventCheckBox.Name = "savedEventCheckBox";
			this.savedEventCheckBox.Size = new System.Drawing.Size(57, 17);
			this.savedEventCheckBox.TabIndex = 6;
			this.savedEventCheckBox.Text = "Saved";
			this.savedEventCheckBox.UseVisualStyleBackColor = true;
			// 
			// loadingEventCheckBox
			// 
			this.loadingEventCheckBox.AutoSize = true;
			this.loadingEventCheckBox.Checked = true;
			this.loadingEventCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
			this.loadingEventCheckBox.Location = new System.Drawing.Point(223, 30);
			this.loadingEventCheckBox.Name = "loadingEventCheckBox";
			this.loadingEventCheckBox.Size = new System.Drawing.Size(64, 17);
			this.loadingEventCheckBox.TabIndex = 5;
			this.loadingEventCheckBox.Text = "Loading";
			this.loadingEventCheckBox.UseVisualStyleBackColor = true;
			// 
			// insertedEventCheckBox
			// 
			this.insertedEventCheckBox.AutoSize = true;
			this.insertedEventCheckBox.Checked = true;
			this.insertedEventCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
			this.insertedEventCheckBox.Location = new System.Drawing.Point(11, 100);
			this.insertedEventCheckBox.Name = "insertedEventCheckBox";
			this.insertedEventCheckBox.Size = new System.Drawing.Size(64, 17);
			this.insertedEventCheckBox.TabIndex = 6;
			this.insertedEventCheckBox.Text = "Inserted";
			this.insertedEventCheckBox.UseVisualStyleBackColor = true;
			// 
			// sourceTabPage
			// 
			this.sourceTabPage.Controls.Add(this.textBox3);
			this.sourceTabPage.Controls.Add(this.codeGenGroupBox);
			this.sourceTabPage.Location = new System.Drawing.Point(4, 22);
			this.sourceTabPage.Name = "sourceTabPage";
			this.sourceTabPage.Padding = new System.Windows.Forms.Padding(3);
			this.sourceTabPage.Size = new System.Drawing.Size(340, 221);
			this.sourceTabPage.TabIndex = 2;
			this.sourceTabPage.Text = "Source";
			this.sourceTabPage.UseVisualStyleBackColor = true;
			// 
			// textBox3
			// 
			this.textBox3.BackColor = System.Drawing.SystemColors.Control;
			this.textBox3.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBox3.CausesValidation = false;
			this.textBox3.Location = new System.Drawing.Point(6, 173);
			this.textBox3.Multiline = true;
			this.textBox3.Name = "textBox3";
			this.textBox3.ReadOnly = true;
			this.textBox3.Size = new System.Drawing.Size(328, 42);
			this.textBox3.TabIndex = 5;
			this.textBox3.Text = "If you would like to generate source code specify the output folder and your pref" +
				"erred language.  The source files will be named after their respective classes.";
			// 
			// codeGenGroupBox
			// 
			this.codeGenGroupBox.Controls.Add(this.label1);
			this.codeGenGroupBox.Controls.Add(this.generateSourceCheckBox);
			this.codeGenGroupBox.Controls.Add(this.languageComboBox);
			this.codeGenGroupBox.Controls.Add(this.sourceFileNameControl);
			this.codeGenGroupBox.Location = new System.Drawing.Point(6, 6);
			this.codeGenGroupBox.Name = "codeGenGroupBox";
			this.codeGenGroupBox.Size = new System.Drawing.Size(328, 150);
			this.codeGenGroupBox.TabIndex = 1;
			this.codeGenGroupBox.TabStop = false;
			this.codeGenGroupBox.Text = "Code generation";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(23, 90);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(55, 13);
			this.label1.TabIndex = 2;
			this.label1.Text = "Language";
			// 
			// generateSourceCheckBox
			// 
			this.generateSourceCheckBox.AutoSize = true;
			this.generateSourceCheckBox.Location = new System.Drawing.Point(6, 19);
			this.generateSourceCheckBox.Name = "generateSourceCheckBox";
			this.generateSourceCheckBox.Size = new System.Drawing.Size(132, 17);
			this.generateSourceCheckBox.TabIndex = 4;
			this.generateSourceCheckBox.Text = "Generate source code";
			this.generateSourceCheckBox.UseVisualStyleBackColor = true;
			// 
			// languageComboBox
			// 
			this.languageComboBox.FormattingEnabled = true;
			this.languageComboBox.Items.AddRange(new object[] {
            "C#",
            "VB"});
			this.languageComboBox.Location = new System.Drawing.Point(26, 106);
			this.languageComboBox.Name = "languageComboBox";
			this.languageComboBox.Size = new System.Drawing.Size(78, 21);
			this.languageComboBox.TabIndex = 1;
			// 
			// sourceFileNameControl
			// 
			this.sourceFileNameControl.DefaultExtension = null;
			this.sourceFileNameControl.FileName = "";
			this.sourceFileNameControl.Filter = "";
			this.sourceFileNameControl.Label = "Source code output folder";
			this.sourceFileNameControl.Location = new System.Drawing.Point(26, 42);
			this.sourceFileNameControl.Mode = Lornerel.Dali.DaliStudio.Controls.Mode.Folder;
			this.sourceFileNameControl.Name = "sourceFileNameControl";
			this.sourceFileNameControl.Size = new System.Drawing.Size(236, 36);
			this.sourceFileNameControl.TabIndex = 1;
			// 
			// assemblyTabPage
			// 
			this.assemblyTabPage.Controls.Add(this.textBox4);
			this.assemblyTabPage.Controls.Add(this.compileAssemblyGroupBox);
			this.assemblyTabPage.Location = new System.Drawing.Point(4, 22);
			this.assemblyTabPage.Name = "assemblyTabPage";
			this.assemblyTabPage.Padding = new System.Windows.Forms.Padding(3);
			this.assemblyTabPage.Size = new System.Drawing.Size(340, 221);
			this.assemblyTabPage.TabIndex = 3;
			this.assemblyTabPage.Text = "Assembly";
			this.assemblyTabPage.UseVisualStyleBackColor = true;
			// 
			// textBox4
			// 
			this.textBox4.BackColor = System.Drawing.SystemColors.Control;
			this.textBox4.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBox4.CausesValidation = false;
			this.textBox4.Location = new System.Drawing.Point(6, 173);
			this.textBox4.Multiline = true;
			this.textBox4.Name = "textBox4";
			this.textBox4.ReadOnly = true;
			this.textBox4.Size = new System.Drawing.Size(328, 42);
			this.textBox4.TabIndex = 5;
			this.textBox4.Text = "If you have source code that is not attached to a project file then Studio will g" +
				"enerate an assembly for your object.";
			// 
			// compileAssemblyGroupBox
			// 
			this.compileAssemblyGroupBox.Controls.Add(this.assemblyFilenameTextBox);
			this.compileAssemblyGroupBox.Controls.Add(this.label2);
			this.compileAssemblyGroupBox.Controls.Add(this.generateAssemblyCheckBox);
			this.compileAssemblyGroupBox.Controls.Add(this.assemblyFolderNameControl);
			this.compileAssemblyGroupBox.Location = new System.Drawing.Point(6, 6);
			this.compileAssemblyGroupBox.Name = "compileAssemblyGroupBox";
			this.compileAssemblyGroupBox.Size = new System.Drawing.Size(328, 150);
			this.compileAssemblyGroupBox.TabIndex = 2;
			this.compileAssemblyGroupBox.TabStop = false;
			this.compileAssemblyGroupBox.Text = "Assembly generation";
			// 
			// assemblyFilenameTextBox
			// 
			this.assemblyFilenameTextBox.Location = new System.Drawing.Point(26, 99);
			this.assemblyFilenameTextBox.Name = "assemblyFilenameTextBox";
			this.assemblyFilenameTextBox.Size = new System.Drawing.Size(228, 20);
			this.assemblyFilenameTextBox.TabIndex = 5;
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(23, 83);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(130, 13);
			this.label2.TabIndex = 4;
			this.label2.Text = "Output assembly file name";
			// 
			// generateAssemblyCheckBox
			// 
			this.generateAssemblyCheckBox.AutoSize = true;
			this.generateAssemblyCheckBox.Location = new System.Drawing.Point(6, 19);
			this.generateAssemblyCheckBox.Name = "generateAssemblyCheckBox";
			this.generateAssemblyCheckBox.Size = new System.Drawing.Size(161, 17);
			this.generateAssemblyCheckBox.TabIndex = 3;
			this.generateAssemblyCheckBox.Text = "Generate compiled assembly";
			this.generateAssemblyCheckBox.UseVisualStyleBackColor = true;
			// 
			// assemblyFolderNameControl
			// 
			this.assemblyFolderNameControl.DefaultExtension = null;
			this.assemblyFolderNameControl.FileName = "";
			this.assemblyFolderNameControl.Filter = ".NET Assembly Files|*.dll|All Files|*.*";
			this.assemblyFolderNameControl.Label = "Output assembly folder";
			this.assemblyFolderNameControl.Location = new System.Drawing.Point(26, 42);
			this.assemblyFolderNameControl.Mode = Lornerel.Dali.DaliStudio.Controls.Mode.Folder;
			this.assemblyFolderNameControl.Name = "assemblyFolderNameControl";
			this.assemblyFolderNameControl.Size = new System.Drawing.Size(246, 38);
			this.assemblyFolderNameControl.TabIndex = 0;
			// 
			// okButton
			// 
			this.okButton.Location = new System.Drawing.Point(204, 265);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(75, 23);
			this.okButton.TabIndex = 1;
			this.okButton.Text = "OK";
			this.okButton.UseVisualStyleBackColor = true;
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(285, 265);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(75, 23);
			this.cancelButton.TabIndex = 2;
			this.cancelButton.Text = "Cancel";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// errorProvider
			// 
			this.errorProvider.ContainerControl = this;
			// 
			// PreferencesForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(372, 300);
			this.ControlBox = false;
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.preferencesTabControl);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PreferencesForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.Text = "Preferences";
			this.Load += new System.EventHandler(this.PreferencesForm_Load);
			this.preferencesTabControl.ResumeLayout(false);
			this.buildTabPage.ResumeLayout(false);
			this.buildTabPage.PerformLayout();
			this.namespaceGroupBox.ResumeLayout(false);
			this.namespaceGroupBox.PerformLayout();
			this.daliObjectTabPage.ResumeLayout(false);
			this.daliObjectTabPage.PerformLayout();
			this.eventHandlersGroupBox.ResumeLayout(false);
			this.eventHandlersGroupBox.PerformLayout();
			this.sourceTabPage.ResumeLayout(false);
			this.sourceTabPage.PerformLayout();
			this.codeGenGroupBox.ResumeLayout(false);
			this.codeGenGroupBox.PerformLayout();
			this.assemblyTabPage.ResumeLayout(false);
			this.assemblyTabPage.PerformLayout();
			this.compileAssemblyGroupBox.ResumeLayout(false);
			this.compileAssemblyGroupBox.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		System.Windows.Forms.TextBox namespaceTextBox;
		System.Windows.Forms.TabControl preferencesTabControl;
		System.Windows.Forms.TabPage buildTabPage;
		System.Windows.Forms.TabPage daliObjectTabPage;
		System.Windows.Forms.CheckBox extendDaliObjectCheckBox;
		System.Windows.Forms.GroupBox eventHandlersGroupBox;
		System.Windows.Forms.CheckBox deletedEventCheckBox;
		System.Windows.Forms.CheckBox savingEventCheckBox;
		System.Windows.Forms.CheckBox fieldChangedCheckBox;
		System.Windows.Forms.CheckBox abortedCheckBox;
		System.Windows.Forms.CheckBox insertingEventCheckBox;
		System.Windows.Forms.CheckBox deletingEventCheckBox;
		System.Windows.Forms.CheckBox loadedEventCheckBox;
		System.Windows.Forms.CheckBox updatingEventCheckBox;
		System.Windows.Forms.CheckBox updatedEventCheckBox;
		System.Windows.Forms.CheckBox savedEventCheckBox;
		System.Windows.Forms.CheckBox loadingEventCheckBox;
		System.Windows.Forms.CheckBox insertedEventCheckBox;
		System.Windows.Forms.TabPage sourceTabPage;
		System.Windows.Forms.TabPage assemblyTabPage;
		Lornerel.Dali.DaliStudio.Controls.FileNameControl sourceFileNameControl;
		System.Windows.Forms.GroupBox namespaceGroupBox;
		System.Windows.Forms.GroupBox codeGenGroupBox;
		System.Windows.Forms.Label label1;
		System.Windows.Forms.ComboBox languageComboBox;
		System.Windows.Forms.CheckBox generateAssemblyCheckBox;
		Lornerel.Dali.DaliStudio.Controls.FileNameControl assemblyFolderNameControl;
		System.Windows.Forms.CheckBox generateSourceCheckBox;
		System.Windows.Forms.TextBox textBox1;
		System.Windows.Forms.TextBox textBox2;
		System.Windows.Forms.TextBox textBox3;
		System.Windows.Forms.GroupBox compileAssemblyGroupBox;
		System.Windows.Forms.TextBox textBox4;
		System.Windows.Forms.Button okButton;
		System.Windows.Forms.Button cancelButton;
		System.Windows.Forms.TextBox assemblyFilenameTextBox;
		System.Windows.Forms.Label label2;
		/// <summary>
		/// Created in InitializeComponent and handed to the ErrorProvider constructor, which ties
		/// the provider's lifetime to this container.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ErrorProvider errorProvider;
	}
}
