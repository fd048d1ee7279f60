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
        Customized
    }
}
