namespace Lornerel.Dali
{
	using System;


	/// <summary>
	/// Defines standard null values for each datatype.
	/// </summary>
	/// <remarks>
	/// You should not usually need to work with DaliNull as Dali takes care
	/// of it for you. Ensure that these values are not used as valid data in your
	/// datasource.
	/// </remarks>
    [Obsolete("This class has been deprecated. Use .NET Nullable values instead. DaliNull may not be supported in future versions.")]
	[CLSCompliantAttribute(false)]
	public sealed class DaliNull
	{
		/// <summary>
		/// The private constructor prevents instances; only the static members are used.
		/// </summary>
		private DaliNull ()
		{
		}

		/// <summary>
		/// Common datetime null.
		/// </summary>
		public static System.DateTime DateTime = DateTime.MaxValue;


		/// <summary>
		/// Common decimal null.
		/// </summary>
		public static decimal Decimal = decimal.MaxValue;


		/// <summary>
		/// Common double null.
		/// </summary>
		public static double Double = double.MaxValue;


		/// <summary>
		/// Common Int16 null.
		/// </summary>
		public static short Int16 = Int16.MaxValue;


		/// <summary>
		/// Common Int32 null.
		/// </summary>
		public static int Int32 = Int32.MaxValue;


		/// <summary>
		/// Common Int64 null.
		/// </summary>
		public static long Int64 = Int64.MaxValue;


		/// <summary>
		/// Common Guid null.
		/// </summary>
		public static System.Guid Guid = System.Guid.Empty;


		/// <summary>
		/// Common single null.
		/// </summary>
		public static float Single = Single.MaxValue;


		/// <summary>
		/// Common TimeSpan null.
		/// </summary>
		public static System.TimeSpan TimeSpan = System.TimeSpan.MaxValue;


		/// <summary>
		/// Common UInt16 null.
		/// </summary>
		public static ushort UInt16 = ushort.MaxValue;


		/// <summary>
		/// Common UInt32 null.
		/// </summary>
		public static uint UInt32 = UInt32.MaxValue;


		/// <summary>
		/// Common UInt64 null.
		/// </summary>
		public static ulong UInt64 = UInt64.MaxValue;


		/// <summary>
		/// Given a type, return the Dali-recognised null.
		/// </summary>
		/// <param name="type"></param>
		/// <returns></returns>
		public static object NullValueForType(Type type)
		{
			// Matching is by the short type name only. Any type called Int32, for example, is
			// handled the same way whatever its namespace. Nullable wrappers and unlisted types
			// return null.
			switch (type.Name)
			{
				case "DateTime":
					return DaliNull.DateTime;
				case "Decimal":
					return DaliNull.Decimal;
				case "Double":
					return DaliNull.Double;
				case "Int16":
					return DaliNull.Int16;
				case "Int32":
					return DaliNull.Int32;
				case "Int64":
					return DaliNull.Int64;
				case "Guid":
					return DaliNull.Guid;
				case "Single":
					return DaliNull.Single;
				case "TimeSpan":
					return DaliNull.TimeSpan;
				case "UInt16":
					return DaliNull.UInt16;
				case "UInt32":
					return DaliNull.UInt32;
				case "UInt64":
					return DaliNull.UInt64;
				default:
					return null;
			}
		}

		/// <summary>
		/// Determine if a number is a Dali null.
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static bool IsNull(object value)
		{
			// A reference null always counts as a Dali null, whatever the intended type.
			if (value == null)
				return true;
			
			// The switch uses the boxed runtime type, so an int boxed as object reaches the int
			// overload. Types not listed, such as string or bool, are never null by sentinel.
			switch (value.GetType().Name)
			{
				case "DateTime":
					return DaliNull.IsNull((DateTime) value);
				case "Decimal":
					return DaliNull.IsNull((decimal) value);
				case "Double":
					return DaliNull.IsNull((double) value);
				case "Int16":
					return DaliNull.IsNull((Int16) value);
				case "Int32":
					return DaliNull.IsNull((Int32) value);
				case "Int64":
					return DaliNull.IsNull((Int64) value);
				case "Guid":
					return DaliNull.IsNull((Guid) value);
				case "Single":
					return DaliNull.IsNull((Single) value);
				case "TimeSpan":
					return DaliNull.IsNull((TimeSpan) value);
				case "UInt16":
					return DaliNull.IsNull((UInt16) value);
				case "UInt32":
					return DaliNull.IsNull((UInt32) value);
				case "UInt64":
					return DaliNull.IsNull((UInt64) value);
				default:
					return false;
			}
		}


		/// <summary>
		/// Determine if a DateTime is null.
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static bool IsNull(System.DateTime value)
		{
			return (value == DaliNull.DateTime);
		}


		/// <summary>
		/// Determine if a decimal is null.
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static bool IsNull(decimal value)
		{
			return (value == DaliNull.Decimal);
		}


		/// <summary>
		/// Determine if a double is null.
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static bool IsNull(double value)
		{
			// This is exact equality with double.MaxValue. NaN and infinity are not treated as
			// null.
			return (value == DaliNull.Double);
		}


		/// <summary>
		/// Determine if Int16 is null.
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static bool IsNull(short value)
		{
			return (value == DaliNull.Int16);
		}


		/// <summary>
		/// Determine if Int32 is null.
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static bool IsNull(int value)
		{
			return (value == DaliNull.Int32);
		}


		/// <summary>
		/// Determine if Int64 is null.
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static bool IsNull(long value)
		{
			return (value == DaliNull.Int64);
		}


		/// <summary>
		/// Determine if Guid is null.
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static bool IsNull(System.Guid value)
		{
			return (value == DaliNull.Guid);
		}


		/// <summary>
		/// Determine if Single is null.
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static bool IsNull(float value)
		{
			// This is exact equality with Single.MaxValue. A float that was widened and then
			// narrowed must land exactly on it to count.
			return (value == DaliNull.Single);
		}


		/// <summary>
		/// Determine if TimeSpan is null.
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static bool IsNull(System.TimeSpan value)
		{
			return (value == DaliNull.TimeSpan);
		}


		/// <summary>
		/// Determine if UInt16 is null.
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static bool IsNull(ushort value)
		{
			return (value == DaliNull.UInt16);
		}


		/// <summary>
		/// Determine if UInt32 is null.
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static bool IsNull(uint value)
		{
			return (value == DaliNull.UInt32);
		}


		/// <summary>
		/// Determine if UInt64 is null.
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static bool IsNull(ulong value)
		{
			return (value == DaliNull.UInt64);
		}

	}
}
