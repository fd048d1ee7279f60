/*
 * Defines a serializable BaseException subclass for an invalid activation key. It stores no fields
 * of its own, only what its four constructors pass to BaseException.
 */
using System;
using System.Runtime.Serialization;
using NorbeVex.Library.Exceptions;

namespace NorbeVex.ServiceContracts.TenantManagement
{
	/// <summary>
	/// Invalid Activation Key Exception
	/// </summary>
    [Serializable]
    public class InvalidActivationKeyException : BaseException
    {
        public InvalidActivationKeyException()
        {
        }
        public InvalidActivationKeyException(string message, Exception innerException) : base(message, innerException) { }
        /// <summary>
        /// This is the deserialization entry point, protected and meant for the runtime's
        /// deserializer and for subclasses.
        /// </summary>
        protected InvalidActivationKeyException(SerializationInfo serializationInfo, StreamingContext streamingContext) : base(serializationInfo, streamingContext)
        {
        }
        public InvalidActivationKeyException(string message) : base(message) { }
    }
}
