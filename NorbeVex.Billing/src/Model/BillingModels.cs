/*
 * Defines the data-contract enums shared by billing models and service operations: billing mode,
 * frequency, invoice status and type, payment account type and mode, audit status, factor type and
 * card type. Each member has an explicit integer, so stored or serialized numbers keep their
 * meaning when members are reordered.
 */
using System;
using System.Runtime.Serialization;

namespace NorbeVex.Billing.Model
{
    /// <summary>
    /// Billing mode
    /// </summary>
    [DataContract]
    public enum BillCycleMode
    {
        [EnumMember]
        Postpaid = 0,

        [EnumMember]
        Prepaid = 1
    }

    /// <summary>
    /// Bill frequency
    /// </summary>
    [DataContract]
    public enum BillFrequency
    {
        [EnumMember]
        Monthly = 0,

        [EnumMember]
        Quarterly = 1,

        [EnumMember]
        Semiannual = 2,

        [EnumMember]
        Annual = 3
    }

    [DataContract]
    public enum InvoiceStatus
    {
        [EnumMember]
        Current = 0,

        [EnumMember]
        Paid = 1,

        [EnumMember]
        UnPaid = 2,

        [EnumMember]
        Other = 3,

        [EnumMember]
        Cancelled = 4,
    }

    /// <summary>
    /// PaymentApiAccount and PaymentAudit cast this enum to and from an int field, so renumbering
    /// members changes how stored values read.
    /// </summary>
    [DataContract]
    public enum PaymentAccountType
    {
        [EnumMember]
        PayPal = 0,

        [EnumMember]
        CreditCard = 1,

        [EnumMember]
        Other = 2
    }

    /// <summary>
    /// Marked as flags with power-of-two values, so statuses combine bitwise; for example Progress
    /// | Failed is 1 + 4 = 5. Unlike the other enums, it has no member with value 0.
    /// </summary>
    [Flags]
    [DataContract]
    public enum BillingAuditStatus {
        [EnumMember]
        Progress = 1,

        [EnumMember]
        Success = 2,

        [EnumMember]
        Failed = 4,
    }

    [DataContract]
    public enum FactorType
    {
        [EnumMember]
        Flat = 0,

        [EnumMember]
        Each = 1,
    }

    [DataContract]
    public enum InvoiceType
    {
        [EnumMember]
        Regular = 0,

        [EnumMember]
        Adjustment = 1,
    }

    [DataContract]
    public enum PaymentMode
    {
        [EnumMember]
        Card = 0,

        [EnumMember]
        Cash = 1,

        [EnumMember]
        Manual = 2,

        [EnumMember]
        Credit = 3,
    }

    [DataContract]
    public enum CreditCardType {
        [EnumMember]
        MasterCard = 0,

        [EnumMember]
        Visa = 1,

        [EnumMember]
        Discover = 2,

        [EnumMember]
        AmericanExpress = 3,
    }
}
