using System;
using System.Collections.Generic;
using NorbeVex.AuthServer.Core.Contracts.Throttling;

namespace NorbeVex.AuthServer.Core.Services.Throttling
{
    /// <summary>
    /// 
    /// In-Memory throttle store. Based on singleton pattern.
    /// 
    /// </summary>
    public class InMemoryThrottleStore : IThrottleStore
    {
        // Singleton - to save the request information between subsequent requests
        private static IDictionary<string, long> _store;

        /// <summary>
        /// Every read and write takes this lock because Dictionary is not thread-safe.
        /// </summary>
        private static readonly object _storeLock = new object();

        public InMemoryThrottleStore()
        {
            if (_store == null)                                 // If not already initialized.
            {
                // All instances share one static dictionary, so counts persist across requests
                // until ReInitializeStore.
                _store = new Dictionary<string, long>();    // Instantiate it
            }
        }

        /// <summary>
        /// Increments the specified throttle key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="amount">The amount.</param>
        public void Increment(string key, long amount)
        {
            lock (_storeLock)
            {
                if (_store.ContainsKey(key))
                {
                    // Counts accumulate, for example calling Increment("k", 1) three times makes
                    // Get("k") return 3.
                    _store[key] += amount;
                }
                else
                {
                    _store.Add(key, amount);
                }
            }
        }

        /// <summary>
        /// Gets the specified throttle key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns></returns>
        public long Get(string key)
        {
            lock (_storeLock)
            {
                if (!_store.ContainsKey(key))
                {
                    // An unknown key counts as zero.
                    return 0;
                }
                else
                {
                    return _store[key];
                }
            }
        }

        /// <summary>
        /// Re-initializes the store. Equivalent of purging the dictionary
        /// </summary>
        /// <returns>
        /// Success / Failure of the operation
        /// </returns>
        public bool ReInitializeStore()
        {
            lock (_storeLock)
            {
                // Swapping in a new dictionary under the lock drops every counter at once, and
                // readers see either the old store or the empty one.
                _store = new Dictionary<string, long>();
            }

            return true;
        }
    }
}
