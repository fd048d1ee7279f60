using System;
using NorbeVex.Library.Exceptions;
namespace NorbeVex.ServiceContracts.SettingsManagement
{
    /// <summary>
    /// Exception for tenant settings.
    /// </summary>
    [Serializable]
    public class TenantSettingsException : BaseException
    {
        /// <summary>
        /// To create the constructor as defining the exception message.
        /// </summary>
        /// <param name="message"></param>
        /// <param name="innerException"></param>
        public TenantSettingsException(string message, Exception innerException)
            : base(message, innerException) { }
    }

	/// <summary>
	/// To create the constructor as defining the exception message.
	/// </summary>
	[Serializable]
    public class TenantPasswordExpirySettingException : BaseException
	{
		/// <summary>
		/// To create the constructor as defining the exception message.
		/// </summary>
		/// <param name="message"></param>
		/// <param name="innerException"></param>
        public TenantPasswordExpirySettingException(string message, Exception innerException)
            : base(message, innerException) { }
	}
}
