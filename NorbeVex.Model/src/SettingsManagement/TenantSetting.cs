#region Namespace

using System;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.SettingsManagement
{
    /// <summary>
    /// Represents the settings of a tenant.
    /// </summary>
    [Serializable]
    [DataContract]
    public class TenantSetting
    {
        /// <summary>
        /// Gets or sets the tenant ID.
        /// </summary>
        [DataMember]
        public string TenantID { get; set; }

        /// <summary>
        /// Gets or sets the setting.
        /// </summary>
        [DataMember]
        public Settings Setting { get; set; }
    }
}
