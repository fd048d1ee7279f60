using System.Collections.Generic;

using NorbeVex.Model.UserManagement;


namespace NorbeVex.DAL.UserManagement
{
    /// <summary>
    /// ITenantUserAssociation DAL
    /// </summary>
    public interface ITenantUserAssociationDAL
    {
        /// <summary>
        /// Gets the linked tenant user details.
        /// </summary>
        /// <param name="linkedTenantUserId">The linked tenant user id.</param>
        /// <returns></returns>
        LinkedTenantUsers GetLinkedTenantUserDetails(string linkedTenantUserId);

        /// <summary>
        /// Gets all linked tenant users.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        Dictionary<string, LinkedTenantUsers> GetAllLinkedTenantUsers(string tenantId);

        /// <summary>
        /// Gets all linked tenant link details.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <returns></returns>
        Dictionary<string, LinkedTenantUsers> GetAllLinkedTenantsDetails(string userId);

        /// <summary>
        /// Gets the linked tenant users.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="requestStatus">The Request Status.</param>
        /// <returns></returns>
        Dictionary<string, LinkedTenantUsers> GetLinkedTenantUsers(
            string tenantId, RequestStatus requestStatus);

        /// <summary>
        /// Get the linked tenant users by status.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="requestStatuses">The request Statuses.</param>
        /// <returns></returns>
        Dictionary<string, Dictionary<string, LinkedTenantUsers>> GetLinkedTenantUsersByStatus(
            string tenantId, RequestStatus[] requestStatuses);

        /// <summary>
        /// Gets the linked tenant link details.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <returns></returns>
        Dictionary<string,LinkedTenantUsers> GetLinkedTenantsDetails(
            string userId, string requestStatus);

        /// <summary>
        /// Adds the linked tenants user.
        /// </summary>
        /// <param name="linkedTenantUsers">The linked tenant users.</param>
        /// <returns>Added LinkedTenantUsers Id</returns>
        string AddLinkedTenantsUser(LinkedTenantUsers linkedTenantUsers);

        /// <summary>
        /// Updates the linked tenants user.
        /// </summary>
        /// <param name="linkedTenantUsers">The linked tenant users.</param>
        void UpdateLinkedTenantsUser(LinkedTenantUsers linkedTenantUsers);

        /// <summary>
        /// Deletes the linked tenants user.
        /// </summary>
        /// <param name="linkedTenantUsersId">The linked tenant users id.</param>
        void DeleteLinkedTenantsUser(string linkedTenantUsersId);

        /// <summary>
        /// Deactivates the linked tenants user.
        /// </summary>
        /// <param name="linkIdentifier">Linked Tenants Users Link identifier.</param>
        /// <param name="status">Activation status</param>
        void DeactivateLinkedTenantsUser(string linkIdentifier, bool status);

        /// <summary>
        /// Gets the linked user count.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="requestStatus">request status.</param>
        /// <returns></returns>
        int GetLinkedUserCount(string tenantId,
            RequestStatus requestStatus);

        /// <summary>
        /// Gets the linked user count.
        /// </summary>
        /// <param name="tenantIds">The tenant ids array.</param>
        /// <param name="requestStatus">request status.</param>
        /// <returns></returns>
        Dictionary<string, int> GetLinkedUserCount(string[] tenantIds,
            RequestStatus requestStatus);

        /// <summary>
        /// To check whether the given user has  link in the specified tenant
        /// </summary>
        /// <param name="userId">The User Id</param>
        /// <param name="tenantId">The Tenant Id</param> 
        /// <param name="requestStatus">Request Status.</param>
        /// <returns>
        /// return true if the given user has  link in the specified tenant.
        /// otherwise return false
        /// </returns>
        bool CheckLinkExists(string userId, string tenantId, RequestStatus requestStatus);

        /// <summary>
        /// Removes the user link.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="tenantId">The tenant id.</param>
        void RemoveUserLink(string userId, string tenantId);

        /// <summary>
        /// To check whether the given user has  link in the specified tenant
        /// </summary>
        /// <param name="userIds">The User Id's</param>
        /// <param name="tenantId">The Tenant Id</param> 
        /// <param name="requestStatus">Request Status.</param>
        /// <returns>
        /// return true if the given user has  link in the specified tenant.
        /// otherwise return false
        /// </returns>
        Dictionary<string, bool> CheckLinkExists(string[] userIds, string tenantId, RequestStatus requestStatus);
    }
}
