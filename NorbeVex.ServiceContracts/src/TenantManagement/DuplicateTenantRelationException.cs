/*
 * Defines a serializable BaseException subclass for a duplicate tenant relation, offering empty,
 * message, message-with-cause and deserialization constructors.
 */
using System;
using System.Runtime.Serialization;
using NorbeVex.Library.Exceptions;

namespace NorbeVex.ServiceContracts.TenantManagement
{
	[Serializable]
    public class DuplicateTenantRelationException : BaseException
    {
        public DuplicateTenantRelationException() { }
        public DuplicateTenantRelationException(string message, Exception innerException) : base(message, innerException) { }
        /// <summary>
        /// Restores a deserialized instance, passing the data straight to BaseException without
        /// reading extra fields.
        /// </summary>
        protected DuplicateTenantRelationException(SerializationInfo serializationInfo, StreamingContext streamingContext) : base(serializationInfo, streamingContext)
        {
        }

        public DuplicateTenantRelationException(string message) : base(message) { }
    }
}
