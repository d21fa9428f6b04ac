using System;

namespace Lornerel.Dali
{
	/// <summary>
	/// The exception that is thrown when the DataManager property is not set.
	/// </summary>
	[
	Serializable()
	]
	public class NoDataManagerException : DaliException
	{
		/// <summary>
		/// Initializes a new instance of the NoDataManagerException class.
		/// </summary>
		public NoDataManagerException() : base("There is no DataManager associated with this object and no default DataManager specified.") { }
		/// <summary>
		/// Initializes a new instance of the NoDataManagerException class.
		/// </summary>
		/// <param name="message">Message for exception.</param>
		public NoDataManagerException(string message) : base(message) { }

		/// <summary>
		/// Initializes a new instance of the NoDataManagerException class.
		/// </summary>
		/// <param name="info">Serialization info.</param>
		/// <param name="context">Streaming context.</param>
		protected NoDataManagerException(
			System.Runtime.Serialization.SerializationInfo info,
			System.Runtime.Serialization.StreamingContext context)
			:
			base(info, context) { }

	}
}
