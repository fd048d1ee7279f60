using System;

using NorbeVex.Library.Exceptions;

namespace NorbeVex.ServiceContracts.AccessControlManagement
{
    /// <summary>
    /// To register the AccessException with NorbeVex.Library.BaseException.
    /// </summary>
    [Serializable]
    public class AccessControlException : BaseException
    {
        /**
         * To create the constructor as defining the exception message.
         **/

        public AccessControlException(string message) : base(message) { }
        /// <summary>
        /// Wraps an underlying access-control failure. DataAccessException and FeatureException
        /// below have only wrapping constructors, so they always need an inner exception.
        /// </summary>
        public AccessControlException(string message, Exception innerException) : base(message, innerException) { }
    }

	/// <summary>
	/// DataAccessException
	/// </summary>
	[Serializable]
    public class DataAccessException : BaseException
	{
		/// <summary>
		/// To Create the constructor as defining the exception message.
		/// </summary>
		/// <param name="message"></param>
		/// <param name="innerException"></param>
		public DataAccessException(String message, Exception innerException)
			: base(message, innerException)
		{
		}
	}
	/// <summary>
	/// FeatureException
	/// </summary>
	[Serializable]
	public class FeatureException : NorbeVex.Library.Exceptions.BaseException
	{
		/// <summary>
		/// To Create the constructor as defining the exception message.
		/// </summary>
		/// <param name="message"></param>
		/// <param name="innerException"></param>
		public FeatureException(String message, Exception innerException)
			: base(message, innerException)
		{
		}
	}
}
