using System.Collections.Generic;
using System.Data.SqlClient;
using NorbeVex.Library;
using NorbeVex.Model.AccessControlManagement;

namespace NorbeVex.DAL.AccessControlManagement
{
    /// <summary>
    /// Contract for roles and for assigning users to roles, both within one tenant and across
    /// stratified tenants. Identifiers are passed as plain strings, and user and role lists come
    /// back as string arrays or as dictionaries keyed by role or tenant identifier.
    /// GetUsersInRoleByTenantStratification has four overloads that take either a single role id or
    /// an array of role ids, with two or three tenant arguments. With a bare null as the first
    /// argument, the two-argument and three-argument calls are each ambiguous and must be cast.
    /// </summary>
    public interface IRoleDAL
    {
        #region Role

        /// <summary>
        /// To insert Role details in database
        /// </summary>
        /// <param name="roleDetail">Role detail</param>
        /// <returns>Returns generated roleIdentifier</returns>
        string AddRole(Role roleDetail);

        /// <summary>
        /// To insert the Role in database in a batch
        /// </summary>
        /// <param name="roles">Role List</param>
        void AddRoles(List<Role> roles);

        /// <summary>
        /// To check the duplicate role with in the scope of tenant
        /// </summary>
        /// <param name="roleName">Role name</param>
        /// <param name="tenantCode">Tenant Identifier</param>
        /// <param name="roleId">Optional: When record is there for update, need to pass roleId</param>
        /// <returns>If duplicate entry found return (true) else (false)</returns>
        bool CheckDuplicateRoleName(string roleName, string tenantCode, string roleId);

        /// <summary>
        /// To update role detail in database
        /// </summary>
        /// <param name="roleDetail">Role detail</param>
        /// <returns>Updated roleIdentifier</returns>
        string UpdateRole(Role roleDetail);

        /// <summary>
        /// To update role as deleted in database
        /// </summary>
        /// <param name="tenantCode">optional: tenantId</param>
        /// <param name="roleIdentifier">required : roleIdentifier to be deleted</param>
        void PermanentDeleteRole(string tenantCode, string roleIdentifier);

        /// <summary>
        /// To update role as deleted in database
        /// </summary>
        /// <param name="tenantCode">optional: tenantId</param>
        /// <param name="roleIdentifier">required : roleIdentifier to be deleted</param>
        void DeleteRole(string tenantCode, string roleIdentifier);

        /// <summary>
        /// To get Role details
        /// </summary>
        /// <param name="roleId">Role Identifier</param>
        /// <returns>Role detail based on the roleIdentifier passed</returns>
        Role GetRoleDetailsByRoleId(string roleId);

        /// <summary>
        /// To get Default/Programatic Role list
        /// </summary>
        /// <returns>Default/Programatic Role list</returns>
        string[] GetAllDefaultRoles();

        /// <summary>
        /// To get Role detail based on tenantcode
        /// </summary>
        /// <returns>Role detail based on tenantcode</returns>
        List<Role> GetTenantRoleDetails(string tenantCode);

        /// <summary>
        /// To get all Role detail based on tenantcode
        /// </summary>
        /// <returns>all Role detail based on tenantcode</returns>
        List<Role> GetAllTenantRoleDetails(string tenantCode);

        /// <summary>
        /// To get Global Role detail
        /// </summary>
        /// <returns>Global Role detail</returns>
        List<Role> GetGlobalRoleDetails();

        /// <summary>
        /// To get all Global Role detail
        /// </summary>
        /// <returns>all Global Role detail</returns>
        List<Role> GetAllGlobalRoleDetails();

        /// <summary>
        /// Returns all the users for a given role
        /// </summary>
        /// <param name="roleIdentifier">roleIdentifier</param>
        /// <returns>array of users having this role.</returns>
        string[] GetUsersInRole(string roleIdentifier);

        /// <summary>
        /// Returns all the users for a given role with in a tenant
        /// </summary>
        /// <param name="roleIdentifier">role Id</param>
        /// <param name="tenantId">tenant Code</param>
        /// <returns>array of users having this role with in tenant.</returns>
        string[] GetUsersInRoleByTenantStratification(string roleIdentifier, string tenantId);

        /// <summary>
        /// Returns all the users for a given roles by tenant stratification
        /// </summary>
        /// <param name="roleIdentifiers">roleId Ids</param>
        /// <param name="tenantId">tenant Code</param>
        /// <returns>Dict<RoleId, List<UserId>> </returns>
        Dictionary<string, List<string>> GetUsersInRoleByTenantStratification(string[] roleIdentifiers, string tenantId);

        /// <summary>
        /// To get Users in role with in tenant
        /// </summary>
        /// <param name="roleIdentifier">roleIdentifier</param>
        /// <param name="tenantId">tenantId</param>
        /// <returns>Users in role with in tenant</returns>
        string[] GetUsersInRole(string roleIdentifier, string tenantId);

        /// <summary>
        /// To get Users in roles with in tenant
        /// </summary>
        /// <param name="roleIdentifier">roleIdentifier</param>
        /// <param name="tenantId">tenantId</param>
        /// <returns>Users in role with in tenant</returns>
        string[] GetUsersInRoles(string[] roleIdentifier, string tenantId);

        /// <summary>
        /// Returns all the roles assigned to the user
        /// </summary>
        /// <param name="userIdentifier">Unique identifier of the user</param>        
        string[] GetUserRoles(string userIdentifier);

        /// <summary>
        /// Returns all the roles assigned to the user
        /// </summary>
        /// <param name="userId">userId</param>
        /// <param name="tenantId">tenantId</param>
        /// <returns>All the roles assigned to the user</returns>
        string[] GetUserRoles(string userId, string tenantId);

        /// <summary>
        /// Returns the role identifiers held by userId, narrowed to the tenant passed as
        /// roleAssignedTenantId, as a string array.
        /// </summary>
        string[] GetRolesAssignedToUserByTenant(string userId, string roleAssignedTenantId);

        /// <summary>
        /// Returns all the roles assigned to the user
        /// </summary>
        /// <param name="userId">userId</param>
        /// <param name="tenantId">tenantId</param>
        /// <returns>All the roles assigned to the user</returns>
        string[] GetUserRolesForTenant(string userId, string tenantId);

        /// <summary>
        /// Returns all the roles assigned to the user
        /// </summary>
        /// <param name="userId">userId</param>
        /// <param name="tenantId">tenantId</param>
        /// <param name="roleAssigningTenantId">roleAssigningTenantId</param>
        /// <returns>All the roles assigned to the user</returns>
        string[] GetUserRolesForTenant(string userId, string tenantId, string roleAssigningTenantId);

        /// <summary>
        /// Assigns the users to a role.
        /// </summary>
        /// <param name="userIdentifiers">userIdentifiers</param>      
        /// <param name="roleIdentifier">roleIdentifier</param>
        void AddUsersToRole(string[] userIdentifiers, string roleIdentifier);


        /// <summary>
        /// Assigns the users to a role.
        /// </summary>
        /// <param name="userIdentifiers">userIdentifiers</param>   
        /// <param name="roleIdentifier">roleIdentifier</param>
        /// <param name="tenantIdentifier">tenantIdentifier</param> 
        void AddUsersToRole(string[] userIdentifiers, string roleIdentifier, string tenantIdentifier);

        /// <summary>
        /// Assigns the User to Roles
        /// </summary>
        /// <param name="userIdentifier">UserId to be assigned</param>
        /// <param name="roleIdentifiers">RoleIds to be assigned</param>        
        void AddUserToRoles(string userIdentifier, string[] roleIdentifiers);

        /// <summary>
        /// To permanently delete user roles
        /// </summary>
        /// <param name="userId">userId</param>
        /// <param name="roleIds">roleIds </param>
        void PermanentDeleteUserRole(string userId, string[] roleIds);

        /// <summary>
        /// To delete user roles assigned by a tenant
        /// </summary>
        /// <param name="userId">userId</param>
        /// <param name="roleIds">roleIds </param>
        /// <param name="roleAssigningTenantId">roleAssigningTenantId</param>
        void DeleteUserRoleAssignedByTenant(string userId, string[] roleIds, string roleAssigningTenantId);


        /// <summary>
        /// To get each Role's user count
        /// </summary>
        /// <param name="roleIds">roleIds</param>
        /// <param name="tenantCode">tenantCode</param>
        /// <returns>userCount for each roleId passed</returns>
        Dictionary<string, Dictionary<int, int>> GetUsersCountByRoleIds(string[] roleIds, string tenantCode);

        /// <summary>
        /// To search Roles in other tenants based on tenantId
        /// </summary>
        /// <param name="searchValue">searchValue</param>
        /// <param name="tenantCodes">tenantCode</param>
        /// <returns>Roles in other tenants </returns>
        List<Role> SearchRolesInOtherTenants(string searchValue, string[] tenantCodes);

        /// <summary>
        /// To search all Roles in other tenants based on tenantId
        /// </summary>
        /// <param name="searchValue">searchValue</param>
        /// <param name="tenantCodes">tenantCode</param>
        /// <returns>All Roles in other tenants</returns>
        List<Role> SearchAllRolesInOtherTenants(string searchValue, string[] tenantCodes);

        /// <summary>
        /// To search Roles in Current tenant based on tenantId
        /// </summary>
        /// <param name="searchValue">searchValue</param>
        /// <param name="tenantCode">tenantCode</param>
        /// <returns>searched Roles in the CurrentTenant</returns>
        List<Role> SearchRolesInCurrentTenant(string searchValue, string tenantCode);

        /// <summary>
        /// To search all Roles in Current tenant based on tenantId
        /// </summary>
        /// <param name="searchValue">searchValue</param>
        /// <param name="tenantCode">tenantCode</param>
        /// <returns>all searched Roles in the CurrentTenant</returns>
        List<Role> SearchAllRolesInCurrentTenant(string searchValue, string tenantCode);

        /// <summary>
        /// To get Roles based on ServiceIds
        /// </summary>
        /// <param name="serviceIds">serviceIds</param>
        /// <returns>Roles based on ServiceIds</returns>
        Dictionary<string, Role> GetRolesByServiceIds(string[] serviceIds);

        /// <summary>
        /// To Check whether Role IsActive or not
        /// </summary>
        /// <param name="roleId"> roleId</param>
        /// <returns>boolean value</returns>
        bool CheckRoleIsActive(string roleId);

        /// <summary>
        /// To Check DuplicateUserRoleForUsers
        /// </summary>
        /// <param name="userIdentifiers">userIdentifiers</param>
        /// <param name="roleIdentifier">roleIdentifier</param>
        /// <returns>boolean value</returns>
        bool CheckDuplicateUserRoleForUsers(string[] userIdentifiers, string roleIdentifier);

        /// <summary>
        /// To Check DuplicateUserRoleForRoles
        /// </summary>
        /// <param name="userIdentifier">userIdentifier</param>
        /// <param name="roleIdentifiers">roleIdentifiers</param>
        /// <param name="tenantId">tenantId</param>
        /// <returns>boolean value</returns>
        bool CheckDuplicateUserRoleForRoles(string userIdentifier, string[] roleIdentifiers, string tenantId);

        /// <summary>
        /// To get Users in role By TenantStratification
        /// </summary>
        /// <param name="userId">userIdentifier</param>
        /// <param name="roleAssigningTenantId">roleAssigningTenantId</param>
        /// <returns>Users in role By TenantStratification</returns>
        Dictionary<string, List<string>> GetUsersInRoleTenantByStratification(string userId, string roleAssigningTenantId);

        /// <summary>
        /// To get Users in role by tenantStratification
        /// </summary>
        /// <param name="roleId">roleId</param>
        /// <param name="stratifiedTenantId">stratifiedTenantId</param>
        /// <param name="roleAssigningTenantId">roleAssigningTenantId</param>
        /// <returns>Users in role by tenantStratification</returns>
        string[] GetUsersInRoleByTenantStratification(string roleId, string stratifiedTenantId, string roleAssigningTenantId);

        /// <summary>
        /// To get Users in role based on tenantStratification
        /// </summary>
        /// <param name="roleIdentifiers">roleIds</param>
        /// <param name="stratifiedTenantId">stratifiedTenantId</param>
        /// <param name="roleAssigningTenantId">roleAssigningTenantId</param>
        /// <returns>Users in role based on tenantStratification</returns>
        Dictionary<string, List<string>> GetUsersInRoleByTenantStratification(string[] roleIdentifiers, string stratifiedTenantId, string roleAssigningTenantId);

        /// <summary>
        /// To get UserRoles based on tenantStratification
        /// </summary>
        /// <param name="userId">userId</param>
        /// <param name="stratifiedTenantId">stratifiedTenantId</param>
        /// <param name="roleAssigningTenantId">roleAssigningTenantId</param>
        /// <returns>UserRoles based on tenantStratification</returns>
        Dictionary<string, List<string>> GetUserRolesForStratifiedTenant(string userId, string stratifiedTenantId, string roleAssigningTenantId);

        /// <summary>
        /// To get UserRoles for StratifiedTenants
        /// </summary>
        /// <param name="userId">userId</param>
        /// <param name="stratifiedTenantIds">tenantIds</param>
        /// <returns>UserRoles for StratifiedTenants</returns>
        Dictionary<string, Dictionary<string, List<string>>> GetUserRolesForStratifiedTenants(string userId, string[] stratifiedTenantIds);

        /// <summary>
        /// To get StratifiedTenant and Roles For User
        /// </summary>
        /// <param name="userId">userId</param>
        /// <returns>StratifiedTenant and Roles For User</returns>
        Dictionary<string, Dictionary<string, List<string>>> GetStratifiedTenantAndRolesForUser(string userId);

        /// <summary>
        /// To check whether the rolassign perrmission or not
        /// </summary>
        /// <param name="userId">userId</param>
        /// <param name="roleIds">roleIds</param>
        /// <returns>status</returns>
        Dictionary<string, bool> CheckUserRoleDeletability(string userId, string[] roleIds, string roleAssigningTenantId);

        /// <summary>
        /// To get UserRoles for StratifiedTenants
        /// </summary>
        /// <param name="userId">userId</param>
        /// <param name="stratifiedTenantId">tenantId</param>
        /// <returns>UserRoles for StratifiedTenants</returns>
        Dictionary<string, List<string>> GetUserRolesForStratifiedTenants(string userId, string stratifiedTenantId);

        /// <summary>
        /// Searches the roles.
        /// </summary>
        /// <param name="roleDetailsSearchCondition">The role details search condition.</param>
        /// <returns>Role search result</returns>
        Dictionary<string, Role> SearchRoleDetails(RoleDetailsSearchCondition roleDetailsSearchCondition);
        #endregion Role
    }
}
