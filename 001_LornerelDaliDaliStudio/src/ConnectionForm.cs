/*
 * A dialog where the user picks an ADO.NET provider and enters its settings, then reads the
 * database's tables and columns into a DataConnection. On load it lists the registered provider
 * factories plus two added rows and binds the name box. For a connection that already names a
 * provider, it locks the list to that provider. Choosing a provider puts a cached settings control
 * in the panel, and that control supplies the connection string and identifier quotes. OK opens a
 * connection through the selected row's factory and merges each table's column schema into
 * DataConnection.Tables, keeping the dialog open on any failure.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Windows.Forms;

namespace Lornerel.Dali.DaliStudio
{
	public class ConnectionForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Shared by every ConnectionForm instance, so numbers handed out by earlier dialogs are
		/// not offered again in the same run, even if those connections were never kept.
		/// </summary>
		static int lastConnectionNum = 1;

		/// <summary>
		/// Must be set before the form loads, because the Load handler reads and writes its
		/// Preferences, InvariantName and Name, and OK fills its Tables.
		/// </summary>
		public DataConnection DataConnection;
		private System.Windows.Forms.UserControl activeControl;
		private SqlControl currentSqlControl_;
		/// <summary>
		/// Each settings control is created on first use and then kept, so switching providers and
		/// back shows the same instance with whatever was entered in it.
		/// </summary>
		private SqlControl currentSqlControl { get { if (currentSqlControl_ == null) { currentSqlControl_ = new SqlControl(); } return currentSqlControl_; } }
		private AccessControl currentAccessControl_;
		private AccessControl currentAccessControl { get { if (currentAccessControl_ == null) { currentAccessControl_ = new AccessControl(); } return currentAccessControl_; } }
		private OracleControl currentOracleControl_;
		private OracleControl currentOracleControl { get { if (currentOracleControl_ == null) { currentOracleControl_ = new OracleControl(); } return currentOracleControl_; } }
		private OleDbControl currentOleDbControl_;
		private OleDbControl currentOleDbControl { get { if (currentOleDbControl_ == null) { currentOleDbControl_ = new OleDbControl(); } return currentOleDbControl_; } }
		private Non20Control currentNon20Control_;
		private Non20Control currentNon20Control { get { if (currentNon20Control_ == null) { currentNon20Control_ = new Non20Control(); } return currentNon20Control_; } }

		/// <summary>
		/// Row of the provider table currently chosen; while it is null, Factory returns null.
		/// </summary>
		private DataRow providerRow;
		/// <summary>
		/// When false, Load replaces DataConnection.Name with a generated name.
		/// </summary>
		public bool EditMode = false;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ComboBox providerComboBox;
		private System.Windows.Forms.Panel providerPanel;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox dataConnectionNameTextBox;
		private System.Windows.Forms.Button preferencesButton;

		public ConnectionForm()
		{
			InitializeComponent();
		}

		private void SelectProviderForm_Load(object sender, System.EventArgs e)
		{
			// A connection with no preferences starts from a clone of the application defaults.
			if (DataConnection.Preferences == null)
				DataConnection.Preferences = Settings.DefaultPreferences.Clone();
			
			DataTable table = DbProviderFactories.GetFactoryClasses();
			DataRow row = null;

			// Access over OleDb is not registered as a provider of its own, so add it based on the OleDb provider
			if(table.Select("InvariantName='System.Data.OleDb'").Length > 0) {
				row = table.NewRow();
				row["Name"] = "Microsoft Access (OleDb)";
				row["Description"] = ".NET Provider for Microsoft Access using OleDb";
				row["InvariantName"] = "Access OleDb";
				// The Access row copies the OleDb assembly name, so Factory yields the OleDb
				// factory for it; only its InvariantName differs, and that picks the Access
				// settings control.
				row["AssemblyQualifiedName"] = table.Select("InvariantName='System.Data.OleDb'")[0]["AssemblyQualifiedName"];
				table.Rows.Add(row);
			}

			// This row has no AssemblyQualifiedName, so Factory returns null for it and OK rejects
			// it.
			row = table.NewRow();
			row["Name"] = "Not Listed";
			row["InvariantName"] = "Other";
			table.Rows.Add(row);

			providerComboBox.DataSource = table;
			providerComboBox.DisplayMember = "Name";
			providerComboBox.ValueMember = "InvariantName";

			string invariantName = DataConnection.InvariantName;
			if (invariantName != null)
			{
				providerComboBox.Enabled = false;
				// A combo box bound to a DataTable lists its DefaultView, so sorting the view also
				// reorders the list and makes the index from Find usable as SelectedIndex. Setting
				// that index raises SelectedIndexChanged, which shows the matching settings
				// control.
				table.DefaultView.Sort = "InvariantName";
				providerComboBox.SelectedIndex = table.DefaultView.Find(invariantName);
				
				if(providerComboBox.SelectedIndex == -1) {
					MessageBox.Show(this, "Can't open connection. The provider '" + invariantName + "' no longer exists on this system.", "Provider Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					this.Close();
					return;
				}
				providerRow = table.DefaultView[providerComboBox.SelectedIndex].Row;
			}
			if (!EditMode)
				DataConnection.Name = CreateDataConnectionName();

			// OnPropertyChanged writes each keystroke into DataConnection.Name rather than waiting
			// until the box loses focus.
			dataConnectionNameTextBox.DataBindings.Add(new Binding("Text", DataConnection, "Name", false, DataSourceUpdateMode.OnPropertyChanged));
		}

		private string CreateDataConnectionName()
		{
			string dataConnectionName;
			bool exists = false;
			do
			{
				// Example: with "Connection 1" and "Connection 2" stored and the counter at 1, it
				// tries 1 and then 2, returns "Connection 3" and leaves the counter at 4.
				dataConnectionName = "Connection " + (lastConnectionNum++).ToString();
				foreach(DataConnection connection in Settings.DataConnections) {
					if(connection.Name == dataConnectionName) {
						exists = true;
						break;
					}
					else {
						// A non-matching entry resets the flag and a match breaks out of the loop,
						// so after the pass the flag is true only when some stored name matched.
						exists = false;
					}
				}
			} while (exists);

			return dataConnectionName;
		}

		/// <summary>
		/// Order of precedence: the selected row, then the name stored on the connection, then
		/// "Other". A stored connection's row is selected on load and can not be changed.
		/// </summary>
		private string invariantName
		{
			get
			{
				if (providerRow != null && !providerRow.IsNull("InvariantName"))
					return providerRow["InvariantName"] as string;

				if (DataConnection.InvariantName != null)
					return DataConnection.InvariantName;

				return "Other";
			}
		}

		public string ConnectionString
		{
			get
			{
				// IsSubclassOf is true only for types derived from Base20ProviderControl, not for
				// that type itself. With no control yet, or any other control, the result is null.
				if (activeControl != null && activeControl.GetType().IsSubclassOf(typeof(Base20ProviderControl)))
					return ((Base20ProviderControl)activeControl).ConnectionString;

				return null;
			}
		}

		public DbProviderFactory Factory
		{
			get
			{
				// GetFactory(DataRow) loads the provider named by the row's AssemblyQualifiedName.
				if (providerRow != null && !providerRow.IsNull("AssemblyQualifiedName"))
					return DbProviderFactories.GetFactory(providerRow);

				return null;
			}
		}

		private void providerComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// SelectedItem can be null, for example when nothing is selected, and then the shown
			// control is left as it is.
			DataRowView selectedView = providerComboBox.SelectedItem as DataRowView;
			if (selectedView == null)
				return;
			providerRow = selectedView.Row;
			DisplayProviderControl();
		}

		private void DisplayProviderControl()
		{
			// Clearing only detaches the previous control from the panel; it stays in its cached
			// field for reuse.
			providerPanel.Controls.Clear();

			// ODBC and any other registered provider share the OleDb control, which takes a
			// connection string.
			switch(invariantName) {
				case "System.Data.SqlClient":
					activeControl = currentSqlControl;
					break;
				case "System.Data.OleDb":
					activeControl = currentOleDbControl;
					break;
				case "System.Data.Odbc":
				default:
					activeControl = currentOleDbControl;
					break;
				case "System.Data.OracleClient":
					activeControl = currentOracleControl;
					break;
				case "Access OleDb":
					activeControl = currentAccessControl;
					break;
				case "Other":
					activeControl = currentNon20Control;
					break;
			}
			if (activeControl is Base20ProviderControl) ((Base20ProviderControl)activeControl).DataConnection = DataConnection;
			activeControl.Parent = providerPanel;
			providerPanel.Controls.Add(activeControl);
		}

		private void okButton_Click(object sender, System.EventArgs e)
		{
			// Only a Base20ProviderControl subclass is validated here; any other control goes
			// straight on to the provider check below.
			if (activeControl.GetType().IsSubclassOf(typeof(Base20ProviderControl)) && !((Base20ProviderControl)activeControl).IsValid) 
			{
				MessageBox.Show(this, ((Base20ProviderControl)activeControl).LastError, "Missing Information", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				this.DialogResult = DialogResult.None;
				return;
			}

			// "Not Listed" has no factory to read tables through. Asked without creating the
			// factory, so a listed provider that can't be loaded fails inside the try below.
			if (providerRow == null || providerRow.IsNull("AssemblyQualifiedName"))
			{
				MessageBox.Show(this, "Please choose a data provider from the list.", "Missing Information", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				this.DialogResult = DialogResult.None;
				return;
			}

			// The provider name is stored before connecting, so it stays on DataConnection even
			// when reading the schema fails.
			DataConnection.InvariantName = this.invariantName;

			DbConnection connection = null;
			try
			{
				connection = Factory.CreateConnection();
				connection.ConnectionString = this.ConnectionString;
				connection.Open();
				// The connection is closed right after listing the tables; the FillSchema call
				// below is given it closed, and a data adapter opens and closes a closed
				// connection itself for each table.
				DataTable tables = connection.GetSchema("Tables");
				connection.Close();

				TableInfo table = null;
				foreach (DataRow row in tables.Rows)
				{
					string tableName = row["table_name"] as string;
					// A table already on the connection is reused, so a second OK updates its
					// columns instead of adding a duplicate. Tables added before a failure stay
					// added.
					if (DataConnection.Tables.ContainsKey(tableName))
						table = DataConnection.Tables[tableName];
					else
					{
						table = new TableInfo(tableName);
						DataConnection.Tables.Add(tableName, table);
					}

					DbCommand tableSchemaCommand = connection.CreateCommand();
					// If the control supplies no quotes, the name is wrapped in spaces, e.g.
					// "SELECT * FROM  Orders ", so the name is left unquoted.
					char quoteStart = ' ';
					char quoteEnd = ' ';
					if (activeControl.GetType().IsSubclassOf(typeof(Base20ProviderControl)))
					{
						quoteStart = ((Base20ProviderControl) activeControl).QuoteStart;
						quoteEnd = ((Base20ProviderControl) activeControl).QuoteEnd;
					}
					tableSchemaCommand.CommandText = string.Format("SELECT * FROM {0}{1}{2}", quoteStart, tableName, quoteEnd);
					DbDataAdapter adapter = Factory.CreateDataAdapter();
					adapter.SelectCommand = tableSchemaCommand;
					DataTable columnsTable = new DataTable();

					// SchemaType.Source reads column types, nullability, read-only flags and the
					// primary key from the source without loading rows.
					adapter.FillSchema(columnsTable, SchemaType.Source);
					adapter.Dispose();
					tableSchemaCommand.Dispose();

					foreach (DataColumn column in columnsTable.Columns)
					{
						ColumnInfo columnInfo = null;

						if (table.Columns.ContainsKey(column.ColumnName))
							columnInfo = table.Columns[column.ColumnName];
						else
						{
							columnInfo = new ColumnInfo(column.ColumnName);
							columnInfo.Table = table;
							table.Columns.Add(column.ColumnName, columnInfo);
						}

						// This loop only ever sets the key flag, so a column already stored as a
						// key keeps the flag.
						foreach (DataColumn primaryKeyColumn in columnsTable.PrimaryKey)
						{
							if (columnInfo.ColumnName == primaryKeyColumn.ColumnName)
							{
								columnInfo.IsKey = true;
								break;
							}
						}
						columnInfo.IsNullable = column.AllowDBNull;
						columnInfo.IsReadOnly = column.ReadOnly;
						columnInfo.DataType = column.DataType;
					}
				}
			}
			catch (Exception ex)
			{
				// Catches failures from creating the factory, opening the connection, or any
				// per-table query. It shows the exception type and message, and the None result
				// leaves the dialog open for corrections.
				MessageBox.Show(this, "An exception was thrown while trying to connect to the database. Verify all the database settings supplied are valid. The following exception details may provide more information: \r\n\r\n" + ex.GetType().Name + "\r\n" + ex.Message, "Connection Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
				this.DialogResult = DialogResult.None;
			}
			finally
			{
				// Also runs after success, when the connection was already closed above.
				if (connection != null)
					connection.Close();
			}
		}

		private void preferencesButton_Click(object sender, System.EventArgs e)
		{
			SetPreferences();
		}

		public void SetPreferences()
		{
			// The dialog edits the object returned by Clone, and that object replaces Preferences
			// only when the dialog returns OK.
			Preferences preferences = this.Preferences.Clone();
			DialogResult result = ShowPreferences(this, preferences);
			if (result == DialogResult.OK) //save these settings
				this.Preferences = preferences;
		}

		internal static DialogResult ShowPreferences(IWin32Window owner, Preferences preferences)
		{
			Form form;

			// UseWizards picks either a five-page wizard or a single PreferencesForm; both edit
			// the same object passed in, and ShowDialog returns only after the chosen form closes.
			if (Settings.UserOptions.UseWizards)
			{
				WizardForm wizForm = new WizardForm();
				form = wizForm;
				wizForm.BindingObject = preferences;
				wizForm.Title = "Settings Wizard";
				wizForm.StartPageHeader = "Welcome to the DaliStudio Settings Wizard";
				wizForm.StartPageBody = "This wizard will walk you through adjusting settings on this connection. These are the settings that will be used only this connection when you generate code. \r\n\r\nClick Next to get started.";
				wizForm.EndPageHeader = "Done!";
				wizForm.EndPageBody = "You have successfully changed your connection-specific settings.";
				wizForm.WizardControls = new IWizardPageControl[] {new NamespaceWizardPageControl(), new DaliObjectWizardPageControl(), new EventsWizardPageControl(), new SourceWizardPageControl(), new AssemblyWizardPageControl()};
			}
			else
			{
				PreferencesForm prefForm = new PreferencesForm();
				form = prefForm;
				prefForm.Title = "Connection Preferences";
				prefForm.Preferences = preferences;
			}

			return form.ShowDialog(owner);
		}

		public Preferences Preferences
		{
			// Forwards to DataConnection, so DataConnection must be set before this is used.
			get { return this.DataConnection.Preferences; }
			set { this.DataConnection.Preferences = value; }
		}

		/// <summary>
		/// The OK button starts with no DialogResult. It closes the form only after it has gained
		/// focus while a Base20ProviderControl reports valid input; okButton_Click sets the form's
		/// DialogResult back to None when the input is missing or reading the tables fails.
		/// </summary>
		private void okButton_Enter(object sender, System.EventArgs e)
		{
			if (activeControl.GetType().IsSubclassOf(typeof(Base20ProviderControl)) && ((Base20ProviderControl) activeControl).IsValid) 
				this.okButton.DialogResult = DialogResult.OK;
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.providerComboBox = new System.Windows.Forms.ComboBox();
			this.providerPanel = new System.Windows.Forms.Panel();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.dataConnectionNameTextBox = new System.Windows.Forms.TextBox();
			this.preferencesButton = new System.Windows.Forms.Button();
			System.Windows.Forms.Label label1 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// label1
			// 
			label1.AutoSize = true;
			label1.Location = new System.Drawing.Point(9, 51);
			label1.Name = "label1";
			label1.Size = new System.Drawing.Size(100, 13);
			label1.TabIndex = 2;
			label1.Text = ".NET Data Provider";
			// 
			// providerComboBox
			// 
			this.providerComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.providerComboBox.FormattingEnabled = true;
			this.providerComboBox.Location = new System.Drawing.Point(12, 67);
			this.providerComboBox.Name = "providerComboBox";
			this.providerComboBox.Size = new System.Drawing.Size(235, 21);
			this.providerComboBox.TabIndex = 3;
			this.providerComboBox.SelectedIndexChanged += new System.EventHandler(this.providerComboBox_SelectedIndexChanged);
			// 
			// providerPanel
			// 
			this.providerPanel.Location = new System.Drawing.Point(12, 96);
			this.providerPanel.Name = "providerPanel";
			this.providerPanel.Size = new System.Drawing.Size(368, 285);
			this.providerPanel.TabIndex = 4;
			// 
			// okButton
			// 
			this.okButton.CausesValidation = false;
			this.okButton.Location = new System.Drawing.Point(224, 387);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(75, 23);
			this.okButton.TabIndex = 7;
			this.okButton.Text = "OK";
			this.okButton.UseVisualStyleBackColor = true;
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			this.okButton.Enter += new System.EventHandler(this.okButton_Enter);
			// 
			// cancelButton
			// 
			this.cancelButton.CausesValidation = false;
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(305, 387);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(75, 23);
			this.cancelButton.TabIndex = 6;
			this.cancelButton.Text = "Cancel";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(9, 12);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(118, 13);
			this.label2.TabIndex = 8;
			this.label2.Text = "Data Connection Name";
			// 
			// dataConnectionNameTextBox
			// 
			this.dataConnectionNameTextBox.Location = new System.Drawing.Point(12, 28);
			this.dataConnectionNameTextBox.Name = "dataConnectionNameTextBox";
			this.dataConnectionNameTextBox.Size = new System.Drawing.Size(235, 20);
			this.dataConnectionNameTextBox.TabIndex = 9;
			this.dataConnectionNameTextBox.Text = "New Connection";
			// 
			// preferencesButton
			// 
			this.preferencesButton.Location = new System.Drawing.Point(12, 387);
			this.preferencesButton.Name = "preferencesButton";
			this.preferencesButton.Size = new System.Drawing.Size(75, 23);
			this.preferencesButton.TabIndex = 10;
			this.preferencesButton.Text = "Preferences";
			this.preferencesButton.UseVisualStyleBackColor = true;
			this.preferencesButton.Click += new System.EventHandler(this.preferencesButton_Click);
			// 
			// ConnectionForm
			// 
			this.AcceptButton = this.okButton;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(393, 423);
			this.ControlBox = false;
			this.Controls.Add(this.preferencesButton);
			this.Controls.Add(this.dataConnectionNameTextBox);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.providerPanel);
			this.Controls.Add(this.providerComboBox);
			this.Controls.Add(label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ConnectionForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.Text = "Edit Data Connection";
			this.Load += new System.EventHandler(this.SelectProviderForm_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
