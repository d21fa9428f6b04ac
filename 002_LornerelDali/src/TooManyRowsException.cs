using System;

namespace Lornerel.Dali
{
	/// <summary>
	/// The exception that is thrown when a single table-level command updates more than one row.
	/// </summary>
	[
	Serializable()
	]
	public class TooManyRowsException : DaliException
	{
		/// <summary>
		/// Initializes a new instance of the TooManyRowsException class.
		/// </summary>
		public TooManyRowsException() : base("More than one row was affected by the operation.") { }
		/// <summary>
		/// Initializes a new instance of the TooManyRowsException class.
		/// </summary>
		/// <param name="message">Message for exception.</param>
		public TooManyRowsException(string message) : base(message) { }

		/// <summary>
		/// Initializes a new instance of the TooManyRowsException class.
		/// </summary>
		/// <param name="info">Serialization info.</param>
		/// <param name="context">Streaming context.</param>
		protected TooManyRowsException(
			System.Runtime.Serialization.SerializationInfo info,
			System.Runtime.Serialization.StreamingContext context)
			:
			base(info, context) { }

	}
}
