/*
 * Reads global variables, either plain or scoped to an entity and permission, by handing every
 * call to the IGlobalVariableService implementation that ServiceLocator.Resolve returns. Nothing
 * is cached or checked here. Each call resolves the service afresh, arguments go through
 * unchanged, and results come back exactly as the service produced them.
 */
using System.Collections.Generic;
using NorbeVex.Library;
using NorbeVex.ServiceContracts.GlobalVariableManagement;
using NorbeVex.Model.GlobalVariableManagement;

namespace NorbeVex.ServiceProxies.GlobalVariableManagement
{
    public static class GlobalVariableServiceProxy
    {
        public static GlobalVariables GetGlobalVariableByName(string variableName)
        {
            return ServiceLocator.Resolve<IGlobalVariableService>().GetGlobalVariableByName(variableName);
        }

        public static string GetGlobalVariableValueByName(string variableName)
        {
            return ServiceLocator.Resolve<IGlobalVariableService>().GetGlobalVariableValueByName(variableName);
        }

        /// <summary>
        /// The entity-based lookups take the entity id and the permission as plain strings. The
        /// proxy validates neither, so their meaning and any handling of null are left to the
        /// service.
        /// </summary>
        public static GlobalVariables GetEntityBasedGlobalVariableByName(string variableName, string entityId, string permission)
        {
            return ServiceLocator.Resolve<IGlobalVariableService>().GetEntityBasedGlobalVariableByName(variableName,entityId,permission);
        }

        public static string GetEntityBasedGlobalVariableValueByName(string variableName, string entityId, string permission)
        {
            return ServiceLocator.Resolve<IGlobalVariableService>().GetEntityBasedGlobalVariableValueByName(variableName, entityId, permission);
        }

        public static Dictionary<string, GlobalVariables> GetAllGlobalVariables()
        {
            return ServiceLocator.Resolve<IGlobalVariableService>().GetAllGlobalVariables();
        }

        /// <summary>
        /// Returns the same dictionary type as GetAllGlobalVariables. Any difference in contents
        /// comes from the separate service method it calls.
        /// </summary>
        public static Dictionary<string, GlobalVariables> GetAllGlobalVariableValues()
        {
            return ServiceLocator.Resolve<IGlobalVariableService>().GetAllGlobalVariableValues();
        }

        public static Dictionary<string, GlobalVariables> GetAllEntityBasedGlobalVariableValues(string entityId, string permission)
        {
            return ServiceLocator.Resolve<IGlobalVariableService>().GetAllEntityBasedGlobalVariableValues(entityId, permission);
        }
    }
}
