using System.Web;

namespace NorbeVex.Introspection
{
    /// <summary>
    /// Per Request State store.
    /// </summary>
    static class RequestStorage
    {
        /// <summary>
        /// Resolved on every access so each call uses whichever context is current on the calling
        /// thread.
        /// </summary>
        private static IRequestState Context
        {
            get
            {
                return RequestStateFactory.GetRequestState();
            }
        }

        /// <summary>
        /// Adds the specified key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        internal static void Add(object key, object value)
        {
            // In standalone use the value goes into a fresh temporary store and cannot be read
            // back through Get.
            Context.Add(key, value);
        }

        /// <summary>
        /// Gets the specified key.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key">The key.</param>
        /// <returns></returns>
        internal static T Get<T>(object key)
        {
            return Context.Get<T>(key);
        }

        /// <summary>
        /// Clears this instance.
        /// </summary>
        internal static void Clear()
        {
            // Has no effect for HTTP and WCF stores, which end with their request.
            Context.Clear();
        }
    }
}
