/*
 * Holds the settings for one database connection as a selectable tree item. These are a provider
 * invariant name, a connect string, credentials, server, catalog or database file, and auth flags,
 * along with the shared Preferences and the tables found for it. The class only stores values;
 * nothing here connects, builds the connect string or fills the table map.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Lornerel.Dali.DaliStudio {
	[Serializable]
	public class DataConnection : TreeViewItem {
		private string name;
		private bool isSelected;
		private Preferences preferences;
		
		private string invariantName;
		private string connectString;
		private string userName;
		private string password;
		private string serverName;
		private string catalogName;
		private string databaseFile;
		private bool savePassword;
		private bool useWindowsAuth;

		/// <summary>
		/// Starts as an empty map so Tables is never null until a caller assigns null through the
		/// setter.
		/// </summary>
		private Dictionary<string, TableInfo> tables = new Dictionary<string, TableInfo>();

		public string Name {
			get { return this.name; }
			set { this.name = value; }
		}

		public override bool IsSelected {
			get { return this.isSelected; }
			set { this.isSelected = value; }
		}

		public Preferences Preferences {
			get { return this.preferences; }
			set { this.preferences = value; }
		}

		public string InvariantName {
			get { return this.invariantName; }
			set { this.invariantName = value; }
		}

		public string ConnectString {
			get { return this.connectString; }
			set { this.connectString = value; }
		}

		public string UserName {
			get { return this.userName; }
			set { this.userName = value; }
		}

		public string Password {
			get { return this.password; }
			set { this.password = value; }
		}

		public string ServerName {
			get { return this.serverName; }
			set { this.serverName = value; }
		}

		public string CatalogName {
			get { return this.catalogName; }
			set { this.catalogName = value; }
		}

		public string DatabaseFile {
			get { return this.databaseFile; }
			set { this.databaseFile = value; }
		}

		/// <summary>
		/// Only stores the flag; nothing in this class clears Password based on it.
		/// </summary>
		public bool SavePassword {
			get { return this.savePassword; }
			set { this.savePassword = value; }
		}

		public bool UseWindowsAuth {
			get { return this.useWindowsAuth; }
			set { this.useWindowsAuth = value; }
		}

		/// <summary>
		/// The setter replaces the whole map, so callers holding the old dictionary keep a separate
		/// copy of the tables.
		/// </summary>
		public Dictionary<string, TableInfo> Tables {
			get { return this.tables; }
			set { this.tables = value; }
		}
	}
}
