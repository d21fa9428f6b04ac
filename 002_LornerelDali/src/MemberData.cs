/*
 * Holds how one class member maps to a database column, filled from a schema row such as those in
 * a schema DataTable. Both Load overloads copy the same column facts from the row, and a null cell
 * or a missing optional column leaves the current value in place. One overload takes the member
 * name and type directly. The other reads them from a reflected property or field and then lays a
 * DaliMemberAttribute's overrides on top of the schema values.
 */
using System;
using System.Data;
using System.Reflection;

namespace Lornerel.Dali
{
	internal struct MemberData
	{
		public string    ColumnName;
		public string    FieldName;
		public Type      Type;
		/// <summary>
		/// The column type reported by the schema, kept apart from Type, which is the member's own
		/// declared type.
		/// </summary>
		public Type      DataType;
		public bool      IsKey;
		public bool      IsNullable;
		/// <summary>
		/// True when the member's declared type is a System.Nullable instantiation; only the
		/// member-based Load sets it.
		/// </summary>
		public bool      IsFieldNullable;
		public bool      IsAutoIncrement;
		public bool      IsRowVersion;
		public bool      IsReadOnly;

		internal void Load (DataRow schemaRow, string fieldName, Type type)
		{
			if (schemaRow.IsNull("ColumnName") == false)
				ColumnName       = (string)schemaRow["ColumnName"];
			if (schemaRow.IsNull("IsKey") == false)
				IsKey            = (bool)schemaRow["IsKey"];
			if (schemaRow.IsNull("DataType") == false)
				DataType         = (Type)schemaRow["DataType"];
			// ColumnName, IsKey and DataType are read without checking that the column exists,
			// while the remaining flags are optional in the schema table.
			if(schemaRow.Table.Columns.Contains("AllowDBNull") && schemaRow.IsNull("AllowDBNull") == false)
				IsNullable       = (bool)schemaRow["AllowDBNull"];
			if(schemaRow.Table.Columns.Contains("IsAutoIncrement") && schemaRow.IsNull("IsAutoIncrement") == false)
				IsAutoIncrement  = (bool)schemaRow["IsAutoIncrement"];
			if(schemaRow.Table.Columns.Contains("IsRowVersion") && schemaRow.IsNull("IsRowVersion") == false)
				IsRowVersion     = (bool)schemaRow["IsRowVersion"];
			// Auto-increment and row-version columns are forced read-only, and the schema's own
			// IsReadOnly value is consulted only for other columns.
			if(IsAutoIncrement || IsRowVersion)
				IsReadOnly = true;
			else
				if(schemaRow.Table.Columns.Contains("IsReadOnly") && schemaRow.IsNull("IsReadOnly") == false)
				IsReadOnly       = (bool)schemaRow["IsReadOnly"];

			FieldName = fieldName;
			Type      = type;
		}

		internal void Load (DataRow schemaRow, MemberInfo member, DaliMemberAttribute attrib)
		{
			if (schemaRow.IsNull("ColumnName") == false)
				ColumnName       = (string)schemaRow["ColumnName"];
			if (schemaRow.IsNull("IsKey") == false)
				IsKey            = (bool)schemaRow["IsKey"];
			if (schemaRow.IsNull("DataType") == false)
				DataType         = (Type)schemaRow["DataType"];
			if(schemaRow.Table.Columns.Contains("AllowDBNull") && schemaRow.IsNull("AllowDBNull") == false)
				IsNullable       = (bool)schemaRow["AllowDBNull"];
			if(schemaRow.Table.Columns.Contains("IsAutoIncrement") && schemaRow.IsNull("IsAutoIncrement") == false)
				IsAutoIncrement  = (bool)schemaRow["IsAutoIncrement"];
			if(schemaRow.Table.Columns.Contains("IsRowVersion") && schemaRow.IsNull("IsRowVersion") == false)
				IsRowVersion     = (bool)schemaRow["IsRowVersion"];
			if(IsAutoIncrement || IsRowVersion)
				IsReadOnly = true;
			else
				if(schemaRow.Table.Columns.Contains("IsReadOnly") && schemaRow.IsNull("IsReadOnly") == false)
				IsReadOnly = (bool)schemaRow["IsReadOnly"];

			FieldName = member.Name;

			if (member.MemberType == MemberTypes.Property)
			{
				Type = ((PropertyInfo)member).PropertyType;
			}
			else
			{
				Type = ((System.Reflection.FieldInfo)member).FieldType;
			}

			// Tests the full type name by prefix, so int?, whose name begins System.Nullable`1,
			// gives true, while string or a plain int gives false.
			IsFieldNullable = Type.FullName.StartsWith("System.Nullable");

			// Attribute values are applied after the schema values so they take precedence; a null
			// ColumnName or an IsKey that was never assigned keeps the schema's value.
			if (attrib.ColumnName != null)
			{
				ColumnName = attrib.ColumnName;
			}

			if(attrib.IsKeySet)
			{
				IsKey            = attrib.IsKey;
			}

			// The attribute can only switch row-version and read-only on; a false value leaves
			// whatever the schema reported.
			if(attrib.IsRowVersion)
			{
				IsRowVersion     = true;
				IsReadOnly       = true;
			}
		}
	}
}
