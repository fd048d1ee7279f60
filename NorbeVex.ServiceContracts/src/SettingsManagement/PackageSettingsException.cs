using System;

using NorbeVex.Library.Exceptions;

namespace NorbeVex.ServiceContracts.SettingsManagement
{
	/// <summary>
	/// Exception for package settings.
	/// </summary>
    [Serializable]
    public class PackageSettingsException : BaseException
	{
		///To create the constructor as defining the exception message.
		/// <summary>
		/// To create the constructor as defining the exception message.
		/// </summary>
		/// <param name="message"></param>
		/// <param name="innerException"></param>
        public PackageSettingsException(string message, Exception innerException)
            : base(message, innerException) { }
	}
}
