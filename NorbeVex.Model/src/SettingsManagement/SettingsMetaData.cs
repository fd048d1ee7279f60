#region Namespace

using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.SettingsManagement
{
    /// <summary>
    /// Holds the settings attributes, attribute sets and module settings meta data.
    /// </summary>
    [Serializable]
    [DataContract]
    public class SettingsMetaData
    {
        /// <summary>
        /// Gets or sets the attribute meta data.
        /// </summary>
        [DataMember]
        public Dictionary<string, AttributeMetaData> AttributeMetaData { get; set; }

        /// <summary>
        /// Gets or sets the attribute set settings meta data.
        /// </summary>
        [DataMember]
        public Dictionary<string, AttributeSetSettingsMetaData> AttributeSetSettingsMetaData { get; set; }

        /// <summary>
        /// Gets or sets the module settings meta data.
        /// </summary>
        [DataMember]
        public Dictionary<string, ModuleSettingsMetaData> ModuleSettingsMetaData { get; set; }
    }
}
