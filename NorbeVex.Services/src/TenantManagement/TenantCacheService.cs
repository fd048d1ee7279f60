using NorbeVex.Library;
using System;
using NorbeVex.Model.TenantManagement;

namespace NorbeVex.Services.TenantManagement
{
    /// <summary>
    /// Service class for tenant Module
    /// </summary>
    internal static class TenantCacheService
    {
        /// <summary>
        /// Adds new tenant to cache
        /// </summary>
        /// <param name="tenantId">tenant Id which need to be cached</param>
        /// <param name="tenant">tenant model</param>
        internal static void AddTenantToCache(string tenantId, Tenant tenant)
        {
            if (tenant == null)
            {
                return;
            }

            // Stored under "Tenant"+id, the same key that AddTenantDetailsForTenantCodeToCache
            // uses for TenantDetails. Readers cast with "as", so a wrong type reads as null.
            CelloCacheManager.AddToCacheWithAutoRefresh(("Tenant" + tenantId).ToUpperInvariant(), BinaryCloneUtility.Clone(tenant));
        }

        /// <summary>
        /// Adds tenant id to the tenant code cache
        /// </summary>
        /// <param name="tenantCode">tenant Code String</param>
        /// <param name="tenantId">tenant Id which need to be cached</param>
        internal static void AddTenantIdToCache(string tenantCode, string tenantId)
        {
            // No null check on the value, so a null tenant id is passed to the cache as it is.
            CelloCacheManager.AddToCacheWithAutoRefresh(
                       ("TenantIdCacheKey" + tenantCode).ToUpperInvariant(), tenantId);
        }

        /// <summary>
        /// Adds tenant details to the cache
        /// </summary>
        /// <param name="url">Url of the tenant</param>
        /// <param name="tenantDetails">tenant details which need to be cached</param>
        internal static void AddTenantDetailsToCache(string url, TenantDetails tenantDetails)
        {
            if (tenantDetails == null)
            {
                return;
            }

            // URLs differing only in case map to the same entry because of the upper-casing.
            CelloCacheManager.AddToCacheWithAutoRefresh(
                   ("TenantURLCacheKey" + url).ToUpperInvariant(), BinaryCloneUtility.Clone(tenantDetails));
        }

        /// <summary>
        /// Adds tenant details to cache
        /// </summary>
        /// <param name="tenantCodeString">Tenant code</param>
        /// <param name="tenantDetails">tenant details data</param>
        internal static void AddTenantDetailsForTenantCodeToCache(string tenantCodeString, TenantDetails tenantDetails)
        {
            // Two entries are written: the details under "Tenant"+TenantCode, and a code-to-id
            // lookup. GetTenantDetailsByTenantCodeString follows that same pair.
            if (tenantDetails == null)
            {
                return;
            }

            //Adding the data
            CelloCacheManager.AddToCacheWithAutoRefresh(
                      ("Tenant" + tenantDetails.TenantCode).ToUpperInvariant(), BinaryCloneUtility.Clone(tenantDetails));

            //Adding the tenant id
            CelloCacheManager.AddToCacheWithAutoRefresh(
                   ("TenantIdCacheKey" + tenantCodeString).ToUpperInvariant(), tenantDetails.TenantCode);
        }

        /// <summary>
        /// Gets tenant data from the Tenant cache
        /// </summary> 
        /// <param name="tenantId">tenant id</param>
        /// <returns>tenant model</returns>
        internal static Tenant GetTenantFromCache(string tenantId)
        {
            // Returns null when the key holds TenantDetails written by the code-based add rather
            // than a Tenant.
            return BinaryCloneUtility.Clone(CelloCacheManager.GetData(("Tenant" + tenantId).ToUpperInvariant()) as Tenant);
        }

        /// <summary>
        /// Gets tenant Code from the TenantCode cache
        /// </summary> 
        /// <param name="tenantCodeString">tenant Code String</param>
        /// <returns>tenant Code</returns>
        internal static string GetTenantIdFromCache(string tenantCodeString)
        {
            return CelloCacheManager.GetData(("TenantIdCacheKey" + tenantCodeString).ToUpperInvariant()) as string;
        }

        /// <summary>
        /// Gets tenant details from the Url cache
        /// </summary>
        /// <param name="url">Url of tenant</param>
        /// <returns>tenantDetails</returns>
        internal static TenantDetails GetTenantDetailsFromCache(string url)
        {
            return BinaryCloneUtility.Clone(CelloCacheManager.GetData(("TenantURLCacheKey" + url).ToUpperInvariant()) as TenantDetails);
        }

        /// <summary>
        /// Gets tenant details from the TenantCode cache
        /// </summary>
        /// <param name="tenantCodeString">code upon which the cache is decided</param>
        internal static TenantDetails GetTenantDetailsByTenantCodeString(string tenantCodeString)
        {
            //Gets the tenant id
            string tenantId = CelloCacheManager.GetData(("TenantIdCacheKey" + tenantCodeString).ToUpperInvariant()) as string;

            // A missing or empty id means a cache miss, so null is returned without a second
            // lookup.
            if (string.IsNullOrEmpty(tenantId))
            {
                return null;
            }

            // Returns null when the key holds a full Tenant rather than TenantDetails.
            return BinaryCloneUtility.Clone(CelloCacheManager.GetData(("Tenant" + tenantId).ToUpperInvariant()) as TenantDetails);
        }

        ///<summary>
        ///Removes tenant url cache
        /// </summary>
        /// <param name="url">Url of tenant</param>
        internal static void RemoveTenantUrlCache(string url)
        {
            CelloCacheManager.RemoveFromCache(("TenantURLCacheKey" + url).ToUpperInvariant());
        }

        /// <summary>
        /// Removes tenant from tenant cache
        /// </summary>
        /// <param name="tenantId">tenant id</param>
        internal static void RemoveTenantFromCache(string tenantId)
        {
            CelloCacheManager.RemoveFromCache(("Tenant" + tenantId).ToUpperInvariant());
        }

        /// <summary>
        /// Removes tenantId from tenant idCache
        /// </summary>
        /// <param name="tenantCodeString">tenant code</param>
        internal static void RemoveTenantIdFromCache(string tenantCodeString)
        {
            CelloCacheManager.RemoveFromCache(("TenantIdCacheKey" + tenantCodeString).ToUpperInvariant());
        }

        /// <summary>
        /// Remove tenant details from cache
        /// </summary>
        /// <param name="tenantCodeString">Tenant code</param>
        internal static void RemoveTenantDetailsFromCache(string tenantCodeString)
        {
            // Only the details entry is removed. The code-to-id entry stays until
            // RemoveTenantIdFromCache is called.
            string tenantId = CelloCacheManager.GetData(("TenantIdCacheKey" + tenantCodeString).ToUpperInvariant()) as string;

            // If the code-to-id entry is already gone, the details entry cannot be found and stays
            // in the cache.
            if (!string.IsNullOrEmpty(tenantId))
            {
                CelloCacheManager.RemoveFromCache(("Tenant" + tenantId).ToUpperInvariant());
            }
        }
    }
}
