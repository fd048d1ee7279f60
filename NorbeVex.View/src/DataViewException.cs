using System;
using System.Runtime.Serialization;
using NorbeVex.Library.Exceptions;

namespace NorbeVex.View
{
    /// <summary>
    /// Exception implements ISerializable, so deserializing this type calls the
    /// SerializationInfo/StreamingContext constructor below. Removing that constructor while
    /// keeping Serializable makes deserialization fail at runtime, for example when the exception
    /// crosses an AppDomain boundary.
    /// </summary>
    [Serializable()]
    public class DataViewException : BaseException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DataViewException"/> class.
        /// </summary>
        public DataViewException(string message) : base(message)
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataViewException"/> class.
        /// </summary>
        public DataViewException()
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataViewException"/> class.
        /// </summary>
        public DataViewException(string message, Exception innerException) :
            base(message, innerException)
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataViewException"/> class.
        /// </summary>
        public DataViewException(SerializationInfo serializationInfo, StreamingContext streamingContext) :
            base(serializationInfo, streamingContext)
        {
        }

    }
}
