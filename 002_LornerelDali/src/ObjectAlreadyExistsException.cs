using System;

namespace Lornerel.Dali {
    /// <summary>
    /// ObjectAlreadyExistsException is thrown when an object
    /// that has already been saved is inserted again.
    /// </summary>
    [Serializable]
    public class ObjectAlreadyExistsException : DaliException {
        public ObjectAlreadyExistsException()
            : base("The object already exists in the database. It cannot be inserted again.") {
        }

        /// <summary>
        /// Lets the Serializable exception be rebuilt by a formatter.
        /// </summary>
        protected ObjectAlreadyExistsException(
        System.Runtime.Serialization.SerializationInfo info,
        System.Runtime.Serialization.StreamingContext context)
            : base(info, context) {
        }
    }
}
