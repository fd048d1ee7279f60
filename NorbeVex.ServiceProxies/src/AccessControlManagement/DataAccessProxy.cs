using System.Collections.Generic;

using NorbeVex.Library;

using NorbeVex.ServiceContracts.AccessControlManagement;
using NorbeVex.Model;
using NorbeVex.Model.AccessControlManagement;

namespace NorbeVex.ServiceProxies.AccessControlManagement
{
    /// <summary>
    /// To access Data Access service object
    /// </summary>
    public static class DataAccessProxy
    {

        /// <summary>
        /// Get json string of users those have access to the refrencefields on specific entity.
        /// </summary>
        /// <param name="tenantId"></param>
        /// <param name="entityId"></param>
        /// <param name="permission"></param>
        /// <param name="referenceIds">string array of reference id</param>
        /// <param name="dataviewId">data view id</param>
        /// <returns>return the json string for the users having access to the data.</returns>
        public static string GetDataSecurityJson(string tenantId, string entityId, string permission, string[] referenceIds, string dataviewId)
        {
            // This is the only method here that resolves through the generic Resolve rather than
            // GetServiceImplementation with a cast. All five arguments are forwarded as given.
            return ServiceLocator.Resolve<IDataAccessService>().GetDataSecurityJson(tenantId, entityId, permission, referenceIds, dataviewId);
        }

        /// <summary>
        /// Gets all view privileges.
        /// </summary>
        /// <returns></returns>
        public static IDictionary<string, string> GetViewPrivilegesForAllEntities()
        {
            IDataAccessService dataAccessService = (IDataAccessService)ServiceLocator.GetServiceImplementation(typeof(IDataAccessService));

            // The dictionary of view privileges comes straight from the service.
            return (dataAccessService.GetViewPrivilegesForAllEntities());
        }


        /// <summary>
        /// Gets all data scope.
        /// </summary>
        public static List<DataScope> GetAllDataScope()
        {
            IDataAccessService dataAccessService = (IDataAccessService)ServiceLocator.GetServiceImplementation(typeof(IDataAccessService));

            // This call takes no arguments and returns the service's list as given.
            return dataAccessService.GetAllDataScope();
        }

        /// <summary>
        /// Gets the Entity Based Data Scope Detail By Entity Identifier.
        /// </summary>
        public static EntityBasedDataScope GetEntityBasedDataScope(string entityIdentifier, string dataScopeName)
        {
            IDataAccessService dataAccessService = (IDataAccessService)ServiceLocator.GetServiceImplementation(typeof(IDataAccessService));

            // The data scope name is matched by the service. This gateway does no lookup.
            return dataAccessService.GetEntityBasedDataScope(entityIdentifier, dataScopeName);
        }

        /// <summary>
        /// Gets the data scope by name.
        /// </summary>
        /// <param name="dataScopeName"></param>
        /// <returns></returns>
        public static DataScope GetDataScope(string dataScopeName)
        {
            IDataAccessService dataAccessService = (IDataAccessService)ServiceLocator.GetServiceImplementation(typeof(IDataAccessService));

            // The name is forwarded with no checks here.
            return dataAccessService.GetDataScope(dataScopeName);
        }

        /// <summary>
        /// Gets all data scope based on entity.
        /// </summary>
        /// <param name="entityIds">The entity ids.</param>
        /// <returns></returns>
        public static Dictionary<string, Dictionary<string, DataScope>> GetAllDataScopeBasedonEntity(string[] entityIds)
        {
            IDataAccessService dataAccessService = (IDataAccessService)ServiceLocator.GetServiceImplementation(typeof(IDataAccessService));

            // Results come back keyed by string in a nested dictionary.
            return dataAccessService.GetAllDataScopeBasedonEntity(entityIds);
        }

        /// <summary>
        /// Gets the dynamic variable.
        /// </summary>
        /// <param name="dynamicVariableId">The dynamic variable id.</param>
        /// <returns></returns>
        public static DynamicVariable GetDynamicVariable(string dynamicVariableId)
        {
            IDataAccessService dataAccessService = (IDataAccessService)ServiceLocator.GetServiceImplementation(typeof(IDataAccessService));
            // The id is forwarded as given.
            return dataAccessService.GetDynamicVariable(dynamicVariableId);
        }

        /// <summary>
        /// Gets the dynamic variables for one data scope id, keyed by string as the service returns
        /// them.
        /// </summary>
        public static Dictionary<string, DynamicVariable> GetDynamicVariables(string dataScopeId)
        {
            IDataAccessService dataAccessService = (IDataAccessService)ServiceLocator.GetServiceImplementation(typeof(IDataAccessService));
            // The single-scope overload returns a flat dictionary.
            return dataAccessService.GetDynamicVariables(dataScopeId);
        }

        /// <summary>
        /// Gets the dynamic variables.
        /// </summary>
        /// <param name="dataScopeIds">The data scope ids.</param>
        /// <returns></returns>
        public static Dictionary<string, Dictionary<string, DynamicVariable>> GetDynamicVariables(string[] dataScopeIds)
        {
            IDataAccessService dataAccessService = (IDataAccessService)ServiceLocator.GetServiceImplementation(typeof(IDataAccessService));
            // The many-scope overload returns a nested dictionary.
            return dataAccessService.GetDynamicVariables(dataScopeIds);
        }

        /// <summary>
        /// Get Data scope based Filter data.
        /// </summary>
        /// <param name="entityId"></param>
        /// <param name="permissionName"></param>
        /// <returns></returns>
        public static List<string> GetDataScopeFilterData(string entityId, string permissionName)
        {
            IDataAccessService dataAccessService = (IDataAccessService)ServiceLocator.GetServiceImplementation(typeof(IDataAccessService));
            // The list of filter strings is returned unchanged.
            return dataAccessService.GetDataScopeFilterData(entityId, permissionName);
        }
    }
}
