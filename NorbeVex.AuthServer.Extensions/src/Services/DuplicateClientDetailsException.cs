/*
 * Exception for duplicate client details. It adds no members beyond the standard constructors,
 * including the protected one that runtime deserialization uses to rebuild the exception from
 * SerializationInfo.
 */
using System;
using System.Runtime.Serialization;

namespace NorbeVex.AuthServer.Extensions.Services
{
    [Serializable]
    public class DuplicateClientDetailsException : Exception
    {
        public DuplicateClientDetailsException()
        {
        }

        public DuplicateClientDetailsException(string message)
            : base(message)
        {
        }

        protected DuplicateClientDetailsException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public DuplicateClientDetailsException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
