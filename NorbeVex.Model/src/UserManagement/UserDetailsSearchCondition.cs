#region Namespace

using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.UserManagement
{
    /// <summary>
    /// Search condition of the user details.
    /// </summary>
    [Serializable]
    [DataContract]
    public class UserDetailsSearchCondition : ISearchCondition
    {
        /// <summary>
        /// Gets or sets the condition.
        /// </summary>
        [DataMember]
        public string Condition { get; set; }

        /// <summary>
        /// Gets or sets the tenant id.
        /// </summary>
        [DataMember]
        public string TenantId { get; set; }

        /// <summary>
        /// Gets or sets the tenant ids.
        /// </summary>
        [DataMember]
        public List<string> TenantIds { get; set; }

        /// <summary>
        /// Gets or sets the user name.
        /// </summary>
        [DataMember]
        public string UserName { get; set; }

        /// <summary>
        /// Gets or sets the email id.
        /// </summary>
        [DataMember]
        public string EmailId { get; set; }

        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        [DataMember]
        public string Password { get; set; }

        /// <summary>
        /// Gets or sets the membership id.
        /// </summary>
        [DataMember]
        public string MembershipId { get; set; }

        /// <summary>
        /// Gets or sets the address id.
        /// </summary>
        [DataMember]
        public string AddressId { get; set; }

        /// <summary>
        /// Gets or sets the search value.
        /// </summary>
        [DataMember]
        public string SearchValue { get; set; }

        /// <summary>
        /// Gets or sets the search values.
        /// </summary>
        [DataMember]
        public List<string> SearchValues { get; set; }

        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        [DataMember]
        public bool Status { get; set; }

        /// <summary>
        /// Gets or sets the is approved.
        /// </summary>
        [DataMember]
        public bool IsApproved { get; set; }

        /// <summary>
        /// Gets or sets the sort string.
        /// </summary>
        [DataMember]
        public string SortString { get; set; }

        /// <summary>
        /// Gets or sets the sort expression.
        /// </summary>
        [DataMember]
        public string SortExpression { get; set; }

        /// <summary>
        /// Gets or sets the record start.
        /// </summary>
        [DataMember]
        public int RecordStart { get; set; }

        /// <summary>
        /// Gets or sets the record end.
        /// </summary>
        [DataMember]
        public int RecordEnd { get; set; }

        /// <summary>
        /// Gets or sets the set total count.
        /// </summary>
        [DataMember]
        public bool? SetTotalCount { get; set; }
    }
}
