/*
 * Forwards calls to the registered IQueryConfigurationService, found through ServiceLocator, and
 * returns its results unchanged; the class keeps no state and needs no call order.
 */
using System.Collections.Generic;
using NorbeVex.Library;
using NorbeVex.QueryBuilderLibrary.Model;
using NorbeVex.Library.Helpers;

namespace NorbeVex.QueryBuilderLibrary.ServiceContracts
{
    /// <summary>
    /// Proxy class to invoke query configuration service methods.
    /// </summary>
    public static class QueryConfigurationProxy
    {
        public static Dictionary<string, AuditFields> GetAuditFieldsFromConfigurationFile()
        {
            // The lookup runs on every call; this class caches nothing.
            return ((IQueryConfigurationService)ServiceLocator.GetServiceImplementation(typeof(IQueryConfigurationService))).GetAuditFieldsFromConfigurationFile();
        }

        public static Dictionary<string, List<EntityFieldDetails>> GetEntityFieldDetailsFromConfig(List<string> entityIds, string tenantId)
        {
            // Arguments pass through unchecked, so null or empty input is left to the service.
            return ((IQueryConfigurationService)ServiceLocator.GetServiceImplementation(typeof(IQueryConfigurationService))).GetEntityFieldDetailsFromConfig(entityIds, tenantId);
        }
    }
}
