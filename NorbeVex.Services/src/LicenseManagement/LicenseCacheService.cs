using System;
using System.Collections.Generic;
using NorbeVex.Library;
using NorbeVex.Model.LicenseManagement;

namespace NorbeVex.Services.LicenseManagement
{
    /// <summary>
    /// Cache helpers for licences and packages. Every value is cloned on the way in and on the way
    /// out, so callers never share an instance with the cache.
    /// </summary>
    internal static class LicenseCacheService
    {
        /// <summary>
        /// Retrieves the tenant license from the cache
        /// </summary>
        /// <param name="tenantId">Tenant Id</param>
        /// <returns>Isntance of TenantLicense from the cache</returns>
        internal static TenantLicense GetTenantLicenseFromCache(string tenantId)
        {
            // Keys are upper-cased so tenant ids differing only in case share one entry, e.g.
            // "abc" becomes "TENANTLICENSEABC".
            return BinaryCloneUtility.Clone(CelloCacheManager.GetData(("TenantLicense" + tenantId).ToUpperInvariant()) as TenantLicense);
        }

        /// <summary>
        /// Adds the tenant license to the cache
        /// </summary>
        /// <param name="tenantId">Tenant Id</param>
        /// <param name="tenantLicense">Instance of Tenant License</param>
        internal static void AddTenantLicenseToCache(string tenantId, TenantLicense tenantLicense)
        {
            if (tenantLicense == null)
                return;
            string cacheKey = ("TenantLicense" + tenantId).ToUpperInvariant();
            CelloCacheManager.AddToCache(cacheKey, BinaryCloneUtility.Clone(tenantLicense));
            // The plain "TenantLicense" entry holds the list of every licence key added, so
            // ClearLicenseCache can find and remove them all.
            List<string> keyList =
                CelloCacheManager.GetData("TenantLicense") as List<string>;
            if (keyList == null)
                keyList = new List<string>();
            if (!keyList.Contains(cacheKey))
                keyList.Add(cacheKey);
            // The list is written back even when unchanged, which also recreates it if it had been
            // evicted.
            CelloCacheManager.AddToCache("TenantLicense", keyList);
        }

        /// <summary>
        /// Removes the tenant license from the cache
        /// </summary>
        internal static void RemoveTenantLicenseFromCache(string tenantId)
        {
            var cacheKey = ("TenantLicense" + tenantId).ToUpperInvariant();
            CelloCacheManager.RemoveFromCache(cacheKey);
            List<string> keyList =
               CelloCacheManager.GetData("TenantLicense") as List<string>;
            // The list is only rewritten when the key was present in it.
            if (keyList != null && keyList.Contains(cacheKey))
            {
                keyList.Remove(cacheKey);
                CelloCacheManager.AddToCache("TenantLicense", keyList);
            }

        }

        /// <summary>
        /// Retrieves the package details from the cache
        /// </summary>
        /// <param name="packageId">Package Id</param>
        /// <returns>Instance of package details from the cache</returns>
        internal static PackageDetails GetPackageDetailsFromCache(string packageId)
        {
            return BinaryCloneUtility.Clone(CelloCacheManager.GetData(("Package" + packageId).ToUpperInvariant()) as PackageDetails);
        }

        /// <summary>
        /// Adds the package details to the cache
        /// </summary>
        /// <param name="packageId">Package Id</param>
        /// <param name="packageDetail">Package Detail to be added</param>
        internal static void AddPackageDetailsToCache(string packageId, PackageDetails packageDetail)
        {
            if (packageDetail == null)
                return;
            // Single packages and tenant package dictionaries both use the "PACKAGE" prefix, so a
            // package id equal to a tenant id would share one cache entry.
            CelloCacheManager.AddToCache(("Package" + packageId).ToUpperInvariant(), BinaryCloneUtility.Clone(packageDetail));

        }

        /// <summary>
        /// Removes the package details from the cache
        /// </summary>
        /// <param name="packageId">Package Id</param>
        internal static void RemovePackageDetailsFromCache(string packageId)
        {
            CelloCacheManager.RemoveFromCache(("Package" + packageId).ToUpperInvariant());
        }

        /// <summary>
        /// Clears licence data stored in the cache
        /// </summary>
        internal static void ClearLicenseCache()
        {
            List<string> keyList =
                    CelloCacheManager.GetData("TenantLicense") as List<string>;
            if (keyList != null)
            {
                // Only keys recorded in the list are removed; licences whose key was lost from the
                // list stay cached.
                foreach (var key in keyList)
                {
                    CelloCacheManager.RemoveFromCache(key);
                }
                // The key list itself goes last, after the keys it names have been removed.
                CelloCacheManager.RemoveFromCache("TenantLicense");
            }
        }

        /// <summary>
        /// Gets all the package details from the cache
        /// </summary>
        /// <returns>Dictionary of package details</returns>
        internal static Dictionary<string, PackageDetails> GetAllPackageDetailsFromCache(string tenantId)
        {
            return BinaryCloneUtility.Clone(CelloCacheManager.GetData(("Package" + tenantId).ToUpperInvariant()) as Dictionary<string, PackageDetails>);
        }

        /// <summary>
        /// Added all the package details to the cache
        /// </summary>
        /// <param name="packages">All package details</param>
        internal static void AddAllPackageDetailsToCache(Dictionary<string, PackageDetails> packages, string tenantId)
        {
            // Null or empty dictionaries are not cached, so a miss and an empty set look the same
            // to GetAllPackageDetailsFromCache.
            if (packages == null || packages.Count == 0)
                return;
            CelloCacheManager.AddToCache(("Package" + tenantId).ToUpperInvariant(), BinaryCloneUtility.Clone(packages));
        }

        /// <summary>
        /// Removed all the package details to the cache
        /// </summary>
        internal static void RemoveAllPackageDetailsFromCache(string tenantId)
        {
            CelloCacheManager.RemoveFromCache(("Package" + tenantId).ToUpperInvariant());
        }
    }
}
