/*
 * Represents one database column as a tree item: its owning table, column name, key, nullable and
 * read-only flags, and a Type. Its code name is derived from the column name.
 */
using System;

namespace Lornerel.Dali.DaliStudio {
	[Serializable]
	public class ColumnInfo : TreeViewItem {
		public TableInfo Table;
		public string ColumnName;
		public bool IsKey;
		public bool IsNullable;
		public bool IsReadOnly;
		public Type Type;

		private Type dataType;
		private bool isSelected;

		public override Type DataType {
			get { return this.dataType; }
			set { this.dataType = value; }
		}

		public override bool IsSelected {
			get { return this.isSelected; }
			set { this.isSelected = value; }
		}

		public override string DbObjectName {
			get { return this.ColumnName; }
		}

		/// <summary>
		/// The code name comes from the column name run through the base class's fixName.
		/// </summary>
		public override string CodeObjectName {
			get { return fixName(this.DbObjectName); }
		}

		public ColumnInfo(string columnName) {
			this.ColumnName = columnName;
		}
	}
}
