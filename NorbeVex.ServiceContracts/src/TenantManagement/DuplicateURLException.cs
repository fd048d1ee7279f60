/*
 * Defines a serializable BaseException subclass for a duplicate URL, with empty, message,
 * message-with-cause and deserialization constructors.
 */
using System;
using System.Runtime.Serialization;
using NorbeVex.Library.Exceptions;

namespace NorbeVex.ServiceContracts.TenantManagement
{
    [Serializable]
    public class DuplicateURLException : BaseException
    {

        public DuplicateURLException() { }
        public DuplicateURLException(string message, Exception innerException) : base(message, innerException) { }

        /// <summary>
        /// Used by the runtime when deserializing; it adds no state beyond what BaseException
        /// restores.
        /// </summary>
        protected DuplicateURLException(SerializationInfo serializationInfo, StreamingContext streamingContext) : base(serializationInfo, streamingContext)
        {
        }

        public DuplicateURLException(string message) : base(message) { }
    }
}
