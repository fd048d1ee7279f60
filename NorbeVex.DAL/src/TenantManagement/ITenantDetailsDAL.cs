using System;
using System.Collections.Generic;
using NorbeVex.Model.TenantManagement;
using NorbeVex.Library;


namespace NorbeVex.DAL.TenantManagement
{
    /// <summary>
    /// ITenant Details DAL
    /// </summary>
    public interface ITenantDetailsDAL : IEntityDAL<TenantDetails>
    {
        /// <summary>
        /// Permananents the delete tenant details child.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="userConnectionString">The user connection string.</param>
        void PermanentDeleteTenantDetailsChild(string tenantId, string userConnectionString);

        /// <summary>
        /// Checks the duplicate tenant code string.
        /// </summary>
        /// <param name="tenantCodeString">The tenant code string.</param>
        /// <returns></returns>
        bool CheckDuplicateTenantCode(string tenantCodeString);

        /// <summary>
        /// Checks the name of the duplicate tenant.
        /// </summary>
        /// <param name="tenantName">Name of the tenant.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        bool CheckDuplicateTenantName(string tenantName, string tenantId);

        /// <summary>
        /// Checks the duplicate website.
        /// </summary>
        /// <param name="website">The website.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        bool CheckDuplicateWebsite(string website, string tenantId);

        /// <summary>
        /// Checks the duplicate URL.
        /// </summary>
        /// <param name="url">The URL.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        bool CheckDuplicateURL(string url, string tenantId);

        /// <summary>
        /// Gets the tenant details by URL.
        /// </summary>
        /// <param name="url">The URL.</param>
        /// <returns></returns>
        TenantDetails GetTenantDetailsByURL(string url);

        /// <summary>
        /// Gets the tenant details by tenant code string.
        /// </summary>
        /// <param name="tenantCodeString">The tenant code string.</param>
        /// <returns></returns>
        TenantDetails GetTenantDetailsByTenantCodeString(string tenantCodeString);

        /// <summary>
        /// Gets the tenant details.
        /// </summary>
        /// <param name="tenantIds">The tenant ids.</param>
        /// <returns></returns>
        Dictionary<string, TenantDetails> GetTenantDetails(string[] tenantIds);

        /// <summary>
        /// Gets the tenant details.
        /// </summary>
        /// <param name="dataSearchRequest">Search condition</param>
        /// <returns></returns>
        Dictionary<string, TenantDetails> GetTenantDetails(DataSearchRequest dataSearchRequest);

        /// <summary>
        /// Updates the approval status.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="approvalStatus">The approval status.</param>
        void UpdateApprovalStatus(string tenantId, String approvalStatus);

        /// <summary>
        /// Gets the tenants by role.
        /// </summary>
        /// <param name="roleId">The role id.</param>
        /// <returns></returns>
        Dictionary<string, TenantDetails> GetTenantsByRole(string roleId);

        /// <summary>
        /// Gets the tenants by roles.
        /// </summary>
        /// <param name="roleIds">The role ids.</param>
        /// <returns></returns>
        Dictionary<String, TenantDetails> GetTenantsByRoles(string[] roleIds);

        /// <summary>
        /// Updates the role tenants.
        /// </summary>
        /// <param name="roleId">The role id.</param>
        /// <param name="tenantIds">The tenant ids.</param>
        void UpdateRoleTenants(string roleId, string[] tenantIds);

        /// <summary>
        /// Deletes the role tenants.
        /// </summary>
        /// <param name="roleId">The role id.</param>
        /// <param name="tenantIds">The tenant ids.</param>
        void DeleteRoleTenants(string roleId, string[] tenantIds);

        /// <summary>
        /// Gets the tenants by user role.
        /// </summary>
        /// <param name="userRoleId">The user role id.</param>
        /// <returns></returns>
        Dictionary<string, TenantDetails> GetTenantsByUserRole(string userRoleId);

        /// <summary>
        /// Gets the tenants by user role.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="roleId">The role id.</param>
        /// <returns></returns>
        Dictionary<string, TenantDetails> GetTenantsByUserRole(string userId, string roleId);

        /// <summary>
        /// Overload of GetTenantsByUserRole that adds roleAssignedTenantId, the tenant that
        /// assigned the role, on top of the user id and role id. Its result is a dictionary of
        /// TenantDetails, the same shape as the two-argument form, so callers can move between the
        /// two without reshaping results.
        /// </summary>
        Dictionary<string, TenantDetails> GetTenantsByUserRole(string userId, string roleId, string roleAssignedTenantId);

        /// <summary>
        /// Gets the tenants by user roles.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="roleIds">The role ids.</param>
        /// <returns></returns>
        Dictionary<string, TenantDetails> GetTenantsByUserRoles(string userId, string[] roleIds);

        /// <summary>
        /// Overload of GetTenantsByUserRoles that adds roleAssignedTenantId to the user id and role
        /// ids. It returns a dictionary of TenantDetails, the same shape as the two-argument form,
        /// so the assigning tenant is an added input only.
        /// </summary>
        Dictionary<string, TenantDetails> GetTenantsByUserRoles(string userId, string[] roleIds, string roleAssignedTenantId);

        /// <summary>
        /// Gets the role wise tenants by user roles.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="roleIds">The role ids.</param>
        /// <returns></returns>
        Dictionary<string, Dictionary<string, TenantDetails>> GetRoleWiseTenantsByUserRoles(string userId, string[] roleIds);

        /// <summary>
        /// Overload of GetRoleWiseTenantsByUserRoles that adds roleAssignedTenantId. The result
        /// keeps the two-level shape of the two-argument form, an outer dictionary keyed by string
        /// holding inner dictionaries of TenantDetails.
        /// </summary>
        Dictionary<string, Dictionary<string, TenantDetails>> GetRoleWiseTenantsByUserRoles(string userId, string[] roleIds, string roleAssignedTenantId);

        /// <summary>
        /// Inserts the user role tenant mapping.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="roleId">The role id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        string InsertUserRoleTenantMapping(string userId, string roleId, string tenantId);

        /// <summary>
        /// Inserts the user role tenant mapping.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="roleId">The role id.</param>
        /// <param name="stratitifiedTenantId">The stratitified tenant id.</param>
        /// <param name="roleAssigningTenantId">The role assigning tenant id.</param>
        /// <returns></returns>
        string InsertUserRoleTenantMapping(string userId, string roleId, string stratitifiedTenantId, string roleAssigningTenantId);

        /// <summary>
        /// Updates the user role tenants.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="roleId">The role id.</param>
        /// <param name="tenantIds">The tenant ids.</param>
        void UpdateUserRoleTenants(string userId, string roleId, string[] tenantIds);

        /// <summary>
        /// Updates the user role tenants.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="roleId">The role id.</param>
        /// <param name="stratifiedTenantIds">The stratitified tenant ids.</param>
        /// <param name="roleAssigningTenantId">The role assigning tenant id.</param>
        void UpdateUserRoleTenants(string userId, string roleId, string[] stratifiedTenantIds, string roleAssigningTenantId);

        /// <summary>
        /// Deletes the user role tenants.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="roleId">The role id.</param>
        /// <param name="tenantIds">The tenant ids.</param>
        void DeleteUserRoleTenants(string userId, string roleId, string[] tenantIds);

        /// <summary>
        /// Removes user role tenant mappings for one user and one role, identified by the tenant
        /// that assigned the role; no list of stratified tenant ids is passed here.
        /// </summary>
        void DeleteUserRoleTenants(string userId, string roleId, string roleAssignedTenantId);

        /// <summary>
        /// Removes user role tenant mappings for one user and one role, limited to the given tenant
        /// ids and to the given role-assigning tenant.
        /// </summary>
        void DeleteUserRoleTenants(string userId, string roleId, string[] tenantIds, string roleAssignedTenantId);

        /// <summary>
        /// Removes user role tenant mappings for one user across several role ids in a single
        /// tenant; unlike the forms above it takes an array of roles instead of an array of
        /// tenants.
        /// </summary>
        void DeleteUserRoleTenants(string userId, string[] roleIds, string tenantId);

        /// <summary>
        /// Same as the array-of-roles form, with the added roleAssignedTenantId that names the
        /// tenant which assigned the roles.
        /// </summary>
        void DeleteUserRoleTenants(string userId, string[] roleIds, string tenantId, string roleAssignedTenantId);

        /// <summary>
        /// Gets the tenant id from tenant code.
        /// </summary>
        /// <param name="tenantCodeString">The tenant code string.</param>
        /// <returns>tenantId</returns>
        string GetTenantIdFromTenantCode(string tenantCodeString);


        /// <summary>
        /// Returns the role ids the user holds in otherTenantId as a sequence of strings. The
        /// otherTenantId comes before the userId in the parameter list, which is the reverse of
        /// most methods in this interface.
        /// </summary>
        IEnumerable<string> GetOtherTenantUserRolesByTenantAndUserId(string otherTenantId, string userId);

        /// <summary>
        /// Same as the two-argument form, with roleAssigningTenantId naming the tenant that
        /// assigned the roles; the result is still a plain sequence of role id strings.
        /// </summary>
        IEnumerable<string> GetOtherTenantUserRolesByTenantAndUserId(string otherTenantId, string userId, string roleAssigningTenantId);

        /// <summary>
        /// Batch form that takes several tenant ids and returns, for each tenant key, a list of
        /// role id strings for the user.
        /// </summary>
        IDictionary<string, List<string>> GetOtherTenantUserRolesByTenantAndUserId(string[] otherTenantIds, string userId);

        /// <summary>
        /// Batch form with roleAssigningTenantId; each result entry maps a tenant key to a list of
        /// role id strings.
        /// </summary>
        IDictionary<string, List<string>> GetOtherTenantUserRolesByTenantAndUserId(string[] otherTenantIds, string userId, string roleAssigningTenantId);


        /// <summary>
        /// Gets the manageable tenants for user assigned by tenant.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="roleAssigningTenantId">The role assigning tenant id.</param>
        /// <returns></returns>
        Dictionary<string, TenantDetails> GetManageableTenantsForUserAssignedByTenant(string userId, string roleAssigningTenantId);

        /// <summary>
        /// Takes an array of tenant ids and returns TenantDetails keyed by string, in the same
        /// dictionary shape as GetTenantDetails(string[]).
        /// </summary>
        Dictionary<string, TenantDetails> GetTenantDetailsForShareUsers(string[] tenantIds);
    }
}
