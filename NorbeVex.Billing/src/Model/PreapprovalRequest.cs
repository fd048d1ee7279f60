/*
 * Carries the inputs for creating a payment preapproval: tenant, date range, currency, payer email
 * and return/cancel URLs.
 */
using System;
using System.Runtime.Serialization;

namespace NorbeVex.Billing.Model
{
    [DataContract]
    [Serializable]
    public class PreapprovalRequest
    {
        [DataMember]
        public Guid TenantId { get; set; }
        /// <summary>
        /// Both dates are non-nullable DateTime values, so an omitted date arrives as
        /// DateTime.MinValue.
        /// </summary>
        [DataMember]
        public DateTime StartingDate { get; set; }
        [DataMember]
        public DateTime EndingDate { get; set; }
        [DataMember]
        public string CurrencyCode { get; set; }
        [DataMember]
        public string Email { get; set; }
        [DataMember]
        public string ReturnUrl { get; set; }
        [DataMember]
        public string CancelUrl { get; set; }
    }
}
