using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Windows.Forms;
using Lornerel.Dali.DaliStudio;
using Xunit;

namespace DaliStudio.Tests
{
	/// <summary>
	/// The data connection dialog (job S3) and the provider controls it shows, driven without
	/// ShowDialog: the form is shown modeless and OK is clicked through PerformClick.
	/// </summary>
	public class ConnectionFormTests
	{
		[Fact]
		public void OkReadsTablesColumnsAndKeysThroughSqlControlAndMergesOnTheNextOk()
		{
			string file = Path.Combine(Path.GetTempPath(), "dalistudio-" + Guid.NewGuid().ToString("N") + ".db");
			using (SqlServerStandIn.Server server = new SqlServerStandIn.Server(file))
			{
				string port = server.Start(0).ToString();
				string connectionString = "Data Source=127.0.0.1," + port + ";Initial Catalog=test;User ID=sa;Password=x";
				Execute(connectionString, "CREATE TABLE [Person] ([Id] INTEGER PRIMARY KEY AUTOINCREMENT, [Name] nvarchar(50) NOT NULL, [Age] int NULL);"
					+ "CREATE TABLE [Order Line] ([OrderId] int NOT NULL, [Line] int NOT NULL, [Amount] decimal(10,2) NULL, PRIMARY KEY ([OrderId], [Line]))");

				// A new connection: the provider is picked and the fields are typed.
				DataConnection dataConnection = new DataConnection();
				dataConnection.Preferences = new Preferences();
				string caption = RunDialog(dataConnection, false, delegate(ConnectionForm form)
				{
					Find<ComboBox>(form, "providerComboBox").SelectedValue = "System.Data.SqlClient";
					Application.DoEvents();
					Find<Control>(form, "serverNameComboBox").Text = "127.0.0.1," + port;
					Find<Control>(form, "userNameTextBox").Text = "sa";
					Find<Control>(form, "passwordTextBox").Text = "x";
					Find<Control>(form, "catalogNameTextBox").Text = "test";
				});

				Assert.Null(caption);
				Assert.Equal("System.Data.SqlClient", dataConnection.InvariantName);
				Assert.Equal("127.0.0.1," + port, dataConnection.ServerName);
				Assert.Equal(new[] { "Order Line", "Person" }, Sorted(dataConnection.Tables.Keys));
				TableInfo person = dataConnection.Tables["Person"];
				ColumnInfo id = person.Columns["Id"];
				Assert.True(id.IsKey && id.IsReadOnly && !id.IsNullable);
				Assert.Equal(typeof(long), id.DataType);
				Assert.True(!person.Columns["Name"].IsKey && !person.Columns["Name"].IsNullable && person.Columns["Name"].DataType == typeof(string));
				Assert.True(person.Columns["Age"].IsNullable && !person.Columns["Age"].IsReadOnly);
				TableInfo orderLine = dataConnection.Tables["Order Line"];
				Assert.True(orderLine.Columns["OrderId"].IsKey && orderLine.Columns["Line"].IsKey && !orderLine.Columns["Amount"].IsKey);
				Assert.Equal(typeof(decimal), orderLine.Columns["Amount"].DataType);

				// The saved connection opened again: its fields come back from the DataConnection
				// and OK merges into the tables already read.
				Execute(connectionString, "ALTER TABLE [Person] ADD [Email] nvarchar(80) NULL; CREATE TABLE [Tag] ([Name] nvarchar(20) NOT NULL PRIMARY KEY)");
				caption = RunDialog(dataConnection, true, null);

				Assert.Null(caption);
				Assert.Equal(new[] { "Order Line", "Person", "Tag" }, Sorted(dataConnection.Tables.Keys));
				Assert.Same(person, dataConnection.Tables["Person"]);
				Assert.Same(id, person.Columns["Id"]);
				Assert.Equal(new[] { "Age", "Email", "Id", "Name" }, Sorted(person.Columns.Keys));
				Assert.True(dataConnection.Tables["Tag"].Columns["Name"].IsKey);
			}
			File.Delete(file);
		}

		[Fact]
		public void OkWithoutServerNameShowsMissingInformationAndKeepsTheDialogOpen()
		{
			DataConnection dataConnection = new DataConnection();
			dataConnection.Preferences = new Preferences();
			ConnectionForm form = new ConnectionForm();
			form.DataConnection = dataConnection;
			try
			{
				form.Show();
				Find<ComboBox>(form, "providerComboBox").SelectedValue = "System.Data.SqlClient";
				Application.DoEvents();

				Assert.Equal("Missing Information", ClickOk(form));
				Assert.Equal("Please specify a server name.", Find<SqlControl>(form, "SqlControl").LastError);
				Assert.True(form.Visible);
				Assert.Equal(DialogResult.None, form.DialogResult);
				Assert.Null(dataConnection.InvariantName);
				Assert.Empty(dataConnection.Tables);
			}
			finally
			{
				form.Dispose();
			}
		}

		/// <summary>
		/// A provider without a control of its own, OK once focused with valid fields, then a
		/// failed connect, missing fields, a listed provider without a factory, and "Not Listed"
		/// chosen after the failure.
		/// </summary>
		[Fact]
		public void FailedOkKeepsTheDialogOpenAndTheProviderFree()
		{
			DataConnection dataConnection = new DataConnection();
			dataConnection.Preferences = new Preferences();
			ConnectionForm form = new ConnectionForm();
			form.DataConnection = dataConnection;
			try
			{
				form.Show();
				ComboBox providers = Find<ComboBox>(form, "providerComboBox");
				Panel panel = Find<Panel>(form, "providerPanel");
				providers.SelectedValue = "Mono.Data.Sqlite";
				Application.DoEvents();
				Assert.Single(panel.Controls.Find("OleDbControl", false));
				Find<Control>(form, "connectStringTextBox").Text = "Data Source=/nonexistent/folder/none.db";
				Find<Button>(form, "okButton").Focus();
				Application.DoEvents();

				Assert.Equal("Connection Error", ClickOk(form));
				Assert.Equal(DialogResult.None, form.DialogResult);
				Find<Control>(form, "connectStringTextBox").Text = "";
				Assert.Equal("Missing Information", ClickOk(form));
				Assert.Equal(DialogResult.None, form.DialogResult);

				// Listed, but Mono can't create its factory.
				providers.SelectedValue = "System.Data.OleDb";
				Find<Control>(form, "connectStringTextBox").Text = "Data Source=none.mdb";
				Assert.Equal("Connection Error", ClickOk(form));
				Assert.Equal(DialogResult.None, form.DialogResult);

				providers.SelectedValue = "Other";
				Assert.Single(panel.Controls.Find("Non20Control", false));
				Assert.Equal("Missing Information", ClickOk(form));
				Assert.Equal(DialogResult.None, form.DialogResult);
			}
			finally
			{
				form.Dispose();
			}
		}

		/// <summary>
		/// Each control's fields are filled through its binding to the DataConnection it is handed,
		/// then its connection string, quote characters and missing-field message are read.
		/// </summary>
		[Fact]
		public void ProviderControlsBuildTheirConnectionStringsFromTheirFields()
		{
			DataConnection dataConnection = new DataConnection();
			dataConnection.ServerName = "db1";
			dataConnection.UserName = "scott";
			dataConnection.Password = "tiger";
			dataConnection.SavePassword = true;
			dataConnection.CatalogName = "Shop";
			dataConnection.DatabaseFile = "/data/shop.mdb";
			dataConnection.ConnectString = "DSN=shop;UID=scott";

			Assert.Equal("Data Source=db1;User ID=scott;Password=tiger;Persist Security Info=True;Initial Catalog=Shop|[]|", Build(new SqlControl(), dataConnection));
			Assert.Equal("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=/data/shop.mdb;User ID=scott;Password=tiger;Persist Security Info=True|[]|", Build(new AccessControl(), dataConnection));
			Assert.Equal("DSN=shop;UID=scott|  |", Build(new OleDbControl(), dataConnection));
			Assert.Equal("Data Source=db1;User ID=scott;Password=tiger;Persist Security Info=True|\"\"|", Build(new OracleControl(), dataConnection));

			// Windows authentication leaves out the login.
			dataConnection.UseWindowsAuth = true;
			Assert.Equal("Data Source=db1;Integrated Security=True;Initial Catalog=Shop|[]|", Build(new SqlControl(), dataConnection));

			// Each is invalid without its one required field.
			DataConnection empty = new DataConnection();
			Assert.Equal("Provider=Microsoft.Jet.OLEDB.4.0|[]|Please specify a database file.", Build(new AccessControl(), empty));
			Assert.Equal("|  |Please specify a connection string.", Build(new OleDbControl(), empty));
		}

		#region Helpers
		/// <summary>
		/// Shows the dialog for the connection, lets fill change its fields, clicks OK and returns
		/// the caption of a message box it raised (closed at once), or null.
		/// </summary>
		private static string RunDialog(DataConnection dataConnection, bool editMode, Action<ConnectionForm> fill)
		{
			ConnectionForm form = new ConnectionForm();
			form.DataConnection = dataConnection;
			form.EditMode = editMode;
			try
			{
				form.Show();
				Application.DoEvents();
				if (fill != null)
					fill(form);
				Application.DoEvents();
				return ClickOk(form);
			}
			finally
			{
				form.Dispose();
			}
		}

		/// <summary>
		/// A timer closes any message box OK opens and records its caption.
		/// </summary>
		private static string ClickOk(Form form)
		{
			string caption = null;
			Timer timer = new Timer();
			timer.Interval = 200;
			timer.Tick += delegate
			{
				foreach (Form open in Application.OpenForms)
				{
					if (open != form && open.Modal)
					{
						caption = open.Text;
						open.Close();
						break;
					}
				}
			};
			timer.Start();
			try
			{
				Find<Button>(form, "okButton").PerformClick();
				Application.DoEvents();
			}
			finally
			{
				timer.Dispose();
			}
			return caption;
		}

		private static string Build(Base20ProviderControl control, DataConnection dataConnection)
		{
			control.DataConnection = dataConnection;
			using (Form form = new Form())
			{
				form.Controls.Add(control);
				form.Show();
				Application.DoEvents();
				return control.ConnectionString + "|" + control.QuoteStart + control.QuoteEnd + "|" + (control.IsValid ? "" : control.LastError);
			}
		}

		private static T Find<T>(Control parent, string name) where T : Control
		{
			return (T)parent.Controls.Find(name, true)[0];
		}

		private static string[] Sorted(IEnumerable<string> names)
		{
			List<string> list = new List<string>(names);
			list.Sort(StringComparer.Ordinal);
			return list.ToArray();
		}

		private static void Execute(string connectionString, string sql)
		{
			using (SqlConnection connection = new SqlConnection(connectionString))
			{
				connection.Open();
				new SqlCommand(sql, connection).ExecuteNonQuery();
			}
		}
		#endregion
	}
}
