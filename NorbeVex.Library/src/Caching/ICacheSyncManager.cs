namespace NorbeVex.Library.Caching
{
    /// <summary>
    /// Provides access to other cache instances to synchronize, after the local cache instance is updated.
    /// </summary>
    public interface ICacheSyncManager
    {
        /// <summary>
        /// Invokes the cache instances and removes the item from the instances.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="cacheManagerName">Name of the cache manager.</param>
        void Remove(string key, string cacheManagerName);

        /// <summary>
        /// Invokes the cache instances and updates the new value into the instance.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        /// <param name="cacheManagerName">Name of the cache manager.</param>
        void Update(string key, object value, string cacheManagerName);
    }
}
