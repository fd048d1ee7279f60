/*
 * Carries optional filters and paging for a payment audit search. Nullable and reference-typed
 * members can be left unset, while the two paging ints always carry a value.
 */
using System;
using System.Runtime.Serialization;

namespace NorbeVex.Billing.Model
{
    [DataContract]
    [Serializable]
    public class PaymentAuditSearchCondition
    {
        [DataMember]
        public string TransactionId { get; set; }

        /// <summary>
        /// The date and amount bounds are nullable, so either end of a range can be left open.
        /// </summary>
        [DataMember]
        public DateTime? FromDate { get; set; }

        [DataMember]
        public DateTime? ToDate { get; set; }

        [DataMember]
        public PaymentAccountType? AccountType { get; set; }

        [DataMember]
        public Guid? InvoiceId { get; set; }

        [DataMember]
        public string InvoiceNo { get; set; }

        /// <summary>
        /// Filters audits across a set of tenants, the same way IPaymentDAL.SearchAccountSettings
        /// takes a tenant id array.
        /// </summary>
        [DataMember]
        public Guid[] TenantIds { get; set; }

        [DataMember]
        public double? MinAmount { get; set; }

        [DataMember]
        public double? MaxAmount { get; set; }

        [DataMember]
        public string Status { get; set; }

        /// <summary>
        /// Paging values are non-nullable ints and default to 0 when not set.
        /// </summary>
        [DataMember]
        public int PageSize { get; set; }

        [DataMember]
        public int PageNo { get; set; }
    }
}
