#region Namespace

using System;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.LicenseManagement
{
    /// <summary>
    /// Represents a usage of a license package.
    /// </summary>
    [Serializable]
    [DataContract]
    public class PackageUsage
    {
        /// <summary>
        /// Gets or sets the packageusage id.
        /// </summary>
        [DataMember]
        public string PackageusageId { get; set; }

        /// <summary>
        /// Gets or sets the package id.
        /// </summary>
        [DataMember]
        public string PackageId { get; set; }

        /// <summary>
        /// Gets or sets the usage code.
        /// </summary>
        [DataMember]
        public string UsageCode { get; set; }

        /// <summary>
        /// Gets or sets the usage name.
        /// </summary>
        [DataMember]
        public string UsageName { get; set; }

        /// <summary>
        /// Gets or sets the module id.
        /// </summary>
        [DataMember]
        public string ModuleId { get; set; }

        /// <summary>
        /// Gets or sets the usage type code.
        /// </summary>
        [DataMember]
        public string UsageTypeCode { get; set; }

        /// <summary>
        /// Gets or sets the usage type name.
        /// </summary>
        [DataMember]
        public string UsageTypeName { get; set; }

        /// <summary>
        /// Gets or sets the usage threshold.
        /// </summary>
        [DataMember]
        public double UsageThreshold { get; set; }

        /// <summary>
        /// Gets or sets the minimum capacity.
        /// </summary>
        [DataMember]
        public double? MinimumCapacity { get; set; }

        /// <summary>
        /// Gets or sets the maximum capacity.
        /// </summary>
        [DataMember]
        public double? MaximumCapacity { get; set; }

        /// <summary>
        /// Gets or sets the number purchased.
        /// </summary>
        [DataMember]
        public int? NumberPurchased { get; set; }

        /// <summary>
        /// Gets or sets the allow over usage.
        /// </summary>
        [DataMember]
        public bool? AllowOverUsage { get; set; }

        /// <summary>
        /// Gets or sets the can generate invoice.
        /// </summary>
        [DataMember]
        public bool CanGenerateInvoice { get; set; }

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
