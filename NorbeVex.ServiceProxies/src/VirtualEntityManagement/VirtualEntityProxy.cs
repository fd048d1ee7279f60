/*
 * Forwards virtual entity operations to the IVirtualEntityService implementation from the
 * ServiceLocator. These cover defining and deleting an entity, saving, fetching, deleting and
 * searching its records, and a tenant-wide copy call that returns an int. Each call resolves and
 * casts the service afresh and returns its result as is, and the class keeps no state.
 */
using System.Collections.Generic;
using NorbeVex.Library;
using NorbeVex.Model.VirtualEntityManagement;
using NorbeVex.ServiceContracts.VirtualEntityManagement;
using NorbeVex.Model.DataManagement;

namespace NorbeVex.ServiceProxies.VirtualEntityManagement
{
    public static class VirtualEntityProxy
    {
        /// <summary>
        /// Creation is tied to a featureId rather than a tenant id, whereas deletion below needs
        /// the tenant id.
        /// </summary>
        public static void CreateVirtualEntity(EntityMetaData metadata, string featureId)
        {
            ((IVirtualEntityService)ServiceLocator.GetServiceImplementation(typeof(IVirtualEntityService))).CreateVirtualEntity(metadata, featureId);
        }

        public static void DeleteVirtualEntity(string entityId, string tenantId)
        {
            ((IVirtualEntityService)ServiceLocator.GetServiceImplementation(typeof(IVirtualEntityService))).DeleteVirtualEntity(entityId, tenantId);
        }

        public static void SaveVirtualEntityData(VirtualEntity entity)
        {
            ((IVirtualEntityService)ServiceLocator.GetServiceImplementation(typeof(IVirtualEntityService))).SaveVirtualEntityData(entity);
        }

        public static void DeleteVirtualEntityData(string entityId, string referenceId, string tenantId)
        {
            ((IVirtualEntityService)ServiceLocator.GetServiceImplementation(typeof(IVirtualEntityService))).DeleteVirtualEntityData(entityId, referenceId, tenantId);
        }

        public static VirtualEntity GetVirtualEntityData(string entityId, string referenceId, string tenantId)
        {
            return ((IVirtualEntityService)ServiceLocator.GetServiceImplementation(typeof(IVirtualEntityService))).GetVirtualEntityData(entityId, referenceId, tenantId);
        }

        /// <summary>
        /// Takes a condition object and returns a result object, unlike SearchEntityData below,
        /// which takes a plain id array and returns a string-to-string dictionary.
        /// </summary>
        public static VirtualEntitySearchResult SearchVirtualEntityData(VirtualEntitySearchCondition condition)
        {
            return ((IVirtualEntityService)ServiceLocator.GetServiceImplementation(typeof(IVirtualEntityService))).SearchVirtualEntityData(condition);
        }

        public static Dictionary<string, string> SearchEntityData(string entityId, string tenantId, string[] ids)
        {
            return ((IVirtualEntityService)ServiceLocator.GetServiceImplementation(typeof(IVirtualEntityService))).SearchEntityData(entityId, tenantId, ids);
        }

        /// <summary>
        /// The argument order here is primary key first, then entity and tenant, which differs from
        /// GetVirtualEntityData, where the entity id comes first.
        /// </summary>
        public static string GetEntityData(string primaryKey, string entityId, string tenantId)
        {
            return ((IVirtualEntityService)ServiceLocator.GetServiceImplementation(typeof(IVirtualEntityService))).GetEntityData(primaryKey, entityId, tenantId);
        }

        public static int CopyVirtualEntity(string tenantId)
        {
            return ((IVirtualEntityService)ServiceLocator.GetServiceImplementation(typeof(IVirtualEntityService))).CopyVirtualEntity(tenantId);
        }
    }
}
