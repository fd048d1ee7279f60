using System.Collections.Generic;
using NorbeVex.Model.AccessControlManagement;
using System.ServiceModel;
using System.ServiceModel.Web;
using NorbeVex.Model;

namespace NorbeVex.ServiceContracts.AccessControlManagement
{
    /// <summary>
    /// Exposes methods to perform various operations on Role object.
    /// </summary>
    [ServiceContract]
    public interface IRoleService
    {
        /// <summary>
        /// Adds the role.
        /// </summary>
        /// <param name="tenantCode">The tenant code.</param>
        /// <param name="roleName">Name of the role.</param>
        /// <param name="description">The description.</param>
        /// <returns></returns>
        /// <example>
        /// <code>
        ///     RoleService roleService = new RoleService();
        ///     string roleId = roleService.AddRole(handler.Tenant.TenantCode, "User Role", "It is the default role assigned to the user.");
        /// </code>
        /// </example>
        [OperationContract(Name = "AddRole")]
        [WebInvoke(Method = "POST",
            UriTemplate = "/AddRole",
            BodyStyle = WebMessageBodyStyle.Wrapped)]
        string AddRole(string tenantCode, string roleName, string description);

        /// <summary>
        /// Adds the role.
        /// </summary>
        /// <param name="tenantCode">The tenant code.</param>
        /// <param name="roleName">Name of the role.</param>
        /// <param name="description">The description.</param>
        /// <param name="serviceIds">The applicable services.</param>
        /// <returns></returns>
        [OperationContract(Name = "AddRoleWithServiceIds")]
        [WebInvoke(Method = "POST",
            UriTemplate = "/AddRoleWithServiceIds",
             BodyStyle = WebMessageBodyStyle.Wrapped)]
        string AddRole(string tenantCode, string roleName, string description, string[] serviceIds);

        /// <summary>
        /// Adds the role.
        /// </summary>
        /// <param name="roleDetails">The role details.</param>
        /// <returns></returns>
        /// <example>
        /// <code>
        /// RoleService roleService = new RoleService();
        /// Role globalRole = new Role()
        /// {
        ///     Name = "User Role",
        ///     Description = "It is the default role assigned to the user.",
        ///      RequiresApproval = true,
        ///     TenantId = "GlobalRoleTenantId"
        /// };
        /// roleService.AddRole(globalRole);
        /// 
        /// Role tenantRole = new Role()
        /// {
        ///     isDefault = 0,
        ///     Name = "User Role ",
        ///     Description = "It is the default role assigned to the user.",
        ///     RequiresApproval = true,
        ///     TenantId = tenantId
        /// };
        /// roleService.AddRole(tenantRole);
        /// </code>
        /// </example>
        [OperationContract(Name = "AddRoleWithRoleDetails")]
        [WebInvoke(Method = "POST",
            UriTemplate = "/AddRoleWithRoleDetails")]
        string AddRole(Role roleDetails);

        /// <summary>
        /// Adds the role.
        /// </summary>
        /// <param name="tenantCode">The tenant code.</param>
        /// <param name="roleName">Name of the role.</param>
        /// <param name="description">The description.</param>
        /// <param name="roleQualifierQuery">The role qualifier query.</param>
        /// <returns></returns>
        [OperationContract(Name = "AddRoleWithRoleQualifierQuery")]
        [WebInvoke(Method = "POST",
            UriTemplate = "/AddRoleWithRoleQualifierQuery",
            BodyStyle = WebMessageBodyStyle.Wrapped)]
        string AddRole(string tenantCode, string roleName, string description, string roleQualifierQuery);

        /// <summary>
        /// Adds the role.
        /// </summary>
        /// <param name="roleDetails">The role details.</param>
        /// <param name="roleQualifierQuery">The role qualifier query.</param>
        /// <returns></returns>
        /// <example>
        /// <code>
        /// RoleService roleService = new RoleService();
        /// Role tenantRole = new Role()
        /// {
        ///     isDefault = 0,
        ///     Name = "Sales Manager ",
        ///     Description = "It is the role for the Sales Manager in the tenant.",
        ///     RequiresApproval = true,
        ///     TenantId = tenantId
        /// };
        /// string roleQualifierQuery = "tenantId = \"" + "QualifierCondition" + \"";
        /// roleService.AddRole(tenantRole, roleQualifierQuery);
        /// </code>
        /// </example>
        [OperationContract(Name = "AddRoleWithRoleDetailsAndRoleQualifierQuery")]
        [WebInvoke(Method = "POST",
            UriTemplate = "/AddRoleWithRoleDetailsAndRoleQualifierQuery",
            BodyStyle = WebMessageBodyStyle.Wrapped)]
        string AddRole(Role roleDetails, string roleQualifierQuery);
        /// <summary>
        /// Creates all roles.
        /// </summary>
        /// <param name="roles">The roles.</param>
        [OperationContract]
        [WebInvoke(Method = "POST",
            UriTemplate = "/AddRoles",
             BodyStyle = WebMessageBodyStyle.Wrapped)]
        void AddRoles(List<Role> roles);

        /// <summary>
        /// Updates the role.
        /// </summary>
        /// <param name="roleIdentifier">The role identifier.</param>
        /// <param name="roleDescription">The role description.</param>
        /// <param name="qualifierQuery">The qualifier query.</param>
        /// <returns></returns>
        [OperationContract(Name = "UpdateRoleWithRoleQualifierQuery")]
        [WebInvoke(Method = "POST",
            UriTemplate = "/UpdateRoleWithRoleQualifierQuery",
             BodyStyle = WebMessageBodyStyle.Wrapped)]
        string UpdateRole(string roleIdentifier, string roleDescription, string qualifierQuery);

        /// <summary>
        /// Updates the role.
        /// </summary>
        /// <param name="roleIdentifier">The role identifier.</param>
        /// <param name="roleDescription">The role description.</param>
        /// <param name="serviceIds">The applicable services.</param>
        /// <returns></returns>
        [OperationContract(Name = "UpdateRoleWithServiceIds")]
        [WebInvoke(Method = "POST",
            UriTemplate = "/UpdateRoleWithServiceIds",
             BodyStyle = WebMessageBodyStyle.Wrapped)]
        string UpdateRole(string roleIdentifier, string roleDescription, string[] serviceIds);

        /// <summary>
        /// Updates the role.
        /// </summary>
        /// <param name="roleDetails">The role details.</param>
        /// <param name="qualifierQuery">The qualifier query.</param>
        /// <returns></returns>
        [OperationContract(Name = "UpdateRoleWithRoleDetailsAndRoleQualifierQuery")]
        [WebInvoke(Method = "POST",
            UriTemplate = "/UpdateRoleWithRoleDetailsAndRoleQualifierQuery",
             BodyStyle = WebMessageBodyStyle.Wrapped)]
        string UpdateRole(Role roleDetails, string qualifierQuery);

        /// <summary>
        /// Permanently deletes the role.
        /// </summary>
        /// <param name="tenantCode">The tenant code.</param>
        /// <param name="roleIdentifier">The role identifier.</param>
        [OperationContract]
        [WebInvoke(Method = "DELETE",
            UriTemplate = "/PermanentDeleteRole/{tenantCode}/{roleIdentifier}")]
        void PermanentDeleteRole(string tenantCode, string roleIdentifier);

        /// <summary>
        /// Deletes the user role for the specified userId, tenantId and roleId.
        /// </summary>
        /// <param name="userId">The user identifier.</param>
        /// <param name="roleIds">The role identifier.</param>
        /// <param name="roleAssignedTenantId">The role assigned tenantId</param>
        /// <returns></returns>
        [OperationContract]
        [WebInvoke(Method = "POST",
            UriTemplate = "/DeleteUserRoleAssignedByTenant",
             BodyStyle = WebMessageBodyStyle.Wrapped)]
        void DeleteUserRoleAssignedByTenant(string userId, string[] roleIds, string roleAssignedTenantId);

        /// <summary>
        /// Deletes the permanent user role by tenant.
        /// </summary>
        /// <param name="userId">The user identifier.</param>
        /// <param name="roleIds">The role ids.</param>
        /// <param name="tenantId">Name of the tenant.</param>
        [OperationContract(Name = "PermanentDeleteUserRoleByTenant")]
        [WebInvoke(Method = "POST",
            UriTemplate = "/PermanentDeleteUserRoleByTenant",
             BodyStyle = WebMessageBodyStyle.Wrapped)]
        void PermanentDeleteUserRole(string userId, string[] roleIds, string tenantId);

        /// <summary>
        /// Deletes the permanent user role.
        /// </summary>
        /// <param name="userId">The user identifier.</param>
        /// <param name="roleIds">The role ids.</param>
        [OperationContract]
        [WebInvoke(Method = "POST",
            UriTemplate = "/PermanentDeleteUserRole",
             BodyStyle = WebMessageBodyStyle.Wrapped)]
        void PermanentDeleteUserRole(string userId, string[] roleIds);

        /// <summary>
        /// Deletes the role.
        /// </summary>
        /// <param name="tenantCode">The tenant id.</param>
        /// <param name="roleIdentifier">The role identifier.</param>
        [OperationContract]
        [WebInvoke(Method = "POST",
            UriTemplate = "/DeleteRole",
             BodyStyle = WebMessageBodyStyle.Wrapped)]
        void DeleteRole(string tenantCode, string roleIdentifier);

        /// <summary>
        /// Gets the role details by role id.
        /// </summary>
        /// <param name="roleId">The role identifier.</param>
        /// <returns></returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetRoleDetailsByRoleId/{roleId}")]
        Role GetRoleDetailsByRoleId(string roleId);

        /// <summary>
        /// Gets the all default roles.
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetAllDefaultRoles")]
        string[] GetAllDefaultRoles();

        /// <summary>
        /// Get the roles for the specified tenant.
        /// </summary>
        /// <param name="tenantCode">The tenant code.</param>
        /// <returns></returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetTenantRoleDetails/{tenantCode}")]
        List<Role> GetTenantRoleDetails(string tenantCode);

        /// <summary>
        /// Gets all tenant role details.
        /// </summary>
        /// <param name="tenantCode">The tenant code.</param>
        /// <returns></returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetAllTenantRoleDetails/{tenantCode}")]
        List<Role> GetAllTenantRoleDetails(string tenantCode);

        /// <summary>
        /// Gets the global roles (isDefault = 1).
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetGlobalRoleDetails")]
        List<Role> GetGlobalRoleDetails();

        /// <summary>
        /// Gets all global role details.
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetAllGlobalRoleDetails")]
        List<Role> GetAllGlobalRoleDetails();

        /// <summary>
        /// Gets the users for the specified role.
        /// </summary>
        /// <param name="roleIdentifier">The role identifier(name/id).</param>
        /// <returns></returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetUsersInRole/{roleIdentifier}")]
        string[] GetUsersInRole(string roleIdentifier);

        /// <summary>
        /// Gets the users in role by tenant stratification.
        /// </summary>
        /// <param name="roleIdentifier">The role identifier.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns>UserIds</returns>
        /// <example>
        ///     RoleService roleService = new RoleService();
        ///     string[] users = roleService.GetUsersInRoleByTenantStratification("User Role", handler.Tenant.TenantId);
        /// </example>
        [OperationContract]
        [WebGet(UriTemplate = "/GetUsersInRoleByTenantStratification/{roleIdentifier}/{tenantId}")]
        string[] GetUsersInRoleByTenantStratification(string roleIdentifier, string tenantId);

        /// <summary>
        /// Gets the users for the specified roles.
        /// </summary>
        /// <param name="roleIdentifiers">The role identifiers(name/id).</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        [OperationContract(Name = "GetUsersInRolesByTenantStratification")]
        [WebInvoke(Method = "POST",
            UriTemplate = "/GetUsersInRolesByTenantStratification",
             BodyStyle = WebMessageBodyStyle.Wrapped)]
        Dictionary<string, List<string>> GetUsersInRoleByTenantStratification(string[] roleIdentifiers, string tenantId);

        /// <summary>
        /// Gets the users in role by tenant id.
        /// </summary>
        /// <param name="roleIdentifier">The role identifier.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns>UserIds</returns>
        [OperationContract(Name = "GetUsersInRoleByTenantId")]
        [WebGet(UriTemplate = "/GetUsersInRoleByTenantId/{roleIdentifier}/{tenantId}")]
        string[] GetUsersInRole(string roleIdentifier, string tenantId);

        /// <summary>
        /// Gets the users in roles by tenant stratification.
        /// </summary>
        /// <param name="roleIdentifier">The role identifier.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns>UserIds</returns>
        [OperationContract]
        [WebInvoke(Method = "POST",
            UriTemplate = "/GetUsersInRoles",
            BodyStyle = WebMessageBodyStyle.Wrapped)]
        string[] GetUsersInRoles(string[] roleIdentifier, string tenantId);

        /// <summary>
        /// Gets the roles for the specified user.
        /// </summary>
        /// <param name="userIdentifier">The user identifier.</param>
        /// <returns></returns>
        /// <example>
        /// <code>
        /// RoleService roleService = new RoleService();
        /// string[] roles = roleService.GetUserRoles(handler.UserIdentity.Id);
        /// </code>
        /// </example>
        [OperationContract]
        [WebGet(UriTemplate = "/GetUserRoles/{userIdentifier}")]
        string[] GetUserRoles(string userIdentifier);

        /// <summary>
        /// Gets the roles for the specified user and tenant.
        /// </summary>
        /// <param name="userIdentifier">The user identifier.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        [OperationContract(Name = "GetUserRolesByTenantId")]
        [WebGet(UriTemplate = "/GetUserRolesByTenantId/{userIdentifier}/{tenantId}")]
        string[] GetUserRoles(string userIdentifier, string tenantId);

        /// <summary>
        /// Gets the user roles for tenant.
        /// </summary>
        /// <param name="userId">The user identifier.</param>
        /// <param name="tenantId">The tenant identifier.</param>
        /// <returns></returns>
        [OperationContract(Name = "GetUserRolesForTenantId")]
        [WebGet(UriTemplate = "/GetUserRolesForTenant/{userId}/{tenantId}")]
        string[] GetUserRolesForTenant(string userId, string tenantId);

        /// <summary>
        /// Gets the user roles based on the stratified tenantId and roleAssigningTenantId.
        /// </summary>
        /// <param name="userId">The user Id.</param>
        /// <param name="stratifiedTenantId">The Tenant Id.</param>
        /// <param name="roleAssigningTenantId">The role assigning tenant id.</param>
        /// <returns></returns>
        [OperationContract(Name = "GetUserRolesForTenantForRoleAssigningTenantId")]
        [WebGet(UriTemplate = "/GetUserRolesForTenantForRoleAssigningTenantId/{userId}/{stratifiedTenantId}/{roleAssigningTenantId}")]
        string[] GetUserRolesForTenant(string userId, string stratifiedTenantId, string roleAssigningTenantId);

        /// <summary>
        /// Adds the specified users to the specified role.
        /// </summary>
        /// <param name="userIdentifiers">The user identifiers.</param>
        /// <param name="roleIdentifier">The role identifiers.</param>
        /// <example>
        ///     RoleService roleService = new RoleService();
        ///     roleService.AddUsersToRole(new string[] {user.UserId}, "Finance Admin");
        /// </example>
        [OperationContract]
        [WebInvoke(Method = "POST",
            UriTemplate = "/AddUsersToRole",
             BodyStyle = WebMessageBodyStyle.Wrapped)]
        void AddUsersToRole(string[] userIdentifiers, string roleIdentifier);

        /// <summary>
        /// Adds the users to role.
        /// </summary>
        /// <param name="userIdentifiers">The user identifiers.</param>
        /// <param name="roleIdentifier">The role identifier.</param>
        /// <param name="tenantId">The tenant identifier.</param>
        [OperationContract(Name = "AddUsersToRoleForTenant")]
        [WebInvoke(Method = "POST",
            UriTemplate = "/AddUsersToRoleForTenant",
            BodyStyle = WebMessageBodyStyle.Wrapped)]
        void AddUsersToRole(string[] userIdentifiers, string roleIdentifier, string tenantId);

        /// <summary>
        /// Adds the specified user to the specified roles.
        /// </summary>
        /// <param name="userIdentifier">The user identifier.</param>
        /// <param name="roleIdentifiers">The role ids.</param>
        /// <example>
        ///     RoleService roleService = new RoleService();
        ///     roleService.AddUserToRoles(handler.User.UserId, new string[] { "Sales Admin ", "Sales Manager" });
        /// </example>
        [OperationContract]
        [WebInvoke(Method = "POST",
            UriTemplate = "/AddUserToRoles",
             BodyStyle = WebMessageBodyStyle.Wrapped)]
        void AddUserToRoles(string userIdentifier, string[] roleIdentifiers);

        /// <summary>
        /// Adds the user to roles based the tenantId.
        /// </summary>
        /// <param name="userIdentifier">The user identifier.</param>
        /// <param name="roleIdentifiers">The role ids.</param>
        /// <param name="tenantId">The tenant id.</param>
        [OperationContract(Name = "AddUserToRolesByTenantId")]
        [WebInvoke(Method = "POST",
            UriTemplate = "/AddUserToRolesByTenantId",
            BodyStyle = WebMessageBodyStyle.Wrapped)]
        void AddUserToRoles(string userIdentifier, string[] roleIdentifiers, string tenantId);

        /// <summary>
        /// Updates the user roles.
        /// </summary>
        /// <param name="userIdentifier">The user identifier.</param>
        /// <param name="roleIdentifiers">The role ids.</param>
        [OperationContract(Name = "UpdateUserRolesByRoleIdentifiers")]
        [WebInvoke(Method = "POST",
            UriTemplate = "/UpdateUserRolesByRoleIdentifiers",
             BodyStyle = WebMessageBodyStyle.Wrapped)]
        void UpdateUserRoles(string userIdentifier, string[] roleIdentifiers);

        /// <summary>
        /// Updates the user roles.
        /// </summary>
        /// <param name="userIdentifier">The user identifier.</param>
        /// <param name="roleIdentifiers">The role ids.</param>
        /// <param name="tenantId">The tenant identifier.</param>
        /// <example>
        /// <code>
        ///     RoleService roleService = new RoleService();
        ///     roleService.UpdateUserRoles(handler.User.UserId, new string[] { "Sales Admin ", "Sales Manager" }, tenantId);
        /// </code>
        /// </example>
        [OperationContract(Name = "UpdateUserRolesByRoleIdentifiersByTenantId")]
        [WebInvoke(Method = "POST",
            UriTemplate = "/UpdateUserRolesByRoleIdentifiersByTenantId",
             BodyStyle = WebMessageBodyStyle.Wrapped)]
        void UpdateUserRoles(string userIdentifier, string[] roleIdentifiers, string tenantId);

        /// <summary>
        /// Update roles to user.
        /// </summary>
        /// <param name="userIdentifier">The user identifier.</param>
        /// <param name="updateRoleIdentifiers">The users roles to update</param>
        /// <param name="deleteRoleIdentifiers">The users roles to delete.</param>
        [OperationContract(Name = "UpdateUserRolesByUpdateAndDeleteRoleIdentifiers")]
        [WebInvoke(Method = "POST",
            UriTemplate = "/UpdateUserRolesByUpdateAndDeleteRoleIdentifiers",
             BodyStyle = WebMessageBodyStyle.Wrapped)]
        void UpdateUserRoles(string userIdentifier, string[] updateRoleIdentifiers, string[] deleteRoleIdentifiers);

        /// <summary>
        /// Update roles to user.
        /// </summary>
        /// <param name="userIdentifier">The user identifier.</param>
        /// <param name="updateRoleIdentifiers">The users roles to update</param>
        /// <param name="deleteRoleIdentifiers">The users roles to delete.</param>
        /// <param name="tenantId">The tenant id.</param>
        [OperationContract(Name = "UpdateUserRolesByUpdateAndDeleteRoleIdentifiersByTenantId")]
        [WebInvoke(Method = "POST",
            UriTemplate = "/UpdateUserRolesByUpdateAndDeleteRoleIdentifiersByTenantId",
             BodyStyle = WebMessageBodyStyle.Wrapped)]
        void UpdateUserRoles(string userIdentifier, string[] updateRoleIdentifiers, string[] deleteRoleIdentifiers, string tenantId);

        /// <summary>
        /// Gets the users count by role ids.
        /// </summary>
        /// <param name="roleIds">The role ids.</param>
        /// <param name="tenantCode">The tenant code.</param>
        /// <returns></returns>
        [OperationContract]
        [WebInvoke(Method = "POST",
            UriTemplate = "/GetUsersCountByRoleIds",
             BodyStyle = WebMessageBodyStyle.Wrapped)]
        Dictionary<string, Dictionary<int, int>> GetUsersCountByRoleIds(string[] roleIds, string tenantCode);

        /// <summary>
        /// Searches the roles in other tenants.
        /// </summary>
        /// <param name="searchValue">The search value.</param>
        /// <param name="tenantCodes">The tenant codes.</param>
        /// <returns></returns>
        [OperationContract]
        [WebInvoke(Method = "POST",
            UriTemplate = "/SearchRolesInOtherTenants",
             BodyStyle = WebMessageBodyStyle.Wrapped)]
        List<Role> SearchRolesInOtherTenants(string searchValue, string[] tenantCodes);

        /// <summary>
        /// Searches all roles in other tenants.
        /// </summary>
        /// <param name="searchValue">The search value.</param>
        /// <param name="tenantCodes">The tenant codes.</param>
        /// <returns></returns>
        [OperationContract]
        [WebInvoke(Method = "POST",
            UriTemplate = "/SearchAllRolesInOtherTenants",
             BodyStyle = WebMessageBodyStyle.Wrapped)]
        List<Role> SearchAllRolesInOtherTenants(string searchValue, string[] tenantCodes);

        /// <summary>
        /// Searches the roles in current tenant.
        /// </summary>
        /// <param name="searchValue">The search value.</param>
        /// <param name="tenantCode">The tenant code.</param>
        /// <returns></returns>
        [OperationContract]
        [WebGet(UriTemplate = "/SearchRolesInCurrentTenant/{tenantCode}?searchValue={searchValue}")]
        List<Role> SearchRolesInCurrentTenant(string searchValue, string tenantCode);

        /// <summary>
        /// Searches all roles in current tenant.
        /// </summary>
        /// <param name="searchValue">The search value.</param>
        /// <param name="tenantCode">The tenant code.</param>
        /// <returns></returns>
        [OperationContract]
        [WebGet(UriTemplate = "/SearchAllRolesInCurrentTenant/{tenantCode}?searchValue={searchValue}")]
        List<Role> SearchAllRolesInCurrentTenant(string searchValue, string tenantCode);

        /// <summary>
        /// Gets the roles by service id.
        /// </summary>
        /// <param name="serviceId">The service id.</param>
        /// <returns></returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetRolesByServiceId/{serviceId}")]
        Dictionary<string, Role> GetRolesByServiceId(string serviceId);

        /// <summary>
        /// Gets the roles by service ids.
        /// </summary>
        /// <param name="serviceIds">The service ids.</param>
        /// <returns></returns>
        [OperationContract]
        [WebInvoke(Method = "POST",
            UriTemplate = "/GetRolesByServiceIds",
             BodyStyle = WebMessageBodyStyle.Wrapped)]
        Dictionary<string, Role> GetRolesByServiceIds(string[] serviceIds);

        /// <summary>
        /// Gets the roles by service admin user.(ServiceAdministrator(8c553ed4-0721-48c2-9b5f-83ce094d4693) and UserAdministrator(bb30ef39-bf92-4653-bf1c-42c6e8cdc3ff))
        /// </summary>
        /// <param name="serviceAdminUserId">The service admin user id.</param>
        /// <returns></returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetRolesByServiceAdminUser/{serviceAdminUserId}")]
        Dictionary<string, Role> GetRolesByServiceAdminUser(string serviceAdminUserId);

        /// <summary>
        /// Gets the global roles by tenant.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetGlobalRolesByTenant/{tenantId}")]
        List<Role> GetGlobalRolesByTenant(string tenantId);

        /// <summary>
        /// Copies the roles and privileges from parent.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        [OperationContract]
        [WebGet(UriTemplate = "/CopyAllRolesAndPrivilegesFromParent/{tenantId}")]
        int CopyAllRolesAndPrivilegesFromParent(string tenantId);

        /// <summary>
        /// Gets the role information for tenant stratified users(userType = Tenant; UserTenant(operational tenant id) = roleAssigningTenantId)
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="roleAssigningTenantId">The role assigning tenant id.</param>
        /// <returns></returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetUsersInRoleTenantByStratification/{userId}/{roleAssigningTenantId}")]
        Dictionary<string, List<string>> GetUsersInRoleTenantByStratification(string userId, string roleAssigningTenantId);

        /// <summary>
        /// Gets the users in role by tenant stratification and role assigning tenant id.
        /// </summary>
        /// <param name="roleId">The role id.</param>
        /// <param name="stratifiedTenantId">The stratified tenant id.</param>
        /// <param name="roleAssigningTenantId">The role assigning tenant id.</param>
        /// <returns></returns>
        [OperationContract(Name = "GetUsersInRoleByTenantStratificationAndRoleAssigningTenantId")]
        [WebGet(UriTemplate = "/GetUsersInRoleByTenantStratificationAndRoleAssigningTenantId/{roleId}/{stratifiedTenantId}/{roleAssigningTenantId}")]
        string[] GetUsersInRoleByTenantStratification(string roleId, string stratifiedTenantId, string roleAssigningTenantId);

        /// <summary>
        /// Gets the users in role by tenant stratification and role assigning tenant id.
        /// </summary>
        /// <param name="roleIdentifiers">The role identifiers.</param>
        /// <param name="stratifiedTenantId">The stratified tenant id.</param>
        /// <param name="roleAssigningTenantId">The role assigning tenant id.</param>
        /// <returns></returns>
        [OperationContract(Name = "GetUsersInRolesByTenantStratificationAndRoleAssigningTenantId")]
        [WebInvoke(Method = "POST",
            UriTemplate = "/GetUsersInRolesByTenantStratificationAndRoleAssigningTenantId",
            BodyStyle = WebMessageBodyStyle.Wrapped)]
        Dictionary<string, List<string>> GetUsersInRoleByTenantStratification(string[] roleIdentifiers, string stratifiedTenantId, string roleAssigningTenantId);

        /// <summary>
        /// Gets the user roles for stratified tenant.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="stratifiedTenantId">The stratified tenent id.</param>
        /// <param name="roleAssigningTenantId">The role assigning tenant id.</param>
        /// <returns></returns>
        [OperationContract(Name = "GetUserRolesForStratifiedTenant")]
        [WebGet(UriTemplate = "/GetUserRolesForStratifiedTenant/{userId}/{stratifiedTenantId}/{roleAssigningTenantId}")]
        Dictionary<string, List<string>> GetUserRolesForStratifiedTenant(string userId, string stratifiedTenantId, string roleAssigningTenantId);

        /// <summary>
        /// Gets the user roles stratified tenants.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="stratifiedTenantIds">The stratified tenant ids.</param>
        /// <returns></returns>
        [OperationContract]
        [WebInvoke(Method = "POST",
            UriTemplate = "/GetUserRolesForStratifiedTenants",
            BodyStyle = WebMessageBodyStyle.Wrapped)]
        Dictionary<string,Dictionary<string, List<string>>> GetUserRolesForStratifiedTenants(string userId, string[] stratifiedTenantIds);

        /// <summary>
        /// Gets the stratified tenant and roles for user.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <returns></returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetStratifiedTenantAndRolesForUser/{userId}")]
        Dictionary<string,Dictionary<string, List<string>>> GetStratifiedTenantAndRolesForUser(string userId);

        /// <summary>
        /// Gets the roles assigned to user by tenant.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="roleAssignedTenantId">The role assigned tenant id.</param>
        /// <returns></returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetRolesAssignedToUserByTenant/{userId}/{roleAssignedTenantId}")]
        string[] GetRolesAssignedToUserByTenant(string userId, string roleAssignedTenantId);

        /// <summary>
        /// Adds the user to roles.
        /// </summary>
        /// <param name="userIdentifier">The user identifier.</param>
        /// <param name="roleIdentifiers">The role ids.</param>
        /// <param name="roleAssigningtenantId">The role assigningtenant id.</param>
        /// <param name="stratifiedTenantId">The stratifiedtenant id.</param>
        [OperationContract(Name = "AddUserToRolesWithStartifiedTenantId")]
        [WebInvoke(Method = "POST",
            UriTemplate = "/AddUserToRolesWithStartifiedTenantId",
            BodyStyle = WebMessageBodyStyle.Wrapped)]
        void AddUserToRoles(string userIdentifier, string[] roleIdentifiers, string roleAssigningtenantId, string stratifiedTenantId);

        /// <summary>
        /// Searches the role details.
        /// </summary>
        /// <param name="roleDetailsSearchCondition">The role details search condition.</param>
        /// <returns></returns>
        [OperationContract]
        [WebInvoke(Method = "POST",
            UriTemplate = "/SearchRoleDetails")]
        Dictionary<string, Role> SearchRoleDetails(RoleDetailsSearchCondition roleDetailsSearchCondition);
    }
}
