using System.Collections.Generic;
using NorbeVex.ServiceContracts.AccessControlManagement;
using NorbeVex.Library;
using NorbeVex.Model.AccessControlManagement;

namespace NorbeVex.ServiceProxies.AccessControlManagement
{
    /// <summary>
    /// Manages the Security Roles of the system
    /// </summary>
    public static class RoleProxy
    {

        #region Create, Update, Delete


        /// <summary>
        /// Adds the role.
        /// </summary>
        /// <param name="tenantCode">The tenant code.</param>
        /// <param name="roleName">Name of the role.</param>
        /// <param name="description">The description.</param>
        /// <returns></returns>
        public static string AddRole(string tenantCode, string roleName, string description)
        {
            // The role service is resolved on every call, the same way as in PrivilegeProxy. A
            // registered object that does not implement IRoleService throws InvalidCastException,
            // and a null lookup result throws NullReferenceException at the call.
            return ((IRoleService)ServiceLocator.GetServiceImplementation(typeof(IRoleService))).AddRole(tenantCode, roleName, description);
        }

        /// <summary>
        /// Adds the role.
        /// </summary>
        /// <param name="tenantCode">The tenant code.</param>
        /// <param name="roleName">Name of the role.</param>
        /// <param name="description">The description.</param>
        /// <param name="serviceIds">The service ids.</param>
        /// <returns></returns>
        public static string AddRole(string tenantCode, string roleName, string description, string[] serviceIds)
        {
            // A null fourth argument is ambiguous between this overload and the string
            // roleQualifierQuery overload, because null converts to both string and string[]. The
            // compiler rejects the call unless it is cast to (string[]) or (string).
            return ((IRoleService)ServiceLocator.GetServiceImplementation(typeof(IRoleService))).AddRole(tenantCode, roleName, description, serviceIds);
        }

        /// <summary>
        /// Adds the role details.
        /// </summary>
        /// <param name="roleDetails">The role details.</param>
        /// <returns></returns>
        public static string AddRole(Role roleDetails)
        {
            // Role is a separate type with one parameter, so this overload never competes with the
            // string overloads.
            return ((IRoleService)ServiceLocator.GetServiceImplementation(typeof(IRoleService))).AddRole(roleDetails);
        }


        /// <summary>
        /// Adds the role with role qualifier.
        /// </summary>
        /// <param name="tenantCode">The tenant code.</param>
        /// <param name="roleName">Name of the role.</param>
        /// <param name="description">The description.</param>
        /// <param name="roleQualifierQuery">The role qualifier query.</param>
        /// <returns></returns>
        public static string AddRole(string tenantCode, string roleName, string description, string roleQualifierQuery)
        {
            // This shares its arity and leading types with the serviceIds overload. Passing a
            // literal null as the last argument needs an explicit cast to choose one of them.
            return ((IRoleService)ServiceLocator.GetServiceImplementation(typeof(IRoleService))).AddRole(tenantCode, roleName, description, roleQualifierQuery);
        }

        /// <summary>
        /// Adds the role details with role qualifier.
        /// </summary>
        /// <param name="roleDetails">The role details.</param>
        /// <param name="roleQualifierQuery">The role qualifier query.</param>
        /// <returns></returns>
        public static string AddRole(Role roleDetails, string roleQualifierQuery)
        {
            // This forwards both arguments unchanged, and the service alone interprets the
            // qualifier query.
            return ((IRoleService)ServiceLocator.GetServiceImplementation(typeof(IRoleService))).AddRole(roleDetails, roleQualifierQuery);
        }

        /// <summary>
        /// Adds the roles in bulk.
        /// </summary>
        /// <param name="roles">Complete list of roles.</param>
        public static void AddRoles(List<Role> roles)
        {
            ((IRoleService)ServiceLocator.GetServiceImplementation(typeof(IRoleService))).AddRoles(roles);
        }

        /// <summary>
        /// Updates the role.
        /// </summary>
        /// <param name="roleIdentifier">The role identifier.</param>
        /// <param name="description">The description.</param>
        /// <param name="qualifierQuery">The qualifier query.</param>
        /// <returns></returns>
        public static string UpdateRole(string roleIdentifier, string description, string qualifierQuery)
        {
            // A null last argument is ambiguous with the string[] serviceIds overload below and
            // will not compile without a cast. Passing a typed string variable that holds null is
            // fine.
            return ((IRoleService)ServiceLocator.GetServiceImplementation(typeof(IRoleService))).UpdateRole(roleIdentifier, description, qualifierQuery);
        }

        /// <summary>
        /// Updates a role.
        /// </summary>
        /// <param name="roleIdentifier">The role Identifier.</param>
        /// <param name="description">The role Description.</param>
        /// <param name="serviceIds">The service ids.</param>
        /// <returns></returns>
        public static string UpdateRole(string roleIdentifier, string description, string[] serviceIds)
        {
            // This has the same ambiguity the other way: to reach this overload with null service
            // ids, cast to (string[]).
            return ((IRoleService)ServiceLocator.GetServiceImplementation(typeof(IRoleService))).UpdateRole(roleIdentifier, description, serviceIds);
        }

        /// <summary>
        /// Updates the role details with role qualifier.
        /// </summary>
        /// <param name="roleDetails">The role details.</param>
        /// <param name="qualifierQuery">The qualifier query.</param>
        /// <returns></returns>
        public static string UpdateRole(Role roleDetails, string qualifierQuery)
        {
            // The Role instance goes to the service by reference, so any changes the service makes
            // to it are visible to the caller.
            return ((IRoleService)ServiceLocator.GetServiceImplementation(typeof(IRoleService))).UpdateRole(roleDetails, qualifierQuery);
        }


        /// <summary>
        /// Permanently deletes the role.
        /// </summary>
        /// <param name="tenantCode">The tenant code.</param>
        /// <param name="roleIdentifier">The role identifier.</param>
        public static void PermanentDeleteRole(string tenantCode, string roleIdentifier)
        {
            ((IRoleService)ServiceLocator.GetServiceImplementation(typeof(IRoleService))).PermanentDeleteRole(tenantCode, roleIdentifier);
        }

        /// <summary>
        /// Deletes a role.
        /// </summary>
        /// <param name="tenantCode">The tenant code.</param>
        /// <param name="roleIdentifier">The role Identifier.</param>
        public static void DeleteRole(string tenantCode, string roleIdentifier)
        {
            ((IRoleService)ServiceLocator.GetServiceImplementation(typeof(IRoleService))).DeleteRole(tenantCode, roleIdentifier);
        }


        #endregion

        #region Role Information

        /// <summary>
        /// Gets the role details by role id.
        /// </summary>
        /// <param name="roleId">The role id.</param>
        /// <returns></returns>
        public static Role GetRoleDetailsByRoleId(string roleId)
        {
            // The result, including any null for an unknown id, is exactly what the service
            // returns.
            return ((IRoleService)ServiceLocator.GetServiceImplementation(typeof(IRoleService))).GetRoleDetailsByRoleId(roleId);
        }

        /// <summary>
        /// Get the list of all default NorbeVexRoles.
        /// </summary>
        /// <returns></returns>
        public static string[] GetAllDefaultRoles()
        {
            // This returns an array straight from the service, with no copy made here.
            return ((IRoleService)ServiceLocator.GetServiceImplementation(typeof(IRoleService))).GetAllDefaultRoles();
        }

        /// <summary>
        /// Gets the global role details.
        /// </summary>
        public static List<Role> GetGlobalRoleDetails()
        {
            // The difference between this and GetAllGlobalRoleDetails lies only in the service.
            // Both forward identically here.
            return ((IRoleService)ServiceLocator.GetServiceImplementation(typeof(IRoleService))).GetGlobalRoleDetails();
        }

        /// <summary>
        /// Gets all global role details.
        /// </summary>
        public static List<Role> GetAllGlobalRoleDetails()
        {
            // No filtering happens here. The "All" variant differs only in which service method it
            // calls.
            return ((IRoleService)ServiceLocator.GetServiceImplementation(typeof(IRoleService))).GetAllGlobalRoleDetails();
        }

        /// <summary>
        /// Gets the tenant role details.
        /// </summary>
        /// <param name="tenantCode">The tenant code.</param>
        public static List<Role> GetTenantRoleDetails(string tenantCode)
        {
            // The tenantCode is forwarded unchecked.
            return ((IRoleService)ServiceLocator.GetServiceImplementation(typeof(IRoleService))).GetTenantRoleDetails(tenantCode);
        }

        /// <summary>
        /// Gets all tenant role details.
        /// </summary>
        /// <param name="tenantCode">The tenant code.</param>
        public static List<Role> GetAllTenantRoleDetails(string tenantCode)
        {
            // This is the "All" counterpart of GetTenantRoleDetails. The selection rules live
            // entirely in the service.
            return ((IRoleService)ServiceLocator.GetServiceImplementation(typeof(IRoleService))).GetAllTenantRoleDetails(tenantCode);
        }
        #endregion


        #region User-Role Information

        /// <summary>
        /// Get the list of user identifiers which have the role.
        /// </summary>
        /// <param name="roleIdentifier">The Role Identifier.</param>
        /// <returns></returns>
        public static string[] GetUsersInRole(string roleIdentifier)
        {
            // No tenant is passed, so any tenant scoping for this overload is decided by the
            // service.
            return ((IRoleService)ServiceLocator.GetServiceImplementation(typeof(IRoleService))).GetUsersInRole(roleIdentifier);
        }

        /// <summary>
        /// Gets the list of user identifiers in role.
        /// </summary>
        /// <param name="roleIdentifier">The role identifier.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        public static string[] GetUsersInRole(string roleIdentifier, string tenantId)
        {
            // The one-string overload above differs only in arity, so null arguments resolve
            // without ambiguity.
            return ((IRoleService)ServiceLocator.GetServiceImplementation(typeof(IRoleService))).GetUsersInRole(roleIdentifier, tenantId);
        }

        /// <summary>
        /// Gets the list of user identifiers in role.
        /// </summary>
        /// <param name="roleIdentifier">The role identifier.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        public static string[] GetUsersInRoleByTenantStratification(string roleIdentifier, string tenantId)
        {
            // A null first argument is ambiguous with the string[] overload below, since both take
            // a string second parameter. Cast the first argument to (string) or (string[]).
            return ((IRoleService)ServiceLocator.GetServiceImplementation(typeof(IRoleService))).GetUsersInRoleByTenantStratification(roleIdentifier, tenantId);
        }

        /// <summary>
        /// This is the batch form, keyed per role by the service. Roles with no users may simply be
        /// absent, depending on the service.
        /// </summary>
        public static Dictionary<string, List<string>> GetUsersInRoleByTenantStratification(string[] roleIdentifiers, string tenantId)
        {
            // The dictionary and its lists are returned as the service built them.
            return ((IRoleService)ServiceLocator.GetServiceImplementation(typeof(IRoleService))).GetUsersInRoleByTenantStratification(roleIdentifiers, tenantId);
        }

        /// <summary>
        /// Get the list of role identifiers which the user has.
        /// </summary>
        /// <param name="userIdentifier">The User Identifier.</param>
        /// <returns></returns>
        public static string[] GetUserRoles(string userIdentifier)
        {
            // Only the user id is passed. Which tenant's roles come back depends on the service's
            // own context.
            return ((IRoleService)ServiceLocator.GetServiceImplementation(typeof(IRoleService))).GetUserRoles(userIdentifier);
        }

        /// <summary>
        /// Gets the user roles.
        /// </summary>
        /// <param name="userIdentifier">The user identifier.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        public static string[] GetUserRoles(string userIdentifier, string tenantId)
        {
            // The tenantId is forwarded unchanged. A null value here does not fall back to the
            // one-argument overload.
            return ((IRoleService)ServiceLocator.GetServiceImplementation(typeof(IRoleService))).GetUserRoles(userIdentifier, tenantId);
        }

        /// <summary>
        /// Gets the user roles assigned by tenant.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="roleAssignedTenantId">The tenant id for which role has to be assigned.</param>
        /// <returns></returns>
        public static string[] GetRolesAssignedToUserByTenant(string userId, string roleAssignedTenantId)
        {
            // The second argument is the tenant that assigned the roles, not necessarily the
            // user's own tenant. Keep the argument order when calling.
            return ((IRoleService)ServiceLocator.GetServiceImplementation(typeof(IRoleService))).GetRolesAssignedToUserByTenant(userId, roleAssignedTenantId);
        }

        /// <summary>
        /// Gets the user roles for tenant.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        public static string[] GetUserRolesForTenant(string userId, string tenantId)
        {
            // The two- and three-argument forms differ only in arity, so null arguments never make
            // the call ambiguous.
            return ((IRoleService)ServiceLocator.GetServiceImplementation(typeof(IRoleService))).GetUserRolesForTenant(userId, tenantId);
        }

        /// <summary>
        /// Gets the user roles for tenant.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="stratifiedTenantId">Tenant Id for which user is mapped with stratification table.</param>
        /// <param name="roleAssigningTenantId">Tenant Id which assign role for users</param>
        /// <returns></returns>
        public static string[] GetUserRolesForTenant(string userId, string stratifiedTenantId, string roleAssigningTenantId)
        {
            // Both tenant ids are strings, so swapping them compiles silently. Order matters:
            // stratified tenant first, assigning tenant second.
            return ((IRoleService)ServiceLocator.GetServiceImplementation(typeof(IRoleService))).GetUserRolesForTenant(userId, stratifiedTenantId, roleAssigningTenantId);
        }

        /// <summary>
        /// Adds a user to Role.
        /// </summary>
        /// <param name="userIdentifiers">The User identifiers.</param>
        /// <param name="roleIdentifier">The role Identifier.</param>
        public static void AddUsersToRole(string[] userIdentifiers, string roleIdentifier)
        {
            ((IRoleService)ServiceLocator.GetServiceImplementation(typeof(IRoleService))).AddUsersToRole(userIdentifiers, roleIdentifier);
        }

        /// <summary>
        /// Adds a user to Role.
        /// </summary>
        /// <param name="userIdentifier">The User identifier.</param>
        /// <param name="roleIdentifiers">The role identifiers.</param>
        public static void AddUserToRoles(string userIdentifier, string[] roleIdentifiers)
        {
            ((IRoleService)ServiceLocator.GetServiceImplementation(typeof(IRoleService))).AddUserToRoles(userIdentifier, roleIdentifiers);
        }

        /// <summary>
        /// Adds the user to roles.
        /// </summary>
        /// <param name="userIdentifier">The user identifier.</param>
        /// <param name="roleIdentifiers">The role identifiers.</param>
        /// <param name="tenantId">The tenant id.</param>
        public static void AddUserToRoles(string userIdentifier, string[] roleIdentifiers, string tenantId)
        {
            ((IRoleService)ServiceLocator.GetServiceImplementation(typeof(IRoleService))).AddUserToRoles(userIdentifier, roleIdentifiers, tenantId);
        }

        /// <summary>
        /// Updates the user roles.
        /// </summary>
        /// <param name="userIdentifier">The user identifier.</param>
        /// <param name="roleIdentifiers">The role identifiers.</param>
        public static void UpdateUserRoles(string userIdentifier, string[] roleIdentifiers)
        {
            ((IRoleService)ServiceLocator.GetServiceImplementation(typeof(IRoleService))).UpdateUserRoles(userIdentifier, roleIdentifiers);
        }

        /// <summary>
        /// Updates the user roles.
        /// </summary>
        /// <param name="userIdentifier">The user identifier.</param>
        /// <param name="roleIdentifiers">The role identifiers.</param>
        /// <param name="tenantId">The tenant id.</param>
        public static void UpdateUserRoles(string userIdentifier, string[] roleIdentifiers, string tenantId)
        {
            ((IRoleService)ServiceLocator.GetServiceImplementation(typeof(IRoleService))).UpdateUserRoles(userIdentifier, roleIdentifiers, tenantId);
        }

        /// <summary>
        /// Updates the user roles.
        /// </summary>
        /// <param name="userIdentifier">The user identifier.</param>
        /// <param name="updateRoleIdentifiers">The update role identifiers.</param>
        /// <param name="deleteRoleIdentifiers">The delete role identifiers.</param>
        public static void UpdateUserRoles(string userIdentifier, string[] updateRoleIdentifiers, string[] deleteRoleIdentifiers)
        {
            ((IRoleService)ServiceLocator.GetServiceImplementation(typeof(IRoleService))).UpdateUserRoles(userIdentifier, updateRoleIdentifiers, deleteRoleIdentifiers);
        }

        /// <summary>
        /// Updates the user roles.
        /// </summary>
        /// <param name="userIdentifier">The user identifier.</param>
        /// <param name="updateRoleIdentifiers">The update role identifiers.</param>
        /// <param name="deleteRoleIdentifiers">The delete role identifiers.</param>
        /// <param name="tenantId">The tenant id.</param>
        public static void UpdateUserRoles(string userIdentifier, string[] updateRoleIdentifiers, string[] deleteRoleIdentifiers, string tenantId)
        {
            ((IRoleService)ServiceLocator.GetServiceImplementation(typeof(IRoleService))).UpdateUserRoles(userIdentifier, updateRoleIdentifiers, deleteRoleIdentifiers, tenantId);
        }

        /// <summary>
        /// Permanents the delete user role.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="roleIds">The role ids.</param>
        public static void PermanentDeleteUserRole(string userId, string[] roleIds)
        {
            ((IRoleService)ServiceLocator.GetServiceImplementation(typeof(IRoleService))).PermanentDeleteUserRole(userId, roleIds);
        }


        /// <summary>
        /// Permanents the delete user role.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="roleIds">The role ids.</param>
        /// <param name="tenantId">The tenant id.</param>
        public static void PermanentDeleteUserRole(string userId, string[] roleIds, string tenantId)
        {
            ((IRoleService)ServiceLocator.GetServiceImplementation(typeof(IRoleService))).PermanentDeleteUserRole(userId, roleIds, tenantId);
        }


        /// <summary>
        /// Deletes user roles assigned by tenant.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="roleIds">The role ids.</param>
        /// <param name="roleAssigningTenantId">The tenant id for which user has been assigned with roles.</param>
        public static void DeleteUserRoleAssignedByTenant(string userId, string[] roleIds, string roleAssigningTenantId)
        {
            ((IRoleService)ServiceLocator.GetServiceImplementation(typeof(IRoleService))).DeleteUserRoleAssignedByTenant(userId, roleIds, roleAssigningTenantId);
        }

        #endregion

        #region Others

        /// <summary>
        /// Gets the users count by role ids.
        /// </summary>
        /// <param name="roleIds">The role ids.</param>
        /// <param name="tenantCode">The tenant code.</param>
        /// <returns></returns>
        public static Dictionary<string, Dictionary<int, int>> GetUsersCountByRoleIds(string[] roleIds, string tenantCode)
        {
            // The outer key and the int-keyed inner counts are built by the service. Nothing here
            // defaults missing roles to zero.
            return ((IRoleService)ServiceLocator.GetServiceImplementation(typeof(IRoleService))).GetUsersCountByRoleIds(roleIds, tenantCode);
        }

        #region Role Search

        /// <summary>
        /// Searches the roles in other tenants.
        /// </summary>
        /// <param name="searchValue">The search value.</param>
        /// <param name="tenantCodes">The tenant codes.</param>
        /// <returns>List of roles from other tenants.</returns>
        public static List<Role> SearchRolesInOtherTenants(string searchValue, string[] tenantCodes)
        {
            // This is the non-"All" variant. What it leaves out compared with
            // SearchAllRolesInOtherTenants is decided by the service.
            return ((IRoleService)ServiceLocator.GetServiceImplementation(typeof(IRoleService))).SearchRolesInOtherTenants(searchValue, tenantCodes);
        }

        /// <summary>
        /// Searches the roles in other tenants.
        /// </summary>
        /// <param name="searchValue">The search value.</param>
        /// <param name="tenantCodes">The tenant codes.</param>
        /// <returns>List of all roles from other tenants.</returns>
        public static List<Role> SearchAllRolesInOtherTenants(string searchValue, string[] tenantCodes)
        {
            // The search text and tenant list are forwarded without trimming or de-duplication.
            return ((IRoleService)ServiceLocator.GetServiceImplementation(typeof(IRoleService))).SearchAllRolesInOtherTenants(searchValue, tenantCodes);
        }

        /// <summary>
        /// Searches the roles in current tenant.
        /// </summary>
        /// <param name="searchValue">The search value.</param>
        /// <param name="tenantCode">The tenant code.</param>
        /// <returns>List of roles from current tenant.</returns>
        public static List<Role> SearchRolesInCurrentTenant(string searchValue, string tenantCode)
        {
            // This forwards the search unchanged. An empty or null searchValue is handled only by
            // the service.
            return ((IRoleService)ServiceLocator.GetServiceImplementation(typeof(IRoleService))).SearchRolesInCurrentTenant(searchValue, tenantCode);

        }

        /// <summary>
        /// Searches all roles in current tenant.
        /// </summary>
        /// <param name="searchValue">The search value.</param>
        /// <param name="tenantCode">The tenant code.</param>
        /// <returns>List of all roles from tenant.</returns>
        public static List<Role> SearchAllRolesInCurrentTenant(string searchValue, string tenantCode)
        {
            // The result list is passed back as returned, with no copy made.
            return ((IRoleService)ServiceLocator.GetServiceImplementation(typeof(IRoleService))).SearchAllRolesInCurrentTenant(searchValue, tenantCode);
        }
        #endregion

        #region methods to support module, service and feature based role tabs
        /// <summary>
        /// Gets the roles by service id.
        /// </summary>
        /// <param name="serviceId">The service id.</param>
        /// <returns></returns>
        public static Dictionary<string, Role> GetRolesByServiceId(string serviceId)
        {
            // This returns a dictionary from the service as is. For many services at once,
            // GetRolesByServiceIds avoids a separate call per id.
            return ((IRoleService)ServiceLocator.GetServiceImplementation(typeof(IRoleService))).GetRolesByServiceId(serviceId);
        }

        /// <summary>
        /// Gets the roles by service ids.
        /// </summary>
        /// <param name="serviceIds">The service ids.</param>
        /// <returns></returns>
        public static Dictionary<string, Role> GetRolesByServiceIds(string[] serviceIds)
        {
            // The string and string[] forms have different names, so a null argument causes no
            // overload ambiguity.
            return ((IRoleService)ServiceLocator.GetServiceImplementation(typeof(IRoleService))).GetRolesByServiceIds(serviceIds);
        }

        /// <summary>
        /// Gets the roles by service administrator user id.
        /// </summary>
        /// <param name="serviceAdminUserId">The service admin user id.</param>
        /// <returns>Roles created by the service administrator.</returns>
        public static Dictionary<string, Role> GetRolesByServiceAdminUser(string serviceAdminUserId)
        {
            // The caller passes the administrator's user id explicitly. The current user is not
            // used.
            return ((IRoleService)ServiceLocator.GetServiceImplementation(typeof(IRoleService))).GetRolesByServiceAdminUser(serviceAdminUserId);
        }

        /// <summary>
        /// GetGlobalRolesByTenant
        /// </summary>
        /// <param name="tenantId">tenant id for which roles need to be obtained</param>
        /// <returns></returns>
        public static List<Role> GetGlobalRolesByTenant(string tenantId)
        {
            // This takes a tenant id, whereas the other tenant lookups in this class take tenant
            // codes. Pass the matching value.
            return ((IRoleService)ServiceLocator.GetServiceImplementation(typeof(IRoleService))).GetGlobalRolesByTenant(tenantId);
        }

        /// <summary>
        /// Copies all roles and privileges from parent.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        public static int CopyAllRolesAndPrivilegesFromParent(string tenantId)
        {
            // The int is returned from the service unchanged. Its meaning, such as a count, is
            // defined there.
            return ((IRoleService)ServiceLocator.GetServiceImplementation(typeof(IRoleService))).CopyAllRolesAndPrivilegesFromParent(tenantId);
        }

        /// <summary>
        /// Searches the role details.
        /// </summary>
        /// <param name="roleDetailsSearchCondition">The role details search condition.</param>
        /// <returns></returns>
        public static Dictionary<string, Role> SearchRoleDetails(RoleDetailsSearchCondition roleDetailsSearchCondition)
        {
            // The search condition object is passed by reference. All filtering rules come from
            // the service.
            return ((IRoleService)ServiceLocator.GetServiceImplementation(typeof(IRoleService))).SearchRoleDetails(roleDetailsSearchCondition);
        }
        #endregion
        #endregion
    }
}
