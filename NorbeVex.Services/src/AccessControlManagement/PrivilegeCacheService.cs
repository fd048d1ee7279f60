/*
 * Stores and reads Privilege objects in the shared cache under one key format for both calls:
 * "Privilege" plus the identifier, upper-cased invariantly, so identifier case does not matter;
 * "abc" maps to PRIVILEGEABC.
 */
using NorbeVex.Library;
using NorbeVex.Model.AccessControlManagement;
using NorbeVex.ServiceContracts.AccessControlManagement;

namespace NorbeVex.Services.AccessControlManagement
{
    /// <summary>
    /// Tenant Priviliges are cached it for access controll
    /// </summary>
    internal static class PrivilegeCacheService
    {
        internal static void AddPrivilegeToCache(string privilegeIdentifier, Privilege privilege)
        {
            CelloCacheManager.AddToCacheWithAutoRefresh(("Privilege" + privilegeIdentifier).ToUpperInvariant(), privilege);
        }

        internal static Privilege GetPrivilegeFromCache(string privilegeIdentifier)
        {
            // Returns null when nothing is cached under the key or the entry is not a Privilege.
            return CelloCacheManager.GetData(("Privilege" + privilegeIdentifier).ToUpperInvariant()) as Privilege;
        }
    }
}
