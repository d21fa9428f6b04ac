using System;

namespace Lornerel.Dali
{
	/// <summary>
	/// The exception that is thrown when the Connection or ConnectionString
	/// property is not set.
	/// </summary>
	[
	Serializable()
	]
	public class NoConnectionException : DaliException
	{
		/// <summary>
		/// Initializes a new instance of the NoConnectionException class.
		/// </summary>
		public NoConnectionException() : base("No connection or connection string was provided.") { }
		/// <summary>
		/// Initializes a new instance of the NoConnectionException class.
		/// </summary>
		/// <param name="message">Message for exception.</param>
		public NoConnectionException(string message) : base(message) { }


		/// <summary>
		/// Initializes a new instance of the NoConnectionException class.
		/// </summary>
		/// <param name="info">Serialization info.</param>
		/// <param name="context">Streaming context.</param>
		protected NoConnectionException(
			System.Runtime.Serialization.SerializationInfo info,
			System.Runtime.Serialization.StreamingContext context)
			:
			base(info, context) { }
	}
}
