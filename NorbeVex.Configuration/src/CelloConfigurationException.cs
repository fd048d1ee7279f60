using System;
using System.Runtime.Serialization;

namespace NorbeVex.Configuration
{
    /// <summary>
    /// Marked serializable and paired with the protected (SerializationInfo, StreamingContext)
    /// constructor so the exception can cross serialization boundaries such as remoting or app
    /// domains. Removing either breaks deserialization. The class adds no fields of its own, so the
    /// base constructor restores all of its state. Any field added later must also be written in
    /// GetObjectData and read back in that constructor.
    /// </summary>
    [Serializable]
    public class CelloConfigurationException : Exception
    {
        #region constructors
        /// <summary>
        /// Initializes a new instance of the CelloConfigurationException class.
        /// </summary>
        public CelloConfigurationException() : base() { }

        /// <summary>
        /// Initializes a new instance of the CelloConfigurationException class with a specified error message.
        /// </summary>
        /// <param name="message">The error message.</param>
        public CelloConfigurationException(string message) : base(message) { }

        /// <summary>
        /// Initializes a new instance of the CelloConfigurationException class with a serialized data.
        /// </summary>
        /// <param name="info">The object that holds the serialized object data.</param>
        /// <param name="context">The contextual information about the source or destination.</param>
        protected CelloConfigurationException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        /// <summary>
        /// Initializes a new instance of the CelloConfigurationException class with a specified error message and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">The error message.</param>
        /// <param name="innerException">The inner exception reference.</param>
        public CelloConfigurationException(string message, Exception innerException) : base(message, innerException) { }
        #endregion
    }
}
