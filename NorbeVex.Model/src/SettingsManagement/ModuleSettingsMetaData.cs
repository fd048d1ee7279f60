#region Namespace

using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.SettingsManagement
{
    /// <summary>
    /// Holds the settings meta data of a module.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ModuleSettingsMetaData
    {
        /// <summary>
        /// Gets or sets the module code.
        /// </summary>
        [DataMember]
        public string ModuleCode { get; set; }

        /// <summary>
        /// Gets or sets the module name.
        /// </summary>
        [DataMember]
        public string ModuleName { get; set; }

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
        /// Gets or sets the feature settings meta data.
        /// </summary>
        [DataMember]
        public Dictionary<string, FeatureSettingsMetaData> FeatureSettingsMetaData { get; set; }
    }
}
