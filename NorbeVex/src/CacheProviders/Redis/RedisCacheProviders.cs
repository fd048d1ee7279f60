/*
 * Implements the cache-manager interface without storing anything: writes, removals and flushes do
 * nothing, ContainsKey returns false, and every GetData overload returns null or default(T).
 */
#region Namespace Reference

using System.Runtime.Caching;
using System.Runtime.Serialization.Formatters.Binary;
using NorbeVex.Library;
#endregion

namespace NorbeVex.CacheProviders.Redis
{
    public class RedisCacheProviders : INorbeVexCacheManager
    {
        public void AddToCache(string key, object value)
        {

        }

        public void AddToCache(string key, object value, string region)
        {
        }

        public void AddToCache<T>(string key, T value, string region)
        {
        }

        public void AddToCacheWithAutoRefresh(string key, object value)
        {
        }

        public void AddToCacheWithAutoRefresh(string key, object value, string region)
        {

        }

        public void AddToCacheWithAutoRefresh<T>(string key, T value, string region)
        {
        }

        /// <summary>
        /// Returns false because nothing is ever stored, so callers always take their not-cached
        /// path.
        /// </summary>
        public bool ContainsKey(string key)
        {
            return false;
        }

        public bool ContainsKey(string key, string region)
        {
            return false;
        }

        public void Flush()
        {
        }

        public void Flush(string region)
        {

        }

        public object GetData(string key)
        {
            return null;
        }

        public object GetData(string key, string region)
        {
            return null;

        }
        
        /// <summary>
        /// For value types this is the type's zero value, not null.
        /// </summary>
        public T GetData<T>(string key, string region)
        {
            return default(T);
        }


        public void RemoveFromCache(string key)
        {

        }

        public void RemoveFromCache(string key, string region)
        {

        }
    }
}
