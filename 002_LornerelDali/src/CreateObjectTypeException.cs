using System;

namespace Lornerel.Dali
{
	/// <summary>
	/// Create object exception is thrown if an object is passed that does not
	/// implement IDaliObject.
	/// </summary>
	[
	Serializable()
	]
	public class CreateObjectTypeException : DaliException
	{
		/// <summary>
		/// Null unless set by a constructor taking a type; the parameterless, message-only and
		/// serialization constructors leave it unset.
		/// </summary>
		private System.Type type_;
		/// <summary>
		/// Gets the type that was passed.
		/// </summary>
		public System.Type Type
		{
			get { return type_; }
		}
		/// <summary>
		/// Initializes a new instance of the CreateObjectTypeException class.
		/// </summary>
		public CreateObjectTypeException() : base("Attempt to create an object that does not implement IDaliObject.") { }
		/// <summary>
		/// Initializes a new instance of the CreateObjectTypeException class.
		/// </summary>
		/// <param name="message">Message for exception.</param>
		public CreateObjectTypeException(string message) : base(message) { }
		/// <summary>
		/// Initializes a new instance of the CreateObjectTypeException class.
		/// </summary>
		/// <param name="type">The type of the offending object.</param>
		public CreateObjectTypeException(System.Type type) : base(string.Format("The type '{0}' does not implement IDaliObject.", type.FullName))
		{
			// type.FullName is read while building the message, so a null type throws
			// NullReferenceException before this assignment.
			this.type_ = type;
		}
		/// <summary>
		/// Initializes a new instance of the CreateObjectTypeException class.
		/// </summary>
		/// <param name="type">The type of the offending object.</param>
		/// <param name="message">Message for exception.</param>
		public CreateObjectTypeException(System.Type type, string message) : base(message)
		{
			// This overload never dereferences type, so null is accepted and stored.
			this.type_ = type;
		}


		/// <summary>
		/// Initializes a new instance of the CreateObjectTypeException class.
		/// </summary>
		/// <param name="info">Serialization info.</param>
		/// <param name="context">Streaming context.</param>
		protected CreateObjectTypeException(
			System.Runtime.Serialization.SerializationInfo info,
			System.Runtime.Serialization.StreamingContext context)
			:
			base(info, context) { }
	}
}
