using System;
using NorbeVex.Library.Exceptions;

namespace NorbeVex.ServiceContracts.UserManagement
{
	/// <summary>
	/// User Activity Exception
	/// </summary>
    [Serializable]
    public class UserActivityException : BaseException
	{
		/**To create the constructor as defining the exception message.**/
		/// <summary>
		/// To create the constructor as defining the exception message.
		/// </summary>
		/// <param name="message"></param>
		/// <param name="innerException"></param>
        public UserActivityException(string message, Exception innerException)
            : base(message, innerException) { }

		/// <summary>
		/// User Activity Exception
		/// </summary>
		/// <param name="message"></param>
        public UserActivityException(string message)
            : base(message) { }
	}
}
