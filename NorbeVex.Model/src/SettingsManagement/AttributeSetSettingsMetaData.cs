#region Namespace

using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.SettingsManagement
{
    /// <summary>
    /// Holds the settings meta data of an attribute set.
    /// </summary>
    [Serializable]
    [DataContract]
    public class AttributeSetSettingsMetaData
    {
        /// <summary>
        /// Gets or sets the attribute set id.
        /// </summary>
        [DataMember]
        public string AttributeSetId { get; set; }

        /// <summary>
        /// Gets or sets the attribute set name.
        /// </summary>
        [DataMember]
        public string AttributeSetName { get; set; }

        /// <summary>
        /// Gets or sets the attribute meta data.
        /// </summary>
        [DataMember]
        public Dictionary<string, AttributeMetaData> AttributeMetaData { get; set; }
    }
}
