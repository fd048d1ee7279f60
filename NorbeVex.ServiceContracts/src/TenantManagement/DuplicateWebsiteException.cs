/*
 * Defines a serializable BaseException subclass for a duplicate website, with empty, message,
 * message-with-cause and protected deserialization constructors.
 */
using System;
using System.Runtime.Serialization;
using NorbeVex.Library.Exceptions;

namespace NorbeVex.ServiceContracts.TenantManagement
{
	[Serializable]
    public class DuplicateWebsiteException : BaseException
    {

        /// <summary>
        /// Leaves the message to the base type's default, so the thrown exception carries no
        /// caller-supplied text.
        /// </summary>
        public DuplicateWebsiteException() { }
        public DuplicateWebsiteException(string message, Exception innerException) : base(message, innerException) { }

        protected DuplicateWebsiteException(SerializationInfo serializationInfo, StreamingContext streamingContext) : base(serializationInfo, streamingContext)
        {
        }

        public DuplicateWebsiteException(string message) : base(message) { }
    }
}
