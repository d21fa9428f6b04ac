// Part of the stand-in for SQL Server that keeps the data in SQLite: reading and writing the
// TDS 7.4 data types and tokens that SqlClient sends and expects.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace SqlServerStandIn
{
	/// <summary>
	/// A result column, or the type of a parameter.
	/// </summary>
	internal class Column
	{
		public string Name;
		public Type DataType = typeof(string);
		public bool Nullable = true;
		public bool Identity;
		public bool Updatable;
		public bool Key;
		public int Size;
		public byte Precision = 28;
		public byte Scale = 8;
		public int Table;
		public string BaseName;

		// Types with a fixed TDS code when the column can not be null (the client picks the row
		// decoder from the nullable flag) and a sized code when it can.
		internal static readonly Type[] FixedTypes = { typeof(byte), typeof(short), typeof(int), typeof(long), typeof(bool), typeof(float), typeof(double), typeof(DateTime) };
		internal static readonly byte[] FixedCodes = { 0x30, 0x34, 0x38, 0x7F, 0x32, 0x3B, 0x3E, 0x3D };
		internal static readonly byte[] SizedCodes = { 0x26, 0x26, 0x26, 0x26, 0x68, 0x6D, 0x6D, 0x6F };
		internal static readonly byte[] Sizes = { 1, 2, 4, 8, 1, 4, 8, 8 };

		internal bool IsPlp
		{
			get { return (DataType == typeof(string) && (Size <= 0 || Size > 4000)) || (DataType == typeof(byte[]) && (Size <= 0 || Size > 8000)); }
		}
	}

	/// <summary>
	/// Reads a client message.
	/// </summary>
	internal class TdsReader
	{
		private byte[] data;
		public int Pos;

		public TdsReader(byte[] data, int pos)
		{
			this.data = data;
			this.Pos = pos;
		}

		public bool AtEnd
		{
			get { return Pos >= data.Length; }
		}

		public byte Byte()
		{
			return data[Pos++];
		}

		public ushort UInt16()
		{
			Pos += 2;
			return BitConverter.ToUInt16(data, Pos - 2);
		}

		public int Int32()
		{
			Pos += 4;
			return BitConverter.ToInt32(data, Pos - 4);
		}

		public byte[] Bytes(int count)
		{
			byte[] bytes = new byte[count];
			Array.Copy(data, Pos, bytes, 0, count);
			Pos += count;
			return bytes;
		}

		public string Unicode(int chars)
		{
			return Encoding.Unicode.GetString(Bytes(chars * 2));
		}

		public Column TypeInfo()
		{
			Column c = new Column();
			byte code = Byte();
			switch (code)
			{
				case 0xE7:
					c.Size = UInt16();
					c.Size = c.Size == 0xFFFF ? -1 : c.Size / 2;
					Bytes(5);
					break;
				case 0xA5:
					c.Size = UInt16();
					c.Size = c.Size == 0xFFFF ? -1 : c.Size;
					c.DataType = typeof(byte[]);
					break;
				case 0x6A:
				case 0x6C:
					Byte();
					c.DataType = typeof(decimal);
					c.Precision = Byte();
					c.Scale = Byte();
					break;
				case 0x24:
					Byte();
					c.DataType = typeof(Guid);
					break;
				// Parameter types not handled here, such as money or datetime2, raise
				// NotSupportedException, where SQL Server accepts them.
				default:
					int size = Byte();
					for (int i = 0; i < Column.SizedCodes.Length; i++)
						if (Column.SizedCodes[i] == code && Column.Sizes[i] == size)
							c.DataType = Column.FixedTypes[i];
					if (c.DataType == typeof(string))
						throw new NotSupportedException("TDS type 0x" + code.ToString("X2"));
					break;
			}
			return c;
		}

		public object Value(Column c)
		{
			if (c.DataType == typeof(string) || c.DataType == typeof(byte[]))
			{
				byte[] bytes;
				if (c.IsPlp)
				{
					if (BitConverter.ToUInt64(data, Pos) == ulong.MaxValue)
					{
						Pos += 8;
						return DBNull.Value;
					}
					Pos += 8;
					MemoryStream stream = new MemoryStream();
					for (int chunk = Int32(); chunk > 0; chunk = Int32())
						stream.Write(Bytes(chunk), 0, chunk);
					bytes = stream.ToArray();
				}
				else
				{
					int length = UInt16();
					if (length == 0xFFFF)
						return DBNull.Value;
					bytes = Bytes(length);
				}
				return c.DataType == typeof(string) ? (object) Encoding.Unicode.GetString(bytes) : bytes;
			}

			int size = Byte();
			if (size == 0)
				return DBNull.Value;
			if (c.DataType == typeof(decimal))
			{
				bool positive = Byte() == 1;
				byte[] magnitude = new byte[16];
				Array.Copy(Bytes(size - 1), magnitude, size - 1);
				return new decimal(BitConverter.ToInt32(magnitude, 0), BitConverter.ToInt32(magnitude, 4), BitConverter.ToInt32(magnitude, 8), !positive, c.Scale);
			}
			if (c.DataType == typeof(Guid))
				return new Guid(Bytes(16));
			if (c.DataType == typeof(DateTime))
			{
				int days = Int32();
				long ticks300 = (uint) Int32();
				return new DateTime(1900, 1, 1).AddDays(days).AddMilliseconds((long) (ticks300 / 0.3 + 0.5));
			}
			byte[] value = Bytes(size);
			if (c.DataType == typeof(bool))
				return value[0] != 0;
			if (c.DataType == typeof(byte))
				return value[0];
			if (c.DataType == typeof(short))
				return BitConverter.ToInt16(value, 0);
			if (c.DataType == typeof(int))
				return BitConverter.ToInt32(value, 0);
			if (c.DataType == typeof(long))
				return BitConverter.ToInt64(value, 0);
			if (c.DataType == typeof(float))
				return BitConverter.ToSingle(value, 0);
			return BitConverter.ToDouble(value, 0);
		}
	}

	/// <summary>
	/// Builds a reply message out of tokens.
	/// </summary>
	internal class TdsWriter : BinaryWriter
	{
		// SQL_Latin1_General_CP1_CI_AS
		private static readonly byte[] collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

		public TdsWriter() : base(new MemoryStream(), Encoding.Unicode)
		{
		}

		public byte[] ToArray()
		{
			return ((MemoryStream) BaseStream).ToArray();
		}

		public void BVarChar(string s)
		{
			Write((byte) s.Length);
			Write(Encoding.Unicode.GetBytes(s));
		}

		public void UsVarChar(string s)
		{
			Write((ushort) s.Length);
			Write(Encoding.Unicode.GetBytes(s));
		}

		// Writes a token with a u16 length: the body is written by the action.
		private void Token(byte token, Action<TdsWriter> body)
		{
			TdsWriter inner = new TdsWriter();
			body(inner);
			byte[] bytes = inner.ToArray();
			Write(token);
			Write((ushort) bytes.Length);
			Write(bytes);
		}

		public void EnvChange(byte type, byte[] newValue, byte[] oldValue)
		{
			Token(0xE3, w => { w.Write(type); w.Write((byte) newValue.Length); w.Write(newValue); w.Write((byte) oldValue.Length); w.Write(oldValue); });
		}

		public void EnvChange(byte type, string newValue, string oldValue)
		{
			Token(0xE3, w => { w.Write(type); w.BVarChar(newValue); w.BVarChar(oldValue); });
		}

		public void Login(string database)
		{
			EnvChange(1, database, "master");
			EnvChange(7, collation, new byte[0]);
			// The packet size is always reported as 4096, whatever the client asked for at login,
			// whereas SQL Server grants the requested size within its limits.
			EnvChange(4, "4096", "4096");
			// The server name and version in LOGINACK are fixed values, not those of a real SQL
			// Server.
			Token(0xAD, w => { w.Write((byte) 1); w.Write(new byte[] { 0x74, 0, 0, 4 }); w.BVarChar("SqlServerStandIn"); w.Write(new byte[] { 0x0B, 0, 0x08, 0x34 }); });
			Done(0xFD, 0, 0, 0);
		}

		public void Done(byte token, ushort status, ushort command, long count)
		{
			Write(token);
			Write(status);
			Write(command);
			Write(count);
		}

		public void Error(int number, byte severity, string message)
		{
			Token(0xAA, w => { w.Write(number); w.Write((byte) 1); w.Write(severity); w.UsVarChar(message); w.BVarChar("SqlServerStandIn"); w.BVarChar(""); w.Write(0); });
		}

		public void TypeInfo(Column c)
		{
			if (c.DataType == typeof(string))
			{
				Write((byte) 0xE7);
				Write((ushort) (c.IsPlp ? 0xFFFF : c.Size * 2));
				Write(collation);
			}
			else if (c.DataType == typeof(byte[]))
			{
				Write((byte) 0xA5);
				Write((ushort) (c.IsPlp ? 0xFFFF : c.Size));
			}
			else if (c.DataType == typeof(decimal))
				Write(new byte[] { 0x6C, 17, c.Precision, c.Scale });
			else if (c.DataType == typeof(Guid))
				Write(new byte[] { 0x24, 16 });
			else
			{
				int i = Array.IndexOf(Column.FixedTypes, c.DataType);
				if (c.Nullable)
					Write(new byte[] { Column.SizedCodes[i], Column.Sizes[i] });
				else
					Write(Column.FixedCodes[i]);
			}
		}

		public void Value(Column c, object value)
		{
			bool isNull = value == null || value is DBNull;
			if (c.DataType == typeof(string) || c.DataType == typeof(byte[]))
			{
				byte[] bytes = isNull ? null : c.DataType == typeof(string) ? Encoding.Unicode.GetBytes(Convert.ToString(value, CultureInfo.InvariantCulture)) : (byte[]) value;
				if (!c.IsPlp)
				{
					Write((ushort) (bytes == null ? 0xFFFF : bytes.Length));
					if (bytes != null)
						Write(bytes);
				}
				else if (bytes == null)
					Write(ulong.MaxValue);
				else
				{
					Write((ulong) bytes.Length);
					if (bytes.Length > 0)
					{
						Write(bytes.Length);
						Write(bytes);
					}
					Write(0);
				}
				return;
			}
			if (isNull)
			{
				Write((byte) 0);
				return;
			}
			if (c.DataType == typeof(decimal))
			{
				decimal d = Math.Round(Convert.ToDecimal(value), c.Scale);
				int[] bits = decimal.GetBits(decimal.Truncate(Math.Abs(d) * (decimal) Math.Pow(10, c.Scale)));
				Write((byte) 17);
				Write((byte) (d < 0 ? 0 : 1));
				Write(bits[0]);
				Write(bits[1]);
				Write(bits[2]);
				Write(0);
				return;
			}
			if (c.DataType == typeof(Guid))
			{
				Write((byte) 16);
				Write(((Guid) value).ToByteArray());
				return;
			}
			int i = Array.IndexOf(Column.FixedTypes, c.DataType);
			if (c.Nullable)
				Write(Column.Sizes[i]);
			value = Convert.ChangeType(value, c.DataType, CultureInfo.InvariantCulture);
			if (value is DateTime)
			{
				DateTime t = (DateTime) value;
				Write((int) (t.Date - new DateTime(1900, 1, 1)).TotalDays);
				Write((int) ((t.TimeOfDay.Ticks * 3 + 50000) / 100000));
			}
			else if (value is bool)
				Write((bool) value ? (byte) 1 : (byte) 0);
			else if (value is byte)
				Write((byte) value);
			else if (value is short)
				Write((short) value);
			else if (value is int)
				Write((int) value);
			else if (value is long)
				Write((long) value);
			else if (value is float)
				Write((float) value);
			else
				Write((double) value);
		}

		public void ColMetadata(List<Column> columns)
		{
			Write((byte) 0x81);
			Write((ushort) columns.Count);
			foreach (Column c in columns)
			{
				Write(0);
				Write((ushort) ((c.Nullable ? 0x01 : 0) | (c.Updatable ? 0x08 : 0) | (c.Identity ? 0x10 : 0)));
				TypeInfo(c);
				BVarChar(c.Name);
			}
		}

		// Browse-mode key information: the base tables, then per column its table, key and name.
		public void KeyInfo(List<Column> columns, List<string> tables, string database)
		{
			Token(0xA4, w => { foreach (string table in tables) { w.Write((byte) 3); w.UsVarChar(database); w.UsVarChar("dbo"); w.UsVarChar(table); } });
			Token(0xA5, w =>
			{
				for (int i = 0; i < columns.Count; i++)
				{
					Column c = columns[i];
					bool renamed = c.Table > 0 && c.BaseName != c.Name;
					w.Write((byte) (i + 1));
					w.Write((byte) c.Table);
					w.Write((byte) ((c.Table == 0 ? 0x04 : 0) | (c.Key ? 0x08 : 0) | (renamed ? 0x20 : 0)));
					if (renamed)
						w.BVarChar(c.BaseName);
				}
			});
		}

		public void Row(List<Column> columns, object[] values)
		{
			Write((byte) 0xD1);
			for (int i = 0; i < columns.Count; i++)
				Value(columns[i], values[i]);
		}

		public void ReturnValue(int ordinal, string name, Column c, object value)
		{
			Write((byte) 0xAC);
			Write((ushort) ordinal);
			BVarChar(name);
			Write((byte) 1);
			Write(0);
			Write((ushort) 0x09);
			TypeInfo(c);
			Value(c, value);
		}
	}
}
