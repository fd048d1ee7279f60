#region Namespace

using System;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.SettingsManagement
{
    /// <summary>
    /// Represents the settings of a user.
    /// </summary>
    [Serializable]
    [DataContract]
    public class UserSettings
    {
        /// <summary>
        /// Gets or sets the user id.
        /// </summary>
        [DataMember]
        public string UserId { get; set; }

        /// <summary>
        /// Gets or sets the added by.
        /// </summary>
        [DataMember]
        public string AddedBy { get; set; }

        /// <summary>
        /// Gets or sets the setting.
        /// </summary>
        [DataMember]
        public Settings Setting { get; set; }
    }
}
