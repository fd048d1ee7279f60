namespace NorbeVex.EventScheduler.Services
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using NorbeVex.EventScheduler.Model;
    using NorbeVex.Library;

    /// <summary>
    /// Event Scheduler cache service
    /// </summary>
    public static class EventSchedulerCacheService
    {
        #region Caching

        private const string AllEventCacheKey = "AllEventCacheKey";

        private const string EventCacheKey = "EventCacheKey";

        #region Event Id in Cache

        /// <summary>
        /// Adds the event id to cache.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="value">The value</param>
        internal static void AddEventIdToCache(string key, string tenantId, string value)
        {
            // Null or empty ids are not cached, so a later get returns null, just as it does on a
            // miss.
            if (string.IsNullOrEmpty(value))
            {
                return;
            }

            // The key is uppercased, so lookups ignore case. For example, tenant "t1" and key
            // "Order" give "EVENTCACHEKEY_T1_ORDER".
            string cacheKey = "EventCacheKey" + "_" + tenantId + "_" + key;
            CelloCacheManager.AddToCache(cacheKey.ToUpperInvariant(), value);
        }

        /// <summary>
        /// Gets the event id from cache.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns>EventId as string</returns>
        internal static string GetEventIdFromCache(string key, string tenantId)
        {
            string cacheKey = "EventCacheKey" + "_" + tenantId + "_" + key;

            object obj = CelloCacheManager.GetData(cacheKey.ToUpperInvariant());

            // Any cached object is converted to text, including metadata stored under the same
            // key.
            return obj == null ? null : obj.ToString();
        }

        /// <summary>
        /// Deletes the event id from cache.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="tenantId">The tenant id.</param>
        internal static void DeleteEventIdFromCache(string key, string tenantId)
        {
            string cacheKey = "EventCacheKey" + "_" + tenantId + "_" + key;

            CelloCacheManager.RemoveFromCache(cacheKey.ToUpperInvariant());
        }
        #endregion

        #region Event Jobs in Cache

        private const string JobCacheKey = "JobCacheKey";

        /// <summary>
        /// Adds the jobs to cahce.
        /// </summary>
        /// <param name="eventId">The event id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="value">The value.</param>
        internal static void AddJobsToCahce(string eventId, string tenantId, Dictionary<string, Job> value)
        {
            // A null job set is not cached, but an empty dictionary is, so an empty hit can be
            // told apart from a miss.
            if (value != null)
            {
                string cacheKey = "JobCacheKey" + "_" + tenantId + "_" + eventId;
                // Jobs are stored with auto-refresh, while event ids are stored with a plain add.
                CelloCacheManager.AddToCacheWithAutoRefresh(cacheKey.ToUpperInvariant(), value);
            }
        }

        /// <summary>
        /// Gets the jobs from cache.
        /// </summary>
        /// <param name="eventId">The event id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns>List of job details.</returns>
        internal static Dictionary<string, Job> GetJobsFromCache(string eventId, string tenantId)
        {
            string cacheKey = "JobCacheKey" + "_" + tenantId + "_" + eventId;

            return CelloCacheManager.GetData(cacheKey.ToUpperInvariant()) as Dictionary<string, Job>;
        }

        /// <summary>
        /// Deletes the event jobs from cache.
        /// </summary>
        /// <param name="eventId">The event id.</param>
        /// <param name="tenantId">The tenant id.</param>
        internal static void DeleteEventJobsFromCache(string eventId, string tenantId)
        {
            string cacheKey = "JobCacheKey" + "_" + tenantId + "_" + eventId;

            CelloCacheManager.RemoveFromCache(cacheKey.ToUpperInvariant());
        }

        #endregion

        #region EventMetadata
        /// <summary>
        /// Adds the event metadata from cache.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="tenantId">The tenant id.</param>
        internal static void AddEventMetadataFromCache(EventMetadata value, string tenantId)
        {
            if (value != null)
            {
                // Metadata uses the same "EventCacheKey_tenant_id" pattern as AddEventIdToCache.
                // An id cached under an event id shares that key, and then the "as EventMetadata"
                // read returns null.
                string cacheKey = ("EventCacheKey" + "_" + tenantId + "_" + value.EventId).ToUpperInvariant();
                CelloCacheManager.AddToCacheWithAutoRefresh(cacheKey, value);

                // Add to List
                List<string> allEvents = CelloCacheManager.GetData(AllEventCacheKey) as List<string>;
                if (allEvents == null)
                {
                    allEvents = new List<string>();
                }

                // A key is only appended once. If the key is already present, the list is not
                // written back.
                if (!allEvents.Contains(cacheKey))
                {
                    allEvents.Add(cacheKey);
                    // The list is stored without auto-refresh, unlike the metadata entries it
                    // indexes.
                    CelloCacheManager.AddToCache(AllEventCacheKey, allEvents);
                }
            }
        }

        /// <summary>
        /// Gets the event metadata from cache.
        /// </summary>
        /// <param name="eventId">The event id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns>Event Metadata</returns>
        internal static EventMetadata GetEventMetadataFromCache(string eventId, string tenantId)
        {
            string cacheKey = "EventCacheKey" + "_" + tenantId + "_" + eventId;

            return CelloCacheManager.GetData(cacheKey.ToUpperInvariant()) as EventMetadata;
        }

        /// <summary>
        /// Clears the cache.
        /// </summary>
        internal static void DeleteEventMetadatas()
        {
            // The keys in the list were uppercased when stored, so they are removed as they are.
            // Any entry stored under the same key through AddEventIdToCache is removed as well.
            List<string> allEvents = CelloCacheManager.GetData(AllEventCacheKey) as List<string>;
            if (allEvents != null)
            {
                allEvents.ForEach(delegate(string key)
                {
                    CelloCacheManager.RemoveFromCache(key);
                });

                // The index is removed after its entries, so the next metadata add starts a new
                // list.
                CelloCacheManager.RemoveFromCache(AllEventCacheKey);
            }
        }
        #endregion EventMetadata
        #endregion Caching
    }
}
