/*
 * Supplies the OLE DB settings and objects that the abstract provider asks for. It quotes
 * identifiers in square brackets and uses positional "?" parameters. It reports no batching, named
 * parameters or row versions, and reads the last identity value with a separate SELECT.
 */
using System;
using System.Data;
using System.Data.OleDb;

namespace Lornerel.Dali
{
	public class AccessDaliProvider : DaliProvider
	{
		public AccessDaliProvider() {}

		public override string IdentityParameterName
		{
			get
			{
				return "?";
			}
		}

		public override string QuotedIdentifierFormat
		{
			get
			{
				return "[{0}]";
			}
		}

		public override string ParameterNameFormat
		{
			get
			{
				return "?";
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
		/// The table and column arguments are ignored. The statement returns the identity last
		/// generated on the same connection, so it must run on the connection that did the insert.
		/// </summary>
		public override string GetIdentitySqlStatement(string tableName, string columnName)
		{
			return "SELECT @@Identity";
		}

		public override IDbConnection CreateConnection(string connectionString)
		{
			return new OleDbConnection(connectionString);
		}

		public override IDbCommand CreateCommand()
		{
			return new OleDbCommand();
		}

		public override IDataParameter CreateParameter(string parameterName, Type type)
		{
			OleDbParameter parameter = new OleDbParameter();
			
			parameter.ParameterName = parameterName;
			// GetDbType throws DataTypeNotSupportedException for a CLR type missing from the
			// shared table, such as char.
			parameter.DbType = GetDbType(type);

			return parameter;
		}

		public override IDataAdapter CreateDataAdapter(string selectCommandText, IDbConnection connection, IDbTransaction transaction)
		{
			OleDbDataAdapter adapter = new OleDbDataAdapter(selectCommandText, (OleDbConnection)connection);
			// A connection or transaction from another provider fails the cast. A null transaction
			// casts to null and leaves the select command unenlisted.
			adapter.SelectCommand.Transaction = (OleDbTransaction)transaction;
			return adapter;
		}
	}
}
