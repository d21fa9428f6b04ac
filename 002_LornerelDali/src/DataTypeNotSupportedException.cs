using System;

namespace Lornerel.Dali
{
    /// <summary>
    /// The DataTypeNotSupportedException is thrown when
    /// a data type is used that is not supported.
    /// </summary>
    [Serializable]
    public class DataTypeNotSupportedException : DaliException
    {
        System.Type type_;

        /// <summary>
        /// System.Type of the unsupported property.
        /// This type could be used in the implemented provider
        /// to try to ensure support by the database.
        /// </summary>
        public System.Type Type
        {
            // Null when built by the parameterless or serialization constructor, so check it
            // before use.
            get { return type_; }
        }

        public DataTypeNotSupportedException() : base("The data type is not supported.")
        {
        }

        /// <summary>
        /// Initializes a new instance of the DataTypeNotSupportedException class.
        /// </summary>
        /// <param name="type">Type of the unsupported property</param>
        public DataTypeNotSupportedException(System.Type type) : 
            base(string.Format("The data type '{0}' is not supported.", type.FullName))
        {
            this.type_ = type;
        }

        /// <summary>
        /// The message is used as given and type is only stored, so a null type does not throw
        /// here, unlike the one-argument form, which reads FullName.
        /// </summary>
        public DataTypeNotSupportedException(System.Type type, string message) : base(message)
        {
            this.type_ = type;
        }

        protected DataTypeNotSupportedException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }
    }
}
