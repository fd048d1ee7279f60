using System;
using NorbeVex.Library.Exceptions;
namespace NorbeVex.ServiceContracts.Providers
{

    /// <summary>
    /// Not marked Serializable, unlike most exceptions here, so instances cannot be
    /// binary-serialized.
    /// </summary>
    public class UserConnectionStringException : BaseException
	{
		/// <summary>
		/// To create the constructor as defining the exception message.
		/// </summary>
		/// <param name="message"></param>
		/// <param name="innerException"></param>
        public UserConnectionStringException(String message, Exception innerException)
            : base(message, innerException) { }
		/// <summary>
		/// To create the constructor as defining the exception message.
		/// </summary>
		/// <param name="message"></param>
        public UserConnectionStringException(String message)
            : base(message) { }
	}
}
