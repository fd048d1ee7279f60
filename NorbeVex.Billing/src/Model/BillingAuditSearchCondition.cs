namespace NorbeVex.Billing.Model
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Filters for audit searches. Each filter is nullable and is meant to be used only when set.
    /// PageSize and PageNo are plain ints, so when left unset they arrive as zero.
    /// </summary>
    [DataContract]
    public class BillingAuditSearchCondition
    {
        /// <summary>
        /// Gets or sets TenantId
        /// </summary>
        [DataMember]
        public Guid? TenantId { get; set; }

        /// <summary>
        /// Gets or sets InvoiceId
        /// </summary>
        [DataMember]
        public Guid? InvoiceId { get; set; }

        /// <summary>
        /// Gets or sets InvoiceNo
        /// </summary>
        [DataMember]
        public string InvoiceNo { get; set; }

        /// <summary>
        /// Gets or sets InvoiceDate
        /// </summary>
        [DataMember]
        public DateTime? InvoiceDate { get; set; }

        /// <summary>
        /// Gets or sets BillFrequency
        /// </summary>
        [DataMember]
        public BillFrequency? BillFrequency { get; set; }

        /// <summary>
        /// Gets or sets BillingAuditStatus
        /// </summary>
        [DataMember]
        public BillingAuditStatus? BillingAuditStatus { get; set; }

        /// <summary>
        /// Gets or sets PageSize
        /// </summary>
        [DataMember]
        public int PageSize { get; set; }

        /// <summary>
        /// Gets or sets PageNo
        /// </summary>
        [DataMember]
        public int PageNo { get; set; }
    }
}
