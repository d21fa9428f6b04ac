using System;

namespace Lornerel.Dali
{
	/// <summary>
	/// The exception that is thrown when invalid metadata is found in a database table.
	/// </summary>
	[
	Serializable()
	]
	public class BadMetaDataException : DaliException
	{
		/// <summary>
		/// Initializes a new instance of the BadMetaDataException class.
		/// </summary>
		public BadMetaDataException() : base("There was an error reading metadata from the data source.") { }
		/// <summary>
		/// Initializes a new instance of the BadMetaDataException class.
		/// </summary>
		/// <param name="message">Message for exception.</param>
		public BadMetaDataException(string message) : base(message) { }
		/// <summary>
		/// Initializes a new instance of the BadMetaDataException class.
		/// </summary>
		/// <param name="message">Message for exception.</param>
		/// <param name="ex">Inner exception.</param>
		public BadMetaDataException(string message, Exception ex) : base(message, ex) { }
		/// <summary>
		/// Initializes a new instance of the BadMetaDataException class.
		/// </summary>
		/// <param name="ex">Inner exception.</param>
		public BadMetaDataException(Exception ex) : base("There was an error reading metadata from the data source.  " + ex.Message, ex) { }


		/// <summary>
		/// Initializes a new instance of the BadMetaDataException class.
		/// </summary>
		/// <param name="info">Serialization info.</param>
		/// <param name="context">Streaming context.</param>
		protected BadMetaDataException(
			System.Runtime.Serialization.SerializationInfo info,
			System.Runtime.Serialization.StreamingContext context)
			:
			base(info, context) { }

	}
}
