using System;

namespace Lornerel.Dali
{
	/// <summary>
	/// Use this attribute to give the explict table name to the objects
	/// called by the specified Class. If a table name attribute is not present,
	/// the table name is assumed to be the shortname of the Class. For example,
	/// for a class called Lornerel.EwthmModule, the table name is EwthmModule if
	/// there is no DaliTableName attribute for the class.
	/// </summary>
	[AttributeUsage( AttributeTargets.Class , AllowMultiple = false )]
	public class DaliClassAttribute : Attribute
	{
		/// <summary>
		/// When this is not set, the class's short name is used as the table name.
		/// </summary>
		private string tableName_;

		public string TableName
		{
			get
			{
				return tableName_;
			}
			set
			{
				tableName_ = value;
			}
		}
	}
}
