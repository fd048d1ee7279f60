using NorbeVex.Model.AccessControlManagement;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using NorbeVex.Library;



namespace NorbeVex.DAL.AccessControlManagement
{
    /// <summary>
    /// Contract for reading and writing privileges, role-privilege links and their dynamic
    /// datascope values. Most reads return dictionaries keyed by identifier strings, so a caller
    /// looks entries up by key rather than by list position. Several overloads differ only in
    /// taking a string or a string array in the same position, for example GetPrivileges and
    /// GetDynamicDatascopeValues. Because neither type converts to the other, a call that passes a
    /// bare null literal there will not compile until the argument is cast to string or string[].
    /// </summary>
    public interface IPrivilegeDAL
    {
        #region Privielges

        /// <summary>
        /// This Method returns all non-deleted Privileges
        /// </summary>
        /// <param name="tenantId">Searcch in tenantId</param>
        /// <returns>Key: Privilege Identifier; Value: Privilege Details</returns>
        Dictionary<string, Privilege> GetAllPrivileges(string tenantId);

        /// <summary>
        /// This method returns Privilege Details
        /// </summary>
        /// <param name="searchPrivilege">Optional: Privilege Search Text, Default:'*' (returns all privileges)</param>
        /// <param name="tenantId">Search in TenantId</param>
        /// <returns>Returns Privilege Details of corresponding Product</returns>
        Dictionary<string, Privilege> GetPrivileges(string searchPrivilege, string tenantId);

        /// <summary>
        /// This methid returns Privilege Details for the Privileges Passed
        /// </summary>
        /// <param name="privilegeIds">PrivilegeIdentifiers of the Privileges</param>
        /// <param name="tenantId">Optional: Serach in TenantId</param>
        /// <returns>Lists of Privileges Based on Privielge Identifiers</returns>
        Dictionary<string, Privilege> GetPrivileges(string[] privilegeIds, string tenantId);

        /// <summary>
        /// This Method gets the Details of a Single Privilege Based on Privilege Identifier
        /// </summary>
        /// <param name="privilegeIdentifier">Privilege Identifier</param>
        /// <param name="tenantId">Optional: Serach in TenantId</param>
        /// <returns>Privilege if found else NULL</returns>
        Privilege GetPrivilege(string privilegeIdentifier, string tenantId);

        /// <summary>
        /// This Method gets the Details of a Single Privilege Based on Privilege Identifier
        /// </summary>
        /// <param name="privilegeIdentifier">Privilege Identifier</param>
        /// <returns>Privilege if found else NULL</returns>
        Privilege GetPrivilege(string privilegeIdentifier);

        /// <summary>
        /// To insert the privilege list in database
        /// </summary>
        /// <param name="privileges">Privilege List</param>
        void AddPrivileges(List<Privilege> privileges);

        /// <summary>
        /// Add the RolePrivilege to the role
        /// </summary>
        string AddPrivilegeToRole(string tenantIdentifier, RolePrivilege rolePrivilege);

        /// <summary>
        /// Add the list of rolePrivilege to the role
        /// </summary>
        void AddPrivilegesToRole(string tenantIdentifier, List<RolePrivilege> rolePrivileges);

        /// <summary>
        /// Save Privileges in RolePrivilege Table
        /// </summary>
        void SavePrivilegesToRole(string tenantIdentifier, List<RolePrivilege> rolePrivileges);

        /// <summary>
        /// Returns RolePrivilege for the Roles
        /// </summary>
        /// <param name="roleIdentifiers">Role Identifier List</param>
        /// <param name="tenantIdentifier">Tenant Identifier</param>
        Dictionary<string, RolePrivilege> GetPrivilegesForRoles(string tenantIdentifier, string[] roleIdentifiers);

        /// <summary>
        /// This method returns role privileges based on tenants.
        /// </summary>
        /// <returns>Dict<TenantId,Dict<RoleId,RolePrivilege>>().</returns>
        Dictionary<string, Dictionary<string, RolePrivilege>> GetPrivilegesForRolesForTenants(string[] tenantIdentifiers, string[] roleIdentifiers);

        /// <summary>
        /// Returns RolePrivilege for the Roles
        /// </summary>
        /// <param name="roleIdentifiers">Role Identifier List</param>
        /// <param name="tenantIdentifier">Tenant Identifier</param>
        Dictionary<string, RolePrivilege> GetPrivilegesForRoles(string tenantIdentifier, string[] roleIdentifiers, string privilegeIdentifier);

        /// <summary>
        /// Returns RolePrivilege for the Roles and Privileges
        /// </summary>
        /// <param name="roleIds">Role Identifier List</param>
        /// <param name="tenantId">Tenant Identifier</param>
        Dictionary<string, RolePrivilege> GetPrivilegesForRolesAndPrivileges(string tenantId, string[] roleIds, string[] privilegeIds);

        /// <summary>
        /// This method returns the filter values by rolePrivilege
        /// </summary>
        /// <param name="rolePrivilegeId">rolePrivilege Id</param>
        /// <returns>DatascopeFilterValue</returns>
        Dictionary<string, DynamicDatascopeValue> GetDynamicDatascopeValues(string rolePrivilegeId);

        /// <summary>
        /// This method returns the filter values by rolePrivilege
        /// </summary>
        /// <param name="rolePrivilegeId">rolePrivilege Id</param>
        /// <returns>DatascopeFilterValue</returns>
        Dictionary<string, DynamicDatascopeValue> GetDynamicDatascopeValues(string rolePrivilegeId, string dataScopeId);

        /// <summary>
        /// To get datascope filter values for multiple rolePrivileges
        /// </summary>
        /// <param name="rolePrivilegeIds">rolePrivilege Identifiers</param>
        Dictionary<string, Dictionary<string, DynamicDatascopeValue>> GetDynamicDatascopeValues(string[] rolePrivilegeIds);

        /// <summary>
        /// To get Role Privilege based on privilege Ids
        /// </summary>
        /// <param name="privilegeIds">rolePrivilege Identifiers</param>
        /// <param name="tenantId">tenant id</param>
        Dictionary<string, Dictionary<string, RolePrivilege>> GetRolePrivilegesForPrivileges(string tenantId, string[] privilegeIds);

        /// <summary>
        /// To get Role Privilege based on privilege Ids for multiple tenants
        /// </summary>
        /// <param name="tenantIds">tenant ids</param>
        /// <param name="privilegeIds">privilege Identifiers</param>
        Dictionary<string, Dictionary<string, RolePrivilege>> GetRolePrivilegesForPrivileges(string[] tenantIds, string[] privilegeIds);

        /// <summary>
        /// Gets the roleprivileges count for the specified tenant code.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="roleIds">The role ids.</param>
        /// <returns>Dict <roleId, privilegeCount></returns>
        Dictionary<string, int> GetRolePrivilegeCount(string tenantId, string[] roleIds);

        /// <summary>
        /// Gets the roleprivileges count for the specified tenant codes.
        /// </summary>
        /// <param name="tenantIds">The tenant ids.</param>
        /// <param name="roleIds">The role ids.</param>
        /// <returns>Dict <tenantId, Dict<roleId, privilegeCount>></returns>
        Dictionary<string, Dictionary<string, int>> GetRolePrivilegeCount(string[] tenantIds, string[] roleIds);

        /// <summary>
        /// Deletes role privilege.
        /// </summary>
        /// <param name="rolePrivilegeId">Role privileges id.</param>
        void DeleteRolePrivilege(string rolePrivilegeId);

        /// <summary>
        /// To delete Privileges for Role
        /// </summary>
        /// <param name="tenantId">optional: filtering tenant id</param>
        /// <param name="roleId">roleId for which privileges to be deleted</param>
        /// <param name="privilegeIds">optional: list of privilegeIds(string array)</param>
        void DeletePrivilegesForRole(string tenantId, string roleId, string[] privilegeIds);

        /// <summary>
        /// To update rolePrivilege.
        /// </summary>
        /// <param name="rolePrivilege">rolePrivilege details</param>
        string UpdateRolePrivilege(RolePrivilege rolePrivilege);

        /// <summary>
        /// Checks whether the role has privileges.
        /// </summary>
        /// <param name="roleId">The role id.</param>
        /// <returns>
        /// 	<c>true</c> if the role has privileges; otherwise, <c>false</c>.
        /// </returns>
        bool CheckRoleHasPrivileges(string roleId);

        /// <summary>
        /// Checks whether privilege is duplicate or not
        /// </summary>
        /// <param name="tenantId">tenant id</param>
        /// <param name="rolePrivilege">role privilege</param>
        /// <returns>boolean</returns>
        bool CheckDuplicateRolePrivilege(string tenantId, RolePrivilege rolePrivilege);

        /// <summary>
        /// Gets the privilege details by feature ids.
        /// </summary>
        /// <param name="featureIds">featureids</param>
        /// <param name="tenantCode">tenant id</param>
        /// <returns>dict<privilege id, privilege></returns>
        Dictionary<string, Privilege> GetPrivilegeDetailsByFeatureIds(string[] featureIds, string tenantCode);

        /// <summary>
        /// Gets the default assignable privileges for role.
        /// </summary>
        /// <param name="roleId">The role id.</param>
        Dictionary<string, Privilege> GetDefaultAssignablePrivilegesForRole(string roleId);

        /// <summary>
        /// To add DATASCOPEFILTERVALUE.
        /// </summary>
        /// <param name="dynamicDatascopeValue">datascopeFilterValue</param>
        /// <returns>generatedyId</returns>
        string AddDynamicDatascopeValue(DynamicDatascopeValue dynamicDatascopeValue);

        /// <summary>
        /// To Update DATASCOPEFILTERVALUE.
        /// </summary>
        /// <param name="dynamicDatascopeValue">datascopeFilterValue</param>
        void UpdateDynamicDatascopeValue(DynamicDatascopeValue dynamicDatascopeValue);
        #endregion

    }
}
