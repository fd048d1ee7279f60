/*
 * Defines a serializable BaseException subclass for an invalid website, with empty, message,
 * message-with-cause and protected deserialization constructors and no state of its own.
 */
using System;
using System.Runtime.Serialization;

using NorbeVex.Library.Exceptions;

namespace NorbeVex.ServiceContracts.TenantManagement
{
    [Serializable]
    public class InvalidWebsiteException : BaseException
    {
        public InvalidWebsiteException() { }
        public InvalidWebsiteException(string message, Exception innerException) : base(message, innerException) { }
        /// <summary>
        /// Called by the deserializer rather than by application code.
        /// </summary>
        protected InvalidWebsiteException(SerializationInfo serializationInfo, StreamingContext streamingContext) : base(serializationInfo, streamingContext)
        {

        }

        public InvalidWebsiteException(string message) : base(message) { }
    }
}
