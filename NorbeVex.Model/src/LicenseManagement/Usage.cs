#region Namespace

using System;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.LicenseManagement
{
    /// <summary>
    /// Represents a metered usage of a module.
    /// </summary>
    [Serializable]
    [DataContract]
    public class Usage
    {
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
        /// Gets or sets the usage module code.
        /// </summary>
        [DataMember]
        public string UsageModuleCode { get; set; }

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
        /// Gets or sets the threshold.
        /// </summary>
        [DataMember]
        public double Threshold { get; set; }

        /// <summary>
        /// Gets or sets the minimum capacity usage.
        /// </summary>
        [DataMember]
        public double? MinimumCapacityUsage { get; set; }

        /// <summary>
        /// Gets or sets the maximum capacity usage.
        /// </summary>
        [DataMember]
        public double? MaximumCapacityUsage { get; set; }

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
