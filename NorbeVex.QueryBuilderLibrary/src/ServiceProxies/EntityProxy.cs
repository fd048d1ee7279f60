/*
 * Static pass-through that resolves the registered IEntityService implementation from
 * ServiceLocator on each call and forwards the arguments unchanged, returning whatever that
 * implementation returns. Nothing is cached between calls, so a change in the registered
 * implementation takes effect on the next call.
 */
#region NameSpaces

using System.Collections.Generic;
using NorbeVex.Library;
using NorbeVex.Model.DataManagement;
using NorbeVex.Model.LicenseManagement;
using NorbeVex.QueryBuilderLibrary.ServiceContracts;

#endregion

namespace NorbeVex.QueryBuilderLibrary.ServiceProxies
{
    /// <summary>
    /// Proxy class for Entity
    /// </summary>
    public static class EntityProxy
    {
        #region Proxy Methods

        public static Dictionary<string, Module> GetLicensePackageModulesForTenant(string tenantId)
        {
            // The explicit cast throws InvalidCastException if the located object does not
            // implement IEntityService.
            return
                ((IEntityService)
                 ServiceLocator.GetServiceImplementation(typeof(IEntityService)))
                    .GetLicensePackageModulesForTenant(tenantId);
        }

        /// <summary>
        /// referenceIds is forwarded without checks; when the located implementation is
        /// EntityService, only entityName and tenantId are guarded.
        /// </summary>
        public static Dictionary<string, ExtendedEntityRow> GetExtendedEntityRows(string entityName, string tenantId,
            string[] referenceIds)
        {
            return
                ((IEntityService)
                 ServiceLocator.GetServiceImplementation(typeof(IEntityService)))
                    .GetExtendedEntityRows(entityName, tenantId, referenceIds);
        }

        public static Dictionary<string, EntityMetaData> GetEntityMetaDataForTenant(string tenantId)
        {
            return
                ((IEntityService)
                 ServiceLocator.GetServiceImplementation(typeof(IEntityService)))
                    .GetEntityMetaDataForTenant(tenantId);
        }

        #endregion
    }
}
