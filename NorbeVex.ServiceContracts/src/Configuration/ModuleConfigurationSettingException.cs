using System;
using NorbeVex.Library.Exceptions;
using System.Runtime.Serialization;

namespace NorbeVex.ServiceContracts.Configuration
{
    /// <summary>
    /// Summary description for ModuleConfigurationSettingException
    /// </summary>
    [Serializable]
    public class ModuleConfigurationSettingException : BaseException
    {
		/// <summary>
		/// ModuleConfigurationSettingException
		/// </summary>
        public ModuleConfigurationSettingException()
        {
        }
		/// <summary>
		/// ModuleConfigurationSettingException
		/// </summary>
		/// <param name="message"></param>
        public ModuleConfigurationSettingException(string message)
            : base(message)
        { }
		/// <summary>
		/// ModuleConfigurationSettingException
		/// </summary>
		/// <param name="message"></param>
		/// <param name="innerException"></param>
        public ModuleConfigurationSettingException(string message, Exception innerException) : base(message, innerException) { }
		/// <summary>
		/// ModuleConfigurationSettingException
		/// </summary>
        public ModuleConfigurationSettingException(
                         SerializationInfo serializationInfo,
                         StreamingContext streamingContext)
            : base(serializationInfo, streamingContext)
        {
        }
    }
}
