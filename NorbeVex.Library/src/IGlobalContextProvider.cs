namespace NorbeVex.Library
{
    /// <summary>
    /// Provides methods to set and retrieve values from Global context
    /// ie., Global collection which shared across the application during its request life
    /// </summary>
    public interface IGlobalContextProvider
    {
        /// <summary>
        /// Gets the SessionContext value.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns></returns>
        object GetSessionContextValue(string key);

        /// <summary>
        /// Sets the session context value.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        void SetSessionContextValue(string key, object value);

        /// <summary>
        /// Gets the app context value.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns></returns>
        object GetAppContextValue(string key);

        /// <summary>
        /// Sets the app context value.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        void SetAppContextValue(string key, object value);

        /// <summary>
        /// Gets the request context value.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns></returns>
        object GetRequestContextValue(string key);

        /// <summary>
        /// Sets the request conetxt value.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        void SetRequestConetxtValue(string key, object value);

        /// <summary>
        /// Adds the specified value into the generic dictionary
        /// </summary>
        /// <param name="key">key</param>
        /// <param name="value">value</param>
        void Add(string key, object value);

        /// <summary>
        /// Gets the value of the key from the generic dictionary.
        /// </summary>
        /// <param name="key">key</param>
        object Get(string key);

        /// <summary>
        /// Checks whether the given key available  in the generic dictionary or not.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns>
        /// 	<c>true</c> if generic dictionary contains the specified key; otherwise, <c>false</c>.
        /// </returns>
        bool Contains(string key);

        /// <summary>
        /// Removes the key from the generic dictionary.
        /// </summary>
        /// <param name="key">The key.</param>
        void Remove(string key);
    }
}
