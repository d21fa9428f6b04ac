using System;

namespace Lornerel.Dali
{
	/// <summary>
	/// The exception that is thrown when LoadObject is called for
	/// an object  already present in cache.
	/// </summary>
	[
	Serializable()
	]
	public class ObjectNotLoadableException : DaliException
	{
		/// <summary>
		/// Initializes a new instance of the ObjectNotLoadableException class.
		/// </summary>
		public ObjectNotLoadableException() : base("Attempt to load a DaliObject that already exists in cache. Use DataManager.Load(ref object) instead.") { }
		/// <summary>
		/// Initializes a new instance of the ObjectNotLoadableException class.
		/// </summary>
		/// <param name="message">Message for exception.</param>
		public ObjectNotLoadableException(string message) : base(message) { }

		/// <summary>
		/// Initializes a new instance of the ObjectNotLoadableException class.
		/// </summary>
		/// <param name="info">Serialization info.</param>
		/// <param name="context">Streaming context.</param>
		protected ObjectNotLoadableException(
			System.Runtime.Serialization.SerializationInfo info,
			System.Runtime.Serialization.StreamingContext context)
			:
			base(info, context) { }

	}
}
