namespace NorbeVex.Library
{
    using NorbeVex.Library.Helpers;
    using System;
    using System.Configuration;

    /// <summary>
    /// Implementation of INorbeVexCacheManager to manage cache across Tenants
    /// This class differs from NorbeVexCacheManager as this checks if any changes in Global Context w.r.t Cache before getting data from cache.
    /// </summary>
    public class LocalCelloCacheManager : INorbeVexCacheManager
    {
        string Region = ConfigurationManager.AppSettings["NorbeVexCacheRegionName"] ?? "NorbeVex";

        /// <summary>
        /// Method to add data to cache
        /// </summary>
        public void AddToCache(string key, object value)
        {
            //Retrieve key to server Time
            string timeKey = key + "_Time";

            //Get current UTC Time
            DateTime currentTime = DateTime.UtcNow;

            //Add CurrentTime against timeKey to GlobalContext
            GlobalContext.Add(timeKey, currentTime);

            //Add value against key in GlobalContext
            GlobalContext.Add(key, value);

            //Add CurrentTime to Cache
            CacheManager.AddToCache(this.Region, timeKey, currentTime);

            //Check whether data has to stored in CacheBase also
            if (ConfigHelper.SaveInCache)
            {
                //Add value against key to cache
                CacheManager.AddToCache(this.Region, key, value);
            }
        }

        /// <summary>
        /// Method to add data to cache with auto refresh
        /// </summary>
        public void AddToCacheWithAutoRefresh(string key, object value)
        {
            //Retrieve key to server Time
            string timeKey = key + "_Time";

            //Get current UTC Time
            DateTime currentTime = DateTime.UtcNow;

            //Add CurrentTime against timeKey to GlobalContext
            GlobalContext.Add(timeKey, currentTime);

            //Add value against key in GlobalContext
            GlobalContext.Add(key, value);

            //Add CurrentTime to Cache
            CacheManager.AddToCache(this.Region, timeKey, currentTime);

            //Check whether data has to stored in CacheBase also
            if (ConfigHelper.SaveInCache)
            {
                //Add value against key to cache
                CacheManager.AddToCacheWithAutoRefresh(this.Region, key, value);
            }

        }

        /// <summary>
        /// Method to remove from cache
        /// </summary>
        public void RemoveFromCache(string key)
        {
            // The stamp and value are removed from both stores so GetData cannot pair a leftover
            // stamp with a missing value.
            string timeKey = key + "_Time";

            GlobalContext.Remove(timeKey);

            GlobalContext.Remove(key);

            CacheManager.RemoveFromCache(this.Region, timeKey);

            CacheManager.RemoveFromCache(this.Region, key);
        }

        /// <summary>
        /// Method to get data from cache
        /// </summary>
        public object GetData(string key)
        {
            //Retrieve key to server Time
            string timeKey = key + "_Time";

            //Get the time from cache and global context
            DateTime contextTime = Convert.ToDateTime(GlobalContext.Get(timeKey));

            // A missing time entry gives DateTime.MinValue here, as it does for the local copy, so
            // two missing stamps compare equal.
            DateTime cacheTime = Convert.ToDateTime(CacheManager.GetData(this.Region, timeKey));

            //Compare the time from cache and global context
            bool isequal = contextTime.Equals(cacheTime);

            // Another process writing the key stores a newer stamp in the shared cache, so a local
            // stamp that differs marks the local copy as stale.
            if (!isequal)
            {
                // Stale or one-sided entries read as a miss; the caller is expected to reload and
                // add again.
                return null;
            }

            // With SaveInCache off, the value lives only in process memory and the shared cache
            // holds just the stamp.
            if (!ConfigHelper.SaveInCache)
            {
                return GlobalContext.Get(key);
            }

            return CacheManager.GetData(this.Region, key);
        }

        /// <summary>
        /// Method to flush cache
        /// </summary>
        public void Flush()
        {
            // Only the shared region is flushed; local stamps no longer match what the shared
            // cache returns, so local entries read as misses.
            CacheManager.Flush(this.Region);
        }
    }
}
