using NorbeVex.Library;

namespace NorbeVex.Library
{
    /// <summary>
    /// Global Context
    /// </summary>
    public static class GlobalContext
    {
        /// <summary>
        /// Global context provider
        /// </summary>
        private static IGlobalContextProvider globalContextProvider = null;

        /// <summary>
        /// Initialize the global context
        /// </summary>
        private static void Initialize()
        {
            //get the global context provider
            globalContextProvider = GlobalContextProviderProviderFactory.GetGlobalContextProvider();
        }

        /// <summary>
        /// Get the session context value for the given key
        /// </summary>
        /// <param name="key">key for which to retrieve value</param>
        /// <returns>value for the given key</returns>
        public static object GetSessionContextValue(string key)
        {
            // Initialization is lazy and has no lock. Concurrent first calls may each create a
            // provider, and the last one assigned stays.
            if (null == globalContextProvider)
                Initialize();

            // What happens here depends on the configured provider. HttpContextProvider throws
            // outside a request or when session state is unavailable.
            return globalContextProvider.GetSessionContextValue(key);
        }

        /// <summary>
        /// Sets the given key and value in session context
        /// </summary>
        /// <param name="key">The key to store</param>
        /// <param name="value">The value to store</param>
        public static void SetSessionContextValue(string key, object value)
        {
            if (null == globalContextProvider)
                Initialize();

            globalContextProvider.SetSessionContextValue(key, value);
        }

        /// <summary>
        /// Get application context value for the given key
        /// </summary>
        /// <param name="key">key for which to retrieve value</param>
        /// <returns>value for the given key</returns>
        public static object GetAppContextValue(string key)
        {
            if (null == globalContextProvider)
                Initialize();

            // HttpContextProvider throws NotSupportedException for application values.
            return globalContextProvider.GetAppContextValue(key);
        }

        /// <summary>
        /// Set an value for the given key
        /// </summary>
        /// <param name="key">The key to store</param>
        /// <param name="value">The value to store</param>
        public static void SetAppConetxtValue(string key, object value)
        {
            if (null == globalContextProvider)
                Initialize();

            globalContextProvider.SetAppContextValue(key, value);
        }

        /// <summary>
        /// Get request context value for the given key
        /// </summary>
        /// <param name="key">key for which to retrieve value</param>
        /// <returns>value for the given key</returns>
        public static object GetRequestContextValue(string key)
        {
            if (null == globalContextProvider)
                Initialize();

            // HttpContextProvider throws NotSupportedException for request values. Use Add and Get
            // for per-request items instead.
            return globalContextProvider.GetRequestContextValue(key);
        }

        /// <summary>
        /// Sets the given key and value in request context
        /// </summary>
        /// <param name="key">The key to store</param>
        /// <param name="value">The value to store</param>
        public static void SetRequestConetxtValue(string key, object value)
        {
            if (null == globalContextProvider)
                Initialize();

            globalContextProvider.SetRequestConetxtValue(key, value);
        }

        /// <summary>
        /// Add an item to the collection
        /// </summary>
        /// <param name="key">The key to store</param>
        /// <param name="value">The value to store</param>
        public static void Add(string key, object value)
        {
            if (null == globalContextProvider)
                Initialize();

            globalContextProvider.Add(key, value);
        }

        /// <summary>
        /// Get the value of a key if exists
        /// </summary>
        /// <param name="key">key for which to retrieve value</param>
        /// <returns>value for the given key</returns>
        public static object Get(string key)
        {
            if (null == globalContextProvider)
                Initialize();

            return globalContextProvider.Get(key);
        }

        /// <summary>
        /// Check if the given key value exists
        /// </summary>
        /// <param name="key">The key to check</param>
        /// <returns>True if exists else false</returns>
        public static bool Contains(string key)
        {
            if (null == globalContextProvider)
                Initialize();

            return globalContextProvider.Contains(key);
        }

        /// <summary>
        /// Removes the given key
        /// </summary>
        /// <param name="key">key to remove</param>
        public static void Remove(string key)
        {
            if (null == globalContextProvider)
                Initialize();

            globalContextProvider.Remove(key);
        }
    }
}
