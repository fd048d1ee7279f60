using System;
using System.Runtime.Serialization;
using NorbeVex.Library.Exceptions;

namespace NorbeVex.ServiceContracts.TenantManagement
{
	/// <summary>
	/// Summary description for TenantActivationKeyExpiredException
	/// </summary>
    [Serializable]
    public class TenantActivationKeyExpiredException : BaseException
    {
        /// <summary>
        /// TenantActivationKeyExpiredException
        /// </summary>
        public TenantActivationKeyExpiredException()
        {
        }
        /// <summary>
        /// TenantActivationKeyExpiredException
        /// </summary>
        /// <param name="message"></param>
        /// <param name="innerException"></param>
        public TenantActivationKeyExpiredException(string message, Exception innerException) : base(message, innerException) { }
        /// <summary>
        /// TenantActivationKeyExpiredException
        /// </summary>
        protected TenantActivationKeyExpiredException(SerializationInfo serializationInfo, StreamingContext streamingContext) : base(serializationInfo, streamingContext)
        {
        }
        /// <summary>
        /// TenantActivationKeyExpiredException
        /// </summary>
        /// <param name="message"></param>
        public TenantActivationKeyExpiredException(string message) : base(message) { }
    }
}
