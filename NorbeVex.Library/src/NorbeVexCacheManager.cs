namespace NorbeVex.Library
{
    using System.Configuration;

    /// <summary>
    /// Wrapper class over the shared cache manager using a configured region
    /// </summary>
    public class NorbeVexCacheManager : INorbeVexCacheManager
    {
        /// <summary>
        /// Static, so every instance shares one region, and each constructor call rereads it from
        /// configuration.
        /// </summary>
        static string Region;

        /// <summary>
        /// Constructor
        /// </summary>
        public NorbeVexCacheManager()
        {
            // A missing "NorbeVexCacheRegionName" setting falls back to "NorbeVex", the same
            // default the local store uses.
            Region = ConfigurationManager.AppSettings["NorbeVexCacheRegionName"] ?? "NorbeVex";
        }

        /// <summary>
        /// Method to add to cache
        /// </summary>
        public void AddToCache(string key, object value)
        {
            CacheManager.AddToCache(Region, key, value);            
        }

        /// <summary>
        /// Method to add to cache with auto refresh
        /// </summary>
        public void AddToCacheWithAutoRefresh(string key, object value)
        {            
            CacheManager.AddToCacheWithAutoRefresh(Region, key, value);            
        }

        /// <summary>
        /// Method to remove from cache
        /// </summary>
        public void RemoveFromCache(string key)
        {
            CacheManager.RemoveFromCache(Region, key);        
        }

        /// <summary>
        /// Method to get data from cache
        /// </summary>
        public object GetData(string key)
        {
            return CacheManager.GetData(Region, key);
        }        

        /// <summary>
        /// Flush from cache
        /// </summary>
        public void Flush()
        {
            // Only this region is flushed, so entries other regions hold are kept.
            CacheManager.Flush(Region);
        }
    }
}
