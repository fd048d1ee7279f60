using System.Collections;
using System.Web;

namespace NorbeVex.Introspection
{
    /// <summary>
    /// Per Request State store.
    /// </summary>
    class HttpRequestState : IRequestState
    {
        /// <summary>
        /// Requires HttpContext.Current; the factory only picks this store when it is present.
        /// </summary>
        private static IDictionary Items
        {
            get
            {
                return HttpContext.Current.Items;
            }
        }

        public T Get<T>(object key)
        {
            if (Items.Contains(key))
                return (T)Items[key];
            return default(T);
        }

        /// <summary>
        /// Existing keys are overwritten, keeping a single entry per key for the request.
        /// </summary>
        public void Add(object key, object value)
        {
            if (!Items.Contains(key))
                Items.Add(key, value);
            else
                Items[key] = value;
        }

        public void Remove(object key)
        {
            if (Items.Contains(key))
                Items.Remove(key);
        }

        /// <summary>
        /// Nothing to do, since the HTTP context and its items end with the request.
        /// </summary>
        public void Clear()
        {
            // No need to clear! 
            // All items are removed after the http request ends.
        }
    }
}
