using System;
using System.Runtime.Serialization;
using NorbeVex.Library.Exceptions;
using NorbeVex.Library;

namespace NorbeVex.QueryBuilderLibrary.ServiceContracts
{
    /// <summary>
    /// A query cannot be formed from its query details (missing metadata, no tenant column, a bad global variable).
    /// </summary>
    [Serializable]
    public class QueryBuilderException : BaseException
    {
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="QueryBuilderException"/> class.
        /// </summary>
        public QueryBuilderException()
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="QueryBuilderException"/> class.
        /// </summary>
        /// <param name="message">A string represents the error message.</param>
        public QueryBuilderException(string message)
            : base(message)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="QueryBuilderException"/> class.
        /// </summary>
        /// <param name="message">A string represents the error message.</param>
        /// <param name="innerException">A instance of inner exception class.</param>
        public QueryBuilderException(String message, Exception innerException)
            : base(message, innerException)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="QueryBuilderException"/> class.
        /// </summary>
        /// <param name="serializationInfo">A instance of <see cref="SerializationInfo"/>.</param>
        /// <param name="streamingContext">A instance of <see cref="StreamingContext"/>.</param>
        public QueryBuilderException(SerializationInfo serializationInfo, StreamingContext streamingContext)
            : base(serializationInfo, streamingContext) 
        { }
        #endregion
    }
}
