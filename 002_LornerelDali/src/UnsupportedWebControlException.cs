using System;

namespace Lornerel.Dali
{
	/// <summary>
	/// The exception is thrown when a WebControl is not supported.
	/// </summary>
	[
	Serializable()
	]
	public class UnsupportedWebControlException : DaliException
	{
		/// <summary>
		/// Holds only the control's type, not the control itself; null unless one of the
		/// constructors taking a WebControl was used.
		/// </summary>
		private System.Type type_;
		/// <summary>
		/// Gets the type of the WebControl that caused the exception to be thrown.
		/// </summary>
		public System.Type WebControlType
		{
			get { return type_; }
		}
		/// <summary>
		/// Initializes a new instance of the UnsupportedWebControlException class.
		/// </summary>
		public UnsupportedWebControlException() : base("The WebControl is not supported.") { }
		/// <summary>
		/// Initializes a new instance of the UnsupportedWebControlException class.
		/// </summary>
		/// <param name="message">Message for exception.</param>
		public UnsupportedWebControlException(string message) : base(message) { }
		/// <summary>
		/// Initializes a new instance of the UnsupportedWebControlException class.
		/// </summary>
		/// <param name="webControl">WebControl that caused the exception to be thrown.</param>
		public UnsupportedWebControlException(System.Web.UI.WebControls.WebControl webControl) : base(string.Format("The WebControl type '{0}' is not supported.", webControl.GetType().FullName))
		{
			// GetType returns the runtime type, so a subclass of WebControl is reported as itself,
			// matching the name in the message.
			this.type_ = webControl.GetType();
		}
		/// <summary>
		/// Initializes a new instance of the UnsupportedWebControlException class.
		/// </summary>
		/// <param name="webControl">WebControl that caused the exception to be thrown.</param>
		/// <param name="message">Message for exception.</param>
		public UnsupportedWebControlException(System.Web.UI.WebControls.WebControl webControl, string message) : base(message)
		{
			// webControl is dereferenced here even though a custom message is supplied, so a null
			// control throws NullReferenceException.
			this.type_ = webControl.GetType();
		}

		/// <summary>
		/// Initializes a new instance of the UnsupportedWebControlException class.
		/// </summary>
		/// <param name="info">Serialization info.</param>
		/// <param name="context">Streaming context.</param>
		protected UnsupportedWebControlException(
			System.Runtime.Serialization.SerializationInfo info,
			System.Runtime.Serialization.StreamingContext context)
			:
			base(info, context) { }

	}
}
