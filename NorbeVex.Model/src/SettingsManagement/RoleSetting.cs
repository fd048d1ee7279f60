#region Namespace

using System;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.SettingsManagement
{
    /// <summary>
    /// Represents the settings of a role.
    /// </summary>
    [Serializable]
    [DataContract]
    public class RoleSetting
    {
        /// <summary>
        /// Gets or sets the role id.
        /// </summary>
        [DataMember]
        public string RoleId { get; set; }

        /// <summary>
        /// Gets or sets the setting.
        /// </summary>
        [DataMember]
        public Settings Setting { get; set; }
    }
}
