using System;
using NorbeVex.Library.Exceptions;
namespace NorbeVex.ServiceContracts.SettingsManagement
{
	/// <summary>
	/// Exception for role settings.
	/// </summary>
    [Serializable]
    public class RoleSettingsException : BaseException
	{
		/// <summary>
		/// To create the constructor as defining the exception message.
		/// </summary>
		/// <param name="message"></param>
		/// <param name="innerException"></param>
        public RoleSettingsException(string message, Exception innerException)
            : base(message, innerException) { }
	}
}
