/*
 * Signals a failed insert, with constructors for a default message, a custom message and a wrapped
 * cause.
 */
using System;

namespace Lornerel.Dali {
    /// <summary>
    /// ObjectInsertException is thrown when
    /// an insert operation fails.
    /// </summary>
    [Serializable]
    public class ObjectInsertException : DaliException {
        public ObjectInsertException()
            : base("The insert operation failed.") {
        }

        public ObjectInsertException(string message)
            : base(message) {
        }

        public ObjectInsertException(string message, Exception ex)
            : base(message, ex) {
        }

        /// <summary>
        /// Reuses the cause's message as its own, so the wrapper reads the same as the error it
        /// holds.
        /// </summary>
        public ObjectInsertException(Exception ex)
            : base(ex.Message, ex) {
        }

        protected ObjectInsertException(
        System.Runtime.Serialization.SerializationInfo info,
        System.Runtime.Serialization.StreamingContext context)
            : base(info, context) {
        }
    }
}
