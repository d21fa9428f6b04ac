/*
 * Carries the old and new value of a changed field as event data, and declares the attribute that
 * marks a property or field for column mapping, with optional overrides for column name, key,
 * row-version and read-only flags.
 */
using System;

namespace Lornerel.Dali
{
	public class DaliObjectFieldChangedEventArgs : EventArgs
	{
		public string FieldName = "(unknown)";
		public object OldValue  = "(unspecified)";
		public object NewValue  = "(unspecified)";

		public DaliObjectFieldChangedEventArgs(){}

	
		public DaliObjectFieldChangedEventArgs(string fieldName, object oldValue, object newValue)
		{
			FieldName = fieldName;
			OldValue     = oldValue;
			NewValue     = newValue;
		}
	}

	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple=false)]
	public class DaliMemberAttribute : Attribute
	{
		private string columnName_ = null;
		public string ColumnName
		{
			get{return columnName_;}
			set{columnName_ = value;}
		}

		private bool isKey_ = false;
		/// <summary>
		/// Records that IsKey was assigned at all, so an explicit false can be told apart from the
		/// default when it overrides the schema's key flag.
		/// </summary>
		internal bool IsKeySet = false;
		public bool IsKey
		{
			get{return isKey_;}
			set{isKey_ = value; IsKeySet = true;}
		}

		private bool isRowVersion_ = false;
		public bool IsRowVersion
		{
			get{return isRowVersion_;}
			set{isRowVersion_ = value;}
		}

		private bool isReadOnly_ = false;
		public bool IsReadOnly
		{
			get{return isReadOnly_;}
			set{isReadOnly_ = value;}
		}
	}

}
