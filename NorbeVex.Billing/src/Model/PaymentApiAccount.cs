/*
 * Holds one tenant's credentials for a payment account of a given type, serialized for service
 * calls. The type is stored as an int and exposed through an enum view.
 */
using System;
using System.Runtime.Serialization;

namespace NorbeVex.Billing.Model
{
    [DataContract]
    [Serializable]
    public class PaymentApiAccount
    {
        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public Guid TenantId { get; set; }

        [DataMember]
        public string AppId { get; set; }

        [DataMember]
        public string UserName { get; set; }

        [DataMember]
        public string Password { get; set; }

        [DataMember]
        public string Signature { get; set; }

        [DataMember]
        public string Email { get; set; }

        /// <summary>
        /// Backing value for AccountType. Both members are DataMembers, so the type is serialized
        /// twice and whichever is set last during deserialization wins.
        /// </summary>
        [DataMember]
        public int AccountTypeValue { get; set; }
        [DataMember]
        public PaymentAccountType AccountType
        {
            // The cast does not validate, so an int such as 7 yields an undefined enum value
            // rather than an exception.
            get { return (PaymentAccountType)AccountTypeValue; }
            set { AccountTypeValue = (int)value; }
        }

        [DataMember]
        public bool Mode { get; set; }
    }
}
