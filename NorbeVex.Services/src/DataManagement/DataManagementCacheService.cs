/*
 * Keeps entity metadata in the shared cache, one entry per entity and tenant, under a key made by
 * joining the two identifiers and upper-casing the result. The field helpers read the cached
 * entity metadata, change its field dictionary in place, then store the same object again through
 * the add method. Field updates do nothing until the entity metadata has been cached, so it must
 * be added first.
 */
using NorbeVex.Library;
using NorbeVex.Model.DataManagement;
using NorbeVex.Services.ViewManagement;
using System.Collections.Generic;
using System.Linq;

namespace NorbeVex.Services.DataManagement
{
    /// <summary>
    /// Common caching methods for Data Management.
    /// </summary>
    internal static class DataManagementCacheService
    {
        internal static void AddEntityMetaDataToCache(string entityIdentifier, string tenantIdentifier, EntityMetaData entityMetaData)
        {
            // A null metadata object is never cached, so a later get for that key still returns
            // null.
            if (entityMetaData == null)
            {
                return;
            }
            // Key example: entity "Order" and tenant "t1" give "ORDERT1", so both parts match
            // regardless of case.
            CelloCacheManager.AddToCacheWithAutoRefresh((entityIdentifier + tenantIdentifier).ToUpperInvariant(), entityMetaData);
        }

        internal static EntityMetaData GetEntityMetaDataFromCache(string entityIdentifier, string tenantIdentifier)
        {
            // The as cast gives null both when nothing is cached and when the cached entry is some
            // other type.
            return CelloCacheManager.GetData((entityIdentifier + tenantIdentifier).ToUpperInvariant()) as EntityMetaData;
        }

        internal static void RemoveEntityMetaDataFromCache(string entityIdentifier, string tenantIdentifier)
        {
            CelloCacheManager.RemoveFromCache((entityIdentifier + tenantIdentifier).ToUpperInvariant());
        }

        internal static Dictionary<string, EntityFieldMetaData> GetAllFieldsFromCache(string entityIdentifier, string tenantIdentifier)
        {
            var entityMetaData = GetEntityMetaDataFromCache(entityIdentifier, tenantIdentifier);
            // Returns null, not an empty dictionary, when the entity metadata isn't cached.
            if (entityMetaData == null) return null;

            return entityMetaData.FieldsMetaData;
        }

        internal static void RemoveExtendedFieldFromCache(string entityIdentifier, string tenantIdentifier, string fieldIdentifier)
        {
            if (string.IsNullOrEmpty(fieldIdentifier))
            {
                return;
            }

            var entityMetaData = GetEntityMetaDataFromCache(entityIdentifier, tenantIdentifier);

            if (entityMetaData != null)
            {
                if (entityMetaData.FieldsMetaData.ContainsKey(fieldIdentifier))
                {
                    entityMetaData.FieldsMetaData.Remove(fieldIdentifier);
                }
                // The metadata is stored back even when the field was not present.
                AddEntityMetaDataToCache(entityIdentifier, tenantIdentifier, entityMetaData);

                // Clears the tenant's whole data-view cache, not only the views for this entity.
                ViewMetaDataCacheService.RemoveDataViewMetaFromCache(tenantIdentifier);
            }
        }

        internal static void AddAllExtendedFieldsToCache(string entityIdentifier, string tenantIdentifier, Dictionary<string, EntityFieldMetaData> lstExtendedFields)
        {
            if (lstExtendedFields == null || lstExtendedFields.Count == 0)
            {
                return;
            }
            var entityMetaData = GetEntityMetaDataFromCache(entityIdentifier, tenantIdentifier);
            if (entityMetaData != null)
            {
                foreach (KeyValuePair<string, EntityFieldMetaData> keyValuePair in lstExtendedFields)
                {

                    // Incoming fields replace cached ones with the same identifier; new
                    // identifiers are added.
                    if (entityMetaData.FieldsMetaData.ContainsKey(keyValuePair.Key))
                    {
                        entityMetaData.FieldsMetaData[keyValuePair.Key] = keyValuePair.Value;
                    }
                    else
                    {
                        entityMetaData.FieldsMetaData.Add(keyValuePair.Key, keyValuePair.Value);
                    }
                }

                AddEntityMetaDataToCache(entityIdentifier, tenantIdentifier, entityMetaData);
            }
        }

        internal static Dictionary<string, EntityFieldMetaData> GetAllExtendedFieldsFromCache(string entityIdentifier, string tenantIdentifier)
        {
            var entityMetaData = GetEntityMetaDataFromCache(entityIdentifier, tenantIdentifier);
            if (entityMetaData != null && entityMetaData.FieldsMetaData != null)
            {
                // Only fields with a non-empty TenantId count as extended; the result is a new
                // dictionary holding the same field objects.
                return entityMetaData.FieldsMetaData.Where(x => !string.IsNullOrEmpty(x.Value.TenantId)).ToDictionary(x => x.Key, y => y.Value);
            }
            return null;
        }
    }
}
