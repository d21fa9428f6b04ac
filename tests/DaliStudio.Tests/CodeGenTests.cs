/*
 * Checks the class code DaliStudio generates for a table, as shown in the main window's code view,
 * and checks PreferencesForm's validation. Connection and AddColumn build a DataConnection with
 * TableInfo and ColumnInfo entries in memory, MainFormTests.Open shows it, and ShownCode reads the
 * generated text. The code follows the connection's Preferences rather than those passed to Open,
 * so a change made through Settings appears on the next ShownCode.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Lornerel.Dali.DaliStudio;
using Lornerel.Dali.DaliStudio.Controls;
using Xunit;

namespace DaliStudio.Tests
{
	/// <summary>
	/// The rules the generation rests on, read from the main window's code view and tree, and
	/// PreferencesForm's checks.
	/// </summary>
	[Collection("DaliStudio")]
	public class CodeGenTests
	{
		private readonly StudioFixture fixture;

		public CodeGenTests(StudioFixture fixture)
		{
			this.fixture = fixture;
		}

		private static DataConnection Connection(params string[] tableNames)
		{
			DataConnection connection = new DataConnection();
			connection.Name = "Shop";
			foreach (string tableName in tableNames)
				connection.Tables.Add(tableName, new TableInfo(tableName));
			return connection;
		}

		private static void AddColumn(TableInfo table, string name, Type type, bool nullable, bool selected)
		{
			ColumnInfo column = new ColumnInfo(name);
			// Each column points back at its table and is stored under its own name.
			column.Table = table;
			column.DataType = type;
			column.IsNullable = nullable;
			column.IsSelected = selected;
			table.Columns.Add(name, column);
		}

		/// <summary>
		/// Selects the table node, then one of its columns, so the code view shows the table's
		/// code with the connection's current preferences.
		/// </summary>
		private static string ShownCode(MainForm form)
		{
			TreeNode table = MainFormTests.Find<TreeView>(form, "treeView").Nodes[0].Nodes[0];
			table.TreeView.SelectedNode = table;
			table.TreeView.SelectedNode = table.Nodes[0];
			return MainFormTests.Find<TextBox>(form, "codeTextBox").Text;
		}

		[Fact]
		public void Code_HasCheckedColumnsOnly_EventsOnlyThoseSwitchedOnAndOnlyWhenDerivingFromDaliObject()
		{
			DataConnection connection = Connection("order_lines");
			TableInfo table = connection.Tables["order_lines"];
			// line_id and Qty are checked and Note is not, so Note must not appear anywhere in the
			// code.
			AddColumn(table, "line_id", typeof(int), false, true);
			AddColumn(table, "Qty", typeof(decimal), true, true);
			AddColumn(table, "Note", typeof(string), true, false);
			Preferences preferences = new Preferences();
			preferences.Namespace = "Shop";
			// Nine event switches are turned off, leaving Loading, Changed and Aborted on, which
			// is why exactly three += wirings are expected.
			preferences.LoadedEvent = preferences.SavingEvent = preferences.SavedEvent = preferences.InsertingEvent = preferences.InsertedEvent = false;
			preferences.UpdatingEvent = preferences.UpdatedEvent = preferences.DeletingEvent = preferences.DeletedEvent = false;
			connection.Preferences = preferences;

			using (MainForm form = MainFormTests.Open(new Preferences(), connection))
			{
				string code = ShownCode(form);
				Assert.Contains("[DaliClass(TableName=\"order_lines\")]", code);
				Assert.Contains("public class OrderLine : DaliObject", code);
				// line_id becomes the member LineId and keeps its column name through DaliMember.
				Assert.Contains("[DaliMember(ColumnName=\"line_id\")]", code);
				Assert.Contains("public int LineId", code);
				Assert.Contains("this.SetModified(\"Qty\", _qty, value);", code);
				// A nullable decimal column becomes System.Nullable<decimal>, and its setter
				// reports changes through SetModified with the backing field _qty.
				Assert.Contains("public System.Nullable<decimal> Qty", code);
				Assert.DoesNotContain("Note", code);
				Assert.Contains("this.Loading += new DaliObjectChangingEventHandler(this.OrderLine_Loading);", code);
				Assert.Contains("this.Changed += new DaliObjectFieldChangedEventHandler(this.OrderLine_Changed);", code);
				Assert.Contains("this.Aborted += new EventHandler(this.OrderLine_Aborted);", code);
				Assert.Equal(3, code.Split(new[] { "+=" }, StringSplitOptions.None).Length - 1);

				// Reaches the shown connection through Settings. With ExtendDaliObject off, the
				// class has no base type, plain fields, no event wiring and no SetModified calls.
				Settings.DataConnections[0].Preferences.ExtendDaliObject = false;
				code = ShownCode(form);
				// Carriage returns are dropped so the check for the line end holds with either
				// line ending.
				Assert.Contains("public class OrderLine\n", code.Replace("\r", ""));
				Assert.Contains("public int LineId;", code);
				Assert.DoesNotContain("+=", code);
				Assert.DoesNotContain("SetModified", code);
				form.Close();
			}
		}

		[Fact]
		public void ClassName_IsTableNameInPascalCaseMadeSingular()
		{
			using (MainForm form = MainFormTests.Open(new Preferences(), Connection("OrderLines", "Categories", "Address", "order_items", "2nd item")))
			{
				string[] shown = new string[5];
				int i = 0;
				foreach (TreeNode node in MainFormTests.Find<TreeView>(form, "treeView").Nodes[0].Nodes)
					shown[i++] = node.Text;
				// Names are PascalCased and made singular, so OrderLines becomes OrderLine,
				// Categories becomes Category and order_items becomes OrderItem. Address keeps its
				// s, and 2nd item becomes 2ndItem even though it starts with a digit.
				Assert.Equal(new[] { "OrderLine (OrderLines)", "Category (Categories)", "Address (Address)", "OrderItem (order_items)", "2ndItem (2nd item)" }, shown);
				form.Close();
			}
		}

		[Fact]
		public void PreferencesForm_RefusesBadNamespaceMissingFoldersAndBadFileName_AddsDllExtension()
		{
			string folder = fixture.NewFolder("preferences");
			Preferences preferences = new Preferences();
			preferences.GenerateAssembly = true;
			using (PreferencesForm form = new PreferencesForm())
			{
				form.Preferences = preferences;
				form.Show();
				TabControl tabs = MainFormTests.Find<TabControl>(form, "preferencesTabControl");
				TextBox namespaceTextBox = MainFormTests.Find<TextBox>(form, "namespaceTextBox");
				// Each bad namespace (blank, containing an underscore, or starting with a digit)
				// keeps the form on its first tab when a move is tried, while My.Data1 lets it
				// move.
				foreach (string bad in new[] { " ", "My_Data", "1Data" })
				{
					namespaceTextBox.Text = bad;
					tabs.SelectedIndex = 2;
					Assert.Equal(0, tabs.SelectedIndex);
				}
				namespaceTextBox.Text = "My.Data1";
				tabs.SelectedIndex = 2;
				Assert.Equal(2, tabs.SelectedIndex);

				FileNameControl source = MainFormTests.Find<FileNameControl>(form, "sourceFileNameControl");
				source.FileName = Path.Combine(folder, "missing");
				// A source folder that doesn't exist keeps the form on tab index 2.
				tabs.SelectedIndex = 3;
				Assert.Equal(2, tabs.SelectedIndex);
				source.FileName = folder;
				tabs.SelectedIndex = 3;
				Assert.Equal(3, tabs.SelectedIndex);

				FileNameControl assemblyFolder = MainFormTests.Find<FileNameControl>(form, "assemblyFolderNameControl");
				TextBox fileName = MainFormTests.Find<TextBox>(form, "assemblyFilenameTextBox");
				Button ok = MainFormTests.Find<Button>(form, "okButton");
				assemblyFolder.FileName = Path.Combine(folder, "missing");
				fileName.Text = "Orders";
				// OK leaves DialogResult at None for a missing assembly folder and for a file name
				// containing a slash.
				ok.PerformClick();
				Assert.Equal(DialogResult.None, form.DialogResult);
				assemblyFolder.FileName = folder;
				fileName.Text = "Or/ders";
				ok.PerformClick();
				Assert.Equal(DialogResult.None, form.DialogResult);
				fileName.Text = " Orders ";
				ok.PerformClick();
				// The padded name is trimmed and given .dll, and OK copies each checked field into
				// the preferences.
				Assert.Equal(DialogResult.OK, form.DialogResult);
				Assert.Equal("Orders.dll", preferences.AssemblyOutputFile);
				Assert.Equal("My.Data1", preferences.Namespace);
				Assert.Equal(folder, preferences.SourceOutputFolder);
				Assert.Equal(folder, preferences.AssemblyOutputFolder);
			}
		}
	}
}
