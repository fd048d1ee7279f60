using System;
using System.Collections.Generic;
using NorbeVex.Library;
using NorbeVex.Billing.DAL;
using NorbeVex.Billing.Model;

namespace NorbeVex.Billing.Services
{
    /// <summary>
    /// Make Billing module settings into cache
    /// </summary>
    internal static class BillingCacheService
    {
        private const string PaymentCacheKey = "PaymentCacheKey";
        private const string BillDateSettingCacheKey = "BillDateSettingCacheKey";

        /// <summary>
        /// Adds the payment account setting to cache.
        /// </summary>
        /// <param name="entity">The entity.</param>
        internal static void AddPaymentAccountSettingToCache(PaymentAccountSetting entity)
        {
            // Settings without a tenant are not cached, so a lookup for an empty tenant always
            // misses.
            if (entity == null || entity.TenantId == Guid.Empty)
                return;

            // A clone is stored and a clone returned on read, so callers never change the cached
            // copy.
            CelloCacheManager.AddToCache((PaymentCacheKey + entity.TenantId.ToString()).ToUpperInvariant(), BinaryCloneUtility.Clone(entity));
        }

        /// <summary>
        /// Gets the payment account setting from cache.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        internal static PaymentAccountSetting GetPaymentAccountSettingFromCache(Guid tenantId)
        {
            return BinaryCloneUtility.Clone(CelloCacheManager.GetData((PaymentCacheKey + tenantId.ToString()).ToUpperInvariant()) as PaymentAccountSetting);
        }

        /// <summary>
        /// Deletes the payment account setting from cache.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        internal static void DeletePaymentAccountSettingFromCache(Guid tenantId)
        {
            CelloCacheManager.RemoveFromCache((PaymentCacheKey + tenantId.ToString()).ToUpperInvariant());
        }

        /// <summary>
        /// Adds the billing setting to cache.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <param name="tenantId">The tenant id.</param>
        internal static void AddBillingSettingToCache(BillingSetting entity, Guid? tenantId)
        {
            if (entity == null)
                return;

            // A null tenant maps to the global key; the key also holds the frequency, so each
            // frequency and tenant pair is cached separately.
            string key = (BillDateSettingCacheKey + entity.BillFrequency.ToString() + (tenantId.HasValue ? tenantId.ToString() : "GLOBAL")).ToUpperInvariant();
            CelloCacheManager.AddToCache(key, BinaryCloneUtility.Clone(entity));

            //adding the key dependency
            List<string> keys = CelloCacheManager.GetData(BillDateSettingCacheKey) as List<string> ?? new List<string>();
            if (!keys.Contains(key))
                keys.Add(key);
            CelloCacheManager.AddToCache(BillDateSettingCacheKey, keys);
        }

        /// <summary>
        /// Gets the billing setting from cache.
        /// </summary>
        /// <param name="frequency">The frequency.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        internal static BillingSetting GetBillingSettingFromCache(BillFrequency frequency, Guid? tenantId)
        {
            return BinaryCloneUtility.Clone(CelloCacheManager.GetData((BillDateSettingCacheKey + frequency.ToString() + (tenantId.HasValue ? tenantId.ToString() : "GLOBAL")).ToUpperInvariant()) as BillingSetting);
        }

        /// <summary>
        /// Removes the billing setting from cache.
        /// </summary>
        /// <param name="frequency">The frequency.</param>
        /// <param name="tenantId">The tenant id.</param>
        internal static void RemoveBillingSettingFromCache(BillFrequency frequency, Guid? tenantId)
        {
            // Removing one setting clears every cached billing setting, for all tenants and
            // frequencies, along with the key list.
            CelloCacheManager.RemoveFromCache((BillDateSettingCacheKey + frequency.ToString() + (tenantId.HasValue ? tenantId.ToString() : "GLOBAL")).ToUpperInvariant());

            //clears the key dependency
            List<string> keys = CelloCacheManager.GetData(BillDateSettingCacheKey) as List<string> ?? new List<string>();
            foreach (string s in keys)
            {
                CelloCacheManager.RemoveFromCache(s);
            }
            CelloCacheManager.RemoveFromCache(BillDateSettingCacheKey);
        }
    }

}
