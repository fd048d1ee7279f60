#region Namespace

using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.LicenseManagement
{
    /// <summary>
    /// Represents a service with its modules and features.
    /// </summary>
    [Serializable]
    [DataContract]
    public class Service
    {
        /// <summary>
        /// Gets or sets the service code.
        /// </summary>
        [DataMember]
        public string ServiceCode { get; set; }

        /// <summary>
        /// Gets or sets the service name.
        /// </summary>
        [DataMember]
        public string ServiceName { get; set; }

        /// <summary>
        /// Gets or sets the service description.
        /// </summary>
        [DataMember]
        public string ServiceDescription { get; set; }

        /// <summary>
        /// Gets or sets the module details.
        /// </summary>
        [DataMember]
        public Dictionary<string, Module> ModuleDetails { get; set; }

        /// <summary>
        /// Gets or sets the feature details.
        /// </summary>
        [DataMember]
        public Dictionary<string, Feature> FeatureDetails { get; set; }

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
