/*
 * Main window of the generator. Settings are loaded on open and restore the layout, then fill the
 * tree with one root per DataConnection, holding its tables and their columns. Each node's Tag is
 * the matching model object, and its check box mirrors that object's IsSelected. Selecting or
 * checking a node regenerates the preview of its table with the connection's own Preferences, or
 * the defaults when it has none. Generate walks the checked tables of every connection to write
 * source files and compile assemblies. Closing the form stores the layout and saves Settings
 * again.
 */
using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Lornerel.Dali;

namespace Lornerel.Dali.DaliStudio
{
	/// <summary>
	/// Main window: the saved connections, their tables and columns in a tree with check boxes,
	/// and the generated code of the selected table. Loads Settings when it opens and saves them
	/// with the window layout when it closes.
	/// </summary>
	public class MainForm : System.Windows.Forms.Form
	{
		#region Private Members
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.MenuStrip menuStrip;
		private System.Windows.Forms.ToolStripMenuItem fileMenuItem;
		private System.Windows.Forms.ToolStripMenuItem newConnectionMenuItem;
		private System.Windows.Forms.ToolStripMenuItem editConnectionMenuItem;
		private System.Windows.Forms.ToolStripMenuItem removeConnectionMenuItem;
		private System.Windows.Forms.ToolStripSeparator fileSeparator1;
		private System.Windows.Forms.ToolStripMenuItem generateMenuItem;
		private System.Windows.Forms.ToolStripSeparator fileSeparator2;
		private System.Windows.Forms.ToolStripMenuItem exitMenuItem;
		private System.Windows.Forms.ToolStripMenuItem toolsMenuItem;
		private System.Windows.Forms.ToolStripMenuItem preferencesMenuItem;
		private System.Windows.Forms.ToolStripMenuItem useWizardsMenuItem;
		private System.Windows.Forms.SplitContainer splitContainer;
		private System.Windows.Forms.TreeView treeView;
		private System.Windows.Forms.TextBox codeTextBox;
		#endregion

		#region Constructor
		public MainForm()
		{
			InitializeComponent();
		}
		#endregion

		#region Load and Close
		/// <summary>
		/// Restores the saved layout. On a first run (no saved user options) with wizards on, a
		/// wizard session on the default preferences starts.
		/// </summary>
		private void MainForm_Load(object sender, EventArgs e)
		{
			// LoadSettings must run before Settings.UserOptions is read, so the layout below comes
			// from the stored values. Its result tells whether saved settings were found.
			bool loaded = Settings.LoadSettings();
			UserOptions options = Settings.UserOptions;

			this.Size = new Size(options.Width, options.Height);
			this.Location = options.Location;
			this.WindowState = options.WindowState;
			this.splitContainer.SplitterDistance = options.LeftPanelWidth;
			this.useWizardsMenuItem.Checked = options.UseWizards;

			FillTree();
			this.ActiveControl = this.treeView;

			// Runs only on a first run with wizards turned on, after the tree is built.
			if (!loaded && options.UseWizards)
				EditDefaultPreferences();
		}

		/// <summary>
		/// A minimized window is stored as normal, so the next start does not open minimized.
		/// </summary>
		private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			UserOptions options = Settings.UserOptions;
			// Size and location are saved only in the normal state, so a maximized window keeps
			// the bounds it returns to when restored.
			if (this.WindowState == FormWindowState.Normal)
			{
				options.Width = this.Width;
				options.Height = this.Height;
				options.Location = this.Location;
			}
			options.WindowState = (this.WindowState == FormWindowState.Minimized) ? FormWindowState.Normal : this.WindowState;
			options.LeftPanelWidth = this.splitContainer.SplitterDistance;

			Settings.SaveSettings();
		}
		#endregion

		#region Tree
		private void FillTree()
		{
			treeView.BeginUpdate();
			// Clearing first stops a rebuild from leaving duplicate roots.
			treeView.Nodes.Clear();
			foreach (DataConnection connection in Settings.DataConnections)
				treeView.Nodes.Add(CreateConnectionNode(connection));
			treeView.EndUpdate();
		}

		private TreeNode CreateConnectionNode(DataConnection connection)
		{
			TreeNode connectionNode = CreateNode(connection.Name, connection);
			foreach (TableInfo table in connection.Tables.Values)
			{
				// A table shows class and table name together, for example "Customer
				// (tblCustomer)".
				TreeNode tableNode = CreateNode(table.ClassName + " (" + table.TableName + ")", table);
				foreach (ColumnInfo column in table.Columns.Values)
					tableNode.Nodes.Add(CreateNode(column.ColumnName, column));
				connectionNode.Nodes.Add(tableNode);
			}
			return connectionNode;
		}

		private TreeNode CreateNode(string text, TreeViewItem item)
		{
			TreeNode node = new TreeNode(text);
			node.Tag = item;
			// The check box starts from the item's stored IsSelected, so checks saved in Settings
			// come back on load.
			node.Checked = item.IsSelected;
			return node;
		}

		/// <summary>
		/// The root node of the given node, whose Tag is its DataConnection; null for no node.
		/// </summary>
		private TreeNode GetConnectionNode(TreeNode node)
		{
			// The loop climbs from any depth, so a column, a table or a connection node all lead
			// to the same root.
			while (node != null && node.Parent != null)
				node = node.Parent;
			return node;
		}

		private static Preferences GetPreferences(DataConnection connection)
		{
			// A connection without its own preferences uses the current defaults. It reads them at
			// call time, so later edits to the defaults apply to it.
			return (connection.Preferences != null) ? connection.Preferences : Settings.DefaultPreferences;
		}

		private void treeView_AfterCheck(object sender, TreeViewEventArgs e)
		{
			((TreeViewItem)e.Node.Tag).IsSelected = e.Node.Checked;
			ShowCode();
		}

		private void treeView_AfterSelect(object sender, TreeViewEventArgs e)
		{
			ShowCode();
		}

		/// <summary>
		/// Shows the code of the selected table, or of the table of the selected column.
		/// </summary>
		private void ShowCode()
		{
			TreeNode tableNode = treeView.SelectedNode;
			// A selected column shows its parent table's code.
			if (tableNode != null && tableNode.Tag is ColumnInfo)
				tableNode = tableNode.Parent;

			// A connection node or an empty selection clears the preview.
			if (tableNode == null || !(tableNode.Tag is TableInfo))
			{
				codeTextBox.Text = "";
				return;
			}

			DataConnection connection = (DataConnection)GetConnectionNode(tableNode).Tag;
			// A new generator is made on each call, as Generate also does, because a generator
			// keeps adding to its compile unit.
			codeTextBox.Text = new ObjectCodeGen(GetPreferences(connection)).GenerateFullClassFileText(tableNode);
		}
		#endregion

		#region Connections
		private void newConnectionMenuItem_Click(object sender, EventArgs e)
		{
			ConnectionForm form = new ConnectionForm();
			// The new connection reaches Settings and the tree only when the dialog returns OK.
			form.DataConnection = new DataConnection();
			if (form.ShowDialog(this) == DialogResult.OK)
			{
				Settings.DataConnections.Add(form.DataConnection);
				TreeNode node = CreateConnectionNode(form.DataConnection);
				treeView.Nodes.Add(node);
				treeView.SelectedNode = node;
			}
		}

		/// <summary>
		/// ConnectionForm edits the connection in place, so its node is rebuilt afterwards.
		/// </summary>
		private void editConnectionMenuItem_Click(object sender, EventArgs e)
		{
			TreeNode node = GetConnectionNode(treeView.SelectedNode);
			if (node == null)
				return;

			ConnectionForm form = new ConnectionForm();
			form.DataConnection = (DataConnection)node.Tag;
			form.EditMode = true;
			form.ShowDialog(this);

			// The node is rebuilt whatever the dialog returns, because edits were made in place.
			// Inserting before removing keeps the connection at the same position in the tree.
			TreeNode newNode = CreateConnectionNode(form.DataConnection);
			treeView.Nodes.Insert(node.Index, newNode);
			treeView.Nodes.Remove(node);
			treeView.SelectedNode = newNode;
		}

		private void removeConnectionMenuItem_Click(object sender, EventArgs e)
		{
			TreeNode node = GetConnectionNode(treeView.SelectedNode);
			if (node == null)
				return;

			// Settings and the tree are both updated, so the removal is saved on close.
			Settings.DataConnections.Remove((DataConnection)node.Tag);
			treeView.Nodes.Remove(node);
		}
		#endregion

		#region Preferences
		private void preferencesMenuItem_Click(object sender, EventArgs e)
		{
			EditDefaultPreferences();
		}

		/// <summary>
		/// Edits a clone of the default preferences with the wizard or PreferencesForm, as
		/// UseWizards says; only OK keeps it.
		/// </summary>
		private void EditDefaultPreferences()
		{
			// The dialog edits a clone, so Cancel leaves the defaults untouched.
			Preferences preferences = Settings.DefaultPreferences.Clone();
			if (ConnectionForm.ShowPreferences(this, preferences) == DialogResult.OK)
				Settings.DefaultPreferences = preferences;
			// Refreshes the preview, since a connection with no preferences of its own follows the
			// defaults.
			ShowCode();
		}

		private void useWizardsMenuItem_CheckedChanged(object sender, EventArgs e)
		{
			Settings.UserOptions.UseWizards = useWizardsMenuItem.Checked;
		}
		#endregion

		#region Generate
		private void generateMenuItem_Click(object sender, EventArgs e)
		{
			StringBuilder report = new StringBuilder();
			bool succeeded = Generate(report);
			// An empty report means nothing was written or compiled.
			if (report.Length == 0)
				report.Append("No table is checked.");
			MessageBox.Show(this, report.ToString(), "Generate", MessageBoxButtons.OK, succeeded ? MessageBoxIcon.Information : MessageBoxIcon.Error);
		}

		/// <summary>
		/// Generates every checked table of every connection with the connection's preferences:
		/// a source file per class and/or one assembly per connection. Returns false when a
		/// compile failed; the report lists the files written and the compiler errors.
		/// </summary>
		private bool Generate(StringBuilder report)
		{
			bool succeeded = true;
			foreach (TreeNode connectionNode in treeView.Nodes)
			{
				Preferences preferences = GetPreferences((DataConnection)connectionNode.Tag);
				List<string> sources = new List<string>();

				foreach (TreeNode tableNode in connectionNode.Nodes)
				{
					// Only direct children of a connection node are visited here. These are
					// tables, so checks on columns do not choose what is generated.
					if (!tableNode.Checked)
						continue;

					// One generator per class, since each one keeps adding to its compile unit.
					string code = new ObjectCodeGen(preferences).GenerateFullClassFileText(tableNode);
					sources.Add(code);
					if (preferences.GenerateSource)
					{
						// For example, folder "gen", class "Customer" and extension ".cs" give
						// gen\Customer.cs.
						string fileName = Path.Combine(preferences.SourceOutputFolder, ((TableInfo)tableNode.Tag).ClassName + preferences.FileExtension);
						File.WriteAllText(fileName, code);
						report.AppendLine(fileName);
					}
				}

				// A connection with no checked tables is not compiled. The &= keeps false once any
				// compile fails, but later connections are still built.
				if (preferences.GenerateAssembly && sources.Count > 0)
					succeeded &= CompileAssembly(preferences, sources.ToArray(), report);
			}
			return succeeded;
		}

		/// <summary>
		/// Compiles the sources with the language's CodeDom provider into AssemblyOutputFolder /
		/// AssemblyOutputFile, kept in ProviderAssemblyFile, with the XML documentation file
		/// beside it when GenerateIntelliSense is set.
		/// </summary>
		private bool CompileAssembly(Preferences preferences, string[] sources, StringBuilder report)
		{
			// The full assembly path is written back into the preferences, not only used here.
			preferences.ProviderAssemblyFile = Path.Combine(preferences.AssemblyOutputFolder, preferences.AssemblyOutputFile);

			// The generated code is compiled against System, System.Data and the assembly that
			// holds DataManager.
			CompilerParameters parameters = new CompilerParameters(new string[] { "System.dll", "System.Data.dll", typeof(DataManager).Assembly.Location }, preferences.ProviderAssemblyFile);
			// The XML path follows the assembly name; for example, out\Shop.dll gives
			// out\Shop.xml.
			string documentationFile = Path.ChangeExtension(preferences.ProviderAssemblyFile, ".xml");
			if (preferences.GenerateIntelliSense)
				parameters.CompilerOptions = "/doc:\"" + documentationFile + "\"";

			CompilerResults results;
			try
			{
				// A language name the CodeDom provider does not know throws here, and the catch
				// turns that into a report line.
				using (CodeDomProvider provider = CodeDomProvider.CreateProvider(preferences.Language))
					results = provider.CompileAssemblyFromSource(parameters, sources);
			}
			catch (Exception ex)
			{
				report.AppendLine("The " + preferences.Language + " compiler could not run: " + ex.Message);
				return false;
			}

			if (results.Errors.HasErrors)
			{
				// Warnings are left out of the report; only errors are listed.
				foreach (CompilerError error in results.Errors)
				{
					if (!error.IsWarning)
						report.AppendLine(error.ToString());
				}
				return false;
			}

			report.AppendLine(preferences.ProviderAssemblyFile);
			if (preferences.GenerateIntelliSense)
				report.AppendLine(documentationFile);
			return true;
		}
		#endregion

		private void exitMenuItem_Click(object sender, EventArgs e)
		{
			Close();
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.menuStrip = new System.Windows.Forms.MenuStrip();
			this.fileMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.newConnectionMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.editConnectionMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.removeConnectionMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.fileSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.generateMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.fileSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.exitMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.preferencesMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.useWizardsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.splitContainer = new System.Windows.Forms.SplitContainer();
			this.treeView = new System.Windows.Forms.TreeView();
			this.codeTextBox = new System.Windows.Forms.TextBox();
			this.menuStrip.SuspendLayout();
			this.splitContainer.Panel1.SuspendLayout();
			this.splitContainer.Panel2.SuspendLayout();
			this.splitContainer.SuspendLayout();
			this.SuspendLayout();
			// 
			// menuStrip
			// 
			this.menuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.fileMenuItem,
			this.toolsMenuItem});
			this.menuStrip.Location = new System.Drawing.Point(0, 0);
			this.menuStrip.Name = "menuStrip";
			this.menuStrip.Size = new System.Drawing.Size(792, 24);
			this.menuStrip.TabIndex = 0;
			// 
			// fileMenuItem
			// 
			this.fileMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.newConnectionMenuItem,
			this.editConnectionMenuItem,
			this.removeConnectionMenuItem,
			this.fileSeparator1,
			this.generateMenuItem,
			this.fileSeparator2,
			this.exitMenuItem});
			this.fileMenuItem.Name = "fileMenuItem";
			this.fileMenuItem.Text = "&File";
			// 
			// newConnectionMenuItem
			// 
			this.newConnectionMenuItem.Name = "newConnectionMenuItem";
			this.newConnectionMenuItem.Text = "&New Connection...";
			this.newConnectionMenuItem.Click += new System.EventHandler(this.newConnectionMenuItem_Click);
			// 
			// editConnectionMenuItem
			// 
			this.editConnectionMenuItem.Name = "editConnectionMenuItem";
			this.editConnectionMenuItem.Text = "&Edit Connection...";
			this.editConnectionMenuItem.Click += new System.EventHandler(this.editConnectionMenuItem_Click);
			// 
			// removeConnectionMenuItem
			// 
			this.removeConnectionMenuItem.Name = "removeConnectionMenuItem";
			this.removeConnectionMenuItem.Text = "&Remove Connection";
			this.removeConnectionMenuItem.Click += new System.EventHandler(this.removeConnectionMenuItem_Click);
			// 
			// fileSeparator1
			// 
			this.fileSeparator1.Name = "fileSeparator1";
			// 
			// generateMenuItem
			// 
			this.generateMenuItem.Name = "generateMenuItem";
			this.generateMenuItem.ShortcutKeys = System.Windows.Forms.Keys.F5;
			this.generateMenuItem.Text = "&Generate";
			this.generateMenuItem.Click += new System.EventHandler(this.generateMenuItem_Click);
			// 
			// fileSeparator2
			// 
			this.fileSeparator2.Name = "fileSeparator2";
			// 
			// exitMenuItem
			// 
			this.exitMenuItem.Name = "exitMenuItem";
			this.exitMenuItem.Text = "E&xit";
			this.exitMenuItem.Click += new System.EventHandler(this.exitMenuItem_Click);
			// 
			// toolsMenuItem
			// 
			this.toolsMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.preferencesMenuItem,
			this.useWizardsMenuItem});
			this.toolsMenuItem.Name = "toolsMenuItem";
			this.toolsMenuItem.Text = "&Tools";
			// 
			// preferencesMenuItem
			// 
			this.preferencesMenuItem.Name = "preferencesMenuItem";
			this.preferencesMenuItem.Text = "&Preferences...";
			this.preferencesMenuItem.Click += new System.EventHandler(this.preferencesMenuItem_Click);
			// 
			// useWizardsMenuItem
			// 
			this.useWizardsMenuItem.CheckOnClick = true;
			this.useWizardsMenuItem.Name = "useWizardsMenuItem";
			this.useWizardsMenuItem.Text = "Use &Wizards";
			this.useWizardsMenuItem.CheckedChanged += new System.EventHandler(this.useWizardsMenuItem_CheckedChanged);
			// 
			// splitContainer
			// 
			this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainer.Location = new System.Drawing.Point(0, 24);
			this.splitContainer.Name = "splitContainer";
			// 
			// splitContainer.Panel1
			// 
			this.splitContainer.Panel1.Controls.Add(this.treeView);
			// 
			// splitContainer.Panel2
			// 
			this.splitContainer.Panel2.Controls.Add(this.codeTextBox);
			this.splitContainer.Size = new System.Drawing.Size(792, 542);
			this.splitContainer.SplitterDistance = 184;
			this.splitContainer.TabIndex = 1;
			// 
			// treeView
			// 
			this.treeView.CheckBoxes = true;
			this.treeView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.treeView.HideSelection = false;
			this.treeView.Location = new System.Drawing.Point(0, 0);
			this.treeView.Name = "treeView";
			this.treeView.Size = new System.Drawing.Size(184, 542);
			this.treeView.TabIndex = 0;
			this.treeView.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.treeView_AfterCheck);
			this.treeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView_AfterSelect);
			// 
			// codeTextBox
			// 
			this.codeTextBox.BackColor = System.Drawing.SystemColors.Window;
			this.codeTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.codeTextBox.Font = new System.Drawing.Font("Courier New", 9F);
			this.codeTextBox.Location = new System.Drawing.Point(0, 0);
			this.codeTextBox.Multiline = true;
			this.codeTextBox.Name = "codeTextBox";
			this.codeTextBox.ReadOnly = true;
			this.codeTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.codeTextBox.Size = new System.Drawing.Size(604, 542);
			this.codeTextBox.TabIndex = 0;
			this.codeTextBox.WordWrap = false;
			// 
			// MainForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(792, 566);
			this.Controls.Add(this.splitContainer);
			this.Controls.Add(this.menuStrip);
			this.MainMenuStrip = this.menuStrip;
			this.Name = "MainForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "DaliStudio";
			this.Load += new System.EventHandler(this.MainForm_Load);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
			this.menuStrip.ResumeLayout(false);
			this.menuStrip.PerformLayout();
			this.splitContainer.Panel1.ResumeLayout(false);
			this.splitContainer.Panel2.ResumeLayout(false);
			this.splitContainer.Panel2.PerformLayout();
			this.splitContainer.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
