/*
 * Settings panel for a Microsoft Access connection. On Load it binds the file, user name, password
 * and save-password fields to the inherited dataConnection, so edits reach that object as they are
 * typed. IsValid requires only a file name and stores the message that LastError returns.
 * ConnectionString is rebuilt from the controls' current text each time it is read. QuoteStart and
 * QuoteEnd give square brackets for quoting identifiers.
 */
using System;
using System.Data.Common;
using System.Windows.Forms;
using System.ComponentModel;

namespace Lornerel.Dali.DaliStudio
{
	/// <summary>
	/// Collects the Microsoft Access database file and login details and builds a Jet OLE DB
	/// connection string from them.
	/// </summary>
	public class AccessControl : Lornerel.Dali.DaliStudio.Base20ProviderControl
	{
		#region Private Members
		private System.ComponentModel.IContainer components;
		private Lornerel.Dali.DaliStudio.Controls.FileNameControl databaseFileNameControl;
		private System.Windows.Forms.TextBox userNameTextBox;
		private System.Windows.Forms.CheckBox savePasswordCheckBox;
		private System.Windows.Forms.TextBox passwordTextBox;
		/// <summary>
		/// Starts empty, so LastError reads empty until IsValid has been read once.
		/// </summary>
		private string lastErrorMessage = "";
		#endregion

		public override bool IsValid
		{
			get
			{
				// populate last error message
				if (databaseFileNameControl.FileName.Length == 0)
				{
					lastErrorMessage = "Please specify a database file.";
				}
				else
				{
					lastErrorMessage = "";
				}

				// Only the file is required; Jet logs on as Admin without a user name.
				return (lastErrorMessage.Length == 0);
			}
		}

		public override string LastError
		{
			get
			{
				return lastErrorMessage;
			}
		}

		#region Constructor
		public AccessControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}
		#endregion 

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
			this.databaseFileNameControl = new Lornerel.Dali.DaliStudio.Controls.FileNameControl();
			this.userNameTextBox = new System.Windows.Forms.TextBox();
			this.savePasswordCheckBox = new System.Windows.Forms.CheckBox();
			this.passwordTextBox = new System.Windows.Forms.TextBox();
			System.Windows.Forms.GroupBox groupBox2;
			System.Windows.Forms.Label label1;
			System.Windows.Forms.Label label3;
			groupBox2 = new System.Windows.Forms.GroupBox();
			label1 = new System.Windows.Forms.Label();
			label3 = new System.Windows.Forms.Label();
			groupBox2.SuspendLayout();
			this.SuspendLayout();
			//
			// databaseFileNameControl
			//
			this.databaseFileNameControl.Label = "Database file name:";
			this.databaseFileNameControl.Mode = Lornerel.Dali.DaliStudio.Controls.Mode.File | Lornerel.Dali.DaliStudio.Controls.Mode.Open;
			this.databaseFileNameControl.DefaultExtension = "mdb";
			this.databaseFileNameControl.Filter = "MS Access Database Files|*.mdb|All Files|*.*";
			this.databaseFileNameControl.Location = new System.Drawing.Point(5, 1);
			this.databaseFileNameControl.Name = "databaseFileNameControl";
			this.databaseFileNameControl.Size = new System.Drawing.Size(360, 36);
			this.databaseFileNameControl.TabIndex = 12;
			//
			// groupBox2
			//
			groupBox2.Controls.Add(this.userNameTextBox);
			groupBox2.Controls.Add(this.savePasswordCheckBox);
			groupBox2.Controls.Add(label1);
			groupBox2.Controls.Add(label3);
			groupBox2.Controls.Add(this.passwordTextBox);
			groupBox2.Location = new System.Drawing.Point(3, 43);
			groupBox2.Name = "groupBox2";
			groupBox2.Size = new System.Drawing.Size(362, 104);
			groupBox2.TabIndex = 13;
			groupBox2.TabStop = false;
			groupBox2.Text = "Log on to the database";
			//
			// userNameTextBox
			//
			this.userNameTextBox.Location = new System.Drawing.Point(77, 19);
			this.userNameTextBox.Name = "userNameTextBox";
			this.userNameTextBox.Size = new System.Drawing.Size(279, 20);
			this.userNameTextBox.TabIndex = 16;
			//
			// savePasswordCheckBox
			//
			this.savePasswordCheckBox.AutoSize = true;
			this.savePasswordCheckBox.Location = new System.Drawing.Point(77, 72);
			this.savePasswordCheckBox.Name = "savePasswordCheckBox";
			this.savePasswordCheckBox.Size = new System.Drawing.Size(99, 17);
			this.savePasswordCheckBox.TabIndex = 18;
			this.savePasswordCheckBox.Text = "&Save password";
			//
			// label1
			//
			label1.AutoSize = true;
			label1.Location = new System.Drawing.Point(13, 45);
			label1.Name = "label1";
			label1.Size = new System.Drawing.Size(56, 13);
			label1.TabIndex = 15;
			label1.Text = "&Password:";
			//
			// label3
			//
			label3.AutoSize = true;
			label3.Location = new System.Drawing.Point(13, 19);
			label3.Name = "label3";
			label3.Size = new System.Drawing.Size(61, 13);
			label3.TabIndex = 14;
			label3.Text = "&User name:";
			//
			// passwordTextBox
			//
			this.passwordTextBox.Location = new System.Drawing.Point(77, 45);
			this.passwordTextBox.Name = "passwordTextBox";
			this.passwordTextBox.PasswordChar = '*';
			this.passwordTextBox.Size = new System.Drawing.Size(279, 20);
			this.passwordTextBox.TabIndex = 17;
			//
			// AccessControl
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(groupBox2);
			this.Controls.Add(this.databaseFileNameControl);
			this.Name = "AccessControl";
			this.Size = new System.Drawing.Size(386, 168);
			this.Load += new System.EventHandler(this.AccessControl_Load);
			groupBox2.ResumeLayout(false);
			groupBox2.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Binding waits for Load because the base class receives its DataConnection after
		/// construction. OnPropertyChanged writes each change into the connection at once, not only
		/// when the field loses focus.
		/// </summary>
		private void AccessControl_Load(object sender, System.EventArgs e)
		{
			// bind to our data connection
			databaseFileNameControl.DataBindings.Add(new Binding("FileName", dataConnection, "DatabaseFile", false, DataSourceUpdateMode.OnPropertyChanged));
			userNameTextBox.DataBindings.Add(new Binding("Text", dataConnection, "UserName", false, DataSourceUpdateMode.OnPropertyChanged));
			passwordTextBox.DataBindings.Add(new Binding("Text", dataConnection, "Password", false, DataSourceUpdateMode.OnPropertyChanged));
			savePasswordCheckBox.DataBindings.Add(new Binding("Checked", dataConnection, "SavePassword", false, DataSourceUpdateMode.OnPropertyChanged));
		}

		#region Get Connectionstring
		/// <summary>
		/// The Jet provider comes first; the other keys are added only when their field has text.
		/// Example: file "/data/shop.mdb", user "Admin", no password gives
		/// Provider=Microsoft.Jet.OLEDB.4.0;Data Source=/data/shop.mdb;User ID=Admin.
		/// </summary>
		public override string ConnectionString
		{
			get
			{
				DbConnectionStringBuilder builder = new DbConnectionStringBuilder();

				builder.Add("Provider", "Microsoft.Jet.OLEDB.4.0");

				// A blank file name leaves out Data Source rather than writing an empty value.
				if( databaseFileNameControl.FileName.Length > 0 )
				{
					builder.Add("Data Source", databaseFileNameControl.FileName);
				}

				if( userNameTextBox.TextLength > 0 )
				{
					builder.Add("User ID", userNameTextBox.Text);
				}

				if( passwordTextBox.TextLength > 0 )
				{
					builder.Add("Password", passwordTextBox.Text);
				}
				
				// An unchecked box adds no key at all, rather than Persist Security Info=False.
				if( savePasswordCheckBox.Checked )
				{
					builder.Add("Persist Security Info", true);
				}

				return builder.ConnectionString;
			}
		}

		#region Quote-Start
		public override char QuoteStart
		{
			get
			{
				// Jet quotes names in brackets, so a table such as Order Details becomes [Order
				// Details].
				return '[';
			}
		}
		#endregion

		#region Quote-End
		public override char QuoteEnd
		{
			get
			{
				return ']';
			}
		}
		#endregion

		#endregion
	}
}
