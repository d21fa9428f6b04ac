/*
 * Collects the server name and logon details for a database connection and turns them into a
 * connection string. On Load the four input controls are bound two-way to the inherited
 * dataConnection, yet ConnectionString reads the controls themselves. IsValid checks only the
 * server name and stores the message that LastError later returns, so IsValid must be read before
 * LastError to get a current message. Double quotes are the identifier quote characters at both
 * ends.
 */
using System;
using System.Data.Common;
using System.Windows.Forms;
using System.ComponentModel;

namespace Lornerel.Dali.DaliStudio
{
	public class OracleControl : Lornerel.Dali.DaliStudio.Base20ProviderControl
	{
		#region Private Members
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.OpenFileDialog accessOpenFileDialog;
		private System.Windows.Forms.TextBox serverNameTextBox;
		private System.Windows.Forms.TextBox userNameTextBox;
		private System.Windows.Forms.CheckBox savePasswordCheckBox;
		private System.Windows.Forms.TextBox passwordTextBox;
        /// <summary>
        /// Holds no message until IsValid has been read at least once.
        /// </summary>
        private string lastErrorMessage = "";
        #endregion

        /// <summary>
        /// Reading this property has a side effect: it overwrites lastErrorMessage on every call.
        /// The length is not trimmed, so a server name of only spaces passes.
        /// </summary>
        public override bool IsValid
        {
            get
            {
                // populate last error message
                if (serverNameTextBox.Text.Length == 0)
                {
                    lastErrorMessage = "Please specify a server name.";
                }
                else
                {
                    lastErrorMessage = "";
                }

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
        public OracleControl()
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
			this.userNameTextBox = new System.Windows.Forms.TextBox();
			this.savePasswordCheckBox = new System.Windows.Forms.CheckBox();
			this.passwordTextBox = new System.Windows.Forms.TextBox();
			this.accessOpenFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.serverNameTextBox = new System.Windows.Forms.TextBox();
			System.Windows.Forms.GroupBox groupBox2;
			System.Windows.Forms.Label label1;
			System.Windows.Forms.Label label3;
			System.Windows.Forms.Label label5;
			groupBox2 = new System.Windows.Forms.GroupBox();
			label1 = new System.Windows.Forms.Label();
			label3 = new System.Windows.Forms.Label();
			label5 = new System.Windows.Forms.Label();
			groupBox2.SuspendLayout();
			this.SuspendLayout();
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
			// accessOpenFileDialog
			//
			this.accessOpenFileDialog.DefaultExt = "mdb";
			this.accessOpenFileDialog.Filter = "MS Access Database Files|*.mdb|All Files|*.*";
			this.accessOpenFileDialog.Title = "Select Microsoft Access Database";
			//
			// label5
			//
			label5.AutoSize = true;
			label5.Location = new System.Drawing.Point(2, 1);
			label5.Name = "label5";
			label5.Size = new System.Drawing.Size(70, 13);
			label5.TabIndex = 11;
			label5.Text = "Server name:";
			//
			// serverNameTextBox
			//
			this.serverNameTextBox.Location = new System.Drawing.Point(3, 17);
			this.serverNameTextBox.Name = "serverNameTextBox";
			this.serverNameTextBox.Size = new System.Drawing.Size(362, 20);
			this.serverNameTextBox.TabIndex = 12;
			//
			// OracleControl
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(groupBox2);
			this.Controls.Add(this.serverNameTextBox);
			this.Controls.Add(label5);
			this.Name = "OracleControl";
			this.Size = new System.Drawing.Size(386, 168);
			this.Load += new System.EventHandler(this.OracleControl_Load);
			groupBox2.ResumeLayout(false);
			groupBox2.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Changes reach dataConnection as each keystroke or tick happens, not when the control
		/// loses focus.
		/// </summary>
		private void OracleControl_Load(object sender, System.EventArgs e)
		{
			// bind to our data connection
			serverNameTextBox.DataBindings.Add(new Binding("Text", dataConnection, "ServerName", false, DataSourceUpdateMode.OnPropertyChanged));
			userNameTextBox.DataBindings.Add(new Binding("Text", dataConnection, "UserName", false, DataSourceUpdateMode.OnPropertyChanged));
			passwordTextBox.DataBindings.Add(new Binding("Text", dataConnection, "Password", false, DataSourceUpdateMode.OnPropertyChanged));
			savePasswordCheckBox.DataBindings.Add(new Binding("Checked", dataConnection, "SavePassword", false, DataSourceUpdateMode.OnPropertyChanged));
		}

		#region Get Connectionstring
		/// <summary>
		/// Each key is added only when its control is non-empty, so blank fields are left out
		/// rather than written as empty values. For example, server "orcl", user "scott", an empty
		/// password and the save box ticked give Data Source, User ID and Persist Security Info
		/// entries but no Password entry.
		/// </summary>
		public override string ConnectionString
		{
			get
			{
				DbConnectionStringBuilder builder = new DbConnectionStringBuilder();

				if( serverNameTextBox.Text.Length > 0 )
				{
					builder.Add("Data Source", serverNameTextBox.Text);
				}

				if( userNameTextBox.TextLength > 0 )
				{
					builder.Add("User ID", userNameTextBox.Text);
				}

				if( passwordTextBox.TextLength > 0 )
				{
					builder.Add("Password", passwordTextBox.Text);
				}
				
				if( savePasswordCheckBox.Checked )
				{
					builder.Add("Persist Security Info", true);
				}

				return builder.ConnectionString;
			}
		}

		#region Quote-Start
		/// <summary>
		/// Identifiers are wrapped in the same double-quote character on both sides, as the
		/// matching QuoteEnd below also returns.
		/// </summary>
		public override char QuoteStart
		{
			get
			{
				return '"';
			}
		}
		#endregion

		#region Quote-End
		public override char QuoteEnd
		{
			get
			{
				return '"';
			}
		}
		#endregion

		#endregion
	}
}
