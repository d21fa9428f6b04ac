/*
 * Drives the DaliStudio main window end to end against a small SQL database served on a local
 * port, with per-user settings redirected into a temporary folder. One StudioFixture is shared by
 * every test in the "DaliStudio" collection; it creates the Orders and Categories tables and one
 * Orders row that the tests read back. Each test seeds the static Settings through Open, adds a
 * connection through the New Connection dialog, and then checks tree nodes, menu actions and
 * generated output. Modal dialogs are driven by Dialogs, whose timer feeds each newly opened modal
 * form to a handler in turn while the blocking call runs.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Lornerel.Dali;
using Lornerel.Dali.DaliStudio;
using Xunit;

// Settings are static and forms share the X display: DaliStudio tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DaliStudio.Tests
{
	/// <summary>
	/// Points Mono's per-user isolated storage (it lives under XDG_CONFIG_HOME) at a temporary
	/// folder, removed afterwards, and serves a small database from the SQL Server stand-in.
	/// </summary>
	public class StudioFixture : IDisposable
	{
		/// <summary>
		/// The GUID suffix gives each fixture its own folder, and Dispose deletes it recursively.
		/// </summary>
		public readonly string Folder = Path.Combine(Path.GetTempPath(), "DaliStudioTests." + Guid.NewGuid().ToString("N"));
		public readonly string ConnectionString;
		public readonly int Port;
		/// <summary>
		/// Read at field initialisation, before the constructor overwrites the variable, so Dispose
		/// can put the earlier value back, including an unset (null) one.
		/// </summary>
		private readonly string oldConfigHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
		private readonly SqlServerStandIn.Server server;

		public StudioFixture()
		{
			Directory.CreateDirectory(Folder);
			// This must come before any Settings.SaveSettings so stored settings land under
			// Folder. The Preferences test deletes Folder/.isolated-storage to recreate a first
			// run.
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Folder);
			server = new SqlServerStandIn.Server(Path.Combine(Folder, "shop.db"));
			Port = server.Start(0);
			ConnectionString = "Data Source=127.0.0.1," + Port + ";Initial Catalog=shop;User ID=sa;Password=x";
			using (SqlConnection connection = new SqlConnection(ConnectionString))
			{
				connection.Open();
				// The tests assert against this schema: Orders columns in the order Id, Customer,
				// Amount, and Categories with Id and Name. The single row, Ann with 12.5, is what
				// the assembly test loads back with Id 1.
				new SqlCommand("CREATE TABLE [Orders] ([Id] INTEGER PRIMARY KEY AUTOINCREMENT, [Customer] nvarchar(50) NOT NULL, [Amount] decimal(10,2) NULL);" +
					"CREATE TABLE [Categories] ([Id] INTEGER PRIMARY KEY AUTOINCREMENT, [Name] nvarchar(50));" +
					"INSERT INTO [Orders] ([Customer], [Amount]) VALUES ('Ann', 12.5)", connection).ExecuteNonQuery();
			}
		}

		public string NewFolder(string name)
		{
			// Each call makes a new directory. For example, NewFolder("source") gives
			// Folder/source followed by 32 hex digits, and the method returns its full path.
			return Directory.CreateDirectory(Path.Combine(Folder, name + Guid.NewGuid().ToString("N"))).FullName;
		}

		public void Dispose()
		{
			// shop.db lives inside Folder, so the server is shut down before the folder is
			// deleted.
			server.Dispose();
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", oldConfigHome);
			Directory.Delete(Folder, true);
		}
	}

	[CollectionDefinition("DaliStudio")]
	public class StudioCollection : ICollectionFixture<StudioFixture> { }

	[Collection("DaliStudio")]
	public class MainFormTests
	{
		private readonly StudioFixture fixture;

		public MainFormTests(StudioFixture fixture)
		{
			this.fixture = fixture;
		}

		#region Helpers
		/// <summary>
		/// Saves the given settings (user options included, so no first-run wizard) and opens the
		/// main window on them.
		/// </summary>
		internal static MainForm Open(Preferences defaults, params DataConnection[] connections)
		{
			// The settings are saved to storage before the form is built because MainForm reads
			// them from there. The Restart test shows this by clearing the statics before it
			// constructs a second form.
			Settings.UserOptions = new UserOptions();
			Settings.UserOptions.UseWizards = false;
			Settings.DefaultPreferences = defaults;
			Settings.DataConnections = new List<DataConnection>(connections);
			Settings.SaveSettings();
			MainForm form = new MainForm();
			form.Show();
			// Pending window messages are processed here so that the form is shown and laid out
			// before tests query its controls.
			Application.DoEvents();
			return form;
		}

		internal static T Find<T>(Control parent, string name) where T : Control
		{
			// Searches all descendants, not just direct children. If nothing matches, the [0]
			// index throws; if the control is of another type, the cast throws.
			return (T)parent.Controls.Find(name, true)[0];
		}

		internal static void Click(MainForm form, string menuItem)
		{
			// Looks only one level into each top menu's drop-down and clicks every item whose Name
			// matches. An unknown name does nothing and raises no error.
			foreach (ToolStripMenuItem menu in form.MainMenuStrip.Items)
				foreach (ToolStripItem item in menu.DropDownItems)
					if (item.Name == menuItem)
						item.PerformClick();
		}

		/// <summary>
		/// Runs show, which opens modal dialogs. A timer hands each dialog that opens to the next
		/// handler and closes any beyond them; returns the texts of the message boxes seen.
		/// </summary>
		internal static List<string> Dialogs(Action show, params Action<Form>[] handlers)
		{
			List<string> messages = new List<string>();
			List<Form> seen = new List<Form>();
			Timer timer = new Timer();
			timer.Interval = 100;
			// Each tick handles at most one new form and then returns, so a dialog that a handler
			// opens is picked up on a later tick.
			timer.Tick += delegate
			{
				foreach (Form form in Application.OpenForms)
				{
					// The Modal and Visible checks pass over the main window. The seen list keeps
					// a dialog from being handled again on later ticks while it is still open.
					if (!form.Modal || !form.Visible || seen.Contains(form))
						continue;
					seen.Add(form);
					// Mono's MessageBox is a form that keeps its text in this field.
					FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
					if (text != null)
						messages.Add((string)text.GetValue(form));
					// seen.Count is the 1-based position of this dialog. With one handler, the
					// first dialog (count 1) goes to handlers[0] and a second (count 2) is closed.
					// With no handlers, every dialog is closed and only its message text is
					// recorded.
					if (seen.Count <= handlers.Length)
						handlers[seen.Count - 1](form);
					else
						form.Close();
					return;
				}
			};
			timer.Start();
			// show blocks inside ShowDialog's nested message loop, which is what lets the timer
			// tick meanwhile. The finally disposes the timer even if show throws.
			try { show(); }
			finally { timer.Dispose(); }
			return messages;
		}

		/// <summary>
		/// File > New Connection, filled in for the stand-in as a user does, and OK.
		/// </summary>
		internal static TreeNode AddConnection(MainForm form, StudioFixture fixture)
		{
			Dialogs(() => Click(form, "newConnectionMenuItem"), dialog =>
			{
				Find<ComboBox>(dialog, "providerComboBox").SelectedValue = "System.Data.SqlClient";
				Find<Control>(dialog, "serverNameComboBox").Text = "127.0.0.1," + fixture.Port;
				Find<RadioButton>(dialog, "sqlAuthRadioButton").Checked = true;
				Find<TextBox>(dialog, "userNameTextBox").Text = "sa";
				Find<TextBox>(dialog, "passwordTextBox").Text = "x";
				Find<TextBox>(dialog, "catalogNameTextBox").Text = "shop";
				Button ok = Find<Button>(dialog, "okButton");
				ok.Focus();
				ok.PerformClick();
			});
			TreeView tree = Find<TreeView>(form, "treeView");
			// The tree appends a new connection as its last root node.
			return tree.Nodes[tree.Nodes.Count - 1];
		}

		internal static TreeNode Node(TreeNode parent, string text)
		{
			// Returns the first direct child with exactly this text, or null. Callers use the
			// result directly, so a wrong name ends in a NullReferenceException.
			foreach (TreeNode node in parent.Nodes)
				if (node.Text == text)
					return node;
			return null;
		}

		/// <summary>
		/// Checks the table and the columns named, as a click on their boxes does.
		/// </summary>
		internal static void Check(TreeNode connectionNode, string table, params string[] columns)
		{
			TreeNode tableNode = Node(connectionNode, table);
			// Setting Checked in code raises the same tree check events as a click. The first test
			// shows these events write IsSelected back to the model.
			tableNode.Checked = true;
			foreach (string column in columns)
				Node(tableNode, column).Checked = true;
		}
		#endregion

		[Fact]
		public void NewConnection_JoinsSettingsAndTreeShowsTablesAndColumnsRead()
		{
			using (MainForm form = Open(new Preferences()))
			{
				TreeNode node = AddConnection(form, fixture);

				// Exactly one connection must be stored, and the tree node's Tag must be that same
				// object, not a copy.
				DataConnection connection = Assert.Single(Settings.DataConnections);
				Assert.Same(connection, node.Tag);
				Assert.Equal(connection.Name, node.Text);
				TreeNode orders = Node(node, "Order (Orders)");
				Assert.Same(connection.Tables["Orders"], orders.Tag);
				// The column nodes keep the order of the CREATE TABLE in the fixture.
				Assert.Equal(new[] { "Id", "Customer", "Amount" }, orders.Nodes.Cast<TreeNode>().Select(n => n.Text));
				Assert.True(((ColumnInfo)orders.Nodes[0].Tag).IsKey);
				Assert.NotNull(Node(node, "Category (Categories)"));

				// Checking writes IsSelected back to the model.
				orders.Nodes[1].Checked = true;
				Assert.True(connection.Tables["Orders"].Columns["Customer"].IsSelected);

				// Edit reads again into the same connection, whose node is rebuilt; Remove drops it.
				TreeView tree = Find<TreeView>(form, "treeView");
				// A child node is selected, not the connection node, and Edit still acts on the
				// connection that owns it.
				tree.SelectedNode = orders;
				Dialogs(() => Click(form, "editConnectionMenuItem"), dialog =>
				{
					Find<TextBox>(dialog, "dataConnectionNameTextBox").Text = "Shop";
					Button ok = Find<Button>(dialog, "okButton");
					ok.Focus();
					ok.PerformClick();
				});
				node = Assert.Single(tree.Nodes.Cast<TreeNode>());
				Assert.Equal("Shop", node.Text);
				// The check survives the rebuilt node because it is restored from the model's
				// IsSelected, set earlier through orders.Nodes[1].
				Assert.True(Node(Node(node, "Order (Orders)"), "Customer").Checked);
				Click(form, "removeConnectionMenuItem");
				Assert.Empty(tree.Nodes);
				Assert.Empty(Settings.DataConnections);
				form.Close();
			}
		}

		[Fact]
		public void Generate_WritesCheckedTablesWithCheckedColumnsInCSharpAndVB()
		{
			string folder = fixture.NewFolder("source");
			Preferences defaults = new Preferences();
			defaults.Namespace = "Shop";
			defaults.SourceOutputFolder = folder;
			using (MainForm form = Open(defaults))
			{
				TreeNode node = AddConnection(form, fixture);
				// Only Id and Customer of Orders are checked, so the output must leave out Amount
				// and the unchecked Categories table.
				Check(node, "Order (Orders)", "Id", "Customer");

				// With no handlers, the completion message box is closed and its text kept;
				// exactly one is expected, naming the written file.
				List<string> messages = Dialogs(() => Click(form, "generateMenuItem"));
				string file = Path.Combine(folder, "Order.cs");
				Assert.Contains(file, Assert.Single(messages));
				string code = File.ReadAllText(file);
				Assert.Contains("public class Order : DaliObject", code);
				Assert.Contains("public string Customer", code);
				Assert.DoesNotContain("Amount", code);
				Assert.False(File.Exists(Path.Combine(folder, "Category.cs")));

				((DataConnection)node.Tag).Preferences.Language = "VB";
				Dialogs(() => Click(form, "generateMenuItem"));
				code = File.ReadAllText(Path.Combine(folder, "Order.vb"));
				Assert.Contains("Public Class Order", code);
				Assert.Contains("Inherits DaliObject", code);
				Assert.Contains("Public Property Customer() As String", code);
				form.Close();
			}
		}

		[Fact]
		public void Generate_BuildsAssemblyWithDocumentationWhoseClassesLoadRows_VBShowsCompilerError()
		{
			string folder = fixture.NewFolder("assembly");
			Preferences defaults = new Preferences();
			defaults.Namespace = "Shop";
			defaults.GenerateSource = false;
			defaults.GenerateAssembly = true;
			defaults.GenerateIntelliSense = true;
			defaults.AssemblyOutputFolder = folder;
			defaults.AssemblyOutputFile = "Shop.dll";
			using (MainForm form = Open(defaults))
			{
				TreeNode node = AddConnection(form, fixture);
				Check(node, "Order (Orders)", "Id", "Customer", "Amount");
				Check(node, "Category (Categories)", "Id", "Name");

				string message = Assert.Single(Dialogs(() => Click(form, "generateMenuItem")));
				Preferences preferences = ((DataConnection)node.Tag).Preferences;
				string dll = Path.Combine(folder, "Shop.dll");
				// After a build, the connection's ProviderAssemblyFile points at the written DLL.
				Assert.Equal(dll, preferences.ProviderAssemblyFile);
				Assert.Contains(dll, message);
				Assert.Contains("Order.Customer", File.ReadAllText(Path.Combine(folder, "Shop.xml")));

				Type type = Assembly.LoadFrom(dll).GetType("Shop.Order");
				Assert.True(type.IsSubclassOf(typeof(DaliObject)));
				Assert.NotNull(type.Assembly.GetType("Shop.Category"));
				IDaliObject order = (IDaliObject)Activator.CreateInstance(type);
				// The generated Id property takes a long (1L), and Load fills the remaining
				// properties from the row with that key.
				type.GetProperty("Id").SetValue(order, 1L);
				using (SqlConnection connection = new SqlConnection(fixture.ConnectionString))
					Assert.True(new DataManager(new SqlDaliProvider(), connection).Load(order));
				Assert.Equal("Ann", type.GetProperty("Customer").GetValue(order));
				Assert.Equal(12.5m, type.GetProperty("Amount").GetValue(order));

				// Under the VB setting, the expected result is a single message mentioning vbnc
				// and no ShopVB.dll on disk.
				preferences.Language = "VB";
				preferences.AssemblyOutputFile = "ShopVB.dll";
				message = Assert.Single(Dialogs(() => Click(form, "generateMenuItem")));
				Assert.Contains("vbnc", message);
				Assert.False(File.Exists(Path.Combine(folder, "ShopVB.dll")));
				form.Close();
			}
		}

		[Fact]
		public void Restart_BringsBackConnectionsChecksPreferencesAndLayout()
		{
			Preferences defaults = new Preferences();
			defaults.Namespace = "Shop";
			using (MainForm form = Open(defaults))
			{
				Check(AddConnection(form, fixture), "Order (Orders)", "Customer");
				form.Size = new System.Drawing.Size(700, 500);
				Find<SplitContainer>(form, "splitContainer").SplitterDistance = 250;
				// Open set UseWizards to false, so this click turns it on and the second form must
				// see it as true.
				Click(form, "useWizardsMenuItem");
				form.Close();
			}

			// The statics are reset so the second MainForm can only get connections, checks, size
			// and splitter position from stored settings.
			Settings.UserOptions = new UserOptions();
			Settings.DefaultPreferences = new Preferences();
			Settings.DataConnections = new List<DataConnection>();
			using (MainForm form = new MainForm())
			{
				form.Show();
				TreeNode orders = Node(Find<TreeView>(form, "treeView").Nodes[0], "Order (Orders)");
				Assert.True(orders.Checked);
				Assert.True(Node(orders, "Customer").Checked);
				Assert.False(Node(orders, "Amount").Checked);
				Assert.Equal("Shop", Settings.DefaultPreferences.Namespace);
				Assert.Equal(new System.Drawing.Size(700, 500), form.Size);
				Assert.Equal(250, Find<SplitContainer>(form, "splitContainer").SplitterDistance);
				Assert.True(Settings.UserOptions.UseWizards);
				// Set back to false so the static does not keep wizards on.
				Settings.UserOptions.UseWizards = false;
				form.Close();
			}
		}

		[Fact]
		public void Preferences_FirstRunStartsWizard_MenuEditsCloneOfDefaultsKeptOnOK()
		{
			string store = Path.Combine(fixture.Folder, ".isolated-storage");
			if (Directory.Exists(store))
				Directory.Delete(store, true);
			Settings.UserOptions = new UserOptions();
			Settings.DefaultPreferences = new Preferences();
			Preferences before = Settings.DefaultPreferences;
			MainForm form = new MainForm();
			string dialogType = null;
			// With no stored settings, showing the form opens a WizardForm. Closing it without
			// finishing leaves DefaultPreferences as the same object.
			Dialogs(() => form.Show(), wizard => { dialogType = wizard.GetType().Name; wizard.Close(); });
			Assert.Equal("WizardForm", dialogType);
			Assert.Same(before, Settings.DefaultPreferences);

			// Turning wizards off makes the Preferences menu open PreferencesForm instead of the
			// wizard.
			Click(form, "useWizardsMenuItem");
			Assert.False(Settings.UserOptions.UseWizards);
			Dialogs(() => Click(form, "preferencesMenuItem"), dialog =>
			{
				dialogType = dialog.GetType().Name;
				Find<TextBox>(dialog, "namespaceTextBox").Text = "Shop.Data";
				Find<Button>(dialog, "okButton").PerformClick();
			});
			Assert.Equal("PreferencesForm", dialogType);
			Assert.Equal("Shop.Data", Settings.DefaultPreferences.Namespace);
			// The old object still has an empty namespace, so the dialog edited a copy and OK put
			// that copy in place of the defaults.
			Assert.Equal("", before.Namespace);

			Dialogs(() => Click(form, "preferencesMenuItem"), dialog =>
			{
				Find<TextBox>(dialog, "namespaceTextBox").Text = "Other";
				Find<Button>(dialog, "cancelButton").PerformClick();
			});
			// Cancel discards the copy and keeps the defaults from the previous OK.
			Assert.Equal("Shop.Data", Settings.DefaultPreferences.Namespace);
			form.Close();
			form.Dispose();
		}
	}
}
