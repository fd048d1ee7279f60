/*
 * Holds the privilege identifiers as string constants. Each value is a verb (Add, Delete, Insert,
 * Search, Update or View), an underscore and an entity name, and each field name is the same text
 * without the underscore. Because these are const fields, C# copies the values into every assembly
 * that reads them, so changing a string means rebuilding those assemblies too.
 */
namespace NorbeVex.ServiceContracts.AccessControlManagement
{
    /// <summary>
    /// Identifiers of the privileges that the services check (Verb_Entity, as the Privilege table holds them).
    /// </summary>
    public static class PrivilegeConstants
    {
        /// <summary>
        /// Add privileges, one for each entity. Add_UserRole has no Update or View counterpart
        /// here.
        /// </summary>
        public const string AddPackage = "Add_Package";
        public const string AddPackageSettings = "Add_PackageSettings";
        public const string AddPickupList = "Add_PickupList";
        public const string AddPickupListValue = "Add_PickupListValue";
        public const string AddRole = "Add_Role";
        public const string AddRoleFeature = "Add_RoleFeature";
        public const string AddRolePrivilege = "Add_RolePrivilege";
        public const string AddRoleSettings = "Add_RoleSettings";
        public const string AddTenant = "Add_Tenant";
        public const string AddTenantSettings = "Add_TenantSettings";
        public const string AddUserRole = "Add_UserRole";
        /// <summary>
        /// Delete privileges cover the same eleven entities as the Add group.
        /// </summary>
        public const string DeletePackage = "Delete_Package";
        public const string DeletePackageSettings = "Delete_PackageSettings";
        public const string DeletePickupList = "Delete_PickupList";
        public const string DeletePickupListValue = "Delete_PickupListValue";
        public const string DeleteRole = "Delete_Role";
        public const string DeleteRoleFeature = "Delete_RoleFeature";
        public const string DeleteRolePrivilege = "Delete_RolePrivilege";
        public const string DeleteRoleSettings = "Delete_RoleSettings";
        public const string DeleteTenant = "Delete_Tenant";
        public const string DeleteTenantSettings = "Delete_TenantSettings";
        public const string DeleteUserRole = "Delete_UserRole";
        /// <summary>
        /// This is the only Insert privilege, and it applies to the tenant licence alone.
        /// </summary>
        public const string InsertTenantLicense = "Insert_TenantLicense";
        /// <summary>
        /// Search privileges. Search_OtherTenantRoles names a scope of roles rather than a plain
        /// entity.
        /// </summary>
        public const string SearchOtherTenantRoles = "Search_OtherTenantRoles";
        public const string SearchTenant = "Search_Tenant";
        /// <summary>
        /// Update privileges cover the Add entities except UserRole, and add TenantLicense.
        /// </summary>
        public const string UpdatePackage = "Update_Package";
        public const string UpdatePackageSettings = "Update_PackageSettings";
        public const string UpdatePickupList = "Update_PickupList";
        public const string UpdatePickupListValue = "Update_PickupListValue";
        public const string UpdateRole = "Update_Role";
        public const string UpdateRoleFeature = "Update_RoleFeature";
        public const string UpdateRolePrivilege = "Update_RolePrivilege";
        public const string UpdateRoleSettings = "Update_RoleSettings";
        public const string UpdateTenant = "Update_Tenant";
        public const string UpdateTenantLicense = "Update_TenantLicense";
        public const string UpdateTenantSettings = "Update_TenantSettings";
        /// <summary>
        /// View privileges cover eight entities: Package, PackageSettings, PickupList,
        /// PickupListValue, Role, RoleFeature, RoleSettings and Tenant.
        /// </summary>
        public const string ViewPackage = "View_Package";
        public const string ViewPackageSettings = "View_PackageSettings";
        public const string ViewPickupList = "View_PickupList";
        public const string ViewPickupListValue = "View_PickupListValue";
        public const string ViewRole = "View_Role";
        public const string ViewRoleFeature = "View_RoleFeature";
        public const string ViewRoleSettings = "View_RoleSettings";
        public const string ViewTenant = "View_Tenant";
    }
}
