#region Namespace

using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using NorbeVex.Model.UserManagement;

#endregion Namespace

namespace NorbeVex.Model.TenantManagement
{
    /// <summary>
    /// Represents a tenant with its details, contact, address, types and administrator.
    /// </summary>
    [Serializable]
    [DataContract]
    [EntityIdentifier(Name = "Tenant")]
    public class Tenant : BaseEntity
    {
        /// <summary>
        /// Gets or sets the tenant details.
        /// </summary>
        [DataMember]
        public TenantDetails TenantDetails { get; set; }

        /// <summary>
        /// Gets or sets the contact detail.
        /// </summary>
        [DataMember]
        public ContactDetails ContactDetail { get; set; }

        /// <summary>
        /// Gets or sets the address.
        /// </summary>
        [DataMember]
        public Address Address { get; set; }

        /// <summary>
        /// Gets or sets the types.
        /// </summary>
        [DataMember]
        public List<TenantType> Types { get; set; }

        /// <summary>
        /// Gets or sets the tenant admin userdetail.
        /// </summary>
        [DataMember]
        public User TenantAdminUserdetail { get; set; }

        /// <summary>
        /// Gets or sets the tenant admin membershipdetail.
        /// </summary>
        [DataMember]
        public MembershipDetails TenantAdminMembershipdetail { get; set; }

        /// <summary>
        /// Gets or sets the reseller admin role.
        /// </summary>
        [DataMember]
        public bool? ResellerAdminRole { get; set; }
    }
}
