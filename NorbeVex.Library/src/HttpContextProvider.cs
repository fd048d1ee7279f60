using System;
using System.Web;
using NorbeVex.Library;


namespace NorbeVex.Library
{
    /// <summary>
    /// Http Context Provider
    /// </summary>
    public class HttpContextProvider : IGlobalContextProvider
    {
        /// <summary>
        /// Holds the session context value for the given key
        /// </summary>
        /// <param name="key">key to be searched</param>
        /// <returns>session context object</returns>
        public object GetSessionContextValue(string key)
        {
            // This needs a live request with session state enabled. Otherwise HttpContext.Current
            // or Session is null, and a NullReferenceException is thrown.
            return HttpContext.Current.Session[key];
        }

        /// <summary>
        /// Sets the given key and value in session context
        /// </summary>
        /// <param name="key">The key to store</param>
        /// <param name="value">The value to store</param>
        public void SetSessionContextValue(string key, object value)
        {
            HttpContext.Current.Session[key] = value;
        }

        /// <summary>
        /// Application context values are not supported by this provider.
        /// </summary>
        /// <param name="key">key for which to retrieve value</param>
        /// <returns>value for the given key</returns>
        public object GetAppContextValue(string key)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Application context values are not supported by this provider.
        /// </summary>
        /// <param name="key">The key to store</param>
        /// <param name="value">The value to store</param>
        public void SetAppContextValue(string key, object value)
        {
            throw new NotSupportedException();

        }

        /// <summary>
        /// Request context values are not supported by this provider.
        /// </summary>
        /// <param name="key">key for which to retrieve value</param>
        /// <returns>value for the given key</returns>
        public object GetRequestContextValue(string key)
        {
            throw new NotSupportedException();

        }

        /// <summary>
        /// Request context values are not supported by this provider.
        /// </summary>
        /// <param name="key">The key to store</param>
        /// <param name="value">The value to store</param>
        public void SetRequestConetxtValue(string key, object value)
        {
            throw new NotSupportedException();

        }

        /// <summary>
        /// Add an item to the collection
        /// </summary>
        /// <param name="key">The key to store</param>
        /// <param name="value">The value to store</param>
        public void Add(string key, object value)
        {
            // Add here behaves as an upsert, so a repeated key replaces the old value instead of
            // throwing.
            if (HttpContext.Current.Items.Contains(key))
            {
                HttpContext.Current.Items[key] = value;
                return;
            }
            HttpContext.Current.Items.Add(key, value);
        }

        /// <summary>
        /// Get the value of a key if exists
        /// </summary>
        /// <param name="key">key for which to retrieve value</param>
        /// <returns>value for the given key</returns>
        public object Get(string key)
        {
            // A key that is missing and a key stored with null both return null. Use Contains to
            // tell them apart.
            if (!HttpContext.Current.Items.Contains(key))
            {
                return null;
            }
            return HttpContext.Current.Items[key];
        }

        /// <summary>
        /// Check if the given key value exists
        /// </summary>
        /// <param name="key">The key to check</param>
        /// <returns>True if exists else false</returns>
        public bool Contains(string key)
        {
            // Every member that uses Items needs a live request, because HttpContext.Current is
            // null otherwise.
            return HttpContext.Current.Items.Contains(key);
        }

        /// <summary>
        /// Removes the given key
        /// </summary>
        /// <param name="key">key to remove</param>
        public void Remove(string key)
        {
            if (HttpContext.Current.Items.Contains(key))
            {
                HttpContext.Current.Items.Remove(key);
            }
        }
    }
}
