/*
 * A wizard page of twelve check boxes that choose which event handlers get generated, each tied
 * two-way to a property on the page's BindingObject once the page loads. Each binding uses
 * OnPropertyChanged, so a tick is written to the bound object at once rather than when the box
 * loses focus. The page takes no part in validation; whether it is shown at all depends only on
 * the ExtendDaliObject choice made on the page before it.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Lornerel.Dali.DaliStudio
{
	public class EventsWizardPageControl : Lornerel.Dali.DaliStudio.WizardPageControl
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.CheckBox deletedEventCheckBox;
		private System.Windows.Forms.CheckBox savingEventCheckBox;
		private System.Windows.Forms.CheckBox fieldChangedCheckBox;
		private System.Windows.Forms.CheckBox abortedCheckBox;
		private System.Windows.Forms.CheckBox insertingEventCheckBox;
		private System.Windows.Forms.CheckBox deletingEventCheckBox;
		private System.Windows.Forms.CheckBox loadedEventCheckBox;
		private System.Windows.Forms.CheckBox updatingEventCheckBox;
		private System.Windows.Forms.CheckBox updatedEventCheckBox;
		private System.Windows.Forms.CheckBox savedEventCheckBox;
		private System.Windows.Forms.CheckBox loadingEventCheckBox;
		private System.Windows.Forms.CheckBox insertedEventCheckBox;

		/// <summary>
		/// InitializeComponent runs first so every check box exists before anything else touches
		/// the page; Header and Body are the title and help text for this step.
		/// </summary>
		public EventsWizardPageControl()
		{
			InitializeComponent();

			Header = "Events";
			Body = "Indicate which event handlers you would like generated. Dali raises events whenever something noteworthy occurs.";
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
		/// <summary>
		/// The boxes form two columns at x=35 and x=262, rows 23 pixels apart from y=107 to y=222;
		/// TabIndex runs 0–5 down the left column (Saving to Updated) and 6–11 down the right
		/// (Deleting to Aborted).
		/// </summary>
		private void InitializeComponent()
		{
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
			this.SuspendLayout();
			//
			// deletedEventCheckBox
			//
			this.deletedEventCheckBox.AutoSize = true;
			this.deletedEventCheckBox.Location = new System.Drawing.Point(262, 130);
			this.deletedEventCheckBox.Name = "deletedEventCheckBox";
			this.deletedEventCheckBox.Size = new System.Drawing.Size(188, 17);
			this.deletedEventCheckBox.TabIndex = 7;
			this.deletedEventCheckBox.Text = "Deleted - Object has been deleted";
			this.deletedEventCheckBox.UseVisualStyleBackColor = true;
			//
			// savingEventCheckBox
			//
			this.savingEventCheckBox.AutoSize = true;
			this.savingEventCheckBox.Location = new System.Drawing.Point(35, 107);
			this.savingEventCheckBox.Name = "savingEventCheckBox";
			this.savingEventCheckBox.Size = new System.Drawing.Size(188, 17);
			this.savingEventCheckBox.TabIndex = 0;
			this.savingEventCheckBox.Text = "Saving - Object about to be saved";
			this.savingEventCheckBox.UseVisualStyleBackColor = true;
			//
			// fieldChangedCheckBox
			//
			this.fieldChangedCheckBox.AutoSize = true;
			this.fieldChangedCheckBox.Location = new System.Drawing.Point(262, 199);
			this.fieldChangedCheckBox.Name = "fieldChangedCheckBox";
			this.fieldChangedCheckBox.Size = new System.Drawing.Size(210, 17);
			this.fieldChangedCheckBox.TabIndex = 10;
			this.fieldChangedCheckBox.Text = "Changed - Object\'s properties changed";
			this.fieldChangedCheckBox.UseVisualStyleBackColor = true;
			//
			// abortedCheckBox
			//
			this.abortedCheckBox.AutoSize = true;
			this.abortedCheckBox.Location = new System.Drawing.Point(262, 222);
			this.abortedCheckBox.Name = "abortedCheckBox";
			this.abortedCheckBox.Size = new System.Drawing.Size(200, 17);
			this.abortedCheckBox.TabIndex = 11;
			this.abortedCheckBox.Text = "Aborted - Last operation was aborted";
			this.abortedCheckBox.UseVisualStyleBackColor = true;
			//
			// insertingEventCheckBox
			//
			this.insertingEventCheckBox.AutoSize = true;
			this.insertingEventCheckBox.Location = new System.Drawing.Point(35, 153);
			this.insertingEventCheckBox.Name = "insertingEventCheckBox";
			this.insertingEventCheckBox.Size = new System.Drawing.Size(203, 17);
			this.insertingEventCheckBox.TabIndex = 2;
			this.insertingEventCheckBox.Text = "Inserting - Object about to be inserted";
			this.insertingEventCheckBox.UseVisualStyleBackColor = true;
			//
			// deletingEventCheckBox
			//
			this.deletingEventCheckBox.AutoSize = true;
			this.deletingEventCheckBox.Location = new System.Drawing.Point(262, 107);
			this.deletingEventCheckBox.Name = "deletingEventCheckBox";
			this.deletingEventCheckBox.Size = new System.Drawing.Size(200, 17);
			this.deletingEventCheckBox.TabIndex = 6;
			this.deletingEventCheckBox.Text = "Deleting - Object about to be deleted";
			this.deletingEventCheckBox.UseVisualStyleBackColor = true;
			//
			// loadedEventCheckBox
			//
			this.loadedEventCheckBox.AutoSize = true;
			this.loadedEventCheckBox.Location = new System.Drawing.Point(262, 176);
			this.loadedEventCheckBox.Name = "loadedEventCheckBox";
			this.loadedEventCheckBox.Size = new System.Drawing.Size(184, 17);
			this.loadedEventCheckBox.TabIndex = 9;
			this.loadedEventCheckBox.Text = "Loaded - Object has been loaded";
			this.loadedEventCheckBox.UseVisualStyleBackColor = true;
			//
			// updatingEventCheckBox
			//
			this.updatingEventCheckBox.AutoSize = true;
			this.updatingEventCheckBox.Location = new System.Drawing.Point(35, 199);
			this.updatingEventCheckBox.Name = "updatingEventCheckBox";
			this.updatingEventCheckBox.Size = new System.Drawing.Size(208, 17);
			this.updatingEventCheckBox.TabIndex = 4;
			this.updatingEventCheckBox.Text = "Updating - Object about to be updated";
			this.updatingEventCheckBox.UseVisualStyleBackColor = true;
			//
			// updatedEventCheckBox
			//
			this.updatedEventCheckBox.AutoSize = true;
			this.updatedEventCheckBox.Location = new System.Drawing.Point(35, 222);
			this.updatedEventCheckBox.Name = "updatedEventCheckBox";
			this.updatedEventCheckBox.Size = new System.Drawing.Size(196, 17);
			this.updatedEventCheckBox.TabIndex = 5;
			this.updatedEventCheckBox.Text = "Updated - Object has been updated";
			this.updatedEventCheckBox.UseVisualStyleBackColor = true;
			//
			// savedEventCheckBox
			//
			this.savedEventCheckBox.AutoSize = true;
			this.savedEventCheckBox.Location = new System.Drawing.Point(35, 130);
			this.savedEventCheckBox.Name = "savedEventCheckBox";
			this.savedEventCheckBox.Size = new System.Drawing.Size(176, 17);
			this.savedEventCheckBox.TabIndex = 1;
			this.savedEventCheckBox.Text = "Saved - Object has been saved";
			this.savedEventCheckBox.UseVisualStyleBackColor = true;
			//
			// loadingEventCheckBox
			//
			this.loadingEventCheckBox.AutoSize = true;
			this.loadingEventCheckBox.Location = new System.Drawing.Point(262, 153);
			this.loadingEventCheckBox.Name = "loadingEventCheckBox";
			this.loadingEventCheckBox.Size = new System.Drawing.Size(196, 17);
			this.loadingEventCheckBox.TabIndex = 8;
			this.loadingEventCheckBox.Text = "Loading - Object about to be loaded";
			this.loadingEventCheckBox.UseVisualStyleBackColor = true;
			//
			// insertedEventCheckBox
			//
			this.insertedEventCheckBox.AutoSize = true;
			this.insertedEventCheckBox.Location = new System.Drawing.Point(35, 176);
			this.insertedEventCheckBox.Name = "insertedEventCheckBox";
			this.insertedEventCheckBox.Size = new System.Drawing.Size(188, 17);
			this.insertedEventCheckBox.TabIndex = 3;
			this.insertedEventCheckBox.Text = "Inserted - Object has been inseted";
			this.insertedEventCheckBox.UseVisualStyleBackColor = true;
			//
			// EventsWizardPageControl
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.Controls.Add(this.deletedEventCheckBox);
			this.Controls.Add(this.savingEventCheckBox);
			this.Controls.Add(this.fieldChangedCheckBox);
			this.Controls.Add(this.abortedCheckBox);
			this.Controls.Add(this.insertingEventCheckBox);
			this.Controls.Add(this.deletingEventCheckBox);
			this.Controls.Add(this.loadedEventCheckBox);
			this.Controls.Add(this.updatingEventCheckBox);
			this.Controls.Add(this.updatedEventCheckBox);
			this.Controls.Add(this.savedEventCheckBox);
			this.Controls.Add(this.loadingEventCheckBox);
			this.Controls.Add(this.insertedEventCheckBox);
			this.Name = "EventsWizardPageControl";
			this.Load += new System.EventHandler(this.EventsWizardPageControl_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// The cast requires the previous page to be a DaliObjectWizardPageControl: any other page
		/// type throws InvalidCastException and a null PreviousPage throws NullReferenceException,
		/// so this page must follow that one in the wizard.
		/// </summary>
		public override bool Display
		{
			get
			{
				return ((DaliObjectWizardPageControl)this.PreviousPage).ExtendDaliObject;
			}
		}

		/// <summary>
		/// Each bound property name must exist on BindingObject with a bool-compatible type,
		/// because formatting is turned off and Checked is assigned directly.
		/// </summary>
		private void EventsWizardPageControl_Load(object sender, System.EventArgs e)
		{
			abortedCheckBox.DataBindings.Add(new Binding("Checked", BindingObject, "AbortedEvent", false, DataSourceUpdateMode.OnPropertyChanged));
			fieldChangedCheckBox.DataBindings.Add(new Binding("Checked", BindingObject, "FieldChangedEvent", false, DataSourceUpdateMode.OnPropertyChanged));
			loadingEventCheckBox.DataBindings.Add(new Binding("Checked", BindingObject, "LoadingEvent", false, DataSourceUpdateMode.OnPropertyChanged));
			loadedEventCheckBox.DataBindings.Add(new Binding("Checked", BindingObject, "LoadedEvent", false, DataSourceUpdateMode.OnPropertyChanged));
			savingEventCheckBox.DataBindings.Add(new Binding("Checked", BindingObject, "SavingEvent", false, DataSourceUpdateMode.OnPropertyChanged));
			savedEventCheckBox.DataBindings.Add(new Binding("Checked", BindingObject, "SavedEvent", false, DataSourceUpdateMode.OnPropertyChanged));
			insertingEventCheckBox.DataBindings.Add(new Binding("Checked", BindingObject, "InsertingEvent", false, DataSourceUpdateMode.OnPropertyChanged));
			insertedEventCheckBox.DataBindings.Add(new Binding("Checked", BindingObject, "InsertedEvent", false, DataSourceUpdateMode.OnPropertyChanged));
			updatingEventCheckBox.DataBindings.Add(new Binding("Checked", BindingObject, "UpdatingEvent", false, DataSourceUpdateMode.OnPropertyChanged));
			updatedEventCheckBox.DataBindings.Add(new Binding("Checked", BindingObject, "UpdatedEvent", false, DataSourceUpdateMode.OnPropertyChanged));
			deletingEventCheckBox.DataBindings.Add(new Binding("Checked", BindingObject, "DeletingEvent", false, DataSourceUpdateMode.OnPropertyChanged));
			deletedEventCheckBox.DataBindings.Add(new Binding("Checked", BindingObject, "DeletedEvent", false, DataSourceUpdateMode.OnPropertyChanged));
		}
	}
}
