/*
 * Maps one .NET class to one database table. Initialize reads the table's schema, matches it
 * against the class's fields and properties, and prebuilds parameterized select, insert, update,
 * delete and exists commands, plus identity and row-version commands when they are needed. The
 * per-object operations then copy member values into those commands' parameters by position, so
 * each Add...ParameterValues method must walk the member lists in exactly the order CreateCommands
 * added the parameters. Values cross between members and columns through ConvertToDB and
 * ConvertFromDB, and members are read and written through GetMemberValue and SetMemberValue. Every
 * database call is bracketed by OpenConnection and CloseConnection, which leave a connection the
 * caller opened still open. The ConflictOption in the options decides which concurrency predicates
 * go into the WHERE clauses and whether zero affected rows is an error.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;
using System.Web.UI.WebControls;
using System.Runtime.Serialization.Formatters.Binary;

namespace Lornerel.Dali
{
    /// <summary>
    /// One instance serves a single represented type. Its member lists and command objects are
    /// built once by CreateCommands and then reused for every object of that type; each call only
    /// rebinds connection and transaction and overwrites parameter values, so the instance holds
    /// mutable state between calls.
    /// </summary>
    internal class ClassHelper
    {
        /// <summary>
        /// Supplies the options, the provider, and the factory that Find uses to create IDaliObject
        /// instances.
        /// </summary>
        protected internal DataManager dataManager;
        protected DataManagerOptions options;

        /// <summary>
        /// Used for quoting identifiers, building parameter names and creating parameters, commands
        /// and data adapters, so the generated SQL follows the provider's syntax.
        /// </summary>
        private DaliProvider daliProvider;
        /// <summary>
        /// The class being mapped; reflection over its members drives CreateCommands, while the get
        /// and set helpers use each object's runtime type instead.
        /// </summary>
        internal System.Type representedType;

        //The list of all data members (as MemberData) for the class plus
        //a sublist that contains all members that contain key fields and
        //a sublist that contains all members that don't contain key fields.
        internal List<MemberData> memberDataList = new List<MemberData>();
        /// <summary>
        /// Its order fixes the order of the key parameters in the select, exists, update, delete
        /// and version commands, and every fill method walks it in that same order.
        /// </summary>
        internal List<MemberData> keyMemberDataList = new List<MemberData>();
        /// <summary>
        /// Its order fixes the SET and INSERT parameter order. Besides class members, it can hold
        /// required columns that were added from the schema and have no class member.
        /// </summary>
        internal List<MemberData> nonKeyMemberDataList = new List<MemberData>();

        //We need two lists that contain column names.  The first is a dictionary
        //that the class helper uses to contain all DB columns that are not nullable.
        //The second is the list of all column names - used to create the SQL statements.
        private Dictionary<string, string> nonNullableColumns = new Dictionary<string, string>();
        /// <summary>
        /// Holds quoted column names in memberDataList order. Joined, it becomes the select list,
        /// so reader column i in Select corresponds to memberDataList[i].
        /// </summary>
        private List<string> allColumns = new List<string>();

        //All of the DataCommands that the ClassHelper uses.
        internal IDbCommand SelectCommand;
        internal IDbCommand InsertCommand;
        internal IDbCommand UpdateCommand;
        internal IDbCommand DeleteCommand;
        internal IDbCommand ExistsCommand;
        /// <summary>
        /// Created only when the provider cannot batch statements; otherwise it stays null and the
        /// identity query rides on InsertCommand.
        /// </summary>
        internal IDbCommand IdentityCommand;
        /// <summary>
        /// Created only under CompareRowVersion and null otherwise, so every use of it is guarded
        /// by CheckConcurrencyUseRowVersion.
        /// </summary>
        internal IDbCommand VersionCommand;
        
        //A keep track of the RowVersionMemberData
        private MemberData rowVersionMemberData = new MemberData();

        //
        // Sets up the helper for a class and creates its commands.
        //
        public virtual void Initialize(ConnectionInfo connInfo, Type type, DataManager dataManager)
        {
            this.dataManager = dataManager;
            this.options = dataManager.Options;
            this.daliProvider = dataManager.DaliProvider;
            this.representedType = type;
            // Runs last because CreateCommands reads the options, provider and represented type
            // assigned just above.
            this.CreateCommands(connInfo);
        }

        //A flag to determine if the CheckConcurrency property is true.
        //This is used over and over in this class so it is easier to add it once.
        private bool CheckConcurrencyUseRowVersion
        {
            // Row-version mode adds a single row-version predicate to update and delete, and
            // re-reads the new version after each update.
            get { return this.options.ConflictOption == System.Data.ConflictOption.CompareRowVersion; }
        }
        private bool CheckConcurrencyCheckAllFields
        {
            // All-values mode compares every non-key column with its original value in update and
            // delete.
            get { return this.options.ConflictOption == System.Data.ConflictOption.CompareAllSearchableValues; }
        }
        private bool CheckConcurrency
        {
            // True in both compare modes. It turns zero affected rows into a
            // DaliConcurrencyException and turns on previous-value tracking in Update, Insert and
            // Find.
            get { return this.options.ConflictOption != System.Data.ConflictOption.OverwriteChanges; }
        }

        // Get the flags used in reflection dependent on the AccessOnlyPublicFields.
        internal BindingFlags bindingFlags
        {
            get
            {
                // Static members are never included. AccessOnlyPublicFields only decides whether
                // non-public instance members are also mapped.
                if (this.dataManager.Options.AccessOnlyPublicFields)
                    return BindingFlags.Public | BindingFlags.Instance;
                else
                    return BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
            }
        }

        // 
        // Gets the Schema Table for a particular table.  This table contains all of the schema
        // information about the columns of a DataTable.
        // 
        private DataTable schemaTable;
        /// <summary>
        /// Runs SELECT * with CommandBehavior.KeyInfo so the reader's schema table carries key
        /// metadata along with column names, types and nullability. No rows are read; only the
        /// schema is kept. The table name arrives already quoted from CreateCommands.
        /// </summary>
        private void LoadSchemaTable(string tableName, ConnectionInfo connInfo)
        {
            //Here we get the schema table.
            IDbCommand cmd = connInfo.Connection.CreateCommand();
            cmd.CommandText = "SELECT * FROM " + tableName;
            cmd.Transaction = connInfo.Transaction;
            
            // Starts as Closed so that, if OpenConnection throws, CloseConnection in the finally
            // block still behaves as if this method had opened the connection.
            ConnectionState origConnState = ConnectionState.Closed;

            IDataReader reader = null;
            try
            {
                origConnState = this.OpenConnection(connInfo.Connection);
                reader = cmd.ExecuteReader(CommandBehavior.KeyInfo);
                schemaTable = reader.GetSchemaTable();
            }
            finally
            {
                if (reader != null) reader.Close();
                CloseConnection(connInfo.Connection, origConnState);
            }

            // GetSchemaRow depends on this sort, because FindRows searches on the view's sort key,
            // which is ColumnName.
            schemaTable.DefaultView.Sort = "ColumnName";
        }
        /// <summary>
        /// Returns null when the table has no column of that name, and CreateCommands then leaves
        /// that member unmapped. tableName is used only in the error message. Two schema rows with
        /// the same name stop initialization with BadMetaDataException.
        /// </summary>
        private DataRow GetSchemaRow(string tableName, string columnName)
        {
            DataRowView[] rows = this.schemaTable.DefaultView.FindRows(columnName);

            if (rows.Length > 1)
                throw new BadMetaDataException(string.Format("The table {0} has {1} columns named {2}. Dali can not work with a table that has duplicate column names.", daliProvider.CreateQuotedIdentifier(tableName), rows.Length, daliProvider.CreateQuotedIdentifier(columnName)));
            else if (rows.Length == 1)
                return rows[0].Row;
            
            return null;
        }

        //
        // Get the DB metadata for each of the classes fields then creates the Select, Insert, Update
        //   and Delete sql statements for the class.
        //
        internal virtual void CreateCommands(ConnectionInfo connInfo)
        {
            IDbConnection conn = connInfo.Connection;
            IDbTransaction trans = connInfo.Transaction;
            
            // An empty placeholder keeps later reads of ColumnName and FieldName valid when no
            // auto-increment column exists. If several are found, the last one wins.
            MemberData autoIncMemberData = new MemberData();

            //Get the name of the table from the Dali meta data attribute or by using the name of the class.
            string tableName = dataManager.DaliProvider.CreateQuotedIdentifier(this.GetTableNameFromType(this.representedType));

            //We need some table metadata.
            this.LoadSchemaTable(tableName, connInfo);

            //Put all of the non-nullable columns into a the dictionary that we will be using to keep track
            //of the remaining columns that we need to create a command object for.
            foreach (DataRow row in this.schemaTable.Rows)
            {
                // A row whose AllowDBNull is itself DBNull is treated as nullable and skipped.
                if (!row.IsNull("AllowDBNull"))
                {
                    bool allowsDBNull = (bool)row["AllowDBNull"];

                    if (allowsDBNull == false)
                    {
                        string columnName = row["ColumnName"] as string;

                        // Used as a set, with the column name as both key and value.
                        nonNullableColumns[columnName] = columnName;
                    }
                }
            }

            //Iterate all of the public fields.
            //We need to gather the data needed to build the commands.
            foreach (MemberInfo info in this.GetMembers())
            {
                // Infrastructure members (names ending in "_dali_", DataManager, DataState) are
                // never mapped to columns.
                if (!ClassHelper.isSpecialField(info.Name))
                {
                    // get attributes on this field
                    DaliMemberAttribute attr = (DaliMemberAttribute)Attribute.GetCustomAttribute(info, typeof(DaliMemberAttribute));

                    // With ExplicitMembers, only members that carry DaliMemberAttribute are
                    // mapped. Otherwise every member is mapped, and an empty attribute stands in
                    // for a missing one.
                    if (!dataManager.Options.ExplicitMembers || attr != null) //not ExplicitMembers or has an attribute
                    {
                        if (attr == null)
                            attr = new DaliMemberAttribute();
                        
                        // For example, a field Name with no attribute ColumnName maps to column
                        // "Name", unless ExplicitColumnNames is on, in which case
                        // NoColumnNameException stops initialization.
                        if (attr.ColumnName == null)
                        {
                            if (dataManager.Options.ExplicitColumnNames) //no colName and ExplicitFieldName
                                throw new NoColumnNameException();
                            else
                                attr.ColumnName = info.Name;
                        }
                        
                        // Gather detailed member info
                        DataRow row = this.GetSchemaRow(tableName, attr.ColumnName);

                        // A member whose column does not exist in the table is dropped silently
                        // rather than reported.
                        if (row != null)
                        {
                            MemberData memberData = new MemberData();
                            memberData.Load(row, info, attr);

                            if (memberData.IsAutoIncrement)
                                autoIncMemberData = memberData;

                            if (memberData.IsRowVersion)
                                this.rowVersionMemberData = memberData;

                            this.memberDataList.Add(memberData);

                            // Whether a member is a key comes from the schema row loaded into
                            // MemberData, not from the class.
                            if (memberData.IsKey)
                                this.keyMemberDataList.Add(memberData);
                            else
                                this.nonKeyMemberDataList.Add(memberData);
                        }
                    }
                }
            }

            //At this point, the nonNullableColumns dictionary should contain a list
            //of column names that are on the database, can not be null and are not
            //represented by the class.

            //Create an ArrayList of the keys in the dictionary.
            //This list can't be modified directly so we iterate and remove
            //items from it after we are done iterating.
            ArrayList nonNullableColumnNames = new ArrayList();
            // The keys are copied into an ArrayList so entries can be removed after enumeration;
            // removing them while enumerating would throw.
            nonNullableColumnNames.AddRange(this.nonNullableColumns.Keys);

            // Required columns the class does not map are added only when members are implicit;
            // with ExplicitMembers, only the attributed members take part in the SQL.
            if (!dataManager.Options.ExplicitMembers)
            {
                //First we remove key column names from the temporary list.
                ArrayList keyColumnsToRemove = new ArrayList();
                // Any required column already mapped as a key member is dropped, so it cannot
                // reach the non-key list below.
                foreach (string columnName in nonNullableColumnNames)
                    foreach (MemberData md in this.keyMemberDataList)
                        if (md.ColumnName == columnName)
                        {
                            keyColumnsToRemove.Add(columnName);
                            break;
                        }

                foreach (string columnName in keyColumnsToRemove)
                    nonNullableColumnNames.Remove(columnName);

                //Now we can iterate the collection and create MemberData objects
                //for each column.  Note, the MemberData will use the info from the
                //schemaTable which will have details of the extra columns - like
                //their datatype, size and setting for being readonly, auto inc
                foreach (string columnName in nonNullableColumnNames)
                {
                    // Each remaining column gets a MemberData built from its schema row and data
                    // type alone, with no MemberInfo behind it.
                    DataRow row = this.GetSchemaRow(tableName, columnName);
                    MemberData memberData = new MemberData();
                    memberData.Load(row, columnName, (System.Type) row["DataType"]);

                    if (memberData.IsAutoIncrement)
                        autoIncMemberData = memberData;

                    if (memberData.IsRowVersion)
                        this.rowVersionMemberData = memberData;

                    // make sure we don't add duplicates
                    bool memberExists = false;
                    // A required column that a class member already maps keeps the class member's
                    // entry. For example, a non-null Name mapped by field Name is found here and
                    // skipped, while a non-null CreatedBy that the class leaves out is added.
                    foreach (MemberData md in this.memberDataList)
                        if (md.ColumnName == memberData.ColumnName)
                        {
                            memberExists = true;
                            break;
                        }

                    if (! memberExists)
                        memberDataList.Add(memberData);

                    memberExists = false;
                    // The non-key list is checked separately, because a column mapped by a class
                    // member may already be in it.
                    foreach (MemberData md in this.nonKeyMemberDataList)
                        if (md.ColumnName == memberData.ColumnName)
                        {
                            memberExists = true;
                            break;
                        }

                    if (!memberExists)
                        nonKeyMemberDataList.Add(memberData);
                }
            }

            // Create the select, delete, exists, update and insert statements from what we gathered 
            foreach (MemberData md in this.memberDataList)
            {
                this.allColumns.Add(dataManager.DaliProvider.CreateQuotedIdentifier(md.ColumnName));
            }

            // Two members Id and Name give "Id, Name" in the provider's quoted form, which becomes
            // the select list.
            string allColumns = string.Join(", ", this.allColumns.ToArray());
            
            //Create the data command objects.
            SelectCommand = dataManager.DaliProvider.CreateCommand();
            InsertCommand = dataManager.DaliProvider.CreateCommand();
            UpdateCommand = dataManager.DaliProvider.CreateCommand();
            DeleteCommand = dataManager.DaliProvider.CreateCommand();
            ExistsCommand = dataManager.DaliProvider.CreateCommand();
            
            // VersionCommand must exist before the key loop below adds its parameters.
            if (this.CheckConcurrencyUseRowVersion)
                VersionCommand = dataManager.DaliProvider.CreateCommand();

            // The clause lists are joined only after both member lists are processed; key
            // predicates come first in whereColumnNames, followed by any concurrency predicates.
            List<string> keyColumnNames = new List<string>();  //used for select and exist criteria
            List<string> whereColumnNames = new List<string>();  //used for update anddelete criteria
            List<string> insertColumnNames = new List<string>();
            List<string> insertParamNames = new List<string>();
            List<string> setPairs = new List<string>();
        
            //iterate nonKeys
            foreach (MemberData md in this.nonKeyMemberDataList)
            {                
                string paramName;
                string columnName;

                // The same provider-built parameter name is used for a column in every command,
                // for example CreateParameterName("Name") for both the update SET and the insert.
                paramName = this.dataManager.DaliProvider.CreateParameterName(md.ColumnName);
                columnName = this.dataManager.DaliProvider.CreateQuotedIdentifier(md.ColumnName);

                //Update overwrites all columns (except read-only ones: identity, row version, computed)
                // so that will be included in SET clause
                if (!md.IsReadOnly)
                {
                    string setPair = string.Format("{0} = {1}", columnName, paramName);
                    setPairs.Add(setPair);
                    System.Data.IDataParameter param = this.CreateParameter(paramName, md.DataType);
                    // UpdateCommand's collection starts with these SET parameters in
                    // nonKeyMemberDataList order, and AddUpdateParameterValues fills them by index
                    // in that same order.
                    UpdateCommand.Parameters.Add(param);
                }
            }

            foreach (MemberData md in this.keyMemberDataList)
            {
                string paramName;
                string columnName;
                string keyColumnName;
                string whereColumnName;

                paramName = this.dataManager.DaliProvider.CreateParameterName(md.ColumnName);
                columnName = this.dataManager.DaliProvider.CreateQuotedIdentifier(md.ColumnName);
                
                // Select and exists use the key predicate alone; update and delete start from the
                // same predicate and may extend it with concurrency checks.
                keyColumnName = string.Format("{0} = {1}", dataManager.DaliProvider.CreateQuotedIdentifier(md.ColumnName), paramName);
                whereColumnName = keyColumnName;

                keyColumnNames.Add(keyColumnName);
                whereColumnNames.Add(whereColumnName);
                // Each command gets its own parameter object for the key, so each command holds
                // its own values. The key parameters come first in select, exists, delete and
                // version, and follow the SET parameters in update.
                SelectCommand.Parameters.Add(this.CreateParameter(paramName, md.DataType));
                ExistsCommand.Parameters.Add(this.CreateParameter(paramName, md.DataType));
                UpdateCommand.Parameters.Add(this.CreateParameter(paramName, md.DataType));
                DeleteCommand.Parameters.Add(this.CreateParameter(paramName, md.DataType));
                //The version parameters will only be created if needed.
                if (this.CheckConcurrencyUseRowVersion)
                    VersionCommand.Parameters.Add(this.CreateParameter(paramName, md.DataType));
            }

            //handle CheckConcurrency settings
            if (this.CheckConcurrencyCheckAllFields)
            {
                // Every non-key member gets a predicate here, including read-only ones, so their
                // original values are compared too. These parameter names carry the prefixes
                // "Original" and "IsNull", which keeps them apart from the SET parameters.
                foreach (MemberData md in this.nonKeyMemberDataList)
                {
                    string whereColumnName = null;
                    
                    //create params
                    string oldParamName = this.dataManager.DaliProvider.CreateParameterName("Original" + md.ColumnName);
                    string columnName = this.dataManager.DaliProvider.CreateQuotedIdentifier(md.ColumnName);
                    if (md.IsNullable)
                    {
                        string isNullParamName = this.dataManager.DaliProvider.CreateParameterName("IsNull" + md.ColumnName);
                        // For a nullable column Note this yields ((IsNullNote = 1 AND Note IS
                        // NULL) OR (Note = OriginalNote)). The flag lets an original NULL match,
                        // since Note = NULL is never true in SQL. The flag parameter is added
                        // before the value parameter, and the fill code writes them in that order.
                        whereColumnName = string.Format("(({0} = 1 AND {1} IS NULL) OR ({1} = {2}))", isNullParamName, columnName, oldParamName);
                        UpdateCommand.Parameters.Add(this.CreateParameter(isNullParamName, typeof(bool)));
                        UpdateCommand.Parameters.Add(this.CreateParameter(oldParamName, md.DataType));
                        DeleteCommand.Parameters.Add(this.CreateParameter(isNullParamName, typeof(bool)));
                        DeleteCommand.Parameters.Add(this.CreateParameter(oldParamName, md.DataType));
                    }
                    else
                    {
                        // Non-nullable columns need only an equality test, with a single
                        // parameter.
                        whereColumnName = string.Format("{0} = {1}", columnName, oldParamName);
                        UpdateCommand.Parameters.Add(this.CreateParameter(oldParamName, md.DataType));
                        DeleteCommand.Parameters.Add(this.CreateParameter(oldParamName, md.DataType));
                    }
                    
                    whereColumnNames.Add(whereColumnName);
                }
            }
            else if (this.CheckConcurrencyUseRowVersion)
            {
                string whereColumnName = null;

                //create param
                string oldParamName = this.dataManager.DaliProvider.CreateParameterName(this.rowVersionMemberData.ColumnName);
                string columnName = this.dataManager.DaliProvider.CreateQuotedIdentifier(this.rowVersionMemberData.ColumnName);
                if (this.rowVersionMemberData.IsNullable)
                {
                    string isNullParamName = this.dataManager.DaliProvider.CreateParameterName("IsNull" + this.rowVersionMemberData.ColumnName);
                    // Uses the same NULL-tolerant pattern as the all-values branch, applied to the
                    // single row-version column.
                    whereColumnName = string.Format("(({0} = 1 AND {1} IS NULL) OR ({1} = {2}))", isNullParamName, columnName, oldParamName);
                    UpdateCommand.Parameters.Add(this.CreateParameter(isNullParamName, typeof(bool)));
                    UpdateCommand.Parameters.Add(this.CreateParameter(oldParamName, this.rowVersionMemberData.DataType));
                    DeleteCommand.Parameters.Add(this.CreateParameter(isNullParamName, typeof(bool)));
                    DeleteCommand.Parameters.Add(this.CreateParameter(oldParamName, this.rowVersionMemberData.DataType));
                }
                else
                {
                    whereColumnName = string.Format("{0} = {1}", columnName, oldParamName);
                    UpdateCommand.Parameters.Add(this.CreateParameter(oldParamName, this.rowVersionMemberData.DataType));
                    DeleteCommand.Parameters.Add(this.CreateParameter(oldParamName, this.rowVersionMemberData.DataType));
                }
                
                whereColumnNames.Add(whereColumnName);
            }

            //iterate all columns and create pairs for INSERT command
            foreach (MemberData md in this.nonKeyMemberDataList)
            {
                if (!md.IsReadOnly)
                {
                    string paramName;
                    string columnName;
                    
                    paramName = this.dataManager.DaliProvider.CreateParameterName(md.ColumnName);
                    columnName = this.dataManager.DaliProvider.CreateQuotedIdentifier(md.ColumnName);
                    insertColumnNames.Add(columnName);
                    insertParamNames.Add(paramName);
                    InsertCommand.Parameters.Add(this.CreateParameter(paramName, md.DataType));
                }
            }

            foreach (MemberData md in this.keyMemberDataList)
            {
                if (!md.IsReadOnly)
                {
                    string paramName;
                    string columnName;
                                    
                    paramName = this.dataManager.DaliProvider.CreateParameterName(md.ColumnName);
                    columnName = this.dataManager.DaliProvider.CreateQuotedIdentifier(md.ColumnName);
                    insertColumnNames.Add(columnName);
                    insertParamNames.Add(paramName);
                    InsertCommand.Parameters.Add(this.CreateParameter(paramName, md.DataType));
                }
            }

            // Predicates are joined with "\n   AND ". For example, keys Id and Code give "Id =
            // p1\n   AND Code = p2" in provider syntax. With no keys the WHERE text is empty,
            // which is why Select and Exists check for key parameters.
            string keyColumns = string.Join("\n   AND ", keyColumnNames.ToArray());
            string whereColumns = string.Join("\n   AND ", whereColumnNames.ToArray());
            string insertCols = string.Join(", ", insertColumnNames.ToArray());
            string insertParams = string.Join(", ", insertParamNames.ToArray());
            // Find later cuts the select text at its "\n WHERE " marker, so the layout of the
            // select format string must keep that marker.
            string setCols = string.Join(", ", setPairs.ToArray());

            //**Select
            string selectSql = string.Format("SELECT {0} \n  FROM {1} \n WHERE {2}", allColumns, tableName, keyColumns);
            //**Insert
            string insertSql = string.Format("INSERT INTO {0} \n       ({1}) \nVALUES ({2})", tableName, insertCols, insertParams);
            //**Update
            string updateSql = string.Format("UPDATE {0} \n   SET {1} \n WHERE {2}", tableName, setCols, whereColumns);
            //**Delete
            string deleteSql = string.Format("DELETE \n  FROM {0} \n WHERE {1}", tableName, whereColumns);
            
            //**Exists
            string existsSql = string.Format("SELECT Count(*) \n  FROM {0} \n WHERE {1}", tableName, keyColumns);
            
            //**Version
            string versionSql = null;
            // The row-version column name is inserted as is here, while the other SQL uses quoted
            // identifiers.
            if (CheckConcurrencyUseRowVersion)
                versionSql = string.Format("SELECT {0} \n  FROM {1} \n WHERE {2}", this.rowVersionMemberData.ColumnName, tableName, keyColumns);

            // These commands are bound to the initialization connection and transaction; every
            // operation rebinds them to the ConnectionInfo it receives.
            this.SelectCommand.CommandText = selectSql;
            this.SelectCommand.Connection = conn;
            this.SelectCommand.Transaction = trans;
            this.InsertCommand.CommandText = insertSql;
            this.InsertCommand.Connection = conn;
            this.InsertCommand.Transaction = trans;
            this.UpdateCommand.CommandText = updateSql;
            this.UpdateCommand.Connection = conn;
            this.UpdateCommand.Transaction = trans;
            this.DeleteCommand.CommandText = deleteSql;
            this.DeleteCommand.Connection = conn;
            this.DeleteCommand.Transaction = trans;
            this.ExistsCommand.CommandText = existsSql;
            this.ExistsCommand.Connection = conn;
            this.ExistsCommand.Transaction = trans;
            
            #region Identity Command
            // The output parameter is typed int. It is attached only in batch mode, where it is
            // the last InsertCommand parameter, and Insert reads it back from that position.
            IDataParameter identityParameter = this.dataManager.DaliProvider.CreateParameter(this.dataManager.DaliProvider.IdentityParameterName, typeof(int));
            identityParameter.Direction = ParameterDirection.Output;

            // Batch mode appends the identity query to the insert text after the provider's
            // statement separator, so one round trip both inserts the row and returns the key.
            if (this.dataManager.DaliProvider.SupportsBatchStatements)
            {
                InsertCommand.CommandText = string.Format(
                    "{0}{1}\n{2}",
                    InsertCommand.CommandText,
                    this.dataManager.DaliProvider.StatementSeparator,
                    this.dataManager.DaliProvider.GetIdentitySqlStatement(tableName, autoIncMemberData.ColumnName));
                InsertCommand.Parameters.Add(identityParameter);
            }
            else
            {
                // Without batching, a separate command reads the identity after the insert. It
                // must run on the same connection and transaction as the insert for the value to
                // refer to that insert.
                IdentityCommand = this.dataManager.DaliProvider.CreateCommand();
                IdentityCommand.Connection = conn;
                IdentityCommand.Transaction = trans;
                IdentityCommand.CommandText = this.dataManager.DaliProvider.GetIdentitySqlStatement(tableName, autoIncMemberData.ColumnName);
            }
            #endregion

            #region Version Command
            if (this.CheckConcurrencyUseRowVersion)
            {
                VersionCommand.Connection = conn;
                VersionCommand.Transaction = trans;
                VersionCommand.CommandText = versionSql;
            }
            #endregion
        }

        //
        // Helper method for creating Input parameters.  Used in Create Commands.
        //
        private System.Data.IDataParameter CreateParameter(string paramName, System.Type type)
        {
            // The direction is set to Input explicitly, so every generated parameter is
            // input-only; only the identity parameter is switched to output.
            System.Data.IDataParameter param = this.daliProvider.CreateParameter(paramName, type);
            param.Direction = ParameterDirection.Input;
            return param;
        }

        //
        // Helper method for checking if a field is one of the 'Special Fields'
        //
        protected internal static bool isSpecialField(string fieldName)
        {
            // Matches are exact and case-sensitive: only the names DataManager and DataState, or
            // any name ending in "_dali_".
            return (fieldName.EndsWith("_dali_") || fieldName=="DataManager" || fieldName=="DataState");
        }

        //
        // Get the name of the table that the class represents.
        // Uses the "DaliClass" attribute.  If the attribute is not set, uses the class name.
        //
        internal string GetTableNameFromType(Type type)
        {
            bool explicitTableNames = dataManager.Options.ExplicitTableNames;
            string tableName = null;
            // Attributes inherited from base classes count, and when several are returned only the
            // first is used.
            object[] attributes = type.GetCustomAttributes(typeof(DaliClassAttribute), true);
            if(attributes.Length > 0)
            {
                tableName = ((DaliClassAttribute)attributes[0]).TableName;
            }
            
            // An attribute whose TableName is null behaves as if there were no attribute: the
            // class name is used, unless ExplicitTableNames demands a name, in which case
            // NoDaliClassAttributeException is thrown.
            if(tableName == null)
            {
                if(!explicitTableNames)
                {
                    tableName = type.Name;
                }
                else
                {
                    throw new NoDaliClassAttributeException(type);
                }
            }

            return tableName;
        }

        /// <summary>
        /// Replace field names in a custom where or orderby clause with the corresponding column name.
        /// </summary>
        internal string ReplaceFieldNames(string str, bool criteria)
        {
            // A null clause stays null, so callers can pass optional text straight through.
            if (str == null)
                return null;
            
            foreach (MemberData memberData in memberDataList)
            {
                // Only members whose field name differs from their column name need any rewriting.
                if (memberData.FieldName != memberData.ColumnName)
                {
                    bool found = false;
                    int from = 0;
                    do
                    {
                        found = false;

                        //search for fieldname in the where criteria or sort order clauses, after the
                        //last one looked at; if found, replace text with columnname
                        int ix = str.IndexOf(memberData.FieldName, from);
                        // Each pass looks for the next occurrence at or after from; the loop ends
                        // when no occurrence remains.
                        if (ix > -1)
                        {
                            // from moves one character past the start of the match, so each
                            // occurrence is examined once. After a replacement the search
                            // continues in the rewritten string.
                            from = ix + 1;
                            found = true;
                            int ixEnd = ix + memberData.FieldName.Length;
                            //check that this is the whole name of the database column and not just a part
                            //  for exmple, FieldName "ID" and there is a column "StudentID" - should not count
                            int endCount = criteria?2:0;
                            // In criteria mode at least two characters must follow the name, room
                            // for something like "=1", so a name at the very end of a criteria
                            // string is never replaced. Order mode has no such minimum.
                            if (ixEnd + endCount <= str.Length)
                            {
                                char prevChar = ' ';
                                if (ix > 0)
                                    prevChar = str[ix-1];
                                // The name must start the string or follow a space. For FieldName
                                // "ID", the "ID" inside "StudentID" is preceded by 't' and stays
                                // untouched.
                                if (prevChar == ' ')
                                {
                                    char nextChar = ' ';
                                    if (ixEnd < str.Length)
                                        nextChar = str[ixEnd];

                                    // Trace: member ID with column PersonId and criteria "ID = 5"
                                    // gives ix 0, ixEnd 2, and 2 + 2 <= 6; the previous character
                                    // defaults to a space and the next is a space, so the result
                                    // is "PersonId = 5". In order mode the name may instead be
                                    // followed by a comma or reach the end of the string.
                                    if (criteria && (nextChar == ' ' || nextChar == '=' || nextChar == '<' || nextChar == '>'))
                                    {
                                        //Replace value for fieldName
                                        str = string.Format("{0}{1}{2}", str.Substring(0,ix), memberData.ColumnName, str.Substring(ixEnd));
                                    }
                                    else if (!criteria && (nextChar == ' ' || nextChar == ','))
                                    {
                                        //Replace value for fieldName
                                        str = string.Format("{0}{1}{2}", str.Substring(0,ix), memberData.ColumnName, str.Substring(ixEnd));
                                    }
                                }
                            }
                        }

                    } while (found);

                }
            }

            return str;
        }

        //--------------------------------------------------------------
        //
        // Methods control connection state.
        //
        //--------------------------------------------------------------
        //
        // Opens a IDbConnection object if its state is closed.
        //
        internal ConnectionState OpenConnection(IDbConnection conn)
        {
            // A null connection raises NullReferenceException here, before any state is read.
            if (conn == null)
                throw new NullReferenceException("The IDbConnection parameter is null.");

            // The state before the call is returned. Open is called only when that state is
            // Closed; any other state is left as it is.
            ConnectionState origConnState = conn.State;
            if (conn.State == System.Data.ConnectionState.Closed)
            {
                connectionWasOpen = false;
                conn.Open();
            }
            else
            {
                connectionWasOpen = true;
            }

            return origConnState;
        }
		/// <summary>
		/// Overwritten by every OpenConnection call, so it describes only the most recent call on
		/// this helper.
		/// </summary>
		internal bool connectionWasOpen;
        
		//
        // Close a IDbConnection method if it isn't set to remain open.
        //
        internal void CloseConnection(IDbConnection conn, ConnectionState previousState)
        {
            // Pairing this with OpenConnection's return value closes only connections the helper
            // opened itself. A connection the caller opened (previous state Open) stays open,
            // including inside the caller's transaction.
            if (conn == null)
                throw new DaliException("The DbConnection parameter is null.");

            //We need to close the connection if it wasn't open before we actually start using it.
            //This helps create a syntax of using a using a DataManager that is like the .NET Framework.
            if (previousState == System.Data.ConnectionState.Closed)
                conn.Close();
        }

        //
        // Gets all fields and properties of the represented class.
        //
        internal List<MemberInfo> GetMembers()
        {
            // Fields are listed before properties, so mapping follows that order: fields first,
            // each in the order reflection returns it.
            List<MemberInfo> members = new List<MemberInfo>(this.representedType.GetFields(this.bindingFlags));
            members.AddRange(this.representedType.GetProperties(this.bindingFlags));
            return members;
        }

        //
        // Gets the field or, if there is none, the property with the given name.
        //
        internal MemberInfo GetMemberInfo(object obj, string memberName)
        {
            // Looks members up on the object's runtime type, not on representedType, so members a
            // subclass declares are found. A field takes precedence over a property with the same
            // name.
            Type type = obj.GetType();
            MemberInfo memberInfo = type.GetField(memberName, this.bindingFlags);
            if (memberInfo == null)
                memberInfo = type.GetProperty(memberName, this.bindingFlags);
            return memberInfo;
        }

        #region get/set member value
        internal void SetMemberValue(object obj, string memberName, object val)
        {
            // IDaliObject instances store values themselves, so reflection is bypassed entirely.
            if (obj is IDaliObject)
            {
                ((IDaliObject)obj).SetValue(memberName, val);
                return;
            }

            MemberInfo memberInfo = GetMemberInfo(obj, memberName);

            if (memberInfo is FieldInfo)
            {
                FieldInfo fieldInfo = (FieldInfo) memberInfo;

                // A WebControl-derived member receives the value inside the control through
                // WebControlUtil; the control instance in the member is not replaced. IsSubclassOf
                // matches only derived types, not a member typed exactly WebControl.
                if (fieldInfo.FieldType.IsSubclassOf(typeof(WebControl)))
                {
                    WebControl ctl = (WebControl)fieldInfo.GetValue(obj);
                    WebControlUtil.SetValue(ctl, val);
                    return;
                }

                // An object-typed field takes the value exactly as given, null included.
                if (fieldInfo.FieldType != typeof(object))
                {
                    // Members that can hold a DaliValue receive a raw value wrapped in a
                    // DaliValue, and null becomes a DaliValue around null.
                    if (fieldInfo.FieldType.IsAssignableFrom(typeof(DaliValue)))
                    {
                        if (!(val is DaliValue))
                            val = new DaliValue(val);
                    }
                    else if (val == null)
                    {
                        // Any other member type receives DaliNull's null value for that type
                        // instead of null, so a value-type field is given a typed value rather
                        // than null.
                        val = DaliNull.NullValueForType(fieldInfo.FieldType);
                    }
                }

                fieldInfo.SetValue(obj, val, this.bindingFlags, null, null);
                return;
            }

            // A column without a member (a required column the class leaves out) keeps no value.
            if (memberInfo == null)
                return;

            // By this point GetMemberInfo has returned neither a field nor null, so only a
            // property remains.
            PropertyInfo propInfo = (PropertyInfo) memberInfo;
            if (propInfo.PropertyType.IsSubclassOf(typeof(WebControl)))
            {
                WebControl ctl = (WebControl)propInfo.GetValue(obj, null);
                WebControlUtil.SetValue(ctl, val);
                return;
            }

            if (propInfo.PropertyType.IsAssignableFrom(typeof(DaliValue)))
            {
                if (!(val is DaliValue))
                    val = new DaliValue(val);
            }
            else if (val == null)
            {
                val = DaliNull.NullValueForType(propInfo.PropertyType);
            }

            // The binding flags are passed again so non-public setters can be used when
            // AccessOnlyPublicFields is off.
            propInfo.SetValue(obj, val, this.bindingFlags, null, null, null);
        }

        internal object GetMemberValue(object obj, string memberName)
        {
            // IDaliObject supplies its own values, mirroring SetMemberValue.
            if (obj is IDaliObject)
                return ((IDaliObject)obj).GetValue(memberName);

            object val = null;
            // A name with no field or property yields null, which ConvertToDB later turns into
            // DBNull.
            MemberInfo memberInfo = GetMemberInfo(obj, memberName);

            if (memberInfo is FieldInfo)
                val = ((FieldInfo) memberInfo).GetValue(obj);
            else if (memberInfo is PropertyInfo)
                val = ((PropertyInfo) memberInfo).GetValue(obj, null);

            if (val == null)
                return null;

            // A WebControl member is replaced by the value it currently holds, so callers see data
            // rather than the control.
            if (val.GetType().IsSubclassOf(typeof(WebControl)))
                val = WebControlUtil.GetValue((WebControl)val);

            // DaliValue and DaliNull's null values are both reduced to null, so callers only ever
            // test for plain null.
            if (val is DaliValue)
            {
                DaliValue daliValue = (DaliValue) val;
                if (daliValue.IsNull)
                    val = null;
                else
                    val = daliValue.Value;
            }
            else if (val == null || DaliNull.IsNull(val))
                val = null;

            return val;
        }
        #endregion

        //
        // Serialization of values stored in binary columns.
        //
        internal static byte[] Serialize(object obj)
        {
            // Writes the object with BinaryFormatter into a memory stream and returns the stream's
            // buffer, for storage in a byte[] column.
            MemoryStream stream = new MemoryStream();
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Serialize(stream, obj);
            byte[] bytes = stream.GetBuffer();
            stream.Close();
            return bytes;
        }

        internal static object Deserialize(byte[] bytes)
        {
            // Reverses Serialize for byte[] columns mapped to members that are not byte[].
            MemoryStream stream = new MemoryStream(bytes);
            BinaryFormatter formatter = new BinaryFormatter();
            object obj = formatter.Deserialize(stream);
            return obj;
        }

        //
        // Converts a value read from the database to the type of the member.
        //
        internal static object ConvertFromDB(object val, MemberData memberData)
        {
            // memberData.Type is the member's type; memberData.DataType is the column type that
            // the parameters are created with.
            object result = val;

            // DBNull is resolved in this order: object member gives null; DaliValue member gives
            // DaliValue(null); nullable member gives null; a column type implementing IConvertible
            // gives DaliNull's null value for that column type; anything else leaves null.
            if (val == System.DBNull.Value)
            {
                result = null;
                if (memberData.Type == typeof(object))
                    result = null;
                else if (memberData.Type == typeof(DaliValue))
                    result = new DaliValue(null);
                else if (memberData.IsFieldNullable)
                    result = null;
                else if (typeof(IConvertible).IsAssignableFrom(memberData.DataType))
                    result = DaliNull.NullValueForType(memberData.DataType);
                else if (memberData.Type.IsEnum && val.GetType() == typeof(string))
                    result = Enum.Parse(memberData.Type, "Undefined", false);
            }
            else
            {
                Type type = memberData.Type;
                // Nullable members convert through their underlying type; for example an int?
                // member makes ChangeType target int.
                if (Nullable.GetUnderlyingType(type) != null)
                    type = Nullable.GetUnderlyingType(type);

                if (type == typeof(object))
                {
                    result = val;
                }
                else if (type.IsEnum && val.GetType() == typeof(string))
                {
                    // The column text must equal an enum member name exactly, because ignoreCase
                    // is false.
                    result = Enum.Parse(type, val as string, false);
                }
                else if (type == typeof(Guid) && memberData.DataType == typeof(string))
                {
                    // Handles a Guid member stored in a string column by parsing the text.
                    result = new Guid((string)val);
                }
                else if (typeof(IConvertible).IsAssignableFrom(val.GetType()))
                {
                    // A member that can hold a DaliValue gets the value wrapped. A WebControl
                    // member gets a string, which SetMemberValue then pushes into the control.
                    // Everything else goes through ChangeType, so a 5 read as decimal becomes 5
                    // for an int member.
                    if (type.IsAssignableFrom(typeof(DaliValue)))
                        result = new DaliValue(val);
                    else if (type.IsSubclassOf(typeof(WebControl)))
                        result = Convert.ChangeType(val, typeof(string));
                    else
                        result = Convert.ChangeType(val, type);
                }
                else if (memberData.DataType == typeof(byte[]))
                {
                    // A byte[] member keeps the raw bytes; any other member type gets an object
                    // rebuilt with Deserialize.
                    if (type != typeof(byte[]))
                        result = Deserialize((byte[])val);
                }
                else if (memberData.DataType == typeof(Guid))
                {
                    result = val;
                }
                else
                {
                    // Values that match none of the branches stop the read with
                    // DataTypeNotSupportedException.
                    throw new DataTypeNotSupportedException(val.GetType());
                }
            }

            return result;
        }

        //
        // Converts a member value to the type of the database column.
        //
        internal static object ConvertToDB(object val, MemberData memberData)
        {
            object result = val;

            // null, and below a DaliValue holding null, both become DBNull.Value for the
            // parameter.
            if (val == null)
                return System.DBNull.Value;

            if (val is DaliValue)
            {
                DaliValue daliValue = (DaliValue)val;
                if (daliValue.IsNull)
                    return System.DBNull.Value;
                val = daliValue.Value;
            }

            // IConvertible values are changed to the column type, so int 5 bound to a decimal
            // column becomes 5m. If the result is DaliNull's null value, DBNull is sent instead.
            if (typeof(IConvertible).IsAssignableFrom(val.GetType()))
            {
                result = Convert.ChangeType(val, memberData.DataType);
                if (DaliNull.IsNull(result))
                    result = System.DBNull.Value;
            }
            else if (memberData.DataType == typeof(byte[]))
            {
                // A byte[] column mapped to a member that is not byte[] stores the member
                // serialized; a byte[] member is stored as is.
                if (memberData.Type != typeof(byte[]))
                    result = Serialize(val);
            }
            else if (memberData.DataType == typeof(Guid))
            {
                result = val;
            }
            else if (memberData.DataType == typeof(string))
            {
                // For string columns, any remaining value is stored as its ToString() text.
                result = val.ToString();
            }
            else
            {
                throw new DataTypeNotSupportedException(val.GetType());
            }

            return result;
        }


        //========================= From Dali BLL Object =============================

        //
        // Adds parameter values to the SelectCommand conmmand object.
        //
        private void AddSelectParameterValues(object obj)
        {
            // Fills the key parameters in keyMemberDataList order. A key that reads as null stops
            // the call with NullKeyFieldException before any query runs. Unlike the other fill
            // methods, values go in without ConvertToDB.
            int i = 0;
            object val;
            foreach (MemberData memberData in keyMemberDataList)
            {
                val = GetMemberValue(obj, memberData.FieldName);

                if (val == null)
                    throw new NullKeyFieldException(memberData.FieldName);

                ((IDataParameter)SelectCommand.Parameters[i++]).Value = val;
            }
        }

        //
        // Adds parameter values to the DeleteCommand conmmand object.
        //
        private void AddDeleteParameterValues(object obj, object oldObj)
        {
            // i is shared by DeleteCommand and VersionCommand because both collections start with
            // the key parameters in the same order.
            int i = 0;
            object val;
            foreach (MemberData memberData in keyMemberDataList)
            {
                val = GetMemberValue(obj, memberData.FieldName);

                if (val == null)
                    throw new NullKeyFieldException(memberData.FieldName);

                val = ConvertToDB(val, memberData);
                ((IDataParameter)DeleteCommand.Parameters[i]).Value = val;

                if (CheckConcurrencyUseRowVersion)
                    ((IDataParameter)VersionCommand.Parameters[i]).Value = val;

                i++;
            }

            //If oldObj is not null, we are using CheckConcurrency = true
            if ((oldObj != null) && CheckConcurrencyCheckAllFields)
            {
                // Original values come from oldObj, in the order CreateCommands used: for a
                // nullable column, first the flag (1 when the original value converts to DBNull,
                // otherwise 0), then the value itself.
                foreach (MemberData memberData in nonKeyMemberDataList)
                {
                    val = GetMemberValue(oldObj, memberData.FieldName);
                    val = ConvertToDB(val, memberData);

                    if (memberData.IsNullable)
                    {
                        ((IDataParameter)DeleteCommand.Parameters[i++]).Value = val == System.DBNull.Value ? 1 : 0;
                    }
                    ((IDataParameter)DeleteCommand.Parameters[i++]).Value = val;
                }
            }
            else if ((oldObj != null) && CheckConcurrencyUseRowVersion)
            {
                // Row-version mode writes only the original version, preceded by its flag when the
                // column is nullable.
                val = GetMemberValue(oldObj, rowVersionMemberData.FieldName);
                val = ConvertToDB(val, rowVersionMemberData);

                if (rowVersionMemberData.IsNullable)
                {
                    ((IDataParameter)DeleteCommand.Parameters[i++]).Value = val == System.DBNull.Value ? 1 : 0;
                }
                ((IDataParameter)DeleteCommand.Parameters[i++]).Value = val;
            }
        }

        //
        // Adds parameter values to the UpdateCommand conmmand object.
        //
        private void AddUpdateParameterValues(object obj, object oldObj)
        {
            // i indexes UpdateCommand parameters across all three groups; j counts how many SET
            // values were written.
            int i = 0;
            int j = 0;
            object val;
            foreach (MemberData memberData in nonKeyMemberDataList)
            {
                if (!memberData.IsReadOnly)
                {
                    val = GetMemberValue(obj, memberData.FieldName);
                    val = ConvertToDB(val, memberData);
                    ((IDataParameter)UpdateCommand.Parameters[i++]).Value = val;
                    j++;
                }
            }

            // Update already returns false when there are no non-key members, so this fires when
            // non-key members exist but every one of them is read-only.
            if (j < 1)
                throw new ObjectInsertException("Dali cannot update a table that has only one column or use a class with only one field when that column is an Identity, RowVersion or ReadOnly column.");

            // k has its own counter because VersionCommand holds only the key parameters, starting
            // at index 0.
            int k = 0;
            foreach (MemberData memberData in keyMemberDataList)
            {
                val = GetMemberValue(obj, memberData.FieldName);

                if (val == null)
                    throw new NullKeyFieldException(memberData.FieldName);

                val = ConvertToDB(val, memberData);
                ((IDataParameter)UpdateCommand.Parameters[i++]).Value = val;

                if (CheckConcurrencyUseRowVersion)
                    ((IDataParameter)VersionCommand.Parameters[k++]).Value = val;
            }

            //If oldObj is not null, we are using CheckConcurrency = true
            if ((oldObj != null) && CheckConcurrencyCheckAllFields)
            {
                // Follows the same flag-then-value order as CreateCommands, after the SET and key
                // parameters.
                foreach (MemberData memberData in nonKeyMemberDataList)
                {
                    val = GetMemberValue(oldObj, memberData.FieldName);
                    val = ConvertToDB(val, memberData);

                    if (memberData.IsNullable)
                    {
                        ((IDataParameter)UpdateCommand.Parameters[i++]).Value = val == System.DBNull.Value ? 1 : 0;
                    }
                    ((IDataParameter)UpdateCommand.Parameters[i++]).Value = val;
                }
            }
            else if ((oldObj != null) && CheckConcurrencyUseRowVersion)
            {
                val = GetMemberValue(oldObj, rowVersionMemberData.FieldName);
                val = ConvertToDB(val, rowVersionMemberData);

                if (rowVersionMemberData.IsNullable)
                {
                    ((IDataParameter)UpdateCommand.Parameters[i++]).Value = val == System.DBNull.Value ? 1 : 0;
                }
                ((IDataParameter)UpdateCommand.Parameters[i++]).Value = val;
            }
        }

        //
        // Adds parameter values to the InsertCommand conmmand object.
        //
        private void AddInsertParameterValues(object obj, out MemberData autoIncMemberData)
        {
            // i counts members that are not auto-increment. j indexes InsertCommand parameters and
            // advances only for members that are not read-only, matching the parameters
            // CreateCommands added.
            int i = 0;
            int j = 0;
            autoIncMemberData = new MemberData();

            object val;
            foreach (MemberData memberData in nonKeyMemberDataList)
            {

                // The auto-increment member is returned to Insert, which writes the generated key
                // back into it. If several exist, the last one wins.
                if (memberData.IsAutoIncrement)
                    autoIncMemberData = memberData;
                else
                    i++;

                if (!memberData.IsReadOnly)
                {
                    val = GetMemberValue(obj, memberData.FieldName);
                    val = ConvertToDB(val, memberData);
                    ((IDataParameter)InsertCommand.Parameters[j++]).Value = val;
                }
            }

            foreach (MemberData memberData in keyMemberDataList)
            {

                if (memberData.IsAutoIncrement)
                    autoIncMemberData = memberData;
                else
                    i++;

                if (!memberData.IsReadOnly)
                {
                    val = GetMemberValue(obj, memberData.FieldName);
                    val = ConvertToDB(val, memberData);
                    ((IDataParameter)InsertCommand.Parameters[j++]).Value = val;
                }
            }

            // A class whose only mapped column is an identity Id ends with i = 0 and throws. Id
            // plus Name gives i = 1 and proceeds.
            if (i < 1)
                throw new ObjectInsertException("Dali cannot insert into a table that has only one column or use a class with only one field when that column is an Identity, RowVersion or ReadOnly column.");
        }

        //
        // 
        // Method is used by DataManager to call the Select method.
        //
        internal virtual bool Select(ConnectionInfo connInfo, object obj)
        {
            return Select(connInfo.Connection, connInfo.Transaction, obj);
        }

        // 
        // The Select method for a particular class.
        //
        private bool Select(IDbConnection conn, IDbTransaction trans, object obj)
        {
            // No key parameters means the select has nothing to identify the row by.
            if (SelectCommand.Parameters.Count == 0)
                throw new NoKeyFieldsException();

            SelectCommand.Connection = conn;
            SelectCommand.Transaction = trans;

            // Parameter values are filled before the try block, so a NullKeyFieldException reaches
            // the caller unwrapped, while failures during the query are wrapped in
            // ObjectLoadException.
            bool success = false;

            //Check for null arguments
            if (obj == null)
                throw new System.ArgumentNullException("obj", "The Select method requires a non-null object reference.");

            //Add the values for the parameters.
            AddSelectParameterValues(obj);

            IDataReader reader = null;
            ConnectionState origConnState = ConnectionState.Closed;

            try
            {
                origConnState = this.OpenConnection(conn);
                // SingleRow lets the provider stop after the first row, since keys identify at
                // most one.
                reader = SelectCommand.ExecuteReader(System.Data.CommandBehavior.SingleRow);

                // With no matching row the method returns false and leaves obj unchanged.
                if (reader.Read())
                {
                    // i follows the reader column. It advances for every member, keys included,
                    // because the select list was built in memberDataList order.
                    int i = 0;

                    object val;
                    object prevVal;
                    foreach (MemberData memberData in this.memberDataList)
                    {
                        //Set the non-key members in the object.
                        //We always set the key member values because keys can not be modified externally.
                        if (!memberData.IsKey)
                        {
                            val = reader.GetValue(i);

                            // Null from the reader is treated as DBNull so ConvertFromDB applies
                            // its null rules.
                            if (val == null)
                                val = System.DBNull.Value;

                            val = ConvertFromDB(val, memberData);

                            SetMemberValue(obj, memberData.FieldName, val);
                        }

                        i++;

                        //Must be a DaliObject for this to work.

                        #region changed::set preivious values
                        if (obj.GetType().IsSubclassOf(typeof(DaliObject)))
                        {
                            // For DaliObject subclasses, the value just set, or for keys the
                            // current one, is recorded as the previous value. This gives later
                            // concurrency checks their baseline and happens whatever the
                            // ConflictOption.
                            prevVal = ((DaliObject)obj).GetValue(memberData.FieldName);
                            ((DaliObject)obj).SetPreviousValue(memberData.FieldName, prevVal);
                        }
                        #endregion
                    }

                    success = true;
                }
            }
            catch (Exception e)
            {
                // Any failure while reading, converting or setting values is wrapped in
                // ObjectLoadException.
                throw new ObjectLoadException(e);
            }
            finally
            {
                if (reader != null) reader.Close();
                CloseConnection(conn, origConnState);
            }

            return success;
        }

        //
        // Method is used by DataManager to call the Update method.
        //
        internal virtual bool Update(ConnectionInfo connInfo, object obj, object oldObj)
        {
            return Update(connInfo.Connection, connInfo.Transaction, obj, oldObj);
        }

        //
        // The Update method for a particular class.
        //
        private bool Update(IDbConnection conn, IDbTransaction trans, object obj, object oldObj)
        {
            bool success = false;

            if (obj == null)
                throw new System.ArgumentNullException("obj", "The Update method requires a non-null object reference.");
            
            // When every mapped member is a key, there is nothing to SET, so false is returned
            // without a query.
            if (memberDataList.Count == this.keyMemberDataList.Count)
                return false;
            
            // Filled before the try block, so NullKeyFieldException and ObjectInsertException from
            // this step reach the caller unwrapped.
            AddUpdateParameterValues(obj, oldObj);

            UpdateCommand.Connection = conn;
            UpdateCommand.Transaction = trans;

            if (CheckConcurrencyUseRowVersion)
            {
                VersionCommand.Connection = conn;
                VersionCommand.Transaction = trans;
            }

            ConnectionState origConnState = ConnectionState.Closed;

            try
            {
                origConnState = this.OpenConnection(conn);
                int dataRowsAffected = UpdateCommand.ExecuteNonQuery();

                // More than one affected row means the key predicate did not identify a single
                // row, which is reported rather than accepted.
                if (dataRowsAffected > 1)
                {
                    throw new TooManyRowsException("The update affected more than one row.  Data may be corrupt!");
                }
                else if (CheckConcurrency && dataRowsAffected < 1)
                {
                    // In either compare mode, zero affected rows means the row changed or
                    // disappeared since the original values were read.
                    throw new DaliConcurrencyException();
                }

                if (CheckConcurrencyUseRowVersion)
                {
                    // Re-reads the row version the database assigned, using the key values
                    // AddUpdateParameterValues already wrote, and stores it in obj so the next
                    // update compares against it.
                    object rowVersion = VersionCommand.ExecuteScalar();
                    rowVersion = ConvertFromDB(rowVersion, rowVersionMemberData);
                    SetMemberValue(obj, rowVersionMemberData.FieldName, rowVersion);
                }

                // After a successful update the current values become the new previous values, so
                // the next concurrency check starts from what was just written.
                if (dataRowsAffected > 0)
                {
                    #region changed::set previous values
                    //reset prevval to the current
                    if (CheckConcurrency)
                    {
                        if (obj.GetType().IsSubclassOf(typeof(DaliObject)))
                        {
                            //Update preivous memberData values to the current memberData value.
                            //This is needed because during the insert we set the new memberData values with
                            //the optimistic concurrency values in order to use them to check the delete and
                            //so that we can inform any objects that would have been out of sync
                            //due to the optimistic concurrency check.
                            object value;
                            foreach (MemberData memberData in memberDataList)
                            {
                                value = GetMemberValue(obj, memberData.FieldName);
                                ((DaliObject)obj).SetPreviousValue(memberData.FieldName, value);
                            }
                        }
                    }
                    #endregion
                }
                
                // With OverwriteChanges, zero affected rows returns false instead of throwing.
                success = dataRowsAffected == 1;

            }
            catch (DaliException) {
                // DaliException types pass through unchanged; only other exceptions are wrapped in
                // ObjectUpdateException.
                throw;
            }
            catch (Exception e)
            {
                throw new ObjectUpdateException(e);
            }
            finally
            {
                CloseConnection(conn, origConnState);
            }

            return success;
        }

        //
        // Method is used by DataManager to call the Insert method.
        //
        internal virtual bool Insert(ConnectionInfo connInfo, object obj)
        {
            return Insert(connInfo.Connection, connInfo.Transaction, obj);
        }

        //
        // The Insert method for a particular class.
        //
        private bool Insert(IDbConnection conn, IDbTransaction trans, object obj)
        {
            bool success = false;

            if (obj == null)
                throw new System.ArgumentNullException("obj", "The Insert method requires a non-null object reference.");

            bool rowVersionColumnExists = false;
            
            MemberData autoIncMemberData;
            // Filling the parameters also finds the auto-increment member whose generated key must
            // be written back.
            AddInsertParameterValues(obj, out autoIncMemberData);

            InsertCommand.Connection = conn;
            InsertCommand.Transaction = trans;

            // A FieldName of null, left by the placeholder MemberData, is taken to mean there is
            // no auto-increment member.
            if ( autoIncMemberData.FieldName != null && (!this.dataManager.DaliProvider.SupportsBatchStatements) )
            {
                IdentityCommand.Connection = conn;
                IdentityCommand.Transaction = trans;
            }

            //We need to open the connection here before we start messing with the InsertCommand.
            ConnectionState origConnState = ConnectionState.Closed;

            try
            {
                // The connection is opened here, before InsertCommand runs.
                origConnState = this.OpenConnection(conn);
                
                #region Insert    
                int dataRowsAffected = InsertCommand.ExecuteNonQuery();
                #endregion

                #region Identity
                //only if we can read it, otherwise Identity is just read-only
                if (dataRowsAffected > 0 && autoIncMemberData.FieldName != null)
                {
                    // In batch mode the identity comes from the output parameter that
                    // CreateCommands appended last; otherwise IdentityCommand is run after the
                    // insert.
                    object result;
                    
                    if(!this.dataManager.DaliProvider.SupportsBatchStatements)
						result = IdentityCommand.ExecuteScalar();
                    else
                        result = ((IDataParameter)InsertCommand.Parameters[InsertCommand.Parameters.Count-1]).Value;
                    
                    // The provider value is converted to the member's type before it is stored,
                    // for example an int output to a long member.
                    result = ConvertFromDB(result, autoIncMemberData); 
                    SetMemberValue(obj, autoIncMemberData.FieldName, result);
                }
                #endregion
                
                if (rowVersionColumnExists && dataRowsAffected < 1)
                {
                    throw new DaliConcurrencyException();
                }
                #region changed::set previous values
                else if (dataRowsAffected > 0 && this.options.ConflictOption != System.Data.ConflictOption.OverwriteChanges)
                {
                    //Need to set all the preivious memberData values here.
                    if (obj.GetType().IsSubclassOf(typeof(DaliObject)))
                    {
                        //During the insert the autoincrement field may have been set
                        //with the value returned for the InsertCommand.
                        //The previousMemberData values are set here to the current
                        //values so that they are up to date. 
                        object value;
                        // The previous values are refreshed so the auto-increment key just written
                        // back is included.
                        foreach (MemberData memberData in memberDataList)
                        {
                            value = GetMemberValue(obj, memberData.FieldName);
                            ((DaliObject)obj).SetPreviousValue(memberData.FieldName, value);
                        }
                    }

                }
                #endregion
                
                // Success means exactly one inserted row.
                success = dataRowsAffected == 1;
            }
            catch (Exception e)
            {
                // Every exception is wrapped in ObjectInsertException here; unlike Update and
                // Delete, DaliExceptions are wrapped too.
                throw new ObjectInsertException(e);
            }
            finally
            {
                CloseConnection(conn, origConnState);
            }

            return success;
        }

        //
        // Method is used by DataManager to call the Delete method.
        //
        internal virtual bool Delete(ConnectionInfo connInfo, object obj, object oldObj)
        {
            return Delete(connInfo.Connection, connInfo.Transaction, obj, oldObj);
        }

        //
        // The Delete method for a particular class.
        //
        private bool Delete(IDbConnection conn, IDbTransaction trans, object obj, object oldObj)
        {
            bool success = false;

            if (obj == null)
                throw new System.ArgumentNullException("obj", "The Delete method requires a non-null object reference.");

            // Fills the keys and, when oldObj is given, the concurrency parameters before the try
            // block.
            AddDeleteParameterValues(obj, oldObj);

            DeleteCommand.Connection = conn;
            DeleteCommand.Transaction = trans;

            ConnectionState origConnState = ConnectionState.Closed;

            try
            {
                origConnState = this.OpenConnection(conn);
                int dataRowsAffected = DeleteCommand.ExecuteNonQuery();

                // As in Update, more than one affected row is an error, and zero affected rows is
                // one only when a compare mode is active.
                if (dataRowsAffected > 1)
                {
                    throw new TooManyRowsException("The delete affected more than one row.  Data may be corrupt!");
                }
                else if (dataRowsAffected < 1 && CheckConcurrency)
                {
                    throw new DaliConcurrencyException();
                }

                // With OverwriteChanges, deleting an absent row simply returns false.
                success = dataRowsAffected == 1;
            }
            catch (DaliException) {
                // DaliException types pass through unchanged; others are wrapped in
                // ObjectDeleteException.
                throw;
            }
            catch (Exception e)
            {
                throw new ObjectDeleteException(e);
            }
            finally
            {
                CloseConnection(conn, origConnState);
            }

            return success;
        }

        //
        // Method is used by DataManager to call the Find method.
        //
        internal virtual ArrayList Find(ConnectionInfo connInfo, Type type, string criteria, string order)
        {
            return Find(connInfo.Connection, connInfo.Transaction, type, criteria, order);
        }
        

        internal virtual List<T> Find<T>(ConnectionInfo connInfo, string criteria, string order)
        {
            return Find<T>(connInfo.Connection, connInfo.Transaction, criteria, order);
        }
        
        //
        // The Find method for a particular class.
        //
        private ArrayList Find(IDbConnection conn, IDbTransaction trans, Type type, string criteria, string order)
        {
            ArrayList foundObjects = new ArrayList();
            string tableName = GetTableNameFromType(type);
            // Builds the unfiltered query from the prebuilt select: everything before "\n WHERE "
            // is kept, and the extra minus one also drops the preceding space. "SELECT A, B \n
            // FROM T \n WHERE Id = p" becomes "SELECT A, B \n  FROM T".
            int indexOfWhere = SelectCommand.CommandText.IndexOf("\n WHERE ");
            string sql = SelectCommand.CommandText.Substring(0, indexOfWhere - 1);

            // Blank criteria or order text is ignored. Non-blank text is appended raw after
            // ReplaceFieldNames has rewritten field names into column names.
            if (criteria != null && criteria.Trim().Length > 0)
                sql = sql + " \n WHERE " + ReplaceFieldNames(criteria, true);
            if (order != null && order.Trim().Length > 0)
                sql = sql + " \n ORDER BY " + ReplaceFieldNames(order, false);

            DataSet ds = new DataSet();
            // The adapter fills a DataSet, and only its first table is read.
            IDataAdapter adapter = this.daliProvider.CreateDataAdapter(sql, conn, trans);
            adapter.Fill(ds);
            DataTable table = ds.Tables[0];
            object obj;
            string colName;
            object val;
            
            foreach (DataRow row in table.Rows)
            {
                obj = null;
                // IDaliObject types are created through the DataManager; any other type is created
                // with its parameterless constructor.
                if (typeof(IDaliObject).IsAssignableFrom(type))
                {
                    obj = dataManager.Create(type);
                }
                else
                {
                    obj = type.Assembly.CreateInstance(type.FullName);
                }

                foundObjects.Add(obj);

                foreach (MemberData memberData in this.memberDataList)
                {
                    colName = memberData.ColumnName;

                    // Columns are read by name here, unlike Select, which reads them by position.
                    val = row[colName];

                    if (val == null)
                        val = System.DBNull.Value;

                    val = ConvertFromDB(val, memberData);
                    SetMemberValue(obj, memberData.FieldName, val);

                    // Previous values are recorded only in a compare mode and only for DaliObject
                    // subclasses; the stored value is the converted one.
                    if (this.options.ConflictOption != System.Data.ConflictOption.OverwriteChanges && obj.GetType().IsSubclassOf(typeof(DaliObject)))
                    {
                        ((DaliObject)obj).SetPreviousValue(memberData.FieldName, val);
                    }
                }
            }

            return foundObjects;
        }

        //
        // Generic version
        //
        private List<T> Find<T>(IDbConnection conn, IDbTransaction trans, string criteria, string order)
        {
            // Mirrors the non-generic Find step for step, differing only in the typed result list,
            // so a change to one usually belongs in the other.
            Type type = typeof(T);
            List<T> foundObjects = new List<T>();
            int indexOfWhere = SelectCommand.CommandText.IndexOf("\n WHERE ");
            string sql = SelectCommand.CommandText.Substring(0, indexOfWhere - 1);
            
            if (criteria != null && criteria.Trim().Length > 0)
                sql = sql + " \n WHERE " + ReplaceFieldNames(criteria, true);
            if (order != null && order.Trim().Length > 0)
                sql = sql + " \n ORDER BY " + ReplaceFieldNames(order, false);
            
            
            DataSet ds = new DataSet();
            IDataAdapter adapter = this.daliProvider.CreateDataAdapter(sql, conn, trans);
            adapter.Fill(ds);
            DataTable table = ds.Tables[0];
            object obj;
            string colName;
            object val;
            
            foreach (DataRow row in table.Rows)
            {
                obj = null;
                if (typeof(IDaliObject).IsAssignableFrom(type))
                {
                    obj = dataManager.Create(type);
                }
                else
                {
                    obj = type.Assembly.CreateInstance(type.FullName);
                }

                // The cast to T matches the object just created from typeof(T).
                foundObjects.Add((T)obj);

                foreach (MemberData memberData in this.memberDataList)
                {
                    colName = memberData.ColumnName;

                    val = row[colName];

                    if (val == null)
                        val = System.DBNull.Value;

                    val = ConvertFromDB(val, memberData);

                    SetMemberValue(obj, memberData.FieldName, val);

                    if (this.options.ConflictOption != System.Data.ConflictOption.OverwriteChanges && obj.GetType().IsSubclassOf(typeof(DaliObject)))
                    {
                        ((DaliObject)obj).SetPreviousValue(memberData.FieldName, val);
                    }
                }
            }

            return foundObjects;
        }

        //
        // Method is used by DataManager to call the static Delete method.
        //
        internal virtual int Delete(ConnectionInfo connInfo, Type type, string criteria)
        {
            return Delete(connInfo.Connection, connInfo.Transaction, type, criteria);
        }

        //
        // The Static Delete method.
        //
        private int Delete(IDbConnection conn, IDbTransaction trans, Type type, string criteria)
        {
            // Criteria are rewritten by ReplaceFieldNames and appended raw; with null criteria the
            // DELETE has no WHERE and removes every row in the table.
            string tableName = GetTableNameFromType(type);
            string commandText = "DELETE FROM " + tableName;

            if (criteria != null)
                commandText = commandText + " WHERE " + ReplaceFieldNames(criteria, true);

            // An ad hoc command with no parameters, run inside the caller's transaction.
            IDbCommand cmd = conn.CreateCommand();
            cmd.CommandText = commandText;
            cmd.Transaction = trans;
            int dataRowsAffected = 0;
            ConnectionState origConnState = ConnectionState.Closed;

            try
            {
                origConnState = this.OpenConnection(conn);
                // Returns the affected-row count; failures are wrapped in ObjectDeleteException.
                dataRowsAffected = cmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                throw new ObjectDeleteException(e);
            }
            finally
            {
                CloseConnection(conn, origConnState);
            }

            return dataRowsAffected;
        }
        
        //
        // Method is used by DataManager to call the static Count method.
        //
        internal virtual int Count(ConnectionInfo connInfo, Type type, string criteria)
        {
            return Count(connInfo.Connection, connInfo.Transaction, type, criteria);
        }

        //
        // The Static Count method.
        //
        private int Count(IDbConnection conn, IDbTransaction trans, Type type, string criteria)
        {
            string tableName = GetTableNameFromType(type);
            // Null criteria count the whole table.
            string commandText = "SELECT COUNT(*) FROM " + tableName;

            if (criteria != null)
                commandText = commandText + " WHERE " + ReplaceFieldNames(criteria, true);

            IDbCommand cmd = conn.CreateCommand();
            cmd.CommandText = commandText;
            cmd.Connection = conn;
            cmd.Transaction = trans;

            int rowCount = 0;
            ConnectionState origConnState = ConnectionState.Closed;

            try
            {
                origConnState = this.OpenConnection(conn);

                // A null scalar is treated as zero; any other result goes through Convert.ToInt32.
                object temp = cmd.ExecuteScalar();

                if (temp == null)
                    rowCount = 0;
                else
                    rowCount = Convert.ToInt32(temp);
            }
            finally
            {
                // There is no catch here, so query errors reach the caller unwrapped, unlike
                // Exists and the other operations.
                CloseConnection(conn, origConnState);
            }

            return rowCount;
        }

        //
        // Method is used by DataManager to call the static Exists method.
        //
        internal virtual bool Exists(ConnectionInfo connInfo, object obj)
        {
            return Exists(connInfo.Connection, connInfo.Transaction, obj);
        }

        //
        // The Static Exists method.
        //
        private bool Exists(IDbConnection conn, IDbTransaction trans, object obj)
        {
            bool exists = false;

            if (obj == null)
                throw new System.ArgumentNullException("obj", "The Exists method requires a non-null object reference.");

            int i = 0;
            object val;
            // Only key members are written. The index i advances once per key, starting at the
            // first ExistsCommand parameter.
            foreach (MemberData memberData in memberDataList)
            {
                if (memberData.IsKey)
                {
                    val = GetMemberValue(obj, memberData.FieldName);

                    if (val == null)
                        throw new NullKeyFieldException(memberData.FieldName);

                    val = ConvertToDB(val, memberData);
                    ((IDataParameter)ExistsCommand.Parameters[i++]).Value = val;
                }
            }

            // No key parameters means there is nothing to identify the row by.
            if (SelectCommand.Parameters.Count == 0)
                throw new NoKeyFieldsException();

            ExistsCommand.Connection = conn;
            ExistsCommand.Transaction = trans;

            ConnectionState origConnState = ConnectionState.Closed;

            try
            {
                origConnState = this.OpenConnection(conn);
                // Any count above zero means the row exists.
                int rowCount = System.Convert.ToInt32(ExistsCommand.ExecuteScalar());
                if (rowCount > 0)
                    exists = true;
            }
            catch (Exception e)
            {
                throw new ObjectLoadException(e);
            }
            finally
            {
                CloseConnection(conn, origConnState);
            }

            return exists;
        }
    }
}
