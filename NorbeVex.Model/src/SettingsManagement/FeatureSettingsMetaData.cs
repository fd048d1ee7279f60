#region Namespace

using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.SettingsManagement
{
    /// <summary>
    /// Holds the settings meta data of a feature.
    /// </summary>
    [Serializable]
    [DataContract]
    public class FeatureSettingsMetaData
    {
        /// <summary>
        /// Gets or sets the feature code.
        /// </summary>
        [DataMember]
        public string FeatureCode { get; set; }

        /// <summary>
        /// Gets or sets the feature name.
        /// </summary>
        [DataMember]
        public string FeatureName { get; set; }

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
    }
}
