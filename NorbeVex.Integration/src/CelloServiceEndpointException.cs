/*
 * Exception type for endpoint failures that derives from BaseException and offers the usual
 * constructors, including the protected serialization constructor that the [Serializable]
 * attribute needs for instances to be deserialized.
 */
using System.Runtime.Serialization;
using NorbeVex.Library.Exceptions;

namespace NorbeVex.Integration
{
    [System.Serializable]
    public class CelloServiceEndpointException : BaseException
    {
        public CelloServiceEndpointException()
        {
        }

        public CelloServiceEndpointException(string message)
            : base(message)
        {
        }

        public CelloServiceEndpointException(string message, System.Exception ex)
            : base(message, ex)
        {
        }

        protected CelloServiceEndpointException(SerializationInfo serializationInfo, StreamingContext streamingContext)
            : base(serializationInfo, streamingContext)
        {
        }
    }
}
