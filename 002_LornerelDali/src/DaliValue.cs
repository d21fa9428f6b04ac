using System;

namespace Lornerel.Dali
{
	/// <summary>
	/// Depracated because Nullable&lt;typeArg&gt; was added to .NET 2.0.
	/// Use * ? instead.
	/// </summary>
	[Obsolete( "This class has been deprecated. Use .NET Nullable values instead. DaliValue may not be supported in future versions.", false )]
	public class DaliValue
	{
		private bool isNull_ = false;
		private object value_ = null;

		/// <summary>
		/// indicates if this DaliValue has been set to null.
		/// </summary>
		public bool IsNull
		{
			get
			{
				return isNull_;
			}
		}

		/// <summary>
		/// Returns or sets the underlying(boxed) value.
		/// </summary>
		public object Value
		{
			get
			{
				return value_;
			}
			set
			{
				// Assigning null is treated the same as calling SetNull.
				if ( value == null )
				{
					isNull_ = true;
					value_ = null;
					return;
				}
				// Only value types are accepted; a reference type such as a string is rejected
				// even though it can hold null itself.
				if ( value.GetType( ).IsValueType )
				{
					isNull_ = false;
					value_ = value;
					return;
				}
				throw new ArgumentException( "The value must be either null or a ValueType. It is a " + value.GetType( ).Name );
			}
		}

		/// <summary>
		/// Sets the DaliValue to be null, which is equivalent to 
		/// assigning the value null.
		/// </summary>
		public void SetNull( )
		{
			isNull_ = true;
			value_ = null;
		}

		/// <summary>
		/// Creates a new DaliValue with a null value.
		/// </summary>
		public DaliValue( )
			: this( null )
		{
		}

		/// <summary>
		/// Creates a new DaliValue with a value. If the value is null
		/// then the isNull flag is set automatically.
		/// </summary>
		public DaliValue( object val )
		{
			// Checked here as well as in the Value setter, so an invalid argument fails before any
			// state is assigned.
			if ( val != null && !val.GetType( ).IsValueType )
			{
				throw new ArgumentException( "The value must be either null or a ValueType. It is a " + val.GetType( ).Name );
			}
			Value = val;
		}
		
		public override string ToString( )
		{
			if ( !IsNull )
			{
				return Value.ToString( );
			}
			// A null value gives a null string, not an empty one.
			return null;
		}
	}
}
