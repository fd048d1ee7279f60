/*
 * Serializable record of one billing run for a tenant, holding the package, price plan, frequency,
 * status, resulting invoice, timing and any exception text. Each enum-typed property is a view
 * over a stored integer field, so both the raw number and the enum are data members of the
 * contract.
 */
namespace NorbeVex.Billing.Model
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Billing Audit
    /// </summary>
    [DataContract]
    [Serializable]
    public class BillingAudit
    {
        [DataMember]public Guid Id { get; set; }
        [DataMember]public Guid TenantId { get; set; }
        [DataMember]public Guid ParentTenantId { get; set; }
        [DataMember]public Guid? PackageId { get; set; }
        [DataMember]public Guid? PricePlanId { get; set; }
        [DataMember]
        public int? BillingFrequencyValue { get; set; }
        [DataMember]
        public BillFrequency BillFrequency {
            // A null stored value reads as Monthly, but every assignment through this setter
            // stores a number, so the raw field stays null only if it is never set.
            get { return BillingFrequencyValue.HasValue ? (BillFrequency)BillingFrequencyValue.Value : BillFrequency.Monthly; } 
            set { BillingFrequencyValue = (int)value; } 
        }
        [DataMember]
        public int BillingAuditStatusValue { get; set; }
        [DataMember]
        public BillingAuditStatus BillingAuditStatus
        {
            get { return (BillingAuditStatus)BillingAuditStatusValue; }
            set { BillingAuditStatusValue = (int)value; }
        }
        [DataMember]
        public Guid? InvoiceId { get; set; }
        [DataMember]
        public string InvoiceNo { get; set; }
        [DataMember]
        public DateTime TimeStamp { get; set; }
        [DataMember]
        public DateTime InvoiceDate { get; set; }
        [DataMember]
        public double? Duration { get; set; }
        [DataMember]
        public string ExceptionDetails { get; set; }
    }
}
