using System;

namespace Lornerel.Dali
{
	/// <summary>
	/// Represents an optimistic concurrency error in the database.
	/// </summary>
	[
	Serializable()
	]
	public class DaliConcurrencyException : DaliException
	{
		/// <summary>
		/// Initializes a new instance of the DaliConcurrencyException class.
		/// </summary>
		public DaliConcurrencyException() : base("No rows were affected by the operation. The data may have been changed by another user.") { }
		/// <summary>
		/// Initializes a new instance of the DaliConcurrencyException class.
		/// </summary>
		/// <param name="message">Message for exception.</param>
		public DaliConcurrencyException(string message) : base(message) { }

		/// <summary>
		/// Initializes a new instance of the DaliConcurrencyException class.
		/// </summary>
		/// <param name="info">Serialization info.</param>
		/// <param name="context">Streaming context.</param>
		protected DaliConcurrencyException(
			System.Runtime.Serialization.SerializationInfo info,
			System.Runtime.Serialization.StreamingContext context)
			:
			base(info, context) { }

	}
}
