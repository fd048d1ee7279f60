using System;
using NorbeVex.Library.Exceptions;


namespace NorbeVex.ServiceContracts.SettingsManagement
{
	/// <summary>
	/// To create the constructor as defining the exception message.
	/// </summary>
    public class SettingsTemplateException : BaseException
	{
		/// <summary>
		/// To create the constructor as defining the exception message.
		/// </summary>
		/// <param name="message"></param>
        public SettingsTemplateException(String message)
            : base(message) { }
		/// <summary>
		/// To Create the constructor as defining the exception message.
		/// </summary>
		/// <param name="message"></param>
		/// <param name="innerException"></param>
        public SettingsTemplateException(String message, Exception innerException)
            : base(message, innerException) { }
	}

	/// <summary>
	/// DuplicateAttributeTemplateException
	/// </summary>
    public class DuplicateAttributeTemplateException : BaseException
	{
		/// <summary>
		/// To create the constructor as defining the exception message.
		/// </summary>
		/// <param name="message"></param>
        public DuplicateAttributeTemplateException(String message)
            : base(message) { }
		/// <summary>
		/// To create the constructor as defining the exception message.
		/// </summary>
		/// <param name="message"></param>
		/// <param name="innerException"></param>
        public DuplicateAttributeTemplateException(String message, Exception innerException)
            : base(message, innerException) { }
	}

	/// <summary>
	/// DuplicateTemplateName
	/// </summary>
    public class DuplicateTemplateName : BaseException
	{
		/// <summary>
		/// To create the constructor as defining the exception message.
		/// </summary>
		/// <param name="message"></param>
        public DuplicateTemplateName(String message)
            : base(message) { }
		/// <summary>
		/// To create the constructor as defining the exception message.
		/// </summary>
		/// <param name="message"></param>
		/// <param name="innerException"></param>
        public DuplicateTemplateName(String message, Exception innerException)
            : base(message, innerException) { }
	}
}
