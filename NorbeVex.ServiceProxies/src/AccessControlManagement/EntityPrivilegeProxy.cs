using System.Collections.Generic;
using NorbeVex.ServiceContracts.AccessControlManagement;
using NorbeVex.Library;
using NorbeVex.Model.AccessControlManagement;

namespace NorbeVex.ServiceProxies.AccessControlManagement
{
    /// <summary>
    /// To access Entityprivilege object
    /// </summary>
    public static class EntityPrivilegeProxy
    {
        /// <summary>
        /// Get All Entity Privileges
        /// </summary>
        /// <param name="entityIds">string array of entity identifiers</param>
        /// <returns></returns>
        public static Dictionary<string, Dictionary<string, EntityPrivilege>> GetAllEntityPrivileges(string[] entityIds)
        {
            // The nested dictionary from the service is returned unchanged.
            IEntityPrivilegeService entityPrivilegeService = (IEntityPrivilegeService)ServiceLocator.GetServiceImplementation(typeof(IEntityPrivilegeService));
            return entityPrivilegeService.GetAllEntityPrivileges(entityIds);
        }

        /// <summary>
        /// Gets the entity privileges.
        /// </summary>
        /// <param name="entityId">The entity id.</param>
        /// <returns></returns>
        public static Dictionary<string, EntityPrivilege> GetEntityPrivileges(string entityId)
        {
            IEntityPrivilegeService entityPrivilegeService = (IEntityPrivilegeService)ServiceLocator.GetServiceImplementation(typeof(IEntityPrivilegeService));
            // This single-entity variant returns a flat dictionary.
            return entityPrivilegeService.GetEntityPrivileges(entityId);
        }


    }
}
