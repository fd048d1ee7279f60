/*
 * Stores pickup lists and their values in CelloCacheManager under string keys, each built from a
 * fixed prefix plus ids and upper-cased with the invariant culture. Single lists, single values,
 * value lists and full value lists each have their own add, get and remove trio. All three methods
 * of a trio build the same key, so they must stay in step. In the list keys, a null tenant id is
 * replaced by "Global", and adding a null object is skipped.
 */
namespace NorbeVex.Services.Configuration
{
    using System.Collections.Generic;
    using NorbeVex.Library;
    using NorbeVex.ServiceContracts.Configuration;
    using Model.Configuration;

    /// <summary>
    /// Represents Pickulist cache services.
    /// </summary>
    internal class PickupListCacheService
    {
        internal static void AddPickupListToCache(PickupList pickupList, string pickupListId)
        {
            // A null list is not cached, so GetPickupListFromCache keeps returning null, as on any
            // miss.
            if (pickupList == null)
            {
                return;
            }
            CelloCacheManager.AddToCache(("PickupListCacheKey" + pickupListId).ToUpperInvariant(), pickupList);
        }
        internal static PickupList GetPickupListFromCache(string pickupListId)
        {
            object item = CelloCacheManager.GetData(("PickupListCacheKey" + pickupListId).ToUpperInvariant());
            // The as cast gives null both on a miss and when the key holds an object of another
            // type.
            return item as PickupList;
        }
        internal static void RemovePickupListFromCache(string pickupListId)
        {
            CelloCacheManager.RemoveFromCache(("PickupListCacheKey" + pickupListId).ToUpperInvariant());
        }
        internal static void AddPickupListValueToCache(PickupListValue pickupListValue, string pickupListValueId, string pickupListId)
        {
            if (pickupListValue == null)
            {
                return;
            }
            // The key joins the value id and then the list id with no separator; for example,
            // value "v1" in list "p1" gives "PICKUPLISTVALUECACHEKEYV1P1".
            CelloCacheManager.AddToCache(("PickupListValueCacheKey" + pickupListValueId + pickupListId).ToUpperInvariant(), pickupListValue);
        }
        internal static PickupListValue GetPickupListValueFromCache(string pickupListValueId, string pickupListId)
        {
            object item = CelloCacheManager.GetData(("PickupListValueCacheKey" + pickupListValueId + pickupListId).ToUpperInvariant());
            return item as PickupListValue;
        }
       
        internal static void RemovePickupListValueFromCache(string pickupListValueId, string pickupListId)
        {
            CelloCacheManager.RemoveFromCache(("PickupListValueCacheKey" + pickupListValueId + pickupListId).ToUpperInvariant());
        }
       
        internal static void AddPickupListValuesToCache(List<PickupListValue> pickupListValues, string pickupListId, string tenantId)
        {
            if (pickupListValues == null)
            {
                return;
            }
            // A null tenant id is replaced by "Global", so tenant-less lists share one entry. An
            // empty tenant id is kept as is and yields a different key, one with nothing after the
            // list id.
            if (tenantId == null)
            {
                tenantId = "Global";
            }
            CelloCacheManager.AddToCache(("PickupListValueCacheKey" + pickupListId + tenantId).ToUpperInvariant(), pickupListValues);
        }
        internal static List<PickupListValue> GetPickupListValuesFromCache(string pickupListId, string tenantId)
        {
            if (tenantId == null)
            {
                tenantId = "Global";
            }
            object item = CelloCacheManager.GetData(("PickupListValueCacheKey" + pickupListId + tenantId).ToUpperInvariant());
            return item as List<PickupListValue>;
        }
        internal static void RemovePickupListValuesFromCache(string pickupListId, string tenantId)
        {
            if (tenantId == null)
            {
                tenantId = "Global";
            }
            CelloCacheManager.RemoveFromCache(("PickupListValueCacheKey" + pickupListId + tenantId).ToUpperInvariant());
        }

        /// <summary>
        /// Full value lists use their own prefix, so they are cached apart from the lists stored by
        /// AddPickupListValuesToCache for the same list and tenant. For example, list "p1" with a
        /// null tenant gives "ALLPICKUPLISTVALUECACHEKEYP1GLOBAL".
        /// </summary>
        internal static void AddAllPickupListValuesToCache(List<PickupListValue> pickupListValues, string pickupListId, string tenantId)
        {
            if (pickupListValues == null)
            {
                return;
            }
            if (tenantId == null)
            {
                tenantId = "Global";
            }
            CelloCacheManager.AddToCache(("AllPickupListValueCacheKey" + pickupListId + tenantId).ToUpperInvariant(), pickupListValues);
        }
        internal static List<PickupListValue> GetAllPickupListValuesFromCache(string pickupListId, string tenantId)
        {
            if (tenantId == null)
            {
                tenantId = "Global";
            }
            object item = CelloCacheManager.GetData(("AllPickupListValueCacheKey" + pickupListId + tenantId).ToUpperInvariant());
            return item as List<PickupListValue>;
        }
        /// <summary>
        /// Like the other remove methods, this drops only its own key; the entry under the
        /// PickupListValueCacheKey prefix for the same list and tenant stays.
        /// </summary>
        internal static void RemoveAllPickupListValuesFromCache(string pickupListId, string tenantId)
        {
            if (tenantId == null)
            {
                tenantId = "Global";
            }
            CelloCacheManager.RemoveFromCache(("AllPickupListValueCacheKey" + pickupListId + tenantId).ToUpperInvariant());
        }
    }
}
