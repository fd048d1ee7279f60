#region Namespace

using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.TenantManagement
{
    /// <summary>
    /// Represents the details of a tenant.
    /// </summary>
    [Serializable]
    [DataContract]
    [EntityIdentifier(Name = "TenantDetails")]
    public partial class TenantDetails : BaseEntity
    {
        /// <summary>
        /// Gets or sets the tenant code.
        /// </summary>
        [DataMember]
        public string TenantCode { get; set; }

        /// <summary>
        /// Gets or sets the tenant code string.
        /// </summary>
        [DataMember]
        public string TenantCodeString { get; set; }

        /// <summary>
        /// Gets or sets the tenant name.
        /// </summary>
        [DataMember]
        public string TenantName { get; set; }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        [DataMember]
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the URL.
        /// </summary>
        [DataMember]
        public string URL { get; set; }

        /// <summary>
        /// Gets or sets the website.
        /// </summary>
        [DataMember]
        public string Website { get; set; }

        /// <summary>
        /// Gets or sets the parent tenant id.
        /// </summary>
        [DataMember]
        public string ParentTenantId { get; set; }

        /// <summary>
        /// Gets or sets the parent tenant.
        /// </summary>
        [DataMember]
        public TenantDetails ParentTenant { get; set; }

        /// <summary>
        /// Gets or sets the child tenant.
        /// </summary>
        [DataMember]
        public Dictionary<string, TenantDetails> childTenant { get; set; }

        /// <summary>
        /// Gets or sets the address ID.
        /// </summary>
        [DataMember]
        public string AddressID { get; set; }

        /// <summary>
        /// Gets or sets the contact id.
        /// </summary>
        [DataMember]
        public string ContactId { get; set; }

        /// <summary>
        /// Gets or sets the billing address id.
        /// </summary>
        [DataMember]
        public string BillingAddressId { get; set; }

        /// <summary>
        /// Gets or sets the billing contact id.
        /// </summary>
        [DataMember]
        public string BillingContactId { get; set; }

        /// <summary>
        /// Gets or sets the billing type.
        /// </summary>
        [DataMember]
        public string BillingType { get; set; }

        /// <summary>
        /// Gets or sets the payment type.
        /// </summary>
        [DataMember]
        public string PaymentType { get; set; }

        /// <summary>
        /// Gets or sets the bill other.
        /// </summary>
        [DataMember]
        public bool BillOther { get; set; }

        /// <summary>
        /// Gets or sets the enable auto debit.
        /// </summary>
        [DataMember]
        public bool EnableAutoDebit { get; set; }

        /// <summary>
        /// Gets or sets the is product admin.
        /// </summary>
        [DataMember]
        public bool IsProductAdmin { get; set; }

        /// <summary>
        /// Gets or sets the is self registered.
        /// </summary>
        [DataMember]
        public bool IsSelfRegistered { get; set; }

        /// <summary>
        /// Gets or sets the company size.
        /// </summary>
        [DataMember]
        public string CompanySize { get; set; }

        /// <summary>
        /// Gets or sets the approval status.
        /// </summary>
        [DataMember]
        public string ApprovalStatus { get; set; }

        /// <summary>
        /// Gets or sets the data partition id.
        /// </summary>
        [DataMember]
        public string DataPartitionId { get; set; }

        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        [DataMember]
        public bool? Status { get; set; }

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
