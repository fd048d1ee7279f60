#region Namespace

using System;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.LicenseManagement
{
    /// <summary>
    /// Represents the license package row.
    /// </summary>
    [Serializable]
    [DataContract]
    public class LicensePackage
    {
        /// <summary>
        /// Gets or sets the licensepackage id.
        /// </summary>
        [DataMember]
        public string LicensepackageId { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        [DataMember]
        public string Description { get; set; }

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
