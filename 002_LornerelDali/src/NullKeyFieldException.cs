using System;
using System.Runtime.Serialization;

namespace Lornerel.Dali
{
	/// <summary>
	/// Thrown when a key field has a null value.
	/// </summary>
	[Serializable]
	public class NullKeyFieldException : DaliException
	{
		/// <summary>
		/// Keeps this placeholder when the parameterless or serialization constructor is used.
		/// </summary>
		private string fieldName_ = "(unknown)";

		/// <summary>
		/// The name of the key field that has a null value.
		/// </summary>
		public string FieldName
		{
			get
			{
				return fieldName_;
			}
		}

		/// <summary>
		/// Creates a new, uninitialized, NullKeyFieldException.
		/// </summary>
		public NullKeyFieldException( )
			: base( "Key field cannot be null." )
		{
		}

		/// <summary>
		/// Creates a NullKeyFieldException with the specified field name.
		/// </summary>
		public NullKeyFieldException( string fieldName )
			: base( string.Format( "Key field {0} cannot be null.", fieldName ) )
		{
			// The field name is kept separately so handlers can read it without parsing the
			// message.
			fieldName_ = fieldName;
		}

		/// <summary>
		/// Creates a new NullKeyFieldException with the specified message and an option fieldName string.
		/// If the fieldName string is provided, then the "{0}" string in the message will be replaced with
		/// the given string.
		/// </summary>
		public NullKeyFieldException( string fieldName, string message )
			: base( string.Format( message, fieldName ) )
		{
			fieldName_ = fieldName;
		}

		/// <summary>
		/// Normal Serialization Constructor.
		/// </summary>
		protected NullKeyFieldException( SerializationInfo info, StreamingContext context )
			: base( info, context )
		{
		}
	}
}
