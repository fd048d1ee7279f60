using System.Collections.Generic;
using System.ServiceModel;
using NorbeVex.Model;
using NorbeVex.Model.AccessControlManagement;

namespace NorbeVex.ServiceContracts.AccessControlManagement
{
    /// <summary>
    /// Data scopes, dynamic variables and the data security of entity instances.
    /// </summary>
    [ServiceContract]
    public interface IDataAccessService
    {
        /// <summary>
        /// Gets the view privilege of each entity; keyed by entity identifier.
        /// </summary>
        [OperationContract]
        IDictionary<string, string> GetViewPrivilegesForAllEntities();

        /// <summary>
        /// Gets the entity based data scope of the entity and data scope name.
        /// </summary>
        [OperationContract]
        EntityBasedDataScope GetEntityBasedDataScope(string entityIdentifier, string dataScopeName);

        /// <summary>
        /// Gets the data scope by name.
        /// </summary>
        [OperationContract]
        DataScope GetDataScope(string dataScopeName);

        /// <summary>
        /// Gets the data scope with the highest access level among the role privileges.
        /// </summary>
        [OperationContract(Name = "GetDataScopeByRolePrivileges")]
        DataScope GetDataScope(Dictionary<string, RolePrivilege> rolePrivileges);

        /// <summary>
        /// Validates the entity against the data scope.
        /// </summary>
        [OperationContract]
        bool ValidateDataScope(DataScope dataScope, EntityBasedDataScope entityBasedDataScope, BaseEntity entity);

        /// <summary>
        /// Validates the entity instance with the reference id against the data scope.
        /// </summary>
        [OperationContract(Name = "ValidateDataScopeByReferenceId")]
        bool ValidateDataScope(DataScope dataScope, EntityBasedDataScope entityBasedDataScope, string entityIdentifier, string referenceId);

        /// <summary>
        /// Validates each reference id against the data scope.
        /// </summary>
        [OperationContract(Name = "ValidateDataScopeByReferenceIds")]
        Dictionary<string, bool> ValidateDataScope(DataScope dataScope, EntityBasedDataScope entityBasedDataScope, string entityIdentifier, string[] referenceIds);

        /// <summary>
        /// Validates the entities against the data scope.
        /// </summary>
        [OperationContract(Name = "ValidateDataScopeForEntities")]
        bool ValidateDataScope(DataScope dataScope, EntityBasedDataScope entityBasedDataScope, string entityIdentifier, Dictionary<string, BaseEntity> entityList);

        /// <summary>
        /// Gets all the data scopes.
        /// </summary>
        [OperationContract]
        List<DataScope> GetAllDataScope();

        /// <summary>
        /// Gets the data scopes of each entity.
        /// </summary>
        [OperationContract]
        Dictionary<string, Dictionary<string, DataScope>> GetAllDataScopeBasedonEntity(string[] entityIds);

        /// <summary>
        /// Gets the dynamic variable.
        /// </summary>
        [OperationContract]
        DynamicVariable GetDynamicVariable(string dynamicVariableId);

        /// <summary>
        /// Gets the dynamic variables of the data scope.
        /// </summary>
        [OperationContract]
        Dictionary<string, DynamicVariable> GetDynamicVariables(string dataScopeId);

        /// <summary>
        /// Gets the dynamic variables of each data scope.
        /// </summary>
        [OperationContract(Name = "GetDynamicVariablesByDataScopeIds")]
        Dictionary<string, Dictionary<string, DynamicVariable>> GetDynamicVariables(string[] dataScopeIds);

        /// <summary>
        /// Gets the data scope filter of the entity and permission.
        /// </summary>
        [OperationContract]
        List<string> GetDataScopeFilterData(string entityId, string permissionName);

        /// <summary>
        /// Gets the users that have access to the reference ids of the entity, as json.
        /// </summary>
        [OperationContract]
        string GetDataSecurityJson(string tenantId, string entityId, string permission, string[] referenceIds, string dataviewId);
    }
}
