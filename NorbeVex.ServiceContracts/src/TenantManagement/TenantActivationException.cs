/*
 * Defines a serializable BaseException subclass for tenant activation failures. Its public
 * constructors take nothing, a message, or a message and an inner exception. A protected
 * constructor rebuilds the exception from SerializationInfo when the runtime deserializes it.
 */
using System;
using System.Runtime.Serialization;
using NorbeVex.Library.Exceptions;

namespace NorbeVex.ServiceContracts.TenantManagement
{
	/// <summary>
	/// The attribute lets a formatter write instances out and read them back through the protected
	/// constructor.
	/// </summary>
	[Serializable]
    public class TenantActivationException : BaseException
	{
		///<summary>
		///TenantActivationException
		///</summary>
		public TenantActivationException()
		{
		}
		///<summary>
		///TenantActivationException
		///</summary>
		///<param name="message"></param>
		///<param name="innerException"></param>
        public TenantActivationException(string message, Exception innerException) : base(message, innerException) { }
		///<summary>
		///TenantActivationException
		///</summary>
        protected TenantActivationException(SerializationInfo serializationInfo, StreamingContext streamingContext) : base(serializationInfo, streamingContext)
        {
        }
		///<summary>
		///TenantActivationException
		///</summary>
		///<param name="message"></param>
        public TenantActivationException(string message) : base(message) { }
    }
}
