using System;
using System.Runtime.Serialization;

namespace NorbeVex.AuthServer.Core.Models.User
{
    /// <summary>
    /// A user of a tenant as the authorization server reads it: the user record and its
    /// membership (user name, email, tenant).
    /// </summary>
    [Serializable]
    [DataContract]
    public partial class User
    {
        [DataMember] public string Id { get; set; }
        [DataMember] public string MembershipId { get; set; }
        [DataMember] public string TenantId { get; set; }
        [DataMember] public string UserName { get; set; }
        [DataMember] public string FirstName { get; set; }
        [DataMember] public string LastName { get; set; }
        [DataMember] public string Email { get; set; }
        [DataMember] public bool Status { get; set; }
    }
}
