using System;
using System.Runtime.Serialization;
using NorbeVex.Library.Exceptions;

namespace NorbeVex.ServiceContracts.TenantManagement
{
	/// <summary>
	/// Summary description for TenantRelationException
	/// </summary>
    [Serializable]
    public class TenantRelationException : BaseException
    {
		/// <summary>
		/// TenantRelationException
		/// </summary>
		/// <param name="message"></param>
		/// <param name="innerException"></param>
        public TenantRelationException(string message, Exception innerException) : base(message, innerException) { }
		/// <summary>
		/// TenantRelationException
		/// </summary>
        public TenantRelationException()
        {
        }
		/// <summary>
		/// TenantRelationException
		/// </summary>
		/// <param name="message"></param>
        public TenantRelationException(string message) : base(message) { }
		/// <summary>
		/// TenantRelationException
		/// </summary>
		/// <param name="serializationInfo"></param>
		/// <param name="streamingContext"></param>
        protected TenantRelationException(
                         SerializationInfo serializationInfo,
                         StreamingContext streamingContext)
            : base(serializationInfo, streamingContext)
        {
        }
    }
}
