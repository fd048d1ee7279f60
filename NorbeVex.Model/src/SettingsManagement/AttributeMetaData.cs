#region Namespace

using System;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.SettingsManagement
{
    /// <summary>
    /// Represents the meta data of a settings attribute.
    /// </summary>
    [Serializable]
    [DataContract]
    public class AttributeMetaData
    {
        /// <summary>
        /// Gets or sets the attribute id.
        /// </summary>
        [DataMember]
        public string AttributeId { get; set; }

        /// <summary>
        /// Gets or sets the attribute name.
        /// </summary>
        [DataMember]
        public string AttributeName { get; set; }

        /// <summary>
        /// Gets or sets the attribute set id.
        /// </summary>
        [DataMember]
        public string AttributeSetId { get; set; }

        /// <summary>
        /// Gets or sets the data field type id.
        /// </summary>
        [DataMember]
        public string DataFieldTypeId { get; set; }

        /// <summary>
        /// Gets or sets the module code.
        /// </summary>
        [DataMember]
        public string ModuleCode { get; set; }

        /// <summary>
        /// Gets or sets the feature code.
        /// </summary>
        [DataMember]
        public string FeatureCode { get; set; }
    }
}
