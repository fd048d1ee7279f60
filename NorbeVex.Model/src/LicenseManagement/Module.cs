#region Namespace

using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.LicenseManagement
{
    /// <summary>
    /// Represents a module with its features and usages.
    /// </summary>
    [Serializable]
    [DataContract]
    public class Module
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
        /// Gets or sets the description.
        /// </summary>
        [DataMember]
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the service code.
        /// </summary>
        [DataMember]
        public string ServiceCode { get; set; }

        /// <summary>
        /// Gets or sets the module validity start.
        /// </summary>
        [DataMember]
        public DateTime? ModuleValidityStart { get; set; }

        /// <summary>
        /// Gets or sets the module validity end.
        /// </summary>
        [DataMember]
        public DateTime? ModuleValidityEnd { get; set; }

        /// <summary>
        /// Gets or sets the feature details.
        /// </summary>
        [DataMember]
        public Dictionary<string, Feature> FeatureDetails { get; set; }

        /// <summary>
        /// Gets or sets the usage details.
        /// </summary>
        [DataMember]
        public Dictionary<string, Usage> UsageDetails { get; set; }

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
