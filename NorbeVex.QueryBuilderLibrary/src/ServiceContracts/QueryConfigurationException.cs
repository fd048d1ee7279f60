using System;
using System.Runtime.Serialization;
using NorbeVex.Library.Exceptions;
using NorbeVex.Library;

namespace NorbeVex.QueryBuilderLibrary.ServiceContracts
{
    /// <summary>
    /// The query configuration XML names no usable reference for a field.
    /// </summary>
    [Serializable]
    public class QueryConfigurationException : BaseException
    {
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="QueryConfigurationException"/> class.
        /// </summary>
        public QueryConfigurationException()
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="QueryConfigurationException"/> class.
        /// </summary>
        /// <param name="message">A string represents the error message.</param>
        public QueryConfigurationException(string message)
            : base(message)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="QueryConfigurationException"/> class.
        /// </summary>
        /// <param name="message">A string represents the error message.</param>
        /// <param name="innerException">A instance of inner exception class.</param>
        public QueryConfigurationException(String message, Exception innerException)
            : base(message, innerException)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="QueryConfigurationException"/> class.
        /// </summary>
        /// <param name="serializationInfo">A instance of <see cref="SerializationInfo"/>.</param>
        /// <param name="streamingContext">A instance of <see cref="StreamingContext"/>.</param>
        public QueryConfigurationException(SerializationInfo serializationInfo, StreamingContext streamingContext)
            : base(serializationInfo, streamingContext) 
        { }
        #endregion
    }
}
