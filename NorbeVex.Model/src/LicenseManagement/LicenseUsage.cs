#region Namespace

using System;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.LicenseManagement
{
    /// <summary>
    /// Represents a usage granted by a tenant license.
    /// </summary>
    [Serializable]
    [DataContract]
    public class LicenseUsage
    {
        /// <summary>
        /// Gets or sets the license usage code.
        /// </summary>
        [DataMember]
        public string LicenseUsageCode { get; set; }

        /// <summary>
        /// Gets or sets the tenant license code.
        /// </summary>
        [DataMember]
        public string TenantLicenseCode { get; set; }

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
        /// Gets or sets the module code.
        /// </summary>
        [DataMember]
        public string ModuleCode { get; set; }

        /// <summary>
        /// Gets or sets the payment type code.
        /// </summary>
        [DataMember]
        public string PaymentTypeCode { get; set; }

        /// <summary>
        /// Gets or sets the minimum capacity.
        /// </summary>
        [DataMember]
        public double MinimumCapacity { get; set; }

        /// <summary>
        /// Gets or sets the maximum capacity.
        /// </summary>
        [DataMember]
        public double MaximumCapacity { get; set; }

        /// <summary>
        /// Gets or sets the number purchased.
        /// </summary>
        [DataMember]
        public int NumberPurchased { get; set; }

        /// <summary>
        /// Gets or sets the allow over usage.
        /// </summary>
        [DataMember]
        public bool AllowOverUsage { get; set; }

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
