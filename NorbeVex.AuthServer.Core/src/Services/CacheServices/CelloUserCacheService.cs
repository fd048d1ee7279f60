using System.Collections.Concurrent;
using System.Collections.Generic;

namespace NorbeVex.AuthServer.Core.Services.CacheServices
{
    /// <summary>
    /// 
    /// NorbeVex User Management (Overridable) - Cache implementation
    /// 
    /// </summary>
    public static class CelloUserCacheService
    {

        /// <summary>
        /// The _store
        /// </summary>
        private static ConcurrentDictionary<string, string> _store = new ConcurrentDictionary<string, string>();

        /// <summary>
        /// Adds the specified input.
        /// </summary>
        /// <param name="input">The input.</param>
        public static void Add(Dictionary<string, string> input)
        {
            // A null or empty input leaves the store unchanged.
            if (input == null || input.Count < 1)
            {
                return;
            }

            foreach (var kv in input)
            {
                if (!_store.ContainsKey(kv.Key))
                {
                    _store.TryAdd(kv.Key, null);
                }
                // The indexer overwrites, so for a key already present the last value written
                // wins, and a key repeated in a later call replaces the earlier name.
                _store[kv.Key] = kv.Value;
            }
        }

        /// <summary>
        /// Gets the specified user id
        /// </summary>
        /// <param name="userId">User id</param>
        /// <returns>String - User name or null</returns>
        public static string Get(string userId)
        {
            // A missing key returns null, the same result as a key stored with a null value.
            if (_store.Count < 1 || !_store.ContainsKey(userId))
            {
                return null;
            }
            string result = null;
            // TryGetValue leaves result null if the key disappears between the check above and
            // this read.
            _store.TryGetValue(userId, out result);
            return result;
        }

        /// <summary>
        /// Flushes this instance.
        /// </summary>
        public static void Flush()
        {
            _store = new ConcurrentDictionary<string, string>();
        }
    }
}
