using System;

namespace Lornerel.Dali
{
	/// <summary>
	/// The exception that is thrown when a LoadObject operation fails.
	/// </summary>
	[
	Serializable()
	]
	public class ObjectLoadException : DaliException
	{
		/// <summary>
		/// Initializes a new instance of the ObjectLoadException class.
		/// </summary>
		public ObjectLoadException() : base("The load operation failed.") { }
		/// <summary>
		/// Initializes a new instance of the ObjectLoadException class.
		/// </summary>
		/// <param name="message">Message for exception.</param>
		public ObjectLoadException(string message) : base(message) { }
		/// <summary>
		/// Initializes a new instance of the ObjectLoadException class.
		/// </summary>
		/// <param name="message">Message for exception.</param>
		/// <param name="ex">Inner exception.</param>
		public ObjectLoadException(string message, Exception ex) : base(message, ex) { }
		/// <summary>
		/// Initializes a new instance of the ObjectLoadException class.
		/// </summary>
		/// <param name="ex">Inner exception.</param>
		public ObjectLoadException(Exception ex) : base(ex.Message, ex) { }

		/// <summary>
		/// Initializes a new instance of the ObjectLoadException class.
		/// </summary>
		/// <param name="info">Serialization info.</param>
		/// <param name="context">Streaming context.</param>
		protected ObjectLoadException(
			System.Runtime.Serialization.SerializationInfo info,
			System.Runtime.Serialization.StreamingContext context)
			:
			base(info, context) { }

	}
}
