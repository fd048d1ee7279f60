using System;
using System.Collections.Generic;
using System.ServiceModel;
using NorbeVex.Model.UserManagement;
using NorbeVex.Model.TenantManagement;
using System.ServiceModel.Web;

namespace NorbeVex.ServiceContracts.UserManagement
{
    /// <summary>
    /// ITenantUserAssociationService interface includes all the service methods that needs to be implemented by API Service concrete class.
    /// </summary>
    [ServiceContract]
    public interface ITenantUserAssociationService
    {
        #region Get Linkable Tenant Methods

        /// <summary>
        /// Gets all the linkable tenants for a given user id
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <returns>Collection of assigned tenant for a given user</returns>
        [OperationContract(Name = "GetAllLinkableTenantDetailsByUserId")]
        [WebGet(UriTemplate = "/GetAllLinkableTenantDetailsByUserId/{userId}")]
        Dictionary<string, LinkedTenantUsers> GetAllLinkableTenantDetails(string userId);

        /// <summary>
        /// Gets all the linked tenant details.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="requestStatus">The request status.</param>
        [OperationContract]
        [WebGet(UriTemplate = "/GetLinkedTenantsDetails/{userId}?requestStatus={requestStatus}")]
        Dictionary<string, LinkedTenantUsers> GetLinkedTenantsDetails(string userId, RequestStatus requestStatus);

        /// <summary>
        /// Determines whether this tenant can link with other tenants
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns>
        /// returns <c>true</c> if this tenant can link with other tenants; otherwise, <c>false</c>.
        /// </returns>
        [OperationContract]
        [WebGet(UriTemplate = "/CanLinkWithOtherTenants/{tenantId}")]
        bool CanLinkWithOtherTenants(string tenantId);

        /// <summary>
        /// Gets all linkable tenants
        /// </summary>
        /// <returns>Collection of Linkable Tenants</returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetAllLinkableTenantDetails")]
        Dictionary<string, TenantDetails> GetAllLinkableTenantDetails();

        #endregion

        #region Linked Tenant User Methods

        /// <summary>
        /// Gets the linked tenant user details.
        /// </summary>
        /// <param name="linkedTenantUserId">The linked tenant user id.</param>
        [OperationContract]
        [WebGet(UriTemplate = "/GetLinkedTenantUserDetails/{linkedTenantUserId}")]
        LinkedTenantUsers GetLinkedTenantUserDetails(string linkedTenantUserId);

        /// <summary>
        /// Gets the linked user count.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="requestStatus">The request status.</param>
        [OperationContract]
        [WebGet(UriTemplate = "/GetLinkedUserCount/{tenantId}?requestStatus={requestStatus}")]
        int GetLinkedUserCount(string tenantId, RequestStatus requestStatus);

        /// <summary>
        /// Gets the linked user count of the collection of tenants
        /// </summary>
        /// <param name="tenantIds">The tenant ids.</param>
        /// <param name="requestStatus">The request status.</param>
        [OperationContract(Name = "GetLinkedUserCountForTenants")]
        [WebInvoke(Method = "POST", UriTemplate = "/GetLinkedUserCountForTenants", BodyStyle = WebMessageBodyStyle.Wrapped)]
        Dictionary<string, int> GetLinkedUserCount(string[] tenantIds, RequestStatus requestStatus);

        /// <summary>
        /// Removes the linked tenant user for the specific user identity
        /// </summary>
        /// <param name="linkedTenantUsersId">The linked tenant users id.</param>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/RemoveLinkedTenantUser")]
        void RemoveLinkedTenantUser(string linkedTenantUsersId);
        
        /// <summary>
        /// Link a new tenant with existing user
        /// </summary>
        /// <param name="linkedTenantUsers">The linked tenant users.</param>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/LinkOtherTenant")]
        string LinkOtherTenant(LinkedTenantUsers linkedTenantUsers);

        /// <summary>
        /// link a new tenant for a specified requestor tenant identity
        /// </summary>
        /// <param name="linkedTenantUsers">The linked tenant users.</param>
        /// <param name="tenantId">The tenant id.</param>
        [OperationContract(Name = "LinkOtherTenantUserForTenant")]
        [WebInvoke(Method = "POST", UriTemplate = "/LinkOtherTenantUserForTenant", BodyStyle = WebMessageBodyStyle.Wrapped)]
        string LinkOtherTenantUser(LinkedTenantUsers linkedTenantUsers, string tenantId);

        /// <summary>
        /// link a new tenant for a specified requestor tenant identity
        /// </summary>
        /// <param name="linkedTenantUsers">The linked tenant users.</param>
        /// <param name="assignedRoles">The assigned roles.</param>
        /// <param name="tenantId">The tenant id.</param>
        [OperationContract(Name = "LinkOtherTenantUserForTenantWithRoles")]
        [WebInvoke(Method = "POST", UriTemplate = "/LinkOtherTenantUserForTenantWithRoles", BodyStyle = WebMessageBodyStyle.Wrapped)]
        string LinkOtherTenantUser(LinkedTenantUsers linkedTenantUsers, string[] assignedRoles, string tenantId);
        
        /// <summary>
        /// Updates the linked tenant user.
        /// </summary>
        /// <param name="linkedTenantUsers">The linked tenant users.</param>
        /// <param name="tenantId">The tenant id.</param>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/UpdateLinkedTenantsUser", BodyStyle = WebMessageBodyStyle.Wrapped)]
        void UpdateLinkedTenantsUser(LinkedTenantUsers linkedTenantUsers, string tenantId);

        /// <summary>
        /// Updates the linked tenants user for logged tenant.
        /// </summary>
        /// <param name="linkedTenantUsers">The linked tenant users.</param>
        [OperationContract(Name = "UpdateLinkedTenantsUserForLoggedTenant")]
        [WebInvoke(Method = "POST", UriTemplate = "/UpdateLinkedTenantsUserForLoggedTenant", BodyStyle = WebMessageBodyStyle.Wrapped)]
        void UpdateLinkedTenantsUser(LinkedTenantUsers linkedTenantUsers);

        /// <summary>
        /// Updates the linked tenants user to adjust the role mappings with the requestor tenant
        /// </summary>
        /// <param name="linkedTenantUsers">The linked tenant users.</param>
        /// <param name="assignedRoles">The assigned roles.</param>
        /// <param name="tenantId">The tenant id. tenant for whom the role mapping should update</param>
        [OperationContract(Name = "UpdateTenantUserAssociationAndMapRoles")]
        [WebInvoke(Method = "POST", UriTemplate = "/UpdateTenantUserAssociationAndMapRoles", BodyStyle = WebMessageBodyStyle.Wrapped)]
        void UpdateLinkedTenantsUser(LinkedTenantUsers linkedTenantUsers, string[] assignedRoles, string tenantId);

        /// <summary>
        /// Updates the linked tenants user to adjust the role mapping with the requestor tenant. 
        /// LoggedInTenant be takes as the value for the requestor tenant
        /// </summary>
        /// <param name="linkedTenantUsers">The linked tenant users.</param>
        /// <param name="assignedRoles">The assigned roles.</param>
        [OperationContract(Name = "UpdateTenantUserAssociationAndMapRolesForLoggedTenant")]
        [WebInvoke(Method = "POST", UriTemplate = "/UpdateTenantUserAssociationAndMapRolesForLoggedTenant", BodyStyle = WebMessageBodyStyle.Wrapped)]
        void UpdateLinkedTenantsUser(LinkedTenantUsers linkedTenantUsers, string[] assignedRoles);

        /// <summary>
        /// Updates the linked tenants user status.
        /// </summary>
        /// <param name="identifier">The identifier.</param>
        /// <param name="status">if set to <c>true</c> [status].</param>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/UpdateLinkedTenantsUserStatus", BodyStyle = WebMessageBodyStyle.Wrapped)]
        void UpdateLinkedTenantsUserStatus(string identifier, bool status);
        
        /// <summary>
        /// Gets all the linked tenants users for the respective tenant
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns>Collection of Linked Tenants users</returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetAllLinkedTenantUsers/{tenantId}")]
        Dictionary<string, LinkedTenantUsers> GetAllLinkedTenantUsers(string tenantId);

        /// <summary>
        /// Gets the linked tenant users.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="requestStatus">The request status.</param>
        [OperationContract]
        [WebGet(UriTemplate = "/GetLinkedTenantUsers/{tenantId}?requestStatus={requestStatus}")]
        Dictionary<string, LinkedTenantUsers> GetLinkedTenantUsers(string tenantId, RequestStatus requestStatus);

        /// <summary>
        /// Gets the linked tenant users.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="requestStatuses">The multiple request statuses.</param>
        [OperationContract(Name = "GetLinkedTenantUsersBasedOnMultipleStatus")]
        [WebInvoke(Method = "POST", UriTemplate = "/GetLinkedTenantUsersByStatus", BodyStyle = WebMessageBodyStyle.Wrapped)]
        Dictionary<string, Dictionary<string, LinkedTenantUsers>> GetLinkedTenantUsersByStatus(string tenantId, RequestStatus[] requestStatuses);

        /// <summary>
        /// Determines whether [is linked by other tenant] [the specified tenant id].
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns>
        /// Returns <c>true</c> if tenant is linked by other tenants; otherwise, <c>false</c>.
        /// </returns>
        [OperationContract]
        [WebGet(UriTemplate = "/IsLinkedByOtherTenant/{tenantId}")]
        bool IsLinkedByOtherTenant(string tenantId);

        /// <summary>
        /// Determines whether [is linked to tenant] [the specified user id].
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="requestStatus">The request status.</param>
        /// <returns>
        /// Returns <c>true</c> if user link exists; otherwise, <c>false</c>.
        /// </returns>
        [OperationContract]
        [WebGet(UriTemplate = "/CheckLinkExists/{userId}/{tenantId}?requestStatus={requestStatus}")]
        bool CheckLinkExists(string userId, string tenantId, RequestStatus requestStatus);

        /// <summary>
        /// Removes the user permanent link.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="tenantId">The tenant id.</param>
        [OperationContract]
        [WebGet(UriTemplate = "/RemoveUserLink/{userId}/{tenantId}")]
        void RemoveUserLink(string userId, string tenantId);
        
        #endregion
    }
}
