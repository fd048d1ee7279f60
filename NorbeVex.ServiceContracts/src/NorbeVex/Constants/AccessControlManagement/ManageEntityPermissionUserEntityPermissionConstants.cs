namespace NorbeVex.Constants.AccessControlManagement
{
    /// <summary>
    /// Holds the resource ids checked when viewing, adding, deleting or editing user entity
    /// permissions; callers compare against these exact strings, so changing a value breaks stored
    /// permission grants.
    /// </summary>
    public class ManageEntityPermissionUserEntityPermissionConstants
    {
        /// <summary>
        /// Resource Id for View User Entity Permission Permission
        /// </summary>
        public const string ViewUserEntityPermission = "View_UserEntityPermission";
        /// <summary>
        /// Resource Id for Add User Entity Permission Permission
        /// </summary>
        public const string AddUserEntityPermission = "Add_UserEntityPermission";
        /// <summary>
        /// Resource Id for Delete User Entity Permission Permission
        /// </summary>
        public const string DeleteUserEntityPermission = "Delete_UserEntityPermission";
        /// <summary>
        /// Resource Id for Edit User Entity Permission Permission
        /// </summary>
        public const string EditUserEntityPermission = "Edit_UserEntityPermission";
    }
}
