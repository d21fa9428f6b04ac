/*
 * Gathers SQL Server connection details in a user control and turns them into a connection string
 * for the shared provider-control base. On Load each field is bound two-way to the inherited
 * dataConnection, so edits flow into it as they are typed. IsValid requires only a server name and
 * records why it failed for LastError. ConnectionString is rebuilt from the controls' current
 * values on every read, not from dataConnection. The server list is filled from a network search
 * when it is opened.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.Sql;
using System.Windows.Forms;
using System.ComponentModel;

namespace Lornerel.Dali.DaliStudio
{
	/// <summary>
	/// Collects SQL Server server, login and database details and builds the connection string from
	/// them.
	/// </summary>
	public class SqlControl : Lornerel.Dali.DaliStudio.Base20ProviderControl
	{
		#region Private Members
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ComboBox serverNameComboBox;
		private System.Windows.Forms.RadioButton windowsAuthRadioButton;
		private System.Windows.Forms.RadioButton sqlAuthRadioButton;
		private System.Windows.Forms.TextBox userNameTextBox;
		private System.Windows.Forms.TextBox passwordTextBox;
		private System.Windows.Forms.CheckBox savePasswordCheckBox;
		private System.Windows.Forms.TextBox catalogNameTextBox;
		/// <summary>
		/// Empty means the last IsValid check passed; it is refreshed only when IsValid is read.
		/// </summary>
		private string lastErrorMessage = "";
		#endregion

		/// <summary>
		/// Reading this rewrites lastErrorMessage, so LastError reports the result of the most
		/// recent IsValid call and should be read after it.
		/// </summary>
		public override bool IsValid
		{
			get
			{
				// populate last error message
				if (serverNameComboBox.Text.Length == 0)
				{
					lastErrorMessage = "Please specify a server name.";
				}
				else
				{
					lastErrorMessage = "";
				}

				// Only the server name is required; without a database name the login's default
				// database is read.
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
		public SqlControl()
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
			this.serverNameComboBox = new System.Windows.Forms.ComboBox();
			this.windowsAuthRadioButton = new System.Windows.Forms.RadioButton();
			this.sqlAuthRadioButton = new System.Windows.Forms.RadioButton();
			this.userNameTextBox = new System.Windows.Forms.TextBox();
			this.passwordTextBox = new System.Windows.Forms.TextBox();
			this.savePasswordCheckBox = new System.Windows.Forms.CheckBox();
			this.catalogNameTextBox = new System.Windows.Forms.TextBox();
			System.Windows.Forms.GroupBox groupBox1;
			System.Windows.Forms.GroupBox groupBox2;
			System.Windows.Forms.Label label1;
			System.Windows.Forms.Label label2;
			System.Windows.Forms.Label label3;
			System.Windows.Forms.Label label5;
			groupBox1 = new System.Windows.Forms.GroupBox();
			groupBox2 = new System.Windows.Forms.GroupBox();
			label1 = new System.Windows.Forms.Label();
			label2 = new System.Windows.Forms.Label();
			label3 = new System.Windows.Forms.Label();
			label5 = new System.Windows.Forms.Label();
			groupBox1.SuspendLayout();
			groupBox2.SuspendLayout();
			this.SuspendLayout();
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
			// serverNameComboBox
			//
			this.serverNameComboBox.DisplayMember = "Name";
			this.serverNameComboBox.FormattingEnabled = true;
			this.serverNameComboBox.Location = new System.Drawing.Point(3, 17);
			this.serverNameComboBox.Name = "serverNameComboBox";
			this.serverNameComboBox.Size = new System.Drawing.Size(362, 21);
			this.serverNameComboBox.TabIndex = 12;
			this.serverNameComboBox.DropDown += new System.EventHandler(this.serverNameComboBox_DropDown);
			//
			// groupBox1
			//
			groupBox1.Controls.Add(this.windowsAuthRadioButton);
			groupBox1.Controls.Add(this.sqlAuthRadioButton);
			groupBox1.Controls.Add(label3);
			groupBox1.Controls.Add(this.userNameTextBox);
			groupBox1.Controls.Add(label1);
			groupBox1.Controls.Add(this.passwordTextBox);
			groupBox1.Controls.Add(this.savePasswordCheckBox);
			groupBox1.Location = new System.Drawing.Point(3, 44);
			groupBox1.Name = "groupBox1";
			groupBox1.Size = new System.Drawing.Size(362, 146);
			groupBox1.TabIndex = 13;
			groupBox1.TabStop = false;
			groupBox1.Text = "Log on to the server";
			//
			// windowsAuthRadioButton
			//
			this.windowsAuthRadioButton.AutoSize = true;
			this.windowsAuthRadioButton.Location = new System.Drawing.Point(13, 19);
			this.windowsAuthRadioButton.Name = "windowsAuthRadioButton";
			this.windowsAuthRadioButton.Size = new System.Drawing.Size(162, 17);
			this.windowsAuthRadioButton.TabIndex = 14;
			this.windowsAuthRadioButton.Text = "Use &Windows Authentication";
			this.windowsAuthRadioButton.CheckedChanged += new System.EventHandler(this.windowsAuthRadioButton_CheckedChanged);
			//
			// sqlAuthRadioButton
			//
			this.sqlAuthRadioButton.AutoSize = true;
			this.sqlAuthRadioButton.Checked = true;
			this.sqlAuthRadioButton.Location = new System.Drawing.Point(13, 42);
			this.sqlAuthRadioButton.Name = "sqlAuthRadioButton";
			this.sqlAuthRadioButton.Size = new System.Drawing.Size(173, 17);
			this.sqlAuthRadioButton.TabIndex = 15;
			this.sqlAuthRadioButton.TabStop = true;
			this.sqlAuthRadioButton.Text = "Use S&QL Server Authentication";
			//
			// label3
			//
			label3.AutoSize = true;
			label3.Location = new System.Drawing.Point(29, 68);
			label3.Name = "label3";
			label3.Size = new System.Drawing.Size(61, 13);
			label3.TabIndex = 16;
			label3.Text = "&User name:";
			//
			// userNameTextBox
			//
			this.userNameTextBox.Location = new System.Drawing.Point(96, 65);
			this.userNameTextBox.Name = "userNameTextBox";
			this.userNameTextBox.Size = new System.Drawing.Size(260, 20);
			this.userNameTextBox.TabIndex = 17;
			//
			// label1
			//
			label1.AutoSize = true;
			label1.Location = new System.Drawing.Point(29, 94);
			label1.Name = "label1";
			label1.Size = new System.Drawing.Size(56, 13);
			label1.TabIndex = 18;
			label1.Text = "&Password:";
			//
			// passwordTextBox
			//
			this.passwordTextBox.Location = new System.Drawing.Point(96, 91);
			this.passwordTextBox.Name = "passwordTextBox";
			this.passwordTextBox.PasswordChar = '*';
			this.passwordTextBox.Size = new System.Drawing.Size(260, 20);
			this.passwordTextBox.TabIndex = 19;
			//
			// savePasswordCheckBox
			//
			this.savePasswordCheckBox.AutoSize = true;
			this.savePasswordCheckBox.Location = new System.Drawing.Point(96, 118);
			this.savePasswordCheckBox.Name = "savePasswordCheckBox";
			this.savePasswordCheckBox.Size = new System.Drawing.Size(99, 17);
			this.savePasswordCheckBox.TabIndex = 20;
			this.savePasswordCheckBox.Text = "&Save password";
			//
			// groupBox2
			//
			groupBox2.Controls.Add(label2);
			groupBox2.Controls.Add(this.catalogNameTextBox);
			groupBox2.Location = new System.Drawing.Point(3, 196);
			groupBox2.Name = "groupBox2";
			groupBox2.Size = new System.Drawing.Size(362, 56);
			groupBox2.TabIndex = 21;
			groupBox2.TabStop = false;
			groupBox2.Text = "Connect to a database";
			//
			// label2
			//
			label2.AutoSize = true;
			label2.Location = new System.Drawing.Point(13, 25);
			label2.Name = "label2";
			label2.Size = new System.Drawing.Size(83, 13);
			label2.TabIndex = 22;
			label2.Text = "&Database name:";
			//
			// catalogNameTextBox
			//
			this.catalogNameTextBox.Location = new System.Drawing.Point(102, 22);
			this.catalogNameTextBox.Name = "catalogNameTextBox";
			this.catalogNameTextBox.Size = new System.Drawing.Size(254, 20);
			this.catalogNameTextBox.TabIndex = 23;
			//
			// SqlControl
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(groupBox2);
			this.Controls.Add(groupBox1);
			this.Controls.Add(this.serverNameComboBox);
			this.Controls.Add(label5);
			this.Name = "SqlControl";
			this.Size = new System.Drawing.Size(368, 260);
			this.Load += new System.EventHandler(this.SqlControl_Load);
			groupBox1.ResumeLayout(false);
			groupBox1.PerformLayout();
			groupBox2.ResumeLayout(false);
			groupBox2.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private void SqlControl_Load(object sender, System.EventArgs e)
		{
			// bind to our data connection
			serverNameComboBox.DataBindings.Add(new Binding("Text", dataConnection, "ServerName", false, DataSourceUpdateMode.OnPropertyChanged));
			// Only the Windows button is bound; when UseWindowsAuth is false the SQL Server button
			// keeps the check the designer gives it.
			windowsAuthRadioButton.DataBindings.Add(new Binding("Checked", dataConnection, "UseWindowsAuth", false, DataSourceUpdateMode.OnPropertyChanged));
			// OnPropertyChanged writes each keystroke into dataConnection instead of waiting for
			// the field to lose focus.
			userNameTextBox.DataBindings.Add(new Binding("Text", dataConnection, "UserName", false, DataSourceUpdateMode.OnPropertyChanged));
			passwordTextBox.DataBindings.Add(new Binding("Text", dataConnection, "Password", false, DataSourceUpdateMode.OnPropertyChanged));
			savePasswordCheckBox.DataBindings.Add(new Binding("Checked", dataConnection, "SavePassword", false, DataSourceUpdateMode.OnPropertyChanged));
			catalogNameTextBox.DataBindings.Add(new Binding("Text", dataConnection, "CatalogName", false, DataSourceUpdateMode.OnPropertyChanged));
		}

		/// <summary>
		/// Fills the server list on its first opening with the instances SQL Server Browser
		/// answers for on the network. Mono's enumerator throws NotImplementedException, so there
		/// the list stays empty and the name is typed.
		/// </summary>
		private void serverNameComboBox_DropDown(object sender, System.EventArgs e)
		{
			// A non-empty list means a search already found servers; if a search found none, the
			// list stays empty and the next opening searches again.
			if (serverNameComboBox.Items.Count > 0)
				return;

			try
			{
				// Each returned row adds one item, built from its server and instance names.
				DataTable sources = SqlDataSourceEnumerator.Instance.GetDataSources();
				foreach (DataRow row in sources.Rows)
					serverNameComboBox.Items.Add(new SqlServerInstance(row["ServerName"], row["InstanceName"]));
			}
			catch (NotImplementedException)
			{
			}
		}

		/// <summary>
		/// The login fields are used only with SQL Server authentication.
		/// </summary>
		private void windowsAuthRadioButton_CheckedChanged(object sender, System.EventArgs e)
		{
			// This also fires when the load-time binding checks the Windows button, so the login
			// fields start disabled when dataConnection already uses Windows authentication.
			userNameTextBox.Enabled = !windowsAuthRadioButton.Checked;
			passwordTextBox.Enabled = !windowsAuthRadioButton.Checked;
			savePasswordCheckBox.Enabled = !windowsAuthRadioButton.Checked;
		}

		#region Get Connectionstring
		/// <summary>
		/// Each key is added only when its field has text. Example: server "db1", SQL Server
		/// authentication with user "sa" and password "x", database "Shop" gives Data
		/// Source=db1;User ID=sa;Password=x;Initial Catalog=Shop. Windows authentication gives
		/// Integrated Security=True in place of the login.
		/// </summary>
		public override string ConnectionString
		{
			get
			{
				// The builder quotes values that would break the string, so a password such as a;b
				// comes out as Password="a;b".
				DbConnectionStringBuilder builder = new DbConnectionStringBuilder();

				if( serverNameComboBox.Text.Length > 0 )
				{
					builder.Add("Data Source", serverNameComboBox.Text);
				}

				if( windowsAuthRadioButton.Checked )
				{
					// Under Windows authentication any typed user name, password or save choice is
					// left out of the string.
					builder.Add("Integrated Security", true);
				}
				else
				{
					if( userNameTextBox.TextLength > 0 )
					{
						builder.Add("User ID", userNameTextBox.Text);
					}

					if( passwordTextBox.TextLength > 0 )
					{
						builder.Add("Password", passwordTextBox.Text);
					}

					// When this is unchecked, no Persist Security Info key is written at all, so
					// the provider's default applies.
					if( savePasswordCheckBox.Checked )
					{
						builder.Add("Persist Security Info", true);
					}
				}

				if( catalogNameTextBox.TextLength > 0 )
				{
					builder.Add("Initial Catalog", catalogNameTextBox.Text);
				}

				return builder.ConnectionString;
			}
		}

		#region Quote-Start
		public override char QuoteStart
		{
			get
			{
				// SQL Server's identifier quotes: with QuoteEnd, a name such as Order Details is
				// quoted as [Order Details].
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
