/*
 * Groups the exception types for user account outcomes. The first four derive directly from
 * System.Exception, so a catch of BaseException does not see them; the rest derive from
 * BaseException. SendMailException alone carries extra state: the id of the user whose mail
 * failed.
 */
using System;
using NorbeVex.Library.Exceptions;


namespace NorbeVex.ServiceContracts.UserManagement
{
    /// <summary>
    /// Has only empty and message constructors, so no inner exception can be attached.
    /// </summary>
    [Serializable]
    
    public class UserDeactivateException : Exception
    {
        public UserDeactivateException() { }
        public UserDeactivateException(string message) : base(message) { }
    }
    [Serializable]
    public class UserLockedOutException : Exception
    {
        public UserLockedOutException() { }
        public UserLockedOutException(string message) : base(message) { }
    }

	[Serializable]
    public class UserApprovalPendingException : Exception
	{
		public UserApprovalPendingException() { }
		public UserApprovalPendingException(string message) : base(message) { }
	}

	/// <summary>
	/// Has the same two constructors as the other System.Exception-based types above.
	/// </summary>
	[Serializable]
    public class UserPasswordPenultimateFailureAttempt : Exception
	{
		public UserPasswordPenultimateFailureAttempt() { }
		public UserPasswordPenultimateFailureAttempt(string message) : base(message) { }
	}

	/// <summary>
	/// Takes a message only, like the user name and email exceptions that follow.
	/// </summary>
	[Serializable]
	public class LicenseLimitException : BaseException
	{
		public LicenseLimitException(string message) : base(message) {}
	}

	[Serializable]
    public class InvalidUserNameException : BaseException
    {
        public InvalidUserNameException(string message)
            : base(message)
        { }
    }

	[Serializable]
    public class InvalidEmailIDException : BaseException
    {
        public InvalidEmailIDException(string message)
            : base(message)
        { }
    }

	[Serializable]
    public class DuplicateUserNameException : BaseException
    {
        public DuplicateUserNameException(string message)
            : base(message)
        { }
    }
	[Serializable]
    public class DuplicateEmailIDException : BaseException
    {
        public DuplicateEmailIDException(string message)
            : base(message)
        { }
    }
	[Serializable]
    public class SendMailException : BaseException
	{
		/// <summary>
		/// Backing field for UserId, set by the constructor and changeable later through the
		/// property setter.
		/// </summary>
		private string _userId;
		///<summary>
		///UserId
		///</summary>
		public string UserId
		{
			get { return _userId; }
			set { _userId = value; }
		}
		/// <summary>
		/// SendMailException
		/// </summary>
		/// <param name="userId"></param>
		/// <param name="message"></param>
		/// <param name="innerException"></param>
		public SendMailException(string userId, string message, Exception innerException)
			: base(message, innerException)
		{
			// Stores the caller's user id as given; a null or empty id is kept without checks.
			_userId = userId;
		}
	}

	[Serializable]
    public class UserPasswordExpirationException : BaseException
    {
        /**
         * To create the constructor as defining the exception message.
         **/

        public UserPasswordExpirationException(string message, Exception innerException) : base(message, innerException) { }
        /// <summary>
        /// This overload takes a message only; the other one also keeps a causing exception.
        /// </summary>
        public UserPasswordExpirationException(string message) : base(message) { }

    }
}
