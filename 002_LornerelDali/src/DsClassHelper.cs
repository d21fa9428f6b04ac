/*
 * Maps objects onto rows of one DataTable in an in-memory DataSet instead of a database.
 * CreateCommands must run first: it reads the table's schema and the type's members to build the
 * MemberData lists that every other method walks. Select, Update, Delete and Exists find one row
 * through FindRowByKey using the object's key values. Find, Count and the criteria-based Delete go
 * through a filtered DataView built by FindRowsByCriteria. Values move through ConvertFromDB when
 * read from a row and ConvertToDB when written to one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Reflection;

namespace Lornerel.Dali
{
	internal class DsClassHelper : ClassHelper
	{
		/// <summary>
		/// Set by CreateCommands from the represented type, trimmed; every other method looks up
		/// its table under this name.
		/// </summary>
		internal string TableName;
		internal ArrayList SelectStringItems = new ArrayList();
		internal ArrayList WhereClauseItems = new ArrayList();
		internal ArrayList InsertColumnsItems = new ArrayList();
        /// <summary>
        /// Filled only for members matched to a column in CreateCommands; members created for
        /// unmatched key or required columns are not added to either table.
        /// </summary>
        internal Hashtable MemberDataByFieldName = new Hashtable();
        internal Hashtable MemberDataByColumnName = new Hashtable();
        Dictionary<string, DataColumn> primaryKeyColumns = new Dictionary<string, DataColumn>();
        Dictionary<string, DataColumn> nonNullableColumns = new Dictionary<string, DataColumn>();
        List<string> allColumns = new List<string>();

		internal DsClassHelper()
		{
		}

		internal override void CreateCommands(ConnectionInfo connInfo)
		{
			DataSet ds = connInfo.DataSet;

			// Trimming keeps a name such as "Orders " from missing the DataSet entry "Orders".
			TableName = GetTableNameFromType(representedType);
            TableName = TableName.Trim();

			DataTable dataTable = ds.Tables[TableName];
			DataColumnCollection columns = dataTable.Columns;

            // list of primary keys
            Hashtable primaryKeys = new Hashtable();

            // The table's primary key decides which columns count as keys, whether or not a
            // member's attribute marks them.
            foreach ( DataColumn column in dataTable.PrimaryKey )
                primaryKeys[column.ColumnName] = column.ColumnName;

            // list of non-nullable fields
            Hashtable requiredColumns = new Hashtable();

            // Collects the columns that reject DBNull and are not keys;
            // they later get members synthesized for them so a new row can be filled.
            foreach ( DataColumn column in dataTable.Columns )
            {
                if ( !column.AllowDBNull && !primaryKeys.Contains(column.ColumnName))
                    requiredColumns[column.ColumnName] = column.ColumnName;
            }

            // examine the class member data
            foreach ( MemberInfo memberInfo in GetMembers() )
            {
                // ignore 'special' fields
                if (ClassHelper.isSpecialField(memberInfo.Name))
                    continue;

                // An attribute is not required unless ExplicitMembers is set; without one, a
                // default attribute stands in so the column-name rules below still apply.
                DaliMemberAttribute attr = (DaliMemberAttribute) Attribute.GetCustomAttribute(memberInfo, typeof(DaliMemberAttribute));

                // only select the fields that are marked with the DaliMember attribute
                if (dataManager.Options.ExplicitMembers && attr == null)
                    continue;

                if (attr == null)
                    attr = new DaliMemberAttribute();

                // use field name as column name if column name not specified
                if (attr.ColumnName == null)
                {
                    // With ExplicitColumnNames, every mapped member must name its column;
                    // otherwise field Total maps to column Total.
                    if (dataManager.Options.ExplicitColumnNames)
                        throw new NoColumnNameException();
                    else
                        attr.ColumnName = memberInfo.Name;
                }

                // create a MemberData struct for this member
                MemberData md = new MemberData();

                md.FieldName = memberInfo.Name;

                // Type holds the member's own type, while DataType below holds the column's type,
                // so the two conversion helpers can move between them.
                if (memberInfo.MemberType == MemberTypes.Property) 
                    md.Type = ((PropertyInfo) memberInfo).PropertyType;
                else
                    md.Type = ((FieldInfo) memberInfo).FieldType;

                // A member with no matching column in the table is left out of every list and is
                // never read or written.
                if (columns.Contains(attr.ColumnName))
                {
                    DataColumn column = columns[attr.ColumnName];

                    md.DataType = column.DataType;
                    md.IsAutoIncrement = column.AutoIncrement;
                    md.ColumnName = attr.ColumnName;
                    md.IsFieldNullable = column.AllowDBNull;
                    // A member is a key if its attribute says so or if its column is in the
                    // table's primary key.
                    md.IsKey = attr.IsKey || primaryKeys.Contains( attr.ColumnName );

                    memberDataList.Add(md);

                    // put the metadata into the proper places
                    if (md.IsKey)
                        keyMemberDataList.Add(md);

                    MemberDataByFieldName[md.FieldName] = md;
                    MemberDataByColumnName[md.ColumnName] = md;
                }
            }

            // handle the columns that weren't matched up by fields yet
            // (keys get priority, so we'll handle them first)

            // gather the names of the columns that haven't been matched up with fields
            ArrayList candidateColumns = new ArrayList(primaryKeys.Keys);
            // Candidates are key columns first, then required non-key columns; the two sets never
            // overlap because required columns exclude keys.
            candidateColumns.AddRange(requiredColumns.Keys);

            if ( !dataManager.Options.ExplicitMembers )
            {
                // remove any keys whose names match the names of already-established keys
                ArrayList alreadyExistingKeys = new ArrayList();
                // Drops candidates already mapped as key members, so a key column bound to a
                // member is not mapped a second time.
                foreach (string name in candidateColumns)
                    foreach (MemberData md in keyMemberDataList)
                        if (md.ColumnName == name)
                        {
                            alreadyExistingKeys.Add(name);
                            break;
                        }

                foreach (string name in alreadyExistingKeys)
                    candidateColumns.Remove(name);


                // Only runs without ExplicitMembers; with it, unmatched key and required columns
                // get no member at all.
                foreach (string name in candidateColumns)
                {
                    if (!MemberDataByColumnName.Contains( name ))
                    {
                        MemberData md = new MemberData();

                        // The created member uses the column name as its field name, so later
                        // GetMemberValue and SetMemberValue calls look it up under the column
                        // name.
                        md.ColumnName = md.FieldName = name;

                        DataColumn column = columns[name];

                        md.Type = md.DataType = column.DataType;
                        md.IsAutoIncrement = column.AutoIncrement;
                        md.IsKey = primaryKeys.Contains(name);
                        // nonNullableColumns is never filled, so this always yields true.
                        md.IsNullable = !nonNullableColumns.ContainsKey(name);

                        // Only key columns join the key list; a required non-key column takes no
                        // part in FindRowByKey.
                        if (md.IsKey)
                            keyMemberDataList.Add(md);

                        bool found = false;

                        // Checks memberDataList before adding so a column is mapped at most once.
                        foreach (MemberData member in memberDataList)
                        {
                            if (member.ColumnName == md.ColumnName)
                            {
                                found = true;
                                break;
                            }
                        }

                        if (!found)
                            memberDataList.Add(md);
                    }
                }
            }

            // construct the string arrays for select and insert column names
            foreach (MemberData md in memberDataList)
            {
                string columnName = md.ColumnName;
                    
                // Splits columns: key columns go to WhereClauseItems, the rest to
                // SelectStringItems; every column except auto-increment ones goes to
                // InsertColumnsItems.
                if (!md.IsKey)
                    SelectStringItems.Add(columnName);
                else
                    WhereClauseItems.Add(columnName);

                if (!md.IsAutoIncrement)
                    InsertColumnsItems.Add(columnName);
            }

		}

		internal override bool Select(ConnectionInfo connInfo, object obj)
		{
			bool returnValue = false;

			DataSet dataSet = connInfo.DataSet;

			if ( obj == null )
				throw new ArgumentNullException("obj", "The Select method requires a non-null object reference.");

            // Returns false both when no row has these key values and when more than one does, as
            // FindRowByKey returns null in either case.
            DataRow dataRow = FindRowByKey(connInfo, obj);

            if ( dataRow != null )
            {
                foreach ( MemberData memberData in memberDataList )
                {
                    // Key members are not copied back: they already hold the values used to find
                    // the row.
                    if (!memberData.IsKey)
                    {
                        object value = dataRow[memberData.ColumnName];
                        value = ConvertFromDB(value, memberData);
                        SetMemberValue(obj, memberData.FieldName, value);
                    }
                }

                returnValue = true;
            }
            else
                returnValue = false;

            return returnValue;
		}

		internal override bool Update(ConnectionInfo connInfo, object obj, object oldObj)
		{
			bool returnValue = false;

			DataTable dataTable = connInfo.DataSet.Tables[TableName];

            if (obj == null)
                throw new ArgumentNullException("obj", "The Update method requires a non-null object reference.");

            // The row is found by the object's current key values, so changing a key member before
            // calling Update finds a different row or none.
            DataRow dataRow = FindRowByKey(connInfo, obj);

            if ( dataRow != null )
            {
                foreach (MemberData memberData in memberDataList)
                {
                    object value = GetMemberValue(obj, memberData.FieldName);

                    // A null key member throws even though the row was already found; every column
                    // of a matched row is then rewritten, not just changed ones.
                    if (memberData.IsKey && value == null)
                        throw new NullKeyFieldException(memberData.FieldName);

                    // Writing to a ReadOnly column would throw, so such columns are skipped and
                    // keep their current value. As in Insert, values pass through ConvertToDB.
                    if (!dataTable.Columns[memberData.ColumnName].ReadOnly)
                        dataRow[memberData.ColumnName] = ConvertToDB(value, memberData);
                }

                returnValue = true;
            }
            else
                returnValue = false;

            return returnValue;
		}

		internal override bool Insert(ConnectionInfo connInfo, object obj)
		{
			DataTable dataTable = connInfo.DataSet.Tables[TableName];

			if ( obj == null )
				throw new ArgumentNullException("obj", "The Insert method requires a non-null object reference.");

            string autoIncrementFieldName = null;
            string autoIncrementColumnName = null;

			// NewRow fills auto-increment columns from the DataTable's own seed and step, which is
			// why those members are skipped below.
			DataRow dataRow = dataTable.NewRow();

            foreach (MemberData memberData in memberDataList)
            {
                object value = GetMemberValue(obj, memberData.FieldName);

                if (memberData.IsKey && value == null)
                    throw new NullKeyFieldException(memberData.FieldName);

                // If more than one member is auto-increment, only the last one seen is copied back
                // after the add.
                if (!memberData.IsAutoIncrement)
                {
                    value = ConvertToDB(value, memberData);
                    dataRow[memberData.ColumnName] = value;
                }
                else
                {
                    autoIncrementFieldName = memberData.FieldName;
                    autoIncrementColumnName = memberData.ColumnName;
                }
            }

            // Rows.Add enforces the table's constraints and throws on a violation, for example a
            // duplicate primary key, before the object is updated.
            dataTable.Rows.Add(dataRow);

            if (autoIncrementFieldName != null)
            {
                // Copies the value the table generated back into the object so it matches the new
                // row; for seed 1 and step 1 on an empty table this is 1.
                object autoIncrementValue = dataRow[autoIncrementColumnName];
                SetMemberValue(obj, autoIncrementFieldName, autoIncrementValue);
            }

			return true;
		}

		internal override bool Delete(ConnectionInfo connInfo, object obj, object oldObj)
		{
			bool returnValue = false;

			if (obj == null)
				throw new ArgumentNullException("obj", "The Delete method requires a non-null object reference.");

			DataRow dataRow = FindRowByKey(connInfo, obj);
            if ( dataRow != null )
            {
                // DataRow.Delete marks a loaded row as Deleted until changes are accepted; a row
                // added since then is removed outright.
                dataRow.Delete();
                returnValue = true;
            }
            else
                returnValue = false;

			return returnValue;
		}

		/// <summary>
		/// Returns new instances of the given type, one per matching row. With an empty or blank
		/// criteria, every row in Rows is returned unsorted, leaving out rows marked Deleted.
		/// </summary>
		internal override ArrayList Find(ConnectionInfo connInfo, Type type, string criteria, string order)
		{
			ArrayList returnValue = new ArrayList();

			ICollection rows = null;

			if (criteria == null || criteria.Trim().Length == 0)
				rows = connInfo.DataSet.Tables[TableName].Rows;
			else
				rows = FindRowsByCriteria(connInfo, criteria, order);

			foreach (object obj in rows)
			{
				DataRow dataRow = null;

				// The table's Rows yield DataRow items while the DataView from FindRowsByCriteria
				// yields DataRowView, so both forms are unwrapped.
				if ( obj is DataRowView )
					dataRow = ((DataRowView) obj).Row;
				else if ( obj is DataRow )
					dataRow = (DataRow) obj;

				if ( dataRow.RowState == DataRowState.Deleted )
					continue;

				// instantiate the object to be returned from the find
				object returnObject = null;

				// Types implementing IDaliObject are created through the data manager; other types
				// need a public parameterless constructor for Assembly.CreateInstance.
				if ( typeof(IDaliObject).IsAssignableFrom(type) )
					returnObject = dataManager.Create(type);
				else
					returnObject = type.Assembly.CreateInstance(type.FullName);

				returnValue.Add(returnObject);	

				// Unlike Select, key columns are copied too, since the new object starts without
				// any values.
				foreach ( MemberData memberData in memberDataList )
				{
					string columnName = memberData.ColumnName;

					object value = dataRow[columnName];

					value = ConvertFromDB(value, memberData);

					SetMemberValue(returnObject, memberData.FieldName, value);
				}
			}

			return returnValue;
		}

        internal override List<T> Find<T>(ConnectionInfo connInfo, string criteria, string order)
        {
            Type type = typeof(T);

            List<T> returnValue = new List<T>();

            // Criteria is passed to FindRowsByCriteria as given, with no separate path for empty
            // criteria.
            ICollection rows = FindRowsByCriteria(connInfo, criteria, order);

            foreach (object obj in rows)
            {
                DataRow dataRow = null;

                if (obj is DataRowView)
                    dataRow = ((DataRowView)obj).Row;
                else if (obj is DataRow)
                    dataRow = (DataRow)obj;

                // instantiate the object to be returned from the find
                T returnObject = default(T);

                if (typeof(IDaliObject).IsAssignableFrom(type))
                    returnObject = dataManager.Create<T>();
                else
                    returnObject = (T) type.Assembly.CreateInstance(type.FullName);

                returnValue.Add(returnObject);

                foreach (MemberData memberData in memberDataList)
                {
                    string columnName = memberData.ColumnName;

                    object value = dataRow[columnName];

                    value = ConvertFromDB(value, memberData);

                    SetMemberValue(returnObject, memberData.FieldName, value);
                }
            }

            return returnValue;
        }

        internal override int Delete(ConnectionInfo connInfo, Type type, string criteria)
        {
            ICollection rows = FindRowsByCriteria(connInfo, criteria);

            // copy the collection contents into an array list, to prevent collection-modified exceptions from occurring
            ArrayList arrayList = new ArrayList( rows);

            int count = rows.Count;

            // go backwards here, because this is the safest way to proceed with deletions (apparently)
            for (int index = count - 1; index >= 0; index--)
            {
                // Items of a DataView are DataRowView, so the cast holds for the view
                // FindRowsByCriteria returns.
                DataRowView drv = (DataRowView) arrayList[index];
                drv.Delete();
            }

            // The count is taken before any deletion, so it equals the number of rows that matched
            // the criteria.
            return count;
        }

        internal override int Count(ConnectionInfo connInfo, Type type, string criteria)
        {
            // A DataView shows only current rows by default, so rows marked Deleted are not
            // counted.
            return FindRowsByCriteria(connInfo, criteria).Count;
        }

        internal override bool Exists(ConnectionInfo connInfo, object obj)
        {
            // True only when exactly one row matches the object's key values.
            return (FindRowByKey(connInfo, obj) != null);
        }

		// helper routines
		DataRow FindRowByKey(ConnectionInfo connInfo, object obj)
		{
            // establish the key fields to seek
            if ( keyMemberDataList.Count == 0 )
                throw new NoKeyFieldsException();			

            // Keeps values and primaryKeyColumns aligned: FindRows matches values to sort columns
            // by position.
            int index = 0;

            // grab the field values to use in the where clause as well as the primary key columns
            object[] values = new object[keyMemberDataList.Count];
            string[] primaryKeyColumns = new string[keyMemberDataList.Count];

            foreach (MemberData md in keyMemberDataList)
            {
                values[index] = GetMemberValue(obj, md.FieldName);
                primaryKeyColumns[index] = md.ColumnName;

                index++;
            }

			DataTable dataTable = connInfo.DataSet.Tables[TableName];

            DataView dataView = new DataView(dataTable);

            // For keys OrderId and LineNo with values 42 and 3, the sort is "OrderId,LineNo" and
            // FindRows receives {42, 3}; without a Sort, FindRows cannot search.
            dataView.Sort = String.Join(",", primaryKeyColumns);

            DataRowView[] foundRows = dataView.FindRows(values);

            // only one match is allowed
            if (foundRows.Length == 1)
                return foundRows[0].Row;
            else
                return null;
		}

		ICollection FindRowsByCriteria(ConnectionInfo connInfo, string criteria)
		{
            return FindRowsByCriteria(connInfo, criteria, null);            
		}

        ICollection FindRowsByCriteria(ConnectionInfo connInfo, string criteria, string order)
		{
			DataTable dataTable = connInfo.DataSet.Tables[TableName];

            DataView dataView = new DataView(dataTable);

            // Criteria and order are translated by ReplaceFieldNames before being used as the
            // view's filter and sort; the view itself is returned, so callers enumerate
            // DataRowView items.
            dataView.RowFilter = ReplaceFieldNames(criteria, true);
            dataView.Sort = ReplaceFieldNames(order, false);

            return dataView;
        }
    }
}
