#region Namespace

using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using NorbeVex.Model.AccessControlManagement;

#endregion Namespace

namespace NorbeVex.Model.LicenseManagement
{
    /// <summary>
    /// Represents the license of a tenant, with the services, modules, features, usages and privileges it grants.
    /// </summary>
    [Serializable]
    [DataContract]
    public class TenantLicense
    {
        /// <summary>
        /// Gets or sets the tenant license code.
        /// </summary>
        [DataMember]
        public string TenantLicenseCode { get; set; }

        /// <summary>
        /// Gets or sets the tenant id.
        /// </summary>
        [DataMember]
        public string TenantId { get; set; }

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
        /// Gets or sets the price plan id.
        /// </summary>
        [DataMember]
        public string PricePlanId { get; set; }

        /// <summary>
        /// Gets or sets the number of users.
        /// </summary>
        [DataMember]
        public int? NumberOfUsers { get; set; }

        /// <summary>
        /// Gets or sets the validity start.
        /// </summary>
        [DataMember]
        public DateTime ValidityStart { get; set; }

        /// <summary>
        /// Gets or sets the validity end.
        /// </summary>
        [DataMember]
        public DateTime? ValidityEnd { get; set; }

        /// <summary>
        /// Gets or sets the trial end date.
        /// </summary>
        [DataMember]
        public DateTime? TrialEndDate { get; set; }

        /// <summary>
        /// Gets or sets the license service details.
        /// </summary>
        [DataMember]
        public Dictionary<string, Service> LicenseServiceDetails { get; set; }

        /// <summary>
        /// Gets or sets the license module details.
        /// </summary>
        [DataMember]
        public Dictionary<string, Module> LicenseModuleDetails { get; set; }

        /// <summary>
        /// Gets or sets the license feature details.
        /// </summary>
        [DataMember]
        public Dictionary<string, Feature> LicenseFeatureDetails { get; set; }

        /// <summary>
        /// Gets or sets the license usage details.
        /// </summary>
        [DataMember]
        public Dictionary<string, Usage> LicenseUsageDetails { get; set; }

        /// <summary>
        /// Gets or sets the license privilege details.
        /// </summary>
        [DataMember]
        public Dictionary<string, Privilege> LicensePrivilegeDetails { get; set; }
    }
}
