/*
 * Supplies SQL Server specifics to the DaliProvider base: bracket quoting, @-prefixed parameter
 * names, a semicolon statement separator, and flags saying batches, named parameters and row
 * versions are supported. Its factory methods return SqlClient connections, commands, parameters
 * and adapters behind the IDb interfaces.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace Lornerel.Dali
{
	/// <summary>
	/// DaliProvider implementation for .NET's SqlClient
	/// </summary>
	public class SqlDaliProvider : DaliProvider
	{
		public override string IdentityParameterName
		{
			get
			{
				return "@Identity";
			}
		}

		public override string QuotedIdentifierFormat
		{
			get
			{
				// The identifier replaces {0}, so a column Name becomes [Name].
				return "[{0}]";
			}
		}

		public override string ParameterNameFormat
		{
			get
			{
				return "@{0}";
			}
		}

		public override string StatementSeparator
		{
			get
			{
				return ";";
			}
		}

		public override bool SupportsBatchStatements
		{
			get
			{
				return true;
			}
		}

		public override bool SupportsNamedParameters
		{
			get
			{
				return true;
			}
		}

		public override bool SupportsRowVersion
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Returns the SELECT formulator for .NET's SqlClient.
		/// </summary>
		public override string GetIdentitySqlStatement( string tableName, string columnName )
		{
			// Both arguments are ignored; SCOPE_IDENTITY is assigned to @Identity, the same name
			// IdentityParameterName returns.
			return "SELECT @Identity = SCOPE_IDENTITY()";
		}

		/// <summary>
		/// Creates and returns a SqlClient Connection object.
		/// </summary>
		public override IDbConnection CreateConnection ( string connectionString )
		{
			return new SqlConnection( connectionString );
		}

		/// <summary>
		/// Creates and returns a SqlClient Command object.
		/// </summary>
		public override IDbCommand CreateCommand( )
		{
			return new SqlCommand( );
		}

		public override IDataParameter CreateParameter( string name, Type type )
		{
			IDataParameter p = new SqlParameter( );
			p.ParameterName = name;
			// The DbType comes from the base class's GetDbType mapping of the CLR type.
			p.DbType = GetDbType( type );
			return p;
		}

		public override IDataAdapter CreateDataAdapter( string selectCommandText, IDbConnection connection,
			IDbTransaction transaction )
		{
			// The casts require SqlClient objects; a null transaction casts to null.
			SqlDataAdapter adapter = new SqlDataAdapter( selectCommandText, ( SqlConnection ) connection );
			adapter.SelectCommand.Transaction = ( SqlTransaction ) transaction;
			return adapter;
		}
	}
}
