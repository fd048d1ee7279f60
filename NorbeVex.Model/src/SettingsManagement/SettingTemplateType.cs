using System;
using System.Runtime.Serialization;
namespace NorbeVex.Model.SettingsManagement
{
    /// <summary>
    /// Enum that represents Template Type
    /// </summary>
    [DataContract]
    [Serializable]
    public enum SettingTemplateType
    {
        /// <summary>
        /// Fixed
        /// </summary>
        [EnumMember]
        Fixed,

        /// <summary>
        /// Customized
        /// </summary>
        [EnumMember]
        Customized,

        /// <summary>
        /// Global settings
        /// </summary>
        [EnumMember]
        GlobalSettings,

        /// <summary>
        /// Site settings
        /// </summary>
        [EnumMember]
        Site,

        /// <summary>
        /// System settings
        /// </summary>
        [EnumMember]
        System,

        /// <summary>
        /// Table settings
        /// </summary>
        [EnumMember]
        TableSettings
    }
}
