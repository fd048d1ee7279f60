using System;
using System.Runtime.Serialization;
using NorbeVex.Library.Exceptions;
using NorbeVex.Library;

namespace NorbeVex.QueryBuilderLibrary.ServiceContracts
{
    /// <summary>
    /// This represents an exception when dateset name is duplicate during query details creation.
    /// </summary>
    [Serializable]
    public class DuplicateQueryDetailsNameException : BaseException
    {
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="DuplicateQueryDetailsNameException"/> class.
        /// </summary>
        public DuplicateQueryDetailsNameException()
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="DuplicateQueryDetailsNameException"/> class.
        /// </summary>
        /// <param name="message">A string represents the error message.</param>
        public DuplicateQueryDetailsNameException(string message)
            : base(message)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="DuplicateQueryDetailsNameException"/> class.
        /// </summary>
        /// <param name="message">A string represents the error message.</param>
        /// <param name="innerException">A instance of inner exception class.</param>
        public DuplicateQueryDetailsNameException(String message, Exception innerException)
            : base(message, innerException)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="DuplicateQueryDetailsNameException"/> class.
        /// </summary>
        /// <param name="serializationInfo">A instance of <see cref="SerializationInfo"/>.</param>
        /// <param name="streamingContext">A instance of <see cref="StreamingContext"/>.</param>
        public DuplicateQueryDetailsNameException(SerializationInfo serializationInfo, StreamingContext streamingContext)
            : base(serializationInfo, streamingContext) 
        { }
        #endregion
    }
}
