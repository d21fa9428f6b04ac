/*
 * Describes a DataSet as a DaliProvider: it holds the DataSet it was built with and answers every
 * SQL-related member with an empty string, a "{0}" pass-through format, false or null, as no
 * connection, command, parameter or adapter is involved.
 */
using System;
using System.Data;

namespace Lornerel.Dali
{
    /// <summary>
    /// An implementation of DaliProvider for the DataSet class.
    /// </summary>
    public sealed class DsDaliProvider : DaliProvider
    {
        private DataSet dataSet_ = null;

        public override string IdentityParameterName
        {
            get
            {
                // Empty, since no identity parameter exists without SQL commands.
                return "";
            }
        }

        public override string QuotedIdentifierFormat
        {
            get
            {
                // "{0}" passes names through unchanged, so table Orders stays Orders with no
                // quoting.
                return "{0}";
            }
        }

        public override string ParameterNameFormat 
        { 
            get
            {
                return "{0}";
            }
        }

        public override string StatementSeparator 
        { 
            get
            {
                return "";
            }
        }


        public override bool SupportsBatchStatements 
        { 
            get
            {
                return false;
            }
        }


        public override bool SupportsNamedParameters 
        { 
            get
            {
                return false;
            }
        }


        public override bool SupportsRowVersion 
        { 
            get
            {
                return false;
            }
        }


        /// <summary>
        /// No statement is needed to read a generated value; the DataTable supplies it on the row.
        /// </summary>
        public override string GetIdentitySqlStatement(string tableName, string columnName) 
        { 
            return "";
        }


        public override IDbConnection CreateConnection(string connectionString) 
        { 
            // Returns null: this provider opens no database connection.
            return null ;
        }


        public override IDbCommand CreateCommand() 
        { 
            return null ;
        }


        public override IDataParameter CreateParameter(string name, Type type) 
        { 
            return null ;
        }


        public override IDataAdapter CreateDataAdapter(string selectCommandText, IDbConnection connection, IDbTransaction transaction) 
        { 
            return null ;
        }


        public DataSet DataSet
        {
            set
            {
                this.dataSet_ = value;
            }

            get
            {
                return this.dataSet_;
            }
        }


        /// <summary>
        /// Stores the given DataSet as is; no check is made for null.
        /// </summary>
        public DsDaliProvider(DataSet dataSet) : base()
        {
            this.DataSet = dataSet;
        }
    }
}
