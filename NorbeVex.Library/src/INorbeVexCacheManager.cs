namespace NorbeVex.Library
{
    /// <summary>
    /// Provides methods to add, retrieve and remove items from the cache.
    /// </summary>
    public interface INorbeVexCacheManager
    {
        /// <summary>
        /// Adds the value to the cache.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        void AddToCache(string key, object value);

        /// <summary>
        /// Adds the value to the cache in the given region.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        /// <param name="region">The region.</param>
        void AddToCache(string key, object value, string region);

        /// <summary>
        /// Adds the value to the cache in the given region.
        /// </summary>
        /// <typeparam name="T">Type of the value.</typeparam>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        /// <param name="region">The region.</param>
        void AddToCache<T>(string key, T value, string region);

        /// <summary>
        /// Adds the value to the cache with auto refresh.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        void AddToCacheWithAutoRefresh(string key, object value);

        /// <summary>
        /// Adds the value to the cache in the given region with auto refresh.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        /// <param name="region">The region.</param>
        void AddToCacheWithAutoRefresh(string key, object value, string region);

        /// <summary>
        /// Adds the value to the cache in the given region with auto refresh.
        /// </summary>
        /// <typeparam name="T">Type of the value.</typeparam>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        /// <param name="region">The region.</param>
        void AddToCacheWithAutoRefresh<T>(string key, T value, string region);

        /// <summary>
        /// Removes the item from the cache.
        /// </summary>
        /// <param name="key">The key.</param>
        void RemoveFromCache(string key);

        /// <summary>
        /// Removes the item from the given region of the cache.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="region">The region.</param>
        void RemoveFromCache(string key, string region);

        /// <summary>
        /// Gets the data from the cache.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns></returns>
        object GetData(string key);

        /// <summary>
        /// Gets the data from the given region of the cache.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="region">The region.</param>
        /// <returns></returns>
        object GetData(string key, string region);

        /// <summary>
        /// Gets the data from the given region of the cache.
        /// </summary>
        /// <typeparam name="T">Type of the value.</typeparam>
        /// <param name="key">The key.</param>
        /// <param name="region">The region.</param>
        /// <returns></returns>
        T GetData<T>(string key, string region);

        /// <summary>
        /// Determines whether the cache contains the key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns></returns>
        bool ContainsKey(string key);

        /// <summary>
        /// Determines whether the given region of the cache contains the key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="region">The region.</param>
        /// <returns></returns>
        bool ContainsKey(string key, string region);

        /// <summary>
        /// Clears the cache.
        /// </summary>
        void Flush();

        /// <summary>
        /// Clears the given region of the cache.
        /// </summary>
        /// <param name="region">The region.</param>
        void Flush(string region);
    }
}
