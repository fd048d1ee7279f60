#region Namespace

using System;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.SettingsManagement
{
    /// <summary>
    /// Represents one attribute value of a settings template.
    /// </summary>
    [Serializable]
    [DataContract]
    public class SettingsAttribute
    {
        /// <summary>
        /// Gets or sets the attribute id.
        /// </summary>
        [DataMember]
        public string AttributeId { get; set; }

        /// <summary>
        /// Gets or sets the attribute value.
        /// </summary>
        [DataMember]
        public string AttributeValue { get; set; }
    }
}
