#region Namespace

using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.SettingsManagement
{
    /// <summary>
    /// Holds setting values by attribute identifier.
    /// </summary>
    [Serializable]
    [DataContract]
    public class Settings
    {
        /// <summary>
        /// Gets or sets the attributes.
        /// </summary>
        [DataMember]
        public Dictionary<string, string> Attributes { get; set; }
    }
}
