using System;
using System.Runtime.Serialization;

namespace Lornerel.Dali
{
	/// <summary>
	/// The base class for all exceptions thrown by Dali.
	/// </summary>
	[Serializable()]
	public class DaliException : ApplicationException
	{
		/// <summary>
		/// Initializes a new instance of the DaliException class.
		/// </summary>
		public DaliException() {}

		/// <summary>
		/// Initializes a new instance of the DaliException class
		/// with the specified message.
		/// </summary>
		/// <param name="message">The message of the exception.</param>
		public DaliException(string message) : base(message) {}

		/// <summary>
		/// Initializes a new instance of the DaliException class
		/// with the specified message and inner exception.
		/// </summary>
		/// <param name="message">The message of the exception.</param>
		/// <param name="ex">The inner exception.</param>
		public DaliException(
			string message,
			Exception ex) : base(message, ex) {}
 
		/// <summary>
		/// Initializes a new instance of the DaliException class
		/// with the serialized data.
		/// </summary>
		/// <param name="info">The serialized data of the exception.</param>
		/// <param name="context">The SerializationContext of the
		/// exception.</param>
		protected DaliException(
			SerializationInfo info,
			StreamingContext context) : base(info, context) {}
	}

	/// <summary>
	/// Exception thrown when an object is attmpeting to be deleted
	/// which has references to it from other objects.
	/// </summary>
	[Serializable()]
	public class ObjectDeleteException : DaliException
	{
		/// <summary>
		/// Initializes a new instance of the ObjectDeleteException class.
		/// </summary>
		public ObjectDeleteException() : base("The delete operation failed.") {}

		/// <summary>
		/// Initializes a new instance of the ObjectDeleteException class
		/// with the specified message.
		/// </summary>
		/// <param name="message">The message of the exception.</param>
		public ObjectDeleteException(string message) : base(message) {}

		/// <summary>
		/// Initializes a new instance of the ObjectDeleteException class
		/// with the specified message and inner exception.
		/// </summary>
		/// <param name="message">The message of the exception.</param>
		/// <param name="ex">The inner exception.</param>
		public ObjectDeleteException(
			string message,
			Exception ex) : base(message, ex) {}

		/// <summary>
		/// Initializes a new instance of the ObjectDeleteException class
		/// with the specified inner exception.
		/// </summary>
		/// <param name="ex">The inner exception.</param>
		public ObjectDeleteException(Exception ex) : base(ex.Message, ex) {}

		/// <summary>
		/// Initializes a new instance of the ObjectDeleteException class
		/// with the serialized data.
		/// </summary>
		/// <param name="info">The serialized data of the exception.</param>
		/// <param name="context">The SerializationContext of the
		/// exception.</param>
		protected ObjectDeleteException(
			SerializationInfo info,
			StreamingContext context) : base(info, context) {}
	}

	/// <summary>
	/// Exception thrown when a type that is a DaliObject
	/// is encountered which has no DaliClassAttribute.
	/// </summary>
	[Serializable()]
	public class NoDaliClassAttributeException : DaliException
	{
		/// <summary>
		/// Only the constructors that take a Type assign this field; the parameterless and
		/// serialization constructors leave it null. The single-argument constructor reads
		/// type.FullName to build its message, so a null type fails there, while the two-argument
		/// constructor stores null as given.
		/// </summary>
		private Type type_;
		/// <summary>
		/// The Type of the DaliObject without the DaliClassAttribute.
		/// </summary>
		public Type Type
		{
			// Callers should check for null before using the returned Type.
			get {return type_;}
		}

		/// <summary>
		/// Initializes a new instance of the NoDaliClassAttributeException
		/// class.
		/// </summary>
		public NoDaliClassAttributeException() :
			base("There is no DaliClassAttribute associated with this class.")
		{}

		/// <summary>
		/// Initializes a new instance of the NoDaliClassAttributeException
		/// class with the specified type.
		/// </summary>
		/// <param name="type">The Type of the DaliObject without the
		/// DaliClassAttribute.</param>
		public NoDaliClassAttributeException(Type type) :
			base(string.Format("There is no DaliClassAttribute associated with class {0}.", type.FullName))
		{type_ = type;}

		/// <summary>
		/// Initializes a new instance of the NoDaliClassAttributeException
		/// class with the specified type and message.
		/// </summary>
		/// <param name="type">The Type of the DaliObject without the
		/// DaliClassAttribute.</param>
		/// <param name="message">The message of the exception.</param>
		public NoDaliClassAttributeException(
			Type type,
			string message) : base(message)
		{type_ = type;}

		/// <summary>
		/// Initializes a new instance of the NoDaliClassAttributeException
		/// class with the serialized data.
		/// </summary>
		/// <param name="info">The serialized data of the exception.</param>
		/// <param name="context">The SerializationContext of the
		/// exception.</param>
		protected NoDaliClassAttributeException(
			SerializationInfo info,
			StreamingContext context) : base(info, context) {}
	}
}
