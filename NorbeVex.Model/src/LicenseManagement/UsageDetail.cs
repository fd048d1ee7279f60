#region Namespace

using System;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.LicenseManagement
{
    /// <summary>
    /// Represents the used amount of a usage by a tenant.
    /// </summary>
    [Serializable]
    [DataContract]
    public class UsageDetail
    {
        /// <summary>
        /// Gets or sets the tenant id.
        /// </summary>
        [DataMember]
        public string TenantId { get; set; }

        /// <summary>
        /// Gets or sets the module code.
        /// </summary>
        [DataMember]
        public string ModuleCode { get; set; }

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
        /// Gets or sets the usage type.
        /// </summary>
        [DataMember]
        public string UsageType { get; set; }

        /// <summary>
        /// Gets or sets the threshold.
        /// </summary>
        [DataMember]
        public double Threshold { get; set; }

        /// <summary>
        /// Gets or sets the can generate invoice.
        /// </summary>
        [DataMember]
        public bool CanGenerateInvoice { get; set; }

        /// <summary>
        /// Gets or sets the amount.
        /// </summary>
        [DataMember]
        public double Amount { get; set; }
    }
}
