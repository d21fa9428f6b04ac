using System;

namespace Lornerel.Dali {
    /// <summary>
    /// NoKeyFieldsException is thrown when an operation needs
    /// the key of a class that maps no key field.
    /// </summary>
    [Serializable]
    public class NoKeyFieldsException : DaliException {
        public NoKeyFieldsException()
            : base("The class has no key fields. Dali needs a key to find an object's row.") {
        }

        /// <summary>
        /// Lets the Serializable exception be rebuilt by a formatter.
        /// </summary>
        protected NoKeyFieldsException(
        System.Runtime.Serialization.SerializationInfo info,
        System.Runtime.Serialization.StreamingContext context)
            : base(info, context) {
        }
    }
}
