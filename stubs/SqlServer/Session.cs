// Part of the stand-in for SQL Server that keeps the data in SQLite: one client connection.
// PRELOGIN (no encryption), LOGIN7 (any SQL login), SQL batches, sp_executesql RPCs and
// transaction requests; the SQL goes to SQLite as sent, only what SQLite can not read is
// translated (SCOPE_IDENTITY(), INFORMATION_SCHEMA.TABLES, the SET options around KeyInfo and
// SchemaOnly reads).
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
	internal class Session
	{
		private class Param
		{
			public string Name;
			public bool Output;
			public Column Type;
			public object Value;
		}

		private static readonly byte[] preLoginReply = { 0x00, 0x00, 0x0B, 0x00, 0x06, 0x01, 0x00, 0x11, 0x00, 0x01, 0xFF, 0x0B, 0x00, 0x08, 0x34, 0x00, 0x00, 0x02 };
		private static readonly byte[] transactionDescriptor = { 1, 0, 0, 0, 0, 0, 0, 0 };
		private const string tablesView = "(SELECT @StandInCatalog AS TABLE_CATALOG, 'dbo' AS TABLE_SCHEMA, name AS TABLE_NAME, "
			+ "CASE type WHEN 'view' THEN 'VIEW' ELSE 'BASE TABLE' END AS TABLE_TYPE FROM sqlite_master "
			+ "WHERE type IN ('table', 'view') AND name NOT LIKE 'sqlite%')";

		private TcpClient client;
		private NetworkStream stream;
		private string sqliteFile;
		private SqliteConnection db;
		private string database = "master";
		private bool inTransaction;

		// Tells whether the text ends with a complete statement (a trigger body holds semicolons).
		[DllImport("sqlite3", CallingConvention = CallingConvention.Cdecl)]
		private static extern int sqlite3_complete(byte[] sql);

		public Session(TcpClient client, string sqliteFile)
		{
			this.client = client;
			this.sqliteFile = sqliteFile;
		}

		public void Run()
		{
			try
			{
				stream = client.GetStream();
				byte type;
				bool reset;
				byte[] message;
				while ((message = ReadMessage(out type, out reset)) != null)
				{
					// A pooled connection is reset when it is reused.
					if (reset && inTransaction)
						EndTransaction("ROLLBACK");

					TdsWriter w = new TdsWriter();
					try
					{
						if (type == 0x12)
							w.Write(preLoginReply);
						else if (type == 0x10)
							Login(message, w);
						else if (type == 0x01)
						{
							int headers = BitConverter.ToInt32(message, 0);
							bool ok = Execute(Encoding.Unicode.GetString(message, headers, message.Length - headers), new List<Param>(), w, 0xFD);
							w.Done(0xFD, (ushort) (ok ? 0 : 2), 0, 0);
						}
						else if (type == 0x03)
							Rpc(message, w);
						else if (type == 0x0E)
							Transaction(message, w);
						else
							w.Done(0xFD, 0x20, 0, 0);
					}
					catch (Exception e)
					{
						// A request this stand-in can not read gets an error rather than no reply.
						w = new TdsWriter();
						w.Error(50000, 16, e.Message);
						w.Done(0xFD, 2, 0, 0);
					}
					Send(w.ToArray());
				}
			}
			catch (Exception)
			{
				// The client went away or the server was disposed.
			}
			finally
			{
				client.Close();
				if (db != null)
					db.Dispose();
			}
		}

		#region Packets
		private byte[] ReadMessage(out byte type, out bool reset)
		{
			MemoryStream message = new MemoryStream();
			byte[] header = new byte[8];
			type = 0;
			reset = false;
			while (true)
			{
				if (!ReadFull(header))
					return null;
				type = header[0];
				reset |= (header[1] & 0x08) != 0;
				byte[] body = new byte[((header[2] << 8) | header[3]) - 8];
				if (!ReadFull(body))
					return null;
				message.Write(body, 0, body.Length);
				if ((header[1] & 0x01) != 0)
					return message.ToArray();
			}
		}

		private bool ReadFull(byte[] buffer)
		{
			for (int done = 0, n; done < buffer.Length; done += n)
				if ((n = stream.Read(buffer, done, buffer.Length - done)) == 0)
					return false;
			return true;
		}

		private void Send(byte[] payload)
		{
			int offset = 0;
			byte id = 1;
			do
			{
				int length = Math.Min(payload.Length - offset, 4096 - 8);
				byte[] packet = new byte[length + 8];
				packet[0] = 4;
				packet[1] = (byte) (offset + length == payload.Length ? 1 : 0);
				packet[2] = (byte) ((length + 8) >> 8);
				packet[3] = (byte) (length + 8);
				packet[6] = id++;
				Array.Copy(payload, offset, packet, 8, length);
				stream.Write(packet, 0, packet.Length);
				offset += length;
			} while (offset < payload.Length);
		}
		#endregion

		private void Login(byte[] message, TdsWriter w)
		{
			// Any login name and password is accepted without a check, unlike SQL Server, which
			// rejects unknown logins. Only the database name is read from the LOGIN7 record.
			int offset = BitConverter.ToUInt16(message, 68);
			int length = BitConverter.ToUInt16(message, 70);
			if (length > 0)
				database = Encoding.Unicode.GetString(message, offset, length * 2);
			try
			{
				db = new SqliteConnection("Data Source=" + sqliteFile);
				db.Open();
				w.Login(database);
			}
			catch (Exception e)
			{
				w.Error(18456, 14, "Login failed: " + e.Message);
				w.Done(0xFD, 2, 0, 0);
			}
		}

		// sp_executesql: the statement, the declarations, then the parameters.
		private void Rpc(byte[] message, TdsWriter w)
		{
			TdsReader r = new TdsReader(message, BitConverter.ToInt32(message, 0));
			if (r.UInt16() != 0xFFFF || r.UInt16() != 10)
			{
				w.Error(2812, 16, "The SQL Server stand-in only serves sp_executesql.");
				w.Done(0xFE, 2, 0, 0);
				return;
			}
			r.UInt16();

			List<Param> parameters = new List<Param>();
			while (!r.AtEnd)
			{
				Param p = new Param();
				p.Name = r.Unicode(r.Byte());
				p.Output = (r.Byte() & 0x01) != 0;
				p.Type = r.TypeInfo();
				p.Value = r.Value(p.Type);
				parameters.Add(p);
			}

			List<Param> args = parameters.GetRange(2, Math.Max(0, parameters.Count - 2));
			if (!Execute((string) parameters[0].Value, args, w, 0xFF))
			{
				w.Done(0xFE, 2, 0, 0);
				return;
			}
			w.Write((byte) 0x79);
			w.Write(0);
			for (int i = 0; i < args.Count; i++)
				if (args[i].Output)
					w.ReturnValue(i + 2, args[i].Name, args[i].Type, args[i].Value);
			w.Done(0xFE, 0, 0, 0);
		}

		#region Transactions
		private void Transaction(byte[] message, TdsWriter w)
		{
			TdsReader r = new TdsReader(message, BitConverter.ToInt32(message, 0));
			ushort request = r.UInt16();
			try
			{
				if (request == 5)
				{
					// RepeatableRead and Serializable take the write lock at once.
					byte isolation = r.Byte();
					Scalar(isolation == 3 || isolation == 4 ? "BEGIN IMMEDIATE" : "BEGIN");
					inTransaction = true;
					// Every transaction gets this same fixed descriptor, where SQL Server hands
					// out a new one for each transaction. The isolation level only chooses between
					// BEGIN and BEGIN IMMEDIATE.
					w.EnvChange(8, transactionDescriptor, new byte[0]);
				}
				else if (request == 7)
				{
					Scalar("COMMIT");
					inTransaction = false;
					w.EnvChange(9, new byte[0], transactionDescriptor);
				}
				else
				{
					EndTransaction("ROLLBACK");
					w.EnvChange(10, new byte[0], transactionDescriptor);
				}
				w.Done(0xFD, 0, 0, 0);
			}
			catch (SqliteException e)
			{
				w.Error((int) e.ErrorCode, 16, e.Message);
				w.Done(0xFD, 2, 0, 0);
			}
		}

		private void EndTransaction(string sql)
		{
			inTransaction = false;
			try
			{
				Scalar(sql);
			}
			catch (SqliteException)
			{
				// SQLite already rolled back on its own.
			}
		}
		#endregion

		#region Statements
		private object Scalar(string sql)
		{
			using (SqliteCommand cmd = db.CreateCommand())
			{
				cmd.CommandText = sql;
				return cmd.ExecuteScalar();
			}
		}

		/// <summary>
		/// SQL Server reports a computed column as not updatable; SQLite's generated columns are
		/// hidden 2 (virtual) or 3 (stored) in table_xinfo.
		/// </summary>
		private bool Generated(string table, string column)
		{
			using (SqliteCommand cmd = db.CreateCommand())
			{
				cmd.CommandText = "SELECT hidden FROM pragma_table_xinfo(@table) WHERE name = @column";
				cmd.Parameters.AddWithValue("@table", table);
				cmd.Parameters.AddWithValue("@column", column);
				return Convert.ToInt32(cmd.ExecuteScalar() ?? 0) >= 2;
			}
		}

		private static List<string> Split(string text)
		{
			List<string> statements = new List<string>();
			string current = "";
			foreach (string part in text.Split(';'))
			{
				current += part;
				if (sqlite3_complete(Encoding.UTF8.GetBytes(current + ";\0")) == 0)
				{
					current += ";";
					continue;
				}
				if (current.Trim().Length > 0)
					statements.Add(current.Trim());
				current = "";
			}
			if (current.Trim(' ', ';').Length > 0)
				statements.Add(current.Trim());
			return statements;
		}

		// Runs each statement of the text; on an SQLite error sends it as an ERROR token and stops.
		private bool Execute(string text, List<Param> args, TdsWriter w, byte doneToken)
		{
			bool browse = text.Contains("SET NO_BROWSETABLE ON");
			bool schemaOnly = text.Contains("SET FMTONLY ON");
			text = Regex.Replace(text, @"SET (FMTONLY|NO_BROWSETABLE) O(N|FF);", "");
			try
			{
				foreach (string statement in Split(text))
				{
					Match identity = Regex.Match(statement, @"^SELECT\s+(@\w+)\s*=\s*SCOPE_IDENTITY\(\)$", RegexOptions.IgnoreCase);
					if (identity.Success)
					{
						args.Find(a => string.Equals(a.Name, identity.Groups[1].Value, StringComparison.OrdinalIgnoreCase)).Value = Scalar("SELECT last_insert_rowid()");
						w.Done(doneToken, 0x11, 0xC1, 1);
					}
					else if (!Regex.IsMatch(statement, @"^SET\s", RegexOptions.IgnoreCase))
						Run(statement, args, w, doneToken, browse, schemaOnly);
				}
				return true;
			}
			catch (Exception e)
			{
				// SQLite errors carry SQLite result codes as their numbers, not SQL Server message
				// numbers.
				w.Error(e is SqliteException ? (int) ((SqliteException) e).ErrorCode : 50000, 16, e.Message);
				if (doneToken == 0xFF)
					w.Done(doneToken, 0x03, 0, 0);
				return false;
			}
		}

		private void Run(string sql, List<Param> args, TdsWriter w, byte doneToken, bool browse, bool schemaOnly)
		{
			using (SqliteCommand cmd = db.CreateCommand())
			{
				sql = Regex.Replace(sql, @"SCOPE_IDENTITY\(\)", "last_insert_rowid()", RegexOptions.IgnoreCase);
				if (Regex.IsMatch(sql, @"INFORMATION_SCHEMA\.TABLES", RegexOptions.IgnoreCase))
				{
					sql = Regex.Replace(sql, @"INFORMATION_SCHEMA\.TABLES", tablesView, RegexOptions.IgnoreCase);
					cmd.Parameters.Add(new SqliteParameter("@StandInCatalog", database));
				}
				cmd.CommandText = sql;
				foreach (Param p in args)
					if (Regex.IsMatch(sql, Regex.Escape(p.Name) + @"\b", RegexOptions.IgnoreCase))
						cmd.Parameters.Add(new SqliteParameter(p.Name, p.Value));

				CommandBehavior behavior = schemaOnly ? CommandBehavior.SchemaOnly | CommandBehavior.KeyInfo : browse ? CommandBehavior.KeyInfo : CommandBehavior.Default;
				using (SqliteDataReader reader = cmd.ExecuteReader(behavior))
				{
					if (reader.FieldCount == 0)
					{
						string verb = sql.TrimStart().Split(' ', '\n', '\t', '\r')[0].ToUpperInvariant();
						ushort command = (ushort) (verb == "INSERT" ? 0xC3 : verb == "DELETE" ? 0xC4 : verb == "UPDATE" ? 0xC5 : 0);
						w.Done(doneToken, (ushort) (command == 0 ? 0x01 : 0x11), command, command == 0 ? 0 : reader.RecordsAffected);
						return;
					}
					SendResults(reader, w, doneToken, browse, schemaOnly);
				}
			}
		}

		// COLMETADATA from SQLite's schema table (hidden key columns are left out), with browse-mode
		// key information when asked, then the rows unless only the schema was asked for.
		private void SendResults(SqliteDataReader reader, TdsWriter w, byte doneToken, bool browse, bool schemaOnly)
		{
			List<Column> columns = new List<Column>();
			List<int> ordinals = new List<int>();
			List<string> tables = new List<string>();
			foreach (DataRow row in reader.GetSchemaTable().Rows)
			{
				if (true.Equals(row["IsHidden"]))
					continue;
				Column c = new Column();
				Type type = row["DataType"] as Type;
				c.Name = (string) row["ColumnName"];
				if (Array.IndexOf(Column.FixedTypes, type) >= 0 || type == typeof(decimal) || type == typeof(Guid) || type == typeof(byte[]))
					c.DataType = type;
				c.Nullable = !false.Equals(row["AllowDBNull"]);
				c.Identity = true.Equals(row["IsAutoIncrement"]);
				c.Key = true.Equals(row["IsKey"]);
				c.Size = row["ColumnSize"] is int ? (int) row["ColumnSize"] : -1;
				if (type == typeof(decimal) && !row.IsNull("NumericPrecision") && Convert.ToInt32(row["NumericPrecision"]) <= 38)
				{
					c.Precision = Convert.ToByte(row["NumericPrecision"]);
					c.Scale = row.IsNull("NumericScale") ? (byte) 0 : Convert.ToByte(row["NumericScale"]);
				}
				string table = row["BaseTableName"] as string;
				if (!string.IsNullOrEmpty(table) && !true.Equals(row["IsExpression"]))
				{
					if (!tables.Contains(table))
						tables.Add(table);
					c.Table = tables.IndexOf(table) + 1;
					c.BaseName = row["BaseColumnName"] as string;
					c.Updatable = !c.Identity && !Generated(table, c.BaseName);
				}
				columns.Add(c);
				ordinals.Add(Convert.ToInt32(row["ColumnOrdinal"]));
			}

			w.ColMetadata(columns);
			if (browse)
				w.KeyInfo(columns, tables, database);
			long count = 0;
			while (!schemaOnly && reader.Read())
			{
				object[] values = new object[columns.Count];
				for (int i = 0; i < columns.Count; i++)
					values[i] = reader.GetValue(ordinals[i]);
				w.Row(columns, values);
				count++;
			}
			w.Done(doneToken, 0x11, 0xC1, count);
		}
		#endregion
	}
}
