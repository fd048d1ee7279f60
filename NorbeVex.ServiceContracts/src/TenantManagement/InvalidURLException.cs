/*
 * Defines a serializable BaseException subclass for an invalid URL. It can be built empty, with a
 * message, with a message and cause, or from serialized data.
 */
using System;
using System.Runtime.Serialization;
using NorbeVex.Library.Exceptions;

namespace NorbeVex.ServiceContracts.TenantManagement
{
    [Serializable]
    public class InvalidURLException : BaseException
    {
        public InvalidURLException() { }
        public InvalidURLException(string message, Exception innerException) : base(message, innerException) { }

        /// <summary>
        /// This protected deserialization constructor forwards everything to BaseException.
        /// </summary>
        protected InvalidURLException(
           SerializationInfo serializationInfo,
           StreamingContext streamingContext)
            : base(serializationInfo, streamingContext)
        {

        }

        public InvalidURLException(string message) : base(message) { }
    }
}
