/*
 * Defines a serializable BaseException subclass for a duplicate tenant code, with message and
 * cause constructors plus one for deserialization.
 */
using System;
using System.Runtime.Serialization;
using NorbeVex.Library.Exceptions;

namespace NorbeVex.ServiceContracts.TenantManagement
{
    /// <summary>
    /// Summary description for DuplicateTenantCodeException
    /// </summary>
    [Serializable]
    public class DuplicateTenantCodeException : BaseException
    {
        public DuplicateTenantCodeException() { }
        public DuplicateTenantCodeException(string message, Exception innerException) : base(message, innerException) { }
        /// <summary>
        /// The runtime serializer calls this to rebuild the exception from stored data; being
        /// protected, only subclasses and deserialization reach it.
        /// </summary>
        protected DuplicateTenantCodeException(SerializationInfo serializationInfo, StreamingContext streamingContext) : base(serializationInfo, streamingContext)
        {
        }

        public DuplicateTenantCodeException(string message) : base(message) { }
    }
}
