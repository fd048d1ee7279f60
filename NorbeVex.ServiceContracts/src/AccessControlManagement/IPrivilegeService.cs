using NorbeVex.Model.AccessControlManagement;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace NorbeVex.ServiceContracts.AccessControlManagement
{
    /// <summary>                                                                      
    /// This is service interface for privileges.
    /// </summary>
    [ServiceContract]
    public interface IPrivilegeService
    {
        /// <summary>      
        /// Gets all the privileges
        /// </summary>
        /// <returns>List of Privilege objects</returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetAllPrivileges")]
        List<Privilege> GetAllPrivileges();

        /// <summary>      
        /// Gets the privileges for the tenant matching the search text
        /// </summary>
        /// <param name="searchPrivilege">The search text</param>
        /// <param name="tenantCode">The tenant code</param>
        /// <returns>List of Privilege objects</returns>
        [OperationContract(Name = "GetPrivilegesByTenantId")]
        [WebGet(UriTemplate = "/GetPrivilegesByTenantId/{tenantCode}?searchPrivilege={searchPrivilege}")]
        List<Privilege> GetPrivileges(string searchPrivilege, string tenantCode);

        /// <summary>
        /// Gets the privilege detail based on the privilegeIdentifier.
        /// </summary>
        /// <param name="privilegeIdentifier">The privilege identifier</param>
        /// <returns>Privilege Detail</returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetPrivilege/{privilegeIdentifier}")]
        Privilege GetPrivilege(string privilegeIdentifier);

        /// <summary>
        /// Get the privileges for the given privilege identifiers
        /// </summary>
        /// <param name="privilegeIds">The privilege identifiers</param>
        /// <returns>Key is PrivilegeId and value is Privilege</returns>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/GetPrivileges", BodyStyle = WebMessageBodyStyle.Wrapped)]
        Dictionary<string, Privilege> GetPrivileges(string[] privilegeIds);

        /// <summary>
        /// Gets the list of privilege names for the current user
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "/GetPrivilegeNamesOfCurrentUser")]
        List<string> GetPrivilegeNamesOfCurrentUser();

        /// <summary>
        ///  gets all the privilege names for the given roles AND tenantid
        /// </summary>
        /// <param name="tenantId">tenant id</param>
        /// <param name="roles">list of role ids</param>
        /// <returns>priviledge names</returns>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/GetPrivilegeNames", BodyStyle = WebMessageBodyStyle.Wrapped)]
        List<string> GetPrivilegeNames(string tenantId, string[] roles);

        /// <summary>
        /// Insert new privileges 
        /// </summary>
        /// <param name="privileges">List of Privileges</param>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/AddPrivileges", BodyStyle = WebMessageBodyStyle.Wrapped)]
        void AddPrivileges(List<Privilege> privileges);


        /// <summary>
        /// Inserts a new rolePrivilege. 
        /// </summary>
        /// <param name="rolePrivilege">The role privilege with values</param>
        /// <returns>String containing Created RolePrivilege identifier</returns>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/AddPrivilegeToRole", BodyStyle = WebMessageBodyStyle.Wrapped)]
        string AddPrivilegeToRole(string tenantIdentifier, RolePrivilege rolePrivilege);

        /// <summary>
        /// Inserts list of rolePrivileges. 
        /// </summary>
        /// <param name="tenantIdentifier">Tenant Code</param>
        /// <param name="rolePrivileges">List of role privileges</param>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/AddPrivilegesToRole", BodyStyle = WebMessageBodyStyle.Wrapped)]
        void AddPrivilegesToRole(string tenantIdentifier, List<RolePrivilege> rolePrivileges);

        /// <summary>
        /// Inserts list of rolePrivileges. 
        /// </summary>
        /// <param name="tenantIdentifier">Tenant Code</param>
        /// <param name="rolePrivileges">List of role privileges</param>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/SavePrivilegesToRole", BodyStyle = WebMessageBodyStyle.Wrapped)]
        void SavePrivilegesToRole(string tenantIdentifier, List<RolePrivilege> rolePrivileges);

        /// <summary>
        /// Gets the List of Role Privileges based on the roleIdentifiers.
        /// </summary>
        /// <param name="tenantIdentifier">The tenant identifier</param>
        /// <param name="roleIdentifiers">The list of role identifiers</param>
        /// <returns>Key is RoleId and Value is RolePrivilege</returns>
        [OperationContract(Name = "GetPrivilegesForRoles")]
        [WebInvoke(Method = "POST", UriTemplate = "/GetPrivilegesForRoles", BodyStyle = WebMessageBodyStyle.Wrapped)]
        Dictionary<string, RolePrivilege> GetPrivilegesForRoles(string tenantIdentifier, string[] roleIdentifiers);

        /// <summary>
        /// Gets the List of Role Privileges based on the roleIdentifiers and PrivilegeIdentifier.
        /// </summary>
        /// <param name="tenantIdentifier">The tenant identifier</param>
        /// <param name="roleIdentifiers">The list of role identifiers</param>
        /// <returns>Key is RoleId and Value is RolePrivilege</returns>
        [OperationContract(Name = "GetPrivilegesForRolesByPrivilegeIdentifier")]
        [WebInvoke(Method = "POST", UriTemplate = "/GetPrivilegesForRolesByPrivilegeIdentifier", BodyStyle = WebMessageBodyStyle.Wrapped)]
        Dictionary<string, RolePrivilege> GetPrivilegesForRoles(string tenantIdentifier, string[] roleIdentifiers, string privilegeIdentifier);

        /// <summary>
        /// Gets the rolePrivileges for the given Privileges for the tenant.
        /// </summary>
        /// <param name="tenantId">The tenant Identifier</param>
        /// <param name="privilegeIds">The privilege identifiers</param>
        /// <returns>Key is PrivilegeId and values is another Dictionary where key is RoleId and value is RolePrivilege.</returns>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/GetRolePrivilegesForPrivileges", BodyStyle = WebMessageBodyStyle.Wrapped)]
        Dictionary<string, Dictionary<string, RolePrivilege>> GetRolePrivilegesForPrivileges(string tenantId, string[] privilegeIds);


        /// <summary>
        /// Gets the rolePrivileges for the given Privileges for the tenants.
        /// </summary>
        /// <param name="tenantIds">The tenant Identifiers</param>
        /// <param name="privilegeIds">The privilege identifiers</param>
        /// <returns>Key is PrivilegeId and values is another Dictionary where key is RoleId and value is RolePrivilege.</returns>
        [OperationContract(Name = "GetRolePrivilegesForPrivilegesForTenants")]
        [WebInvoke(Method = "POST", UriTemplate = "/GetRolePrivilegesForPrivilegesForTenants", BodyStyle = WebMessageBodyStyle.Wrapped)]
        Dictionary<string, Dictionary<string, RolePrivilege>> GetRolePrivilegesForPrivileges(string[] tenantIds, string[] privilegeIds);

        /// <summary>
        /// Gets the rolePrivilege count.
        /// </summary>
        /// <param name="tenantId">The tenant Identifier</param>
        /// <param name="roleIds">The role identifiers</param>
        /// <returns>Key is RoleId and value is Privilege Count</returns>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/GetRolePrivilegeCount", BodyStyle = WebMessageBodyStyle.Wrapped)]
        Dictionary<string, int> GetRolePrivilegeCount(string tenantId, string[] roleIds);

        /// <summary>
        /// Gets the rolePrivilege count.
        /// </summary>
        /// <param name="tenantIds">The tenant Identifiers</param>
        /// <param name="roleIds">The role identifiers</param>
        /// <returns>Key is TenantId and value is another Dictionary where key is RoleId and value is Privilege Count</returns>
        [OperationContract(Name = "GetRolePrivilegeCountForTenants")]
        [WebInvoke(Method = "POST", UriTemplate = "/GetRolePrivilegeCountForTenants", BodyStyle = WebMessageBodyStyle.Wrapped)]
        Dictionary<string, Dictionary<string, int>> GetRolePrivilegeCount(string[] tenantIds, string[] roleIds);

        /// <summary>
        /// Deletes the rolePrivilege based on the rolePrivilegeId
        /// </summary>
        /// <param name="rolePrivilegeId">The rolePrivilege id</param>
        [OperationContract]
        [WebInvoke(Method = "DELETE", UriTemplate = "/DeleteRolePrivilege/{rolePrivilegeId}")]
        void DeleteRolePrivilege(string rolePrivilegeId);

        /// <summary>
        /// Updates the rolePrivilege for given rolePrivilege.
        /// </summary>
        /// <param name="rolePrivilege">The rolePrivilege object</param>
        /// <returns>String containing RolePrivilegeId</returns>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/UpdateRolePrivilege")]
        string UpdateRolePrivilege(RolePrivilege rolePrivilege);

        /// <summary>
        /// Deletes the privileges for the given role
        /// </summary>
        /// <param name="tenantId">String containing Tenant Identifier</param>
        /// <param name="roleId">String containing Role Identifier</param>
        /// <param name="privilegeIds">String Array containing Privilege Identifiers</param>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/DeletePrivilegesForRole", BodyStyle = WebMessageBodyStyle.Wrapped)]
        void DeletePrivilegesForRole(string tenantId, string roleId, string[] privilegeIds);

        /// <summary>        
        /// Gets the privileges by service identifier.
        /// </summary>
        /// <param name="serviceIds">The service identifiers</param>
        /// <returns>Key is privilegeId and value is Privilege</returns>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/GetPrivilegesByServiceIds", BodyStyle = WebMessageBodyStyle.Wrapped)]
        Dictionary<string, Privilege> GetPrivilegesByServiceIds(string[] serviceIds);

        /// <summary>        
        /// Gets the Privilege By ModuleIds        
        /// </summary>
        /// <param name="moduleIds">The array of module identifiers</param>
        /// <returns>
        /// Dictionary containing Privilege objects
        /// Key is privilege identifier and value is set to Privilege object
        /// </returns>    
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/GetPrivilegesbyModuleIds", BodyStyle = WebMessageBodyStyle.Wrapped)]
        Dictionary<string, Privilege> GetPrivilegesbyModuleIds(string[] moduleIds);

        /// <summary>
        /// Gets default assignable privileges by role
        /// </summary>
        /// <param name="roleId">Role Identifier</param>
        /// <returns>Key is privillege id and value is privillege object</returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetDefaultAssignablePrivilegesForRole/{roleId}")]
        Dictionary<string, Privilege> GetDefaultAssignablePrivilegesForRole(string roleId);

        /// <summary>
        /// Gets the rolePrivilege for the given privilege and role
        /// </summary>
        /// <param name="tenantId">The tenant Identifier</param>
        /// <param name="roleIds">The role identifiers</param>
        /// <param name="privilegeIds">The privilege identifiers</param>
        /// <returns>Key is roleid_privilegeid and value is RolePrivilege.</returns>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/GetPrivilegesForRolesAndPrivileges", BodyStyle = WebMessageBodyStyle.Wrapped)]
        Dictionary<string, RolePrivilege> GetPrivilegesForRolesAndPrivileges(string tenantId, string[] roleIds, string[] privilegeIds);

        /// <summary>
        /// Gets the assignable privileges for the current user
        /// </summary>
        /// <param name="roleId">The role identifier</param>
        /// <returns>Key is privilege id and Value is privilege </returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetCurrentUsersAssignablePrivilegesForRole/{roleId}")]
        Dictionary<string, Privilege> GetCurrentUsersAssignablePrivilegesForRole(string roleId);

        /// <summary>        
        /// Gets the Privilege By featureIds        
        /// </summary>
        /// <param name="featureIds">The array of feature identifiers</param>
        /// <returns>
        /// Dictionary object containing privilege objects where key is privilege identifier.
        /// </returns>   
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/GetPrivilegesbyFeatureIds", BodyStyle = WebMessageBodyStyle.Wrapped)]
        Dictionary<string, Privilege> GetPrivilegesbyFeatureIds(string[] featureIds);

        /// <summary>        
        /// Gets the Privilege By featureIds        
        /// </summary>
        /// <param name="featureIds">The array of feature identifiers</param>
        /// <param name="tenantId">Current tenant identifier</param>
        /// <returns>
        /// Dictionary object containing privilege objects where key is privilege identifier.
        /// </returns>   
        [OperationContract(Name = "GetPrivilegesbyFeatureIdsAndTenantId")]
        [WebInvoke(Method = "POST", UriTemplate = "/GetPrivilegesbyFeatureIdsAndTenantId", BodyStyle = WebMessageBodyStyle.Wrapped)]
        Dictionary<string, Privilege> GetPrivilegesbyFeatureIds(string[] featureIds, string tenantId);

        /// <summary>
        /// Gets the Dynamic Datascope Values for the rolePrivilege.
        /// </summary>
        /// <param name="rolePrivilegeId">The rolePrivilege identifier</param>
        /// <returns>
        /// Key is FieldName and Value is DynamicDatascopeValue object.
        /// </returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetDynamicDatascopeValues/{rolePrivilegeId}")]
        Dictionary<string, DynamicDatascopeValue> GetDynamicDatascopeValues(string rolePrivilegeId);

        /// <summary>
        /// Gets the Dynamic Datascope Values for the rolePrivilege and datascope identifiers.
        /// </summary>
        /// <param name="rolePrivilegeId">The rolePrivilege identifier</param>
        /// <param name="dataScopeId">The dataScope identifier</param>
        /// <returns>
        /// Key is FieldName and Value is DynamicDatascopeValue object.
        /// </returns>
        [OperationContract(Name = "GetDynamicDatascopeValuesByDataScopeId")]
        [WebInvoke(Method = "POST", UriTemplate = "/GetDynamicDatascopeValuesByDataScopeId", BodyStyle = WebMessageBodyStyle.Wrapped)]
        Dictionary<string, DynamicDatascopeValue> GetDynamicDatascopeValues(string rolePrivilegeId, string dataScopeId);

        /// <summary>
        /// Gets the Dynamic Datascope Values for the rolePrivileges.
        /// </summary>
        /// <param name="rolePrivilegeIds">The rolePrivilege identifiers</param>
        /// <returns>
        /// Key is RolePrivilegeId and Value is another Dictionary where key is FieldName and value is DynamicDatascopeValue object.
        /// </returns>
        [OperationContract(Name = "GetDynamicDatascopeValuesByRolePrivilegeIds")]
        [WebInvoke(Method = "POST", UriTemplate = "/GetDynamicDatascopeValuesByRolePrivilegeIds", BodyStyle = WebMessageBodyStyle.Wrapped)]
        Dictionary<string, Dictionary<string, DynamicDatascopeValue>> GetDynamicDatascopeValues(string[] rolePrivilegeIds);

        /// <summary>
        /// Inserts a new dynamic datascope value for given value. 
        /// </summary>
        /// <param name="dynamicDatascopeValue">The dynamic datascope value with values</param>
        /// <returns>String containing Created DynamicDatascopeValue identifier</returns>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/AddDynamicDatascopeValue")]
        string AddDynamicDatascopeValue(DynamicDatascopeValue dynamicDatascopeValue);

        /// <summary>
        /// Updates the dynamicDatascopeValue for given dynamicDatascopeValue.
        /// </summary>
        /// <param name="dynamicDatascopeValue">The dynamicDatascopeValue object</param>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/UpdateDynamicDatascopeValue")]
        void UpdateDynamicDatascopeValue(DynamicDatascopeValue dynamicDatascopeValue);
    }
}
