#region Namespace

using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.LicenseManagement
{
    /// <summary>
    /// Represents a module of a license package.
    /// </summary>
    [Serializable]
    [DataContract]
    public class PackageModule
    {
        /// <summary>
        /// Gets or sets the package module id.
        /// </summary>
        [DataMember]
        public string PackageModuleId { get; set; }

        /// <summary>
        /// Gets or sets the package id.
        /// </summary>
        [DataMember]
        public string PackageId { get; set; }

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
        /// Gets or sets the service id.
        /// </summary>
        [DataMember]
        public string ServiceId { get; set; }

        /// <summary>
        /// Gets or sets the is assignable.
        /// </summary>
        [DataMember]
        public bool IsAssignable { get; set; }

        /// <summary>
        /// Gets or sets the is possessed.
        /// </summary>
        [DataMember]
        public bool IsPossessed { get; set; }

        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        [DataMember]
        public bool? Status { get; set; }

        /// <summary>
        /// Gets or sets the feature details.
        /// </summary>
        [DataMember]
        public Dictionary<string, PackageFeature> FeatureDetails { get; set; }

        /// <summary>
        /// Gets or sets the usage details.
        /// </summary>
        [DataMember]
        public Dictionary<string, PackageUsage> UsageDetails { get; set; }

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
    }
}
