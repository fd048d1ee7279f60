using System;
using NorbeVex.Library.Exceptions;

namespace NorbeVex.ServiceContracts.UserManagement
{
	/// <summary>
	/// User Detail Exception
	/// </summary>
	[Serializable]
    public class UserDetailException : BaseException
	{
		/**
		 * To create the constructor as defining the exception message.
		 **/
		///<summary>
		///UserDetailException
		///</summary>
		///<param name="message"></param>
		///<param name="innerException"></param>		
        public UserDetailException(string message, Exception innerException) : base(message, innerException) { }
		///<summary>
		///UserDetailException
		///</summary>
		///<param name="message"></param>
        public UserDetailException(string message) : base(message) { }
	}
}
