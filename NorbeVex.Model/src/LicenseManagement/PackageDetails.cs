#region Namespace

using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.LicenseManagement
{
    /// <summary>
    /// Represents a license package with its services, modules, features and usages.
    /// </summary>
    [Serializable]
    [DataContract]
    [EntityIdentifier(Name = "PackageDetails")]
    public class PackageDetails : BaseEntity
    {
        /// <summary>
        /// Gets or sets the package id.
        /// </summary>
        [DataMember]
        public string PackageId { get; set; }

        /// <summary>
        /// Gets or sets the package name.
        /// </summary>
        [DataMember]
        public string PackageName { get; set; }

        /// <summary>
        /// Gets or sets the package description.
        /// </summary>
        [DataMember]
        public string PackageDescription { get; set; }

        /// <summary>
        /// Gets or sets the tenant id.
        /// </summary>
        [DataMember]
        public string TenantId { get; set; }

        /// <summary>
        /// Gets or sets the expiry days.
        /// </summary>
        [DataMember]
        public int ExpiryDays { get; set; }

        /// <summary>
        /// Gets or sets the integrate for billing.
        /// </summary>
        [DataMember]
        public bool IntegrateForBilling { get; set; }

        /// <summary>
        /// Gets or sets the is evaluation.
        /// </summary>
        [DataMember]
        public bool IsEvaluation { get; set; }

        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        [DataMember]
        public bool? Status { get; set; }

        /// <summary>
        /// Gets or sets the package service details.
        /// </summary>
        [DataMember]
        public Dictionary<string, PackageService> PackageServiceDetails { get; set; }

        /// <summary>
        /// Gets or sets the pacakage module details.
        /// </summary>
        [DataMember]
        public Dictionary<string, PackageModule> PacakageModuleDetails { get; set; }

        /// <summary>
        /// Gets or sets the pacakge feature details.
        /// </summary>
        [DataMember]
        public Dictionary<string, PackageFeature> PacakgeFeatureDetails { get; set; }

        /// <summary>
        /// Gets or sets the package usage details.
        /// </summary>
        [DataMember]
        public Dictionary<string, PackageUsage> PackageUsageDetails { get; set; }
    }
}
