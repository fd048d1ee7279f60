/*
 * Association result and role names as plain string constants: Success, Admin and User.
 */
namespace NorbeVex.Model.UserManagement
{
    public static class TenantUserAssociationConstants
    {
        public const string Success = "Success";
        public const string Admin = "Admin";
        public const string User = "User";
    }
}
