#region Namespace

using System;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.TenantManagement
{
    /// <summary>
    /// Search condition of the tenant details.
    /// </summary>
    [Serializable]
    [DataContract]
    public class TenantDetailsSearchCondition : SearchCondition
    {
        /// <summary>
        /// Gets or sets the tenant ids.
        /// </summary>
        [DataMember]
        public Guid[] TenantIds { get; set; }

        /// <summary>
        /// Gets or sets the parent tenant id.
        /// </summary>
        [DataMember]
        public Guid ParentTenantId { get; set; }

        /// <summary>
        /// Gets or sets the tenant name.
        /// </summary>
        [DataMember]
        public string TenantName { get; set; }

        /// <summary>
        /// Gets or sets the tenant code string.
        /// </summary>
        [DataMember]
        public string TenantCodeString { get; set; }

        /// <summary>
        /// Gets or sets the tenant type id.
        /// </summary>
        [DataMember]
        public string TenantTypeId { get; set; }

        /// <summary>
        /// Gets or sets the search value.
        /// </summary>
        [DataMember]
        public string SearchValue { get; set; }

        /// <summary>
        /// Gets or sets the url.
        /// </summary>
        [DataMember]
        public string Url { get; set; }

        /// <summary>
        /// Gets or sets the web site.
        /// </summary>
        [DataMember]
        public string WebSite { get; set; }

        /// <summary>
        /// Gets or sets the contact first name.
        /// </summary>
        [DataMember]
        public string ContactFirstName { get; set; }

        /// <summary>
        /// Gets or sets the contact last name.
        /// </summary>
        [DataMember]
        public string ContactLastName { get; set; }

        /// <summary>
        /// Gets or sets the contact email.
        /// </summary>
        [DataMember]
        public string ContactEmail { get; set; }

        /// <summary>
        /// Gets or sets the contact phone.
        /// </summary>
        [DataMember]
        public string ContactPhone { get; set; }

        /// <summary>
        /// Gets or sets the contact fax.
        /// </summary>
        [DataMember]
        public string ContactFax { get; set; }

        /// <summary>
        /// Gets or sets the approval status.
        /// </summary>
        [DataMember]
        public string[] ApprovalStatus { get; set; }

        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        [DataMember]
        public bool Status { get; set; }

        /// <summary>
        /// Gets or sets the is self registered.
        /// </summary>
        [DataMember]
        public bool? IsSelfRegistered { get; set; }

        /// <summary>
        /// Gets or sets the enable auto debit.
        /// </summary>
        [DataMember]
        public bool? EnableAutoDebit { get; set; }

        /// <summary>
        /// Gets or sets the has child tenants.
        /// </summary>
        [DataMember]
        public bool? HasChildTenants { get; set; }

        /// <summary>
        /// Gets or sets the has online users.
        /// </summary>
        [DataMember]
        public bool? HasOnlineUsers { get; set; }

        /// <summary>
        /// Gets or sets the with out payment account.
        /// </summary>
        [DataMember]
        public bool? WithOutPaymentAccount { get; set; }

        /// <summary>
        /// Gets or sets the created year.
        /// </summary>
        [DataMember]
        public int CreatedYear { get; set; }

        /// <summary>
        /// Gets or sets the data partition id.
        /// </summary>
        [DataMember]
        public Guid DataPartitionId { get; set; }

        /// <summary>
        /// Gets or sets the sort direction.
        /// </summary>
        [DataMember]
        public string SortDirection { get; set; }

        /// <summary>
        /// Gets or sets the page no.
        /// </summary>
        [DataMember]
        public int PageNo { get; set; }

        /// <summary>
        /// Gets or sets the page size.
        /// </summary>
        [DataMember]
        public int PageSize { get; set; }
    }
}
