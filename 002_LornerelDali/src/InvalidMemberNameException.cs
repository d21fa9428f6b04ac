using System;

namespace Lornerel.Dali
{
	/// <summary>
	/// The exception that is thrown when an operation on the DataManager fails
	/// because you specified an invalid member name.
	/// </summary>
	[
	Serializable()
	]
	public class InvalidMemberNameException : DaliException
	{
		/// <summary>
		/// Null unless the two-argument constructor was used; the single-string constructor treats
		/// its argument as the message, not the member name.
		/// </summary>
		private string memberName_;
		/// <summary>
		/// Gets the member name that caused the exception to be thrown.
		/// </summary>
		public string MemberName
		{
			get { return memberName_; }
		}

		/// <summary>
		/// Initializes a new instance of the InvalidMemberNameException class.
		/// </summary>
		public InvalidMemberNameException() : base("The specified field name does not exist.") { }
		/// <summary>
		/// Initializes a new instance of the InvalidMemberNameException class.
		/// </summary>
		/// <param name="message">Message for exception.</param>
		public InvalidMemberNameException(string message) : base(message) { }
		/// <summary>
		/// Initializes a new instance of the InvalidMemberNameException class.
		/// </summary>
		/// <param name="memberName">The invalid field name.</param>
		/// <param name="message">Message for exception.</param>
		public InvalidMemberNameException(string message, string memberName) : base(message)
		{
			// Both parameters are strings and message comes first, so passing them in the wrong
			// order still compiles and swaps the text.
			this.memberName_ = memberName;	
		}


		/// <summary>
		/// Initializes a new instance of the InvalidMemberNameException class.
		/// </summary>
		/// <param name="info">Serialization info.</param>
		/// <param name="context">Streaming context.</param>
		protected InvalidMemberNameException(
			System.Runtime.Serialization.SerializationInfo info,
			System.Runtime.Serialization.StreamingContext context)
			:
			base(info, context) { }

	}
}
