using System;
using NorbeVex.Library.Exceptions;

namespace NorbeVex.ServiceContracts.SettingsManagement
{
	/// <summary>
	/// Exception for user settings.
	/// </summary>
    [Serializable]
    public class UserSettingsException : BaseException
	{
		/// <summary>
		/// To create the constructor as defining the exception message.
		/// </summary>
		/// <param name="message"></param>
		/// <param name="innerException"></param>
        public UserSettingsException(string message, Exception innerException)
            : base(message, innerException) { }
	}
}
