using System;

namespace Lornerel.Dali
{
	/// <summary>
	/// The exception is thrown when the ColumnName is not specified
	/// with an attribute and ExplicitColumnNames is true.
	/// </summary>
	[
	Serializable()
	]
	public class NoColumnNameException : DaliException
	{
		/// <summary>
		/// Null unless set by one of the two constructors that take a type; the parameterless,
		/// message-only and serialization constructors leave it and member_ unset.
		/// </summary>
		private System.Type type_;
		private System.Reflection.MemberInfo member_;
		/// <summary>
		/// Gets the type of the business object that caused the exception to be thrown.
		/// </summary>
		public System.Type Type
		{
			get { return type_; }
		}
		/// <summary>
		/// Gets the field that caused the exception to be thrown.
		/// </summary>
		public System.Reflection.MemberInfo Member
		{
			get { return member_; }
		}
		/// <summary>
		/// Initializes a new instance of the NoColumnNameException class.
		/// </summary>
		public NoColumnNameException() : base("No ColumnName was provided with the DaliMemberAttribute. The ColumnName must be provided when the ExplicitColumnNames option is used.") { }
		/// <summary>
		/// Initializes a new instance of the NoColumnNameException class.
		/// </summary>
		/// <param name="type">Type of the business object that caused the exception to be thrown.</param>
		/// <param name="member">Field that caused the exception to be thrown.</param>
		public NoColumnNameException(System.Type type, System.Reflection.MemberInfo member) : base(string.Format("No ColumnName was provided with the DaliMemberAttribute on field {0} of class {1}. The ColumnName must be provided when the ExplicitColumnNames option is used.", member.Name, type.FullName))
		{
			// The message was already built from member.Name and type.FullName, so a null type or
			// member throws NullReferenceException before this point.
			this.type_ = type;
			this.member_ = member;
		}
		/// <summary>
		/// Initializes a new instance of the NoColumnNameException class.
		/// </summary>
		/// <param name="type">Type of the business object that caused the exception to be thrown.</param>
		/// <param name="member">Field that caused the exception to be thrown.</param>
		/// <param name="message">Message for exception.</param>
		public NoColumnNameException(System.Type type, System.Reflection.MemberInfo member, string message) : base(message)
		{
			// Unlike the formatting constructor, this one dereferences neither argument, so a null
			// type or member is stored as given.
			this.type_ = type;
			this.member_ = member;
		}


		/// <summary>
		/// Initializes a new instance of the NoColumnNameException class.
		/// </summary>
		/// <param name="info">Serialization info.</param>
		/// <param name="context">Streaming context.</param>
		protected NoColumnNameException(
			System.Runtime.Serialization.SerializationInfo info,
			System.Runtime.Serialization.StreamingContext context)
			:
			base(info, context) { }

	}
}
