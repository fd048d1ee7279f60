using System.Collections.Generic;
using NorbeVex.Model.AccessControlManagement;

namespace NorbeVex.DAL.AccessControlManagement
{
    /// <summary>
    /// Data Access for the Entity Privilege
    /// </summary>
    public interface IEntityPrivilegeDAL
    {
        /// <summary>
        /// Return the all Entity's Privileges
        /// </summary>
        /// <returns>Dictionary(EntityId,Dictionary(privilege,EntityPrivilege))</returns>
        Dictionary<string, Dictionary<string, EntityPrivilege>> GetAllEntityPrivileges(string[] entityIds, string tenantId);

        /// <summary>
        /// Return all Privileges for the Entity
        /// </summary>
        /// <param name="entityId">EntityId</param>
        /// <param name="tenantId">TenantID</param>
        /// <returns>Dictionary(privilege,EntityPrivilege)</returns>
        Dictionary<string, EntityPrivilege> GetEntityPrivileges(string entityId, string tenantId);
    }
}
