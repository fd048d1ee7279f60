using System;

namespace NorbeVex.RestApiSDK.DomainModels
{
    /// <summary>
    /// Body of AclClient.ValidateUser.
    /// </summary>
    public class LogOnDTO
    {
        public string company_code { get; set; }
        public string username { get; set; }
        public string password { get; set; }
    }

    /// <summary>
    /// Body of the user-role calls: one user with several roles in one tenant, or one role across
    /// several tenants.
    /// </summary>
    public class UserRolesDTO
    {
        public Guid user_id { get; set; }
        public string[] role_ids { get; set; }
        public Guid tenant_id { get; set; }
        public string role_id { get; set; }
        public Guid[] tenant_ids { get; set; }
    }

    /// <summary>
    /// Role as returned by the role lookups of AclClient. The web application serves no ACL
    /// endpoint, so no member is known yet.
    /// </summary>
    public class RoleDTO
    {
    }

    /// <summary>
    /// Body of AclClient.ExplicitUpdateUserRoles; its members are set by the caller's endpoint,
    /// which the web application does not serve yet.
    /// </summary>
    public class UpdateUserRolesDTO
    {
    }
}
