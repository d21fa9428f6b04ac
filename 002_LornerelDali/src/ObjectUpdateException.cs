/*
 * Signals a failed update, with constructors for a default message, a caller's message, a wrapped
 * inner exception, or deserialization, all passing through to DaliException.
 */
using System;

namespace Lornerel.Dali {
    /// <summary>
    /// ObjectUpdateException is thrown when
    /// an update operation fails.
    /// </summary>
    [Serializable]
    public class ObjectUpdateException : DaliException {
        public ObjectUpdateException()
            : base("The update operation failed.") {
        }

        public ObjectUpdateException(string message)
            : base(message) {
        }

        public ObjectUpdateException(string message, Exception ex)
            : base(message, ex) {
        }

        /// <summary>
        /// Reuses the inner exception's message as this one's; a null ex throws
        /// NullReferenceException before the base constructor runs.
        /// </summary>
        public ObjectUpdateException(Exception ex)
            : base(ex.Message, ex) {
        }

        protected ObjectUpdateException(
        System.Runtime.Serialization.SerializationInfo info,
        System.Runtime.Serialization.StreamingContext context)
            : base(info, context) {
        }
    }
}
