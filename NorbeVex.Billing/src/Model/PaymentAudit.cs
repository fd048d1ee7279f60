/*
 * Records one payment transaction attempt for an invoice and tenant: amount, attempt count,
 * free-text status and details. The account type is stored as an int.
 */
using System;
using System.Runtime.Serialization;

namespace NorbeVex.Billing.Model
{
    [DataContract]
    [Serializable]
    public class PaymentAudit
    {
        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public string TransactionId { get; set; }

        [DataMember]
        public DateTime TransactionDate { get; set; }

        /// <summary>
        /// Backing int for AccountType. The enum getter casts without checking that the value is
        /// defined.
        /// </summary>
        [DataMember]
        public int AccountTypeValue { get; set; }
        [DataMember]
        public PaymentAccountType AccountType
        {
            get { return (PaymentAccountType)AccountTypeValue; }
            set { AccountTypeValue = (int)value; }
        }

        [DataMember]
        public string Details { get; set; }

        [DataMember]
        public Guid InvoiceId { get; set; }

        [DataMember]
        public string InvoiceNo { get; set; }

        [DataMember]
        public Guid TenantId { get; set; }

        [DataMember]
        public double Amount { get; set; }

        [DataMember]
        public int Attempt { get; set; }

        /// <summary>
        /// Status is free text here rather than the BillingAuditStatus enum.
        /// </summary>
        [DataMember]
        public string Status { get; set; }
    }
}
