/*
 * Describes a payment preapproval as a set of optional fields, covering approval state, limits,
 * schedule, payer and redirect URLs. Almost every value type is nullable, so a missing field stays
 * distinct from a zero or false value.
 */
using System;
using System.Runtime.Serialization;

namespace NorbeVex.Billing.Model
{
    [DataContract]
    [Serializable]
    public class PreapprovalDetails
    {
        /// <summary>
        /// Nullable, so an unknown approval state is distinct from false.
        /// </summary>
        [DataMember]
        public bool? Approved { get; set; }

        [DataMember]
        public string CancelUrl { get; set; }

        [DataMember]
        public int? CurPayments { get; set; }

        /// <summary>
        /// Money amounts in this class are decimal, while the other billing models here use double.
        /// </summary>
        [DataMember]
        public decimal? CurPaymentsAmount { get; set; }

        [DataMember]
        public int? CurPeriodAttempts { get; set; }

        /// <summary>
        /// Dates in this class are plain strings, unlike PreapprovalRequest, which uses DateTime,
        /// so callers must parse them.
        /// </summary>
        [DataMember]
        public string CurPeriodEndingDate { get; set; }

        [DataMember]
        public string CurrencyCode { get; set; }

        [DataMember]
        public int? DateOfMonth { get; set; }

        [DataMember]
        public string DayOfWeek { get; set; }

        [DataMember]
        public bool? DisplayMaxTotalAmount { get; set; }

        [DataMember]
        public string EndingDate { get; set; }

        [DataMember]
        public string FeesPayer { get; set; }

        /// <summary>
        /// The payment limits are all nullable, so an absent limit reads as null rather than 0.
        /// </summary>
        [DataMember]
        public decimal? MaxAmountPerPayment { get; set; }

        [DataMember]
        public int? MaxNumberOfPayments { get; set; }

        [DataMember]
        public int? MaxNumberOfPaymentsPerPeriod { get; set; }

        [DataMember]
        public decimal? MaxTotalAmountOfAllPayments { get; set; }

        [DataMember]
        public string Memo { get; set; }

        [DataMember]
        public string PaymentPeriod { get; set; }

        [DataMember]
        public string PinType { get; set; }

        [DataMember]
        public string ReturnUrl { get; set; }

        [DataMember]
        public string SenderEmail { get; set; }

        [DataMember]
        public string StartingDate { get; set; }

        [DataMember]
        public string Status { get; set; }

        /// <summary>
        /// RedirectUrl sits alongside ReturnUrl and CancelUrl as a separate field.
        /// </summary>
        [DataMember]
        public string RedirectUrl { get; set; }
    }
}
