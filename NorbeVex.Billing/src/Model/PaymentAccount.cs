/*
 * Defines the serializable payment-account types. The base account holds the tenant, the account
 * type, a store key, e-mail, currency and audit fields. Its subclasses add PayPal pre-approval
 * data and credit-card details. The KnownType attributes on the base let the DataContract
 * serializer carry a PayPalAccount or CreditCardAccount where a PaymentAccount is declared.
 * PaymentAccountSetting adds no members and is the entity type of the payment context's
 * PaymentAccountSettings set.
 */
using System;
using System.Runtime.Serialization;

namespace NorbeVex.Billing.Model {

    /// <summary>
    /// Represents the base account
    /// </summary>
    [Serializable]
    [DataContract]
    [KnownType(typeof(PayPalAccount))]
    [KnownType(typeof(CreditCardAccount))]
    public class PaymentAccount {

        [DataMember]
        public Guid TenantId { get; set; }

        [DataMember]
        public int AccountTypeValue { get; set; }

        /// <summary>
        /// Unchecked cast over AccountTypeValue, so the enum and the int always agree.
        /// </summary>
        [DataMember]
        public PaymentAccountType AccountType {
            get {
                return (PaymentAccountType)this.AccountTypeValue;
            }
            set {
                this.AccountTypeValue = (int)value;
            }
        }

        [DataMember]
        public string StoreKey { get; set; }

        [DataMember]
        public string Email { get; set; }

        [DataMember]
        public string CurrencyCode { get; set; }

        [DataMember]
        public string CreatedBy { get; set; }

        [DataMember]
        public DateTime CreatedOn { get; set; }

        [DataMember]
        public string UpdatedBy { get; set; }

        [DataMember]
        public DateTime? UpdatedOn { get; set; }

        /// <summary>
        /// Active - Inactive Flag
        /// </summary>
        [DataMember]
        public bool Status { get; set; }
    }

    [Serializable]
    [DataContract]
    public class PaymentAccountSetting : PaymentAccount {
    }

    /// <summary>
    /// Represents the tenant pay pal account
    /// </summary>
    [Serializable]
    [DataContract]
    public class PayPalAccount : PaymentAccount {

        [DataMember]
        public string PreApprovalKey { get; set; }

        [DataMember]
        public PreapprovalDetails PreapprovalDetails { get; set; }

    }

    /// <summary>
    /// Represents the tenant credit card account
    /// </summary>
    [Serializable]
    [DataContract]
    public class CreditCardAccount : PaymentAccount {

        [DataMember]
        public CreditCardInfo CreditCardInfo { get; set; }

    }

    /// <summary>
    /// Represents the tenant cradit card information
    /// </summary>
    [Serializable]
    [DataContract]
    public class CreditCardInfo {
        /// <summary>
        /// Every field of this class, card number and CCV included, is a data member and goes out
        /// wherever the object is serialized.
        /// </summary>
        [DataMember]
        public string PaymentProfileId { get; set; }

        [DataMember]
        public string CustomerProfileId { get; set; }

        [DataMember]
        public string CardNumber { get; set; }

        [DataMember]
        public string CardType { get; set; }

        [DataMember]
        public string CCV { get; set; }

        [DataMember]
        public int ExpireMonth { get; set; }

        [DataMember]
        public int ExpireYear { get; set; }

        [DataMember]
        public ShippingAddress Address { get; set; }
    }
}
