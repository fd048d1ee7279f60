#region Namespace

using System;
using System.Runtime.Serialization;
using NorbeVex.Model.TenantManagement;

#endregion Namespace

namespace NorbeVex.Model.UserManagement
{
    /// <summary>
    /// Represents a user with the user's membership and address.
    /// </summary>
    [Serializable]
    [DataContract]
    [EntityIdentifier(Name = "UserDetails")]
    public class UserDetails : BaseEntity
    {
        /// <summary>
        /// Gets or sets the user.
        /// </summary>
        [DataMember]
        public User User { get; set; }

        /// <summary>
        /// Gets or sets the membership details.
        /// </summary>
        [DataMember]
        public MembershipDetails MembershipDetails { get; set; }

        /// <summary>
        /// Gets or sets the address.
        /// </summary>
        [DataMember]
        public Address Address { get; set; }
    }
}
