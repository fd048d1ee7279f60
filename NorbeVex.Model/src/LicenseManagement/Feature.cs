#region Namespace

using System;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.LicenseManagement
{
    /// <summary>
    /// Represents a feature of a module.
    /// </summary>
    [Serializable]
    [DataContract]
    public class Feature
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
        /// Gets or sets the feature module code.
        /// </summary>
        [DataMember]
        public string FeatureModuleCode { get; set; }

        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        [DataMember]
        public bool Status { get; set; }

        /// <summary>
        /// Gets or sets the created by.
        /// </summary>
        [DataMember]
        public string CreatedBy { get; set; }

        /// <summary>
        /// Gets or sets the created on.
        /// </summary>
        [DataMember]
        public DateTime CreatedOn { get; set; }

        /// <summary>
        /// Gets or sets the updated by.
        /// </summary>
        [DataMember]
        public string UpdatedBy { get; set; }

        /// <summary>
        /// Gets or sets the updated on.
        /// </summary>
        [DataMember]
        public DateTime UpdatedOn { get; set; }
    }
}
