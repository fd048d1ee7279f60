using System.Collections.Generic;
using NorbeVex.ServiceContracts.AccessControlManagement;
using NorbeVex.Library;
using NorbeVex.Model.AccessControlManagement;

namespace NorbeVex.ServiceProxies.AccessControlManagement
{
    /// <summary>
    /// Manages the privileges of the system. Privileges are the AppService Unit of permissions.
    /// </summary>
    public static class PrivilegeProxy
    {
        /// <summary>
        /// Gets the all privileges.
        /// </summary>
        /// <returns></returns>
        public static List<Privilege> GetAllPrivileges()
        {
            // The service is looked up again on every call and never cached here, so a changed
            // registration takes effect on the next call. If the registered object does not
            // implement IPrivilegeService, the cast throws InvalidCastException. If the lookup
            // returns null, the cast yields null and the member call throws
            // NullReferenceException.
            return ((IPrivilegeService)ServiceLocator.GetServiceImplementation(typeof(IPrivilegeService))).GetAllPrivileges();
        }

        /// <summary>
        /// Gets the privileges.
        /// </summary>
        /// <param name="searchPrivilege">The search privilege.</param>
        /// <param name="tenantCode">The tenant code.</param>
        /// <returns></returns>
        public static List<Privilege> GetPrivileges(string searchPrivilege, string tenantCode)
        {
            // Arguments go to the service unchanged, with no null or empty checks here. What a
            // null tenantCode or search text means is decided only by the service.
            return ((IPrivilegeService)ServiceLocator.GetServiceImplementation(typeof(IPrivilegeService))).GetPrivileges(searchPrivilege, tenantCode);
        }

        /// <summary>
        /// Gets the privilege.
        /// </summary>
        /// <param name="privilegeIdentifier">The privilege identifier.</param>
        /// <returns></returns>
        public static Privilege GetPrivilege(string privilegeIdentifier)
        {
            // The result is returned exactly as the service gives it, so any "not found" result,
            // whether null or an exception, reaches the caller unchanged.
            return ((IPrivilegeService)ServiceLocator.GetServiceImplementation(typeof(IPrivilegeService))).GetPrivilege(privilegeIdentifier);
        }

        /// <summary>
        /// Gets the privileges.
        /// </summary>
        /// <param name="privilegeIds">The privilege ids.</param>
        /// <returns></returns>
        public static Dictionary<string, Privilege> GetPrivileges(string[] privilegeIds)
        {
            // Unlike the overload above, this returns a dictionary rather than a list. An empty or
            // null id array goes straight through, with no short-circuit here.
            return ((IPrivilegeService)ServiceLocator.GetServiceImplementation(typeof(IPrivilegeService))).GetPrivileges(privilegeIds);
        }

        /// <summary>
        /// Adds the privileges.
        /// </summary>
        /// <param name="privileges">The privileges.</param>
        public static void AddPrivileges(List<Privilege> privileges)
        {
            ((IPrivilegeService)ServiceLocator.GetServiceImplementation(typeof(IPrivilegeService))).AddPrivileges(privileges);
        }

        /// <summary>
        /// Adds the privilege to role.
        /// </summary>
        /// <param name="tenantIdentifier">The tenant identifier.</param>
        /// <param name="rolePrivilege">The role privilege.</param>
        /// <returns></returns>
        public static string AddPrivilegeToRole(string tenantIdentifier, RolePrivilege rolePrivilege)
        {
            // The returned string comes straight from the service. This proxy does not inspect or
            // validate it.
            return ((IPrivilegeService)ServiceLocator.GetServiceImplementation(typeof(IPrivilegeService))).AddPrivilegeToRole(tenantIdentifier, rolePrivilege);
        }

        /// <summary>
        /// Adds the privileges to role.
        /// </summary>
        /// <param name="tenantIdentifier">The tenant identifier.</param>
        /// <param name="rolePrivileges">The role privileges.</param>
        public static void AddPrivilegesToRole(string tenantIdentifier, List<RolePrivilege> rolePrivileges)
        {
            ((IPrivilegeService)ServiceLocator.GetServiceImplementation(typeof(IPrivilegeService))).AddPrivilegesToRole(tenantIdentifier, rolePrivileges);
        }

        /// <summary>
        /// Get privilege details for specified GlobalRoleDefinition service roles.
        /// </summary>
        /// <param name="tenantIdentifier">The tenant identifier.</param>
        /// <param name="roleIdentifiers">The role identifiers.</param>
        /// <returns></returns>
        public static Dictionary<string, RolePrivilege> GetPrivilegesForRoles(string tenantIdentifier, string[] roleIdentifiers)
        {
            // This has two parameters and the overload below has three, so the two never compete
            // during overload resolution, even when null is passed.
            return ((IPrivilegeService)ServiceLocator.GetServiceImplementation(typeof(IPrivilegeService))).GetPrivilegesForRoles(tenantIdentifier, roleIdentifiers);
        }

        /// <summary>
        /// Get role privilege details for specified GlobalRoleDefinition roles and privilege.
        /// </summary>
        /// <param name="tenantIdentifier">The tenant identifier.</param>
        /// <param name="roleIdentifiers">The role identifiers.</param>
        /// <param name="privilegeIdentifier">The privilege identifier.</param>
        /// <returns></returns>
        public static Dictionary<string, RolePrivilege> GetPrivilegesForRoles(string tenantIdentifier, string[] roleIdentifiers, string privilegeIdentifier)
        {
            // The extra privilegeIdentifier is the only difference from the two-argument overload.
            // Both go through the same service lookup.
            return ((IPrivilegeService)ServiceLocator.GetServiceImplementation(typeof(IPrivilegeService))).GetPrivilegesForRoles(tenantIdentifier, roleIdentifiers, privilegeIdentifier);
        }

        /// <summary>
        /// Gets the role privilege count.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="roleIds">The role ids.</param>
        /// <returns></returns>
        public static Dictionary<string, int> GetRolePrivilegeCount(string tenantId, string[] roleIds)
        {
            // The counts are produced entirely by the service. Role ids the service does not
            // return stay absent; the proxy adds no zero entries.
            return ((IPrivilegeService)ServiceLocator.GetServiceImplementation(typeof(IPrivilegeService))).GetRolePrivilegeCount(tenantId, roleIds);
        }

        /// <summary>
        /// Saves the privileges to role.
        /// </summary>
        /// <param name="tenantIdentifier">The tenant identifier.</param>
        /// <param name="lstRolePrivilege">The LST role privilege.</param>
        public static void SavePrivilegesToRole(string tenantIdentifier, List<RolePrivilege> lstRolePrivilege)
        {
            ((IPrivilegeService)ServiceLocator.GetServiceImplementation(typeof(IPrivilegeService))).SavePrivilegesToRole(tenantIdentifier, lstRolePrivilege);
        }

        /// <summary>
        /// Deletes the role privilege.
        /// </summary>
        /// <param name="rolePrivilegeId">The role privilege id.</param>
        public static void DeleteRolePrivilege(string rolePrivilegeId)
        {
            ((IPrivilegeService)ServiceLocator.GetServiceImplementation(typeof(IPrivilegeService))).DeleteRolePrivilege(rolePrivilegeId);
        }

        /// <summary>
        /// Deletes the privileges for role.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="roleId">The role id.</param>
        /// <param name="privilegeIds">The privilege ids.</param>
        public static void DeletePrivilegesForRole(string tenantId, string roleId, string[] privilegeIds)
        {
            ((IPrivilegeService)ServiceLocator.GetServiceImplementation(typeof(IPrivilegeService))).DeletePrivilegesForRole(tenantId, roleId, privilegeIds);
        }

        /// <summary>
        /// Updates the role privilege.
        /// </summary>
        /// <param name="rolePrivilege">The role privilege.</param>
        /// <returns></returns>
        public static string UpdateRolePrivilege(RolePrivilege rolePrivilege)
        {
            // The updated RolePrivilege is passed by reference as given. Any changes the service
            // makes to it are visible to the caller afterwards.
            return ((IPrivilegeService)ServiceLocator.GetServiceImplementation(typeof(IPrivilegeService))).UpdateRolePrivilege(rolePrivilege);
        }

        /// <summary>
        /// Gets the privileges by service ids.
        /// </summary>
        /// <param name="serviceIds">The service ids.</param>
        /// <returns></returns>
        public static Dictionary<string, Privilege> GetPrivilegesByServiceIds(string[] serviceIds)
        {
            // Duplicate service ids are not removed here. Any de-duplication is up to the service.
            return ((IPrivilegeService)ServiceLocator.GetServiceImplementation(typeof(IPrivilegeService))).GetPrivilegesByServiceIds(serviceIds);
        }

        /// <summary>
        /// This forwards to the service method of the same name, casing included. Renaming it to
        /// match GetPrivilegesByServiceIds would break every caller of this public member.
        /// </summary>
        public static Dictionary<string, Privilege> GetPrivilegesbyModuleIds(string[] moduleIds)
        {
            // As with the other lookups, nothing is cached, so each call reaches the registered
            // service again.
            return ((IPrivilegeService)ServiceLocator.GetServiceImplementation(typeof(IPrivilegeService))).GetPrivilegesbyModuleIds(moduleIds);
        }

        /// <summary>
        /// Gets the default assignable privileges for role.
        /// </summary>
        /// <param name="roleId">The role id.</param>
        /// <returns></returns>
        public static Dictionary<string, Privilege> GetDefaultAssignablePrivilegesForRole(string roleId)
        {
            // Only roleId is passed. Any tenant or user scoping is applied inside the service, not
            // here.
            return ((IPrivilegeService)ServiceLocator.GetServiceImplementation(typeof(IPrivilegeService))).GetDefaultAssignablePrivilegesForRole(roleId);
        }

        /// <summary>
        /// Gets the current users assignable privileges for role.
        /// </summary>
        /// <param name="roleId">The role id.</param>
        /// <returns></returns>
        public static Dictionary<string, Privilege> GetCurrentUsersAssignablePrivilegesForRole(string roleId)
        {
            // No user is passed, so "current user" comes from whatever context the service reads.
            // Calling this outside that context depends entirely on the service.
            return ((IPrivilegeService)ServiceLocator.GetServiceImplementation(typeof(IPrivilegeService))).GetCurrentUsersAssignablePrivilegesForRole(roleId);
        }

        /// <summary>
        /// Gets the privileges by feature ids.
        /// </summary>
        /// <param name="featureIds">The feature ids.</param>
        /// <returns></returns>
        public static Dictionary<string, Privilege> GetPrivilegesbyFeatureIds(string[] featureIds)
        {
            // The lowercase "by" matches the service method name. Keep the two in step if either
            // is renamed.
            return ((IPrivilegeService)ServiceLocator.GetServiceImplementation(typeof(IPrivilegeService))).GetPrivilegesbyFeatureIds(featureIds);
        }

        /// <summary>
        /// Gets the Dynamic datascope values for rolePrivilege.
        /// </summary>
        /// <param name="rolePrivilegeId">The role privilege id.</param>
        /// <returns></returns>
        public static Dictionary<string, DynamicDatascopeValue> GetDynamicDatascopeValues(string rolePrivilegeId)
        {
            // A null argument here is ambiguous: it converts to both string and string[], and the
            // one-argument overloads then compete. Casting to (string) or (string[]) is required
            // for the call to compile.
            return ((IPrivilegeService)ServiceLocator.GetServiceImplementation(typeof(IPrivilegeService))).GetDynamicDatascopeValues(rolePrivilegeId);
        }

        /// <summary>
        /// Gets the Dynamic datascope values for rolePrivilege.
        /// </summary>
        /// <param name="rolePrivilegeId">The role privilege id.</param>
        /// <param name="dataScopeId">The data scope id.</param>
        /// <returns></returns>
        public static Dictionary<string, DynamicDatascopeValue> GetDynamicDatascopeValues(string rolePrivilegeId, string dataScopeId)
        {
            // Of the three overloads, only this one has two parameters, so null arguments resolve
            // here without a cast.
            return ((IPrivilegeService)ServiceLocator.GetServiceImplementation(typeof(IPrivilegeService))).GetDynamicDatascopeValues(rolePrivilegeId, dataScopeId);
        }

        /// <summary>
        /// Gets the Dynamic datascope values for rolePrivilege.
        /// </summary>
        /// <param name="rolePrivilegeIds">The role privilege ids.</param>
        /// <returns></returns>
        public static Dictionary<string, Dictionary<string, DynamicDatascopeValue>> GetDynamicDatascopeValues(string[] rolePrivilegeIds)
        {
            // The outer dictionary is returned as the service builds it. Ids missing from it are
            // not filled in with empty inner dictionaries.
            return ((IPrivilegeService)ServiceLocator.GetServiceImplementation(typeof(IPrivilegeService))).GetDynamicDatascopeValues(rolePrivilegeIds);
        }

        /// <summary>
        /// Adds the Dynamic datascope value.
        /// </summary>
        /// <param name="dynamicDatascopeValue">The Dynamic datascope value.</param>
        /// <returns></returns>
        public static string AddDynamicDatascopeValue(DynamicDatascopeValue dynamicDatascopeValue)
        {
            // The returned string is passed straight back from the service, whatever it holds.
            return ((IPrivilegeService)ServiceLocator.GetServiceImplementation(typeof(IPrivilegeService))).AddDynamicDatascopeValue(dynamicDatascopeValue);
        }

        /// <summary>
        /// Updates the Dynamic datascope value.
        /// </summary>
        /// <param name="dynamicDatascopeValue">The Dynamic datascope value.</param>
        public static void UpdateDynamicDatascopeValue(DynamicDatascopeValue dynamicDatascopeValue)
        {
            ((IPrivilegeService)ServiceLocator.GetServiceImplementation(typeof(IPrivilegeService))).UpdateDynamicDatascopeValue(dynamicDatascopeValue);
        }

        /// <summary>
        /// Gets the privilege names of current user.
        /// </summary>
        /// <returns></returns>
        public static List<string> GetPrivilegeNamesOfCurrentUser()
        {
            // The list comes back as the service builds it. Callers that change it are changing
            // the service's returned instance, not a copy made here.
            return ((IPrivilegeService)ServiceLocator.GetServiceImplementation(typeof(IPrivilegeService))).GetPrivilegeNamesOfCurrentUser();
        }

        /// <summary>
        /// Gets the privilege names.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="roles">The roles.</param>
        /// <returns></returns>
        public static List<string> GetPrivilegeNames(string tenantId, string[] roles)
        {
            // The roles array is forwarded as is. Null or empty input handling belongs to the
            // service.
            return ((IPrivilegeService)ServiceLocator.GetServiceImplementation(typeof(IPrivilegeService))).GetPrivilegeNames(tenantId, roles);
        }
    }
}
