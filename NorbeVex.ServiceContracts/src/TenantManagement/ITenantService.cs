using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Web;

using NorbeVex.Model.TenantManagement;
using NorbeVex.Model.LicenseManagement;
using NorbeVex.Model.UserManagement;
using NorbeVex.Model.SettingsManagement;

namespace NorbeVex.ServiceContracts.TenantManagement
{
    /// <summary>
    /// The TenantService Service Contract.
    /// </summary>
    [ServiceContract]
    public interface ITenantService
    {
        /// <summary>
        /// Provissions the Tenant
        /// </summary>
        /// <param name="tenantDetails">The tenant details.</param>
        /// <param name="address">The address.</param>
        /// <param name="contactDetails">The contact details.</param>
        /// <param name="tenantAdminUserDetail">The tenant admin user details.</param>
        /// <param name="tenantAdminMembershipDetail">The tenant admin membership details.</param>
        /// <param name="tenantLicense">The tenant license.</param>
        [OperationContract(Name = "ProvisionTenantWithDetails")]
        [WebInvoke(Method = "POST", UriTemplate = "/ProvisionTenantWithDetails", BodyStyle = WebMessageBodyStyle.Wrapped)]
        string ProvisionTenant(TenantDetails tenantDetails, Address address, ContactDetails contactDetails, User tenantAdminUserDetail, MembershipDetails tenantAdminMembershipDetail, TenantLicense tenantLicense);

        /// <summary>
        /// Provissions the Tenant.
        /// </summary>
        /// <param name="tenant">The tenant.</param>
        /// <param name="tenantLicense">The tenant license.</param>
        [OperationContract(Name = "ProvisionTenant")]
        [WebInvoke(Method = "POST", UriTemplate = "/ProvisionTenant", BodyStyle = WebMessageBodyStyle.Wrapped)]
        string ProvisionTenant(Tenant tenant, TenantLicense tenantLicense);

        /// <summary>
        /// Provissions the Tenant with the user connection string.
        /// </summary>
        /// <param name="tenant">The tenant.</param>
        /// <param name="tenantLicense">The tenant license.</param>
        /// <param name="userConnectionString">The connection string for dedicated user database</param>
        [OperationContract(Name = "ProvisionTenantWithUserConnString")]
        [WebInvoke(Method = "POST", UriTemplate = "/ProvisionTenantWithUserConnString", BodyStyle = WebMessageBodyStyle.Wrapped)]
        string ProvisionTenantWithConnString(Tenant tenant, TenantLicense tenantLicense, string userConnectionString = null);

        /// <summary>
        /// Provissions the Tenant with the settings template to copy settings from merchant template.
        /// </summary>
        /// <param name="tenant">The tenant.</param>
        /// <param name="tenantLicense">The tenant license.</param>
        /// <param name="tenantSettingsTemplate">The tenant settings template.</param>
        [OperationContract(Name = "ProvisionTenantWithSettingsTemplate")]
        [WebInvoke(Method = "POST", UriTemplate = "/ProvisionTenantWithSettingsTemplate", BodyStyle = WebMessageBodyStyle.Wrapped)]
        string ProvisionTenant(Tenant tenant, TenantLicense tenantLicense, TenantSettingsTemplate tenantSettingsTemplate);

        /// <summary>
        /// Updates the tenant info.
        /// </summary>
        /// <param name="tenantDetails">The tenant details.</param>
        /// <param name="address">The address.</param>
        /// <param name="contactDetails">The contact details.</param>
        /// <param name="tenantLicense">The tenant license.</param>
        [OperationContract(Name= "UpdateTenantInfoWithDetails")]
        [WebInvoke(Method = "POST", UriTemplate = "/UpdateTenantInfoWithDetails", BodyStyle = WebMessageBodyStyle.Wrapped)]
        string UpdateTenantInfo(TenantDetails tenantDetails, Address address, ContactDetails contactDetails, TenantLicense tenantLicense);

        /// <summary>
        /// Update tenant infor with provided address and Contact details
        /// </summary>
        /// <param name="tenant">The tenant.</param>
        /// <param name="tenantLicense">The tenant license.</param>
        [OperationContract(Name = "UpdateTenantInfo")]
        [WebInvoke(Method = "POST", UriTemplate = "/UpdateTenantInfo", BodyStyle = WebMessageBodyStyle.Wrapped)]
        string UpdateTenantInfo(Tenant tenant, TenantLicense tenantLicense);

        /// <summary>
        /// Gets the tenant data.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns>Returns Tenant entity by tenantID .</returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetTenantDetailsByTenantId/{tenantId}")]
        Tenant GetTenantDetailsByTenantId(string tenantId);

        /// <summary>
        /// Gets Other Tenant UserRoles.
        /// </summary>
        /// <param name="otherTenantId">The Other Tenant id.</param>
        /// <param name="userId">The User id.</param>
        /// <returns>Returns Other Tenant UserRoles.</returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetOtherTenantUserRolesByTenantAndUserId/{otherTenantId}/{userId}")]
        IEnumerable<string> GetOtherTenantUserRolesByTenantAndUserId(string otherTenantId, string userId);

        /// <summary>
        /// Gets Other Tenant UserRoles.
        /// </summary>
        /// <param name="otherTenantId">The Other Tenant id.</param>
        /// <param name="userId">The User id.</param>
        /// <returns>Returns Other Tenant UserRoles.</returns>
        [OperationContract(Name = "GetOtherTenantUserRolesByTenantAndUserIdAndRoleAssignedTenantId")]
        [WebGet(UriTemplate = "/GetOtherTenantUserRolesByTenantAndUserIdAndRoleAssignedTenantId/{otherTenantId}/{userId}/{roleAssigningTenantId}")]
        IEnumerable<string> GetOtherTenantUserRolesByTenantAndUserId(string otherTenantId, string userId, string roleAssigningTenantId);

        /// <summary>
        /// Gets Other Tenant UserRoles.
        /// </summary>
        /// <param name="otherTenantIds">The OtherTenant ids.</param>
        /// <param name="userId">The User id.</param>
        /// <returns>Returns Other Tenant UserRoles.</returns>
        [OperationContract(Name = "GetOtherTenantsUserRolesByTenantAndUserIdAndRoleAssignedTenantId")]
        [WebInvoke(Method = "POST", UriTemplate = "/GetOtherTenantsUserRolesByTenantAndUserIdAndRoleAssignedTenantId", BodyStyle = WebMessageBodyStyle.Wrapped)]
        IDictionary<string, List<string>> GetOtherTenantUserRolesByTenantAndUserId(string[] otherTenantIds, string userId, string roleAssigningTenantId);

        /// <summary>
        /// Gets Other Tenant UserRoles for the specified User id.
        /// </summary>
        /// <param name="otherTenantIds">The OtherTenant ids.</param>
        /// <param name="userId">The User id.</param>
        /// <returns>Returns Other Tenant UserRoles.</returns>
        [OperationContract(Name = "GetOtherTenantUserRolesByTenantsAndUserId")]
         [WebInvoke(Method = "POST", UriTemplate = "/GetOtherTenantUserRolesByTenantsAndUserId", BodyStyle = WebMessageBodyStyle.Wrapped)]
        IDictionary<string, List<string>> GetOtherTenantUserRolesByTenantAndUserId(string[] otherTenantIds, string userId);

        /// <summary>
        /// Retrieves TenantDetails for all tenants.
        /// </summary>
        /// <returns>Returns TenantDetails by User.</returns>
        [OperationContract]
        [WebGet(UriTemplate="/GetAllTenantDetails")]
        List<TenantDetails> GetAllTenantDetails();

        /// <summary>
        /// Retrieves TenantDetails which are active.
        /// </summary>
        /// <returns>Returns Active TenantDetails.</returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetAllActiveTenantDetails")]
        Dictionary<string, TenantDetails> GetAllActiveTenantDetails();

        /// <summary>
        /// Retrieves tenant details by user.
        /// </summary>
        /// <returns>Returns TenantDetails by User.</returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetTenantDetails")]
        List<TenantDetails> GetTenantDetails();

        /// <summary>
        /// Gets the tenant details based on tenant IDs.
        /// </summary>
        /// <param name="tenantIds">The tenant ids.</param>
        [OperationContract(Name = "GetTenantDetailsByTenantIds")]
        [WebInvoke(Method = "POST", UriTemplate = "/GetTenantDetails")]
        Dictionary<string, TenantDetails> GetTenantDetails(string[] tenantIds);

        /// <summary>
        /// Gets the tenants which are in trial.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/GetTenantsInTrial")]
        Dictionary<string, TenantDetails> GetTenantsInTrial();
        
        /// <summary>
        /// retrieves the tenant details based on specified url
        /// </summary>
        /// <param name="tenantUrl">The Tenant URL.</param>
        /// <returns>Returns TenantDetails based on specified url.</returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetTenantDetailsByURL/{tenantUrl}")]
        TenantDetails GetTenantDetailsByURL(string tenantUrl);

        /// <summary>
        /// Searchs TenantDetails based on the provided TenantDetailsSearchCondition object.
        /// </summary>
        /// <param name="condition">TenantDetailsSearchCondition</param>
        /// <returns>Returns TenantDetails based on provided TenantDetailsSearchCondition object.</returns>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/SearchTenantDetails")]
        TenantDetailsSearchResult SearchTenantDetails(TenantDetailsSearchCondition condition);

        /// <summary>
        /// Search tenant by name.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "/SearchAllTenantDetails/{searchValue}")]
        List<Tenant> SearchAllTenantDetails(string searchValue);

        /// <summary>
        /// Gets all current user tenant details
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "/GetTenantInfoDetails")]
        List<Tenant> GetTenantInfoDetails();

        /// <summary>
        /// Gets all tenant details
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "/GetAllTenantInfoDetails")]
        List<Tenant> GetAllTenantInfoDetails();

        /// <summary>
        /// Deletes tenant details based on the tenantId.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/DeleteTenant/{tenantId}")]
        void DeleteTenant(string tenantId);

        /// <summary>
        /// Get number of tenants grouped by subscribed packages. should be accessible for CelloAdministrator only.
        /// </summary>
        /// <param name="packageIds">The package ids.</param>
        /// <returns>Mapping of packageId and tenant active state <subscribed count/></returns>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/GetNumberOfTenants", BodyStyle = WebMessageBodyStyle.Wrapped)]
        Dictionary<string, Dictionary<int, int>> GetNumberOfTenants(string[] packageIds);

        /// <summary>
        /// Permanent Deletes tenant details based on the tenantId.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        [OperationContract]
        [WebInvoke(Method = "DELETE", UriTemplate = "/PermanentDeleteTenant/{tenantId}")]
        void PermanentDeleteTenant(string tenantId);

        /// <summary>
        /// Updates the approval status of the tenant.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="approvalStatus">The approval status.</param>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/UpdateApprovalStatus/{tenantId}/{approvalStatus}")]
        void UpdateApprovalStatus(string tenantId, string approvalStatus);

        /// <summary>
        /// Builds a list of tenants using role.
        /// </summary>
        /// <param name="roleId">The role id.</param>
        /// <returns>
        /// A mapping of Tenantid-tenant details. Blnak if no tenants mapped to the role.
        /// </returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetTenantsByRole/{roleId}")]
        Dictionary<string, TenantDetails> GetTenantsByRole(string roleId);

        /// <summary>
        /// Builds a list of tenants using multiple roles.
        /// </summary>
        /// <param name="roleIds">The role ids.</param>
        /// <returns>
        /// A mapping of Tenantid-tenant details. Blank if no tenants mapped to the role.
        /// </returns>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/GetTenantsByRoles", BodyStyle = WebMessageBodyStyle.Wrapped)]
        Dictionary<string, TenantDetails> GetTenantsByRoles(string[] roleIds);

        /// <summary>
        /// Updates tenant to role mapping. This method will remove all existing tenants mapped to the provided role and add the latest.
        /// </summary>
        /// <param name="roleId">The Role Id.</param>
        /// <param name="tenantIds">Tenant Ids.</param>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/UpdateRoleTenants", BodyStyle = WebMessageBodyStyle.Wrapped)]
        void UpdateRoleTenants(string roleId, string[] tenantIds);

        /// <summary>
        /// Deletes tenants mapped to the specified role ids.
        /// </summary>
        /// <param name="roleId">The Role Id.</param>
        /// <param name="tenantIds">Tenant Ids.</param>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/DeleteRoleTenants", BodyStyle = WebMessageBodyStyle.Wrapped)]
        void DeleteRoleTenants(string roleId, string[] tenantIds);

        /// <summary>
        /// Gets tenants by roleId. This method Depreciated.
        /// </summary>
        /// <param name="userRoleId">The user roleId.</param>
        /// <returns>Returns Tenant Infomation based on User and Role.</returns>
        [OperationContract(Name= "GetTenantsByUserRoleId")]
        [WebGet(UriTemplate = "/GetTenantsByUserRole/{userRoleId}")]
        Dictionary<string, TenantDetails> GetTenantsByUserRole(string userRoleId);

        /// <summary>
        /// Gets the tenants by user id and role id.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="roleId">The role id.</param>
        /// <returns>Returns Tenant Infomation based on User and Role.</returns>
        [OperationContract(Name = "GetTenantsByUserIdAndRoleId")]
        [WebGet(UriTemplate = "/GetTenantsByUserIdAndRoleId/{userId}/{roleId}")]
        Dictionary<string, TenantDetails> GetTenantsByUserRole(string userId, string roleId);

        /// <summary>
        /// Gets the tenants by user id and role id.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="roleId">The role id.</param>
        /// <returns>
        /// Returns Tenant Infomation based on User and Role.
        /// </returns>
        [OperationContract(Name = "GetTenantsByUserRoleForTheAssignedTenantId")]
        [WebGet(UriTemplate = "/GetTenantsByUserRoleForTheAssignedTenantId/{userId}/{roleId}/{roleAssignedTenantId}")]
        Dictionary<string, TenantDetails> GetTenantsByUserRole(string userId, string roleId, string roleAssignedTenantId);

        /// <summary>
        /// Gets the tenants by the provided user and role ids.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="roleIds">The role id.</param>
        /// <returns>Returns Tenant Infomation based on User and Role.</returns>
        [OperationContract(Name = "GetTenantsByUserIdAndRoleIds")]
        [WebInvoke(Method = "POST", UriTemplate = "/GetTenantsByUserIdAndRoleIds", BodyStyle = WebMessageBodyStyle.Wrapped)]
        Dictionary<string, TenantDetails> GetTenantsByUserRoles(string userId, string[] roleIds);

        /// <summary>
        /// Gets the tenants by the provided user and role ids.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="roleIds">The role id.</param>
        /// <returns>
        /// Returns Tenant Infomation based on User and Role.
        /// </returns>
        [OperationContract(Name = "GetTenantsByUserRolesForTheAssignedTenantId")]
        [WebInvoke(Method = "POST", UriTemplate = "/GetTenantsByUserRolesForTheAssignedTenantId", BodyStyle = WebMessageBodyStyle.Wrapped)]
        Dictionary<string, TenantDetails> GetTenantsByUserRoles(string userId, string[] roleIds, string roleAssignedTenantId);

        /// <summary>
        /// Gets the tenants by user id.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <returns>
        /// Returns Tenant Infomation based on User.
        /// </returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetTenantsByUser/{userId}")]
        Dictionary<string, TenantDetails> GetTenantsByUser(string userId);

        /// <summary>
        /// Gets the tenants for Current User.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "/GetTenantsForCurrentUser")]
        Dictionary<string, TenantDetails> GetTenantsForCurrentUser();

        /// <summary>
        /// Gets the role wise tenants that are mapped to a user and his roles.
        /// </summary>
        /// <remarks>
        /// User tenant mapping happens in two stages. The user can be mapped in the user management tenant and also can be mapped to role management to manage other tenants in the hierarchy.
        /// This method fetches the tenants user and his roles have been mapped to. The returned value contains RoleId/{TenantId - TenantDetails}      
        /// </remarks>
        /// <param name="userId">The user id.</param>
        /// <param name="roleIds">The role ids.</param>
        /// <returns>
        /// A mapping of Roleid-A mapping of tenant ids to tenant details. Blank if no tenants are mapped to users roles.
        /// </returns>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/GetRoleWiseTenantsByUserRoles", BodyStyle = WebMessageBodyStyle.Wrapped)]
        Dictionary<string, Dictionary<string, TenantDetails>> GetRoleWiseTenantsByUserRoles(string userId, string[] roleIds);

        /// <summary>
        /// Gets the role wise tenants that are mapped to a user and his roles.
        /// </summary>
        /// <remarks>
        /// User tenant mapping happens in two stages. The user can be mapped in the user management tenant and also can be mapped to role management to manage other tenants in the hierarchy.
        /// This method fetches the tenants user and his roles have been mapped to. The returned value contains RoleId/{TenantId - TenantDetails}      
        /// </remarks>
        /// <param name="userId">The user id.</param>
        /// <param name="roleIds">The role ids.</param>
        /// <returns>
        /// A mapping of Roleid-A mapping of tenant ids to tenant details. Blank if no tenants are mapped to users roles.
        /// </returns>
        [OperationContract(Name = "GetRoleWiseTenantsByUserRolesForAssignedTenantId")]
        [WebInvoke(Method = "POST", UriTemplate = "/GetRoleWiseTenantsByUserRolesForAssignedTenantId", BodyStyle = WebMessageBodyStyle.Wrapped)]
        Dictionary<string, Dictionary<string, TenantDetails>> GetRoleWiseTenantsByUserRoles(string userId, string[] roleIds, string roleAssignedTenantId);

        /// <summary>
        /// Inserts the userroletenant mapping.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="roleId">The role id.</param>
        /// <param name="tenantId">The tenant id.</param>        
        /// <returns>Role Id of the inserted Tenant</returns>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/InsertUserRoleTenantMapping", BodyStyle = WebMessageBodyStyle.Wrapped)]
        string InsertUserRoleTenantMapping(string userId, string roleId, string tenantId);

        /// <summary>
        /// Inserts the userroletenant mapping.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="roleId">The role id.</param>
        /// <returns>
        /// Role Id of the inserted Tenant
        /// </returns>
        [OperationContract(Name = "InsertUserRoleTenantMappingWithRoleAssignedTenantId")]
        [WebInvoke(Method = "POST", UriTemplate = "/InsertUserRoleTenantMappingWithRoleAssignedTenantId", BodyStyle = WebMessageBodyStyle.Wrapped)]
        string InsertUserRoleTenantMapping(string userId, string roleId, string stratifiedTenantId, string roleAssigningTenantId);

        /// <summary>
        /// Updates the userroletenants.
        /// </summary>
        /// <param name="userId">The userid.</param>
        /// <param name="roleId">The roleid.</param>
        /// <param name="tenantIds">The tenant ids.</param>
        [OperationContract]
        [WebInvoke(Method="POST", UriTemplate="/UpdateUserRoleTenants", BodyStyle=WebMessageBodyStyle.Wrapped)]
        void UpdateUserRoleTenants(string userId, string roleId, string[] tenantIds);

        /// <summary>
        /// Updates the tenants mapped to a user and his roles.
        /// </summary>
        /// <param name="userId">The User id.</param>
        /// <param name="roleId">The Role id that has been mapped to the User.</param>
        /// <param name="stratifiedTenantIds">The set of tenants to be mapped to the user and his role.</param>
        [OperationContract(Name= "UpdateUserRoleTenantsWithRoleAssignedTenantId")]
        [WebInvoke(Method = "POST", UriTemplate = "/UpdateUserRoleTenantsWithRoleAssignedTenantId", BodyStyle = WebMessageBodyStyle.Wrapped)]
        void UpdateUserRoleTenants(string userId, string roleId, string[] stratifiedTenantIds, string roleAssigningTenantId);

        /// <summary>
        /// Deletes the userroletenant mapping.
        /// </summary>
        /// <param name="userId">The userid.</param>
        /// <param name="roleId">The roleid.</param>
        /// <param name="tenantIds">The tenant ids.</param>
        [OperationContract]
        [WebInvoke(Method="POST", UriTemplate="/DeleteUserRoleTenants", BodyStyle=WebMessageBodyStyle.Wrapped)]
        void DeleteUserRoleTenants(string userId, string roleId, string[] tenantIds);

        /// <summary>
        /// Deletes the userroletenant mapping.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="roleId">The role id.</param>
        [OperationContract(Name = "DeleteUserRoleTenantForRoleAssignedTenantId")]
        [WebInvoke(Method = "POST", UriTemplate = "/DeleteUserRoleTenantForRoleAssignedTenantId", BodyStyle = WebMessageBodyStyle.Wrapped)]
        void DeleteUserRoleTenants(string userId, string roleId, string roleAssignedTenantId);

        /// <summary>
        /// Deletes the userroletenant mapping.
        /// </summary>
        /// <param name="userId">The userid.</param>
        /// <param name="roleId">The roleid.</param>
        /// <param name="tenantIds">The tenant ids.</param>
        [OperationContract(Name = "DeleteUserRoleTenantsForRoleAssignedTenantId")]
        [WebInvoke(Method = "POST", UriTemplate = "/DeleteUserRoleTenantsForRoleAssignedTenantId", BodyStyle = WebMessageBodyStyle.Wrapped)]
        void DeleteUserRoleTenants(string userId, string roleId, string[] tenantIds, string roleAssignedTenantId );

        /// <summary>
        /// Deletes the userroletenant mapping.
        /// </summary>
        /// <param name="userId">The userid.</param>
        /// <param name="roleIds">The role ids.</param>
        /// <param name="tenantId">The tenant ids.</param>
        [OperationContract(Name = "DeleteUserRoleTenantsByRoleIdsForRoleAssignedTenantId")]
        [WebInvoke(Method = "POST", UriTemplate = "/DeleteUserRoleTenantsByRoleIdsForRoleAssignedTenantId", BodyStyle = WebMessageBodyStyle.Wrapped)]
        void DeleteUserRoleTenants(string userId, string[] roleIds, string tenantId, string roleAssignedTenantId);

        /// <summary>
        /// Deletes the userroletenant mapping.
        /// </summary>
        /// <param name="userId">The userid.</param>
        /// <param name="roleIds">The role ids.</param>
        /// <param name="tenantId">The tenant ids.</param>
        [OperationContract(Name = "DeleteUserRoleTenantsByRoleIds")]
        [WebInvoke(Method = "POST", UriTemplate = "/DeleteUserRoleTenantsByRoleIds", BodyStyle = WebMessageBodyStyle.Wrapped)]
        void DeleteUserRoleTenants(string userId, string[] roleIds, string tenantId);

        /// <summary>
        /// Deletes the user role and tenant mapping.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="roleId">The role id.</param>
        /// <param name="tenantIds">The tenant ids.</param>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/DeleteUserRoleAndTenantMapping", BodyStyle = WebMessageBodyStyle.Wrapped)]
        void DeleteUserRoleAndTenantMapping(string userId, string roleId, string tenantIds);

        /// <summary>
        /// Gets the tenant id from tenant code.
        /// </summary>
        /// <param name="tenantCode">The tenant code.</param>
        [OperationContract]
        [WebGet(UriTemplate = "/GetTenantIdFromTenantCode/{tenantCode}")]
        string GetTenantIdFromTenantCode(string tenantCode);

        /// <summary>
        /// Gets the tenants that are registered to a user directly or indirectly through a role by a tenant.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="roleAssigningTenantId">The tenant id of the tenant that assigned the user with a role.</param>
        [OperationContract]
        [WebGet(UriTemplate = "/GetManageableTenantsForUserAssignedByTenant/{userId}/{roleAssigningTenantId}")]
        Dictionary<string, TenantDetails> GetManageableTenantsForUserAssignedByTenant(string userId, string roleAssigningTenantId);

        /// <summary>
        /// GetStratifiedTenantsByUser
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "/GetStratifiedTenantsByUser/{userId}/{tenantId}")]
        Dictionary<string, TenantDetails> GetStratifiedTenantsByUser(string userId, string tenantId);

        /// <summary>
        /// Retrives tenant details for the specified tenant and hierarchy
        /// </summary>
        [OperationContract(Name="GetTenantDetailsByTenantIdForOperationalTenantId")]
        [WebGet(UriTemplate = "/GetTenantDetailsByTenantIdForOperationalTenantId/{tenantId}/{operationalTenantId}")]
        Tenant GetTenantDetailsByTenantId(string tenantId, string operationalTenantId);

        /// <summary>
        /// Gets the tenant details associated with the tenant code.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "/GetTenantDetailsByTenantCodeString/{tenantCodeString}")]
        TenantDetails GetTenantDetailsByTenantCodeString(string tenantCodeString);

        /// <summary>
        /// Activates the tenant.
        /// </summary>
        /// <param name="activationKey">The tenant code</param>
        [OperationContract]
        [WebGet(UriTemplate = "/ActivateTenant/{activationKey}")]
        bool ActivateTenant(string activationKey);

        /// <summary>
        /// Gets the tenant details for share users.
        /// </summary>
        /// <param name="tenantIds">The tenant ids.</param>
        [OperationContract]
        Dictionary<string, TenantDetails> GetTenantDetailsForShareUsers(string[] tenantIds);

        /// <summary>
        /// Gets tenant activate details.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        [OperationContract]
        [WebGet(UriTemplate = "/GetTenantActivationDetails/{tenantId}")]
        TenantActivationDetails GetTenantActivationDetails(string tenantId);
    }
}
