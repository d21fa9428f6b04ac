/*
 * Base class each database provider derives from. Derived classes declare quoting, parameter and
 * batching rules and create the ADO.NET objects. This class turns those format strings into quoted
 * identifiers and parameter names, and maps CLR types to DbType through one static table shared by
 * every provider.
 */
using System;
using System.Data;
using System.Text;
using System.Collections;

namespace Lornerel.Dali
{
    public abstract class DaliProvider
    {
		public abstract string IdentityParameterName { get; }
		public abstract string QuotedIdentifierFormat { get; }
		public abstract string ParameterNameFormat { get; }
		public abstract string StatementSeparator { get; }
		public abstract bool SupportsBatchStatements { get; }
		public abstract bool SupportsNamedParameters { get; }
		public abstract bool SupportsRowVersion { get; }

		public abstract string GetIdentitySqlStatement(string tableName, string columnName);

		public abstract IDbConnection CreateConnection(string connectionString);
		public abstract IDbCommand CreateCommand();
		public abstract IDataParameter CreateParameter(string parameterName, Type type);
		public abstract IDataAdapter CreateDataAdapter(string selectCommandText, IDbConnection connection, IDbTransaction transaction);

		public virtual string CreateQuotedIdentifier(string unquotedIdentifier)
		{
			return String.Format(QuotedIdentifierFormat, unquotedIdentifier);
		}

		public virtual string CreateParameterName(string rawParameterName)
		{
			if (rawParameterName == null)
			{
				return null;
			}

			if (SupportsNamedParameters)
			{
                StringBuilder builder = new StringBuilder();
				foreach (char c in rawParameterName)
				{
					if (Char.IsLetterOrDigit(c))
						builder.Append(c);
					else
						builder.Append('_');
				}
				return String.Format(ParameterNameFormat, builder.ToString());
			}

			return ParameterNameFormat;
		}

		public virtual DbType GetDbType(Type type)
		{
			// Only exact type keys match, so a nullable type such as int? or an enum type is not
			// found and throws.
			if (types.ContainsKey(type))
			{
				return (DbType) types[type];
			}

			throw new DataTypeNotSupportedException(type);
		}

		private static Hashtable types_;

		/// <summary>
		/// The table is built lazily on first use, under a lock, so no thread sees it half filled.
		/// </summary>
		private static Hashtable types
		{
			get
			{
				lock (typeof(DaliProvider))
				{
					if (types_ == null)
					{
						types_ = new Hashtable();

						types_[typeof(string)] = DbType.String;
						types_[typeof(byte[])] = DbType.Binary;

						types_[typeof(bool)] = DbType.Boolean;
						types_[typeof(byte)] = DbType.Byte;
						types_[typeof(decimal)] = DbType.Decimal;
						types_[typeof(DateTime)] = DbType.DateTime;
						types_[typeof(double)] = DbType.Double;
						types_[typeof(Guid)] = DbType.Guid;
						types_[typeof(short)] = DbType.Int16;
						types_[typeof(int)] = DbType.Int32;
						types_[typeof(long)] = DbType.Int64;
						types_[typeof(sbyte)] = DbType.SByte;
						types_[typeof(float)] = DbType.Single;
						types_[typeof(ushort)] = DbType.UInt16;
						types_[typeof(uint)] = DbType.UInt32;
						types_[typeof(ulong)] = DbType.UInt64;
					}
				}

				// The table is written only inside the lock on first use, so returning it after
				// the lock lets all callers read the same filled instance.
				return types_;
			}
		}
    }
}
