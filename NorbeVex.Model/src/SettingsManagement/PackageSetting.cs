#region Namespace

using System;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.SettingsManagement
{
    /// <summary>
    /// Represents the settings of a license package.
    /// </summary>
    [Serializable]
    [DataContract]
    public class PackageSetting
    {
        /// <summary>
        /// Gets or sets the package id.
        /// </summary>
        [DataMember]
        public string PackageId { get; set; }

        /// <summary>
        /// Gets or sets the setting.
        /// </summary>
        [DataMember]
        public Settings Setting { get; set; }
    }
}
