using System;
using System.Runtime.Serialization;
using NorbeVex.Library.Exceptions;

namespace NorbeVex.ServiceContracts.TenantManagement
{
	/// <summary>
	/// Summary description for TenantTypesException
	/// </summary>
    [Serializable]
    public class TenantTypesException : BaseException
    {
		/// <summary>
		/// TenantTypesException
		/// </summary>
		/// <param name="message"></param>
		/// <param name="innerException"></param>
        public TenantTypesException(string message, Exception innerException) : base(message, innerException) { }
		/// <summary>
		/// TenantTypesException
		/// </summary>
        public TenantTypesException()
        {
        }
		/// <summary>
		/// TenantTypesException
		/// </summary>
		/// <param name="message"></param>
        public TenantTypesException(string message) : base(message) { }
		/// <summary>
		/// TenantTypesException
		/// </summary>
		/// <param name="serializationInfo"></param>
		/// <param name="streamingContext"></param>
        protected TenantTypesException(
                         SerializationInfo serializationInfo,
                         StreamingContext streamingContext)
            : base(serializationInfo, streamingContext)
        {
        }
    }
}
