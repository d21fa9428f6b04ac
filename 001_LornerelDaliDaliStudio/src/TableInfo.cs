using System;
using System.Collections.Generic;

namespace Lornerel.Dali.DaliStudio
{
	/// <summary>
	/// Describes a database table shown in the tree.
	/// </summary>
	[Serializable]
	public class TableInfo : TreeViewItem
	{
		#region Private data
		/// <summary>
		/// This holds the name as the database reports it. The class name is derived from it each
		/// time it is needed and is never stored.
		/// </summary>
		private string 	tableName;
		private bool isSelected = false;
		/// <summary>
		/// The Columns property returns this same instance, so changes made through either one are
		/// seen by both.
		/// </summary>
		public Dictionary<string, ColumnInfo> columns = new Dictionary<string, ColumnInfo>();
		#endregion

		#region Public Properties

		///--------------------------------------------------------------------------------
		/// <summary>
		///		Refers to the actual database table name.  Ex: OrderLines
		/// </summary>
		///--------------------------------------------------------------------------------
		public string TableName
		{
			get { return tableName; }
			set { tableName = value; }
		}

		///--------------------------------------------------------------------------------
		/// <summary>
		///		Refers to the singular class name that will be generated for a given table.
		///		Ex: OrderLines -> OrderLine
		/// </summary>
		///--------------------------------------------------------------------------------
		public string ClassName => depluralize( fixName( TableName ) );

        ///--------------------------------------------------------------------------------
        /// <summary>
        ///		Same as ClassName, but that's the interface we need for display.
        /// </summary>
        ///--------------------------------------------------------------------------------
        public override string CodeObjectName => ClassName;

        ///--------------------------------------------------------------------------------
        /// <summary>
        ///		Returns the name of the underlying database table.  TableName.
        /// </summary>
        ///--------------------------------------------------------------------------------
        public override string DbObjectName => TableName;

        ///--------------------------------------------------------------------------------
        /// <summary>
        ///		Whether this item is selected for purposes of generation.
        /// </summary>
        ///--------------------------------------------------------------------------------
        public override bool IsSelected { get => isSelected; set => isSelected = value; }

        #endregion

        /// <summary>
        ///		Returns all the columns for this table.
        /// </summary>
		public Dictionary<string,ColumnInfo> Columns => columns;

		/// <summary>
		/// Only the table name is set here. The item starts unselected and with no columns.
		/// </summary>
		public TableInfo(string tableName)
		{
			// A null name is accepted here, but reading ClassName afterwards will throw.
			TableName = tableName;

		}
	}

}
