/*
 * Process-wide cache of authentication providers keyed by provider name, shared through static
 * members. Add only inserts names not yet present, so the first provider stored under a name stays
 * until Flush replaces the whole store. Get hands back a separate Dictionary copy, or null when
 * nothing is cached.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;

using NorbeVex.AuthServer.Core.Models.Consents;

namespace NorbeVex.AuthServer.Core.Services.CacheServices
{
    /// <summary>
    ///  Application level implementation of AuthenticationProvidersCacheService
    /// </summary>
    public static class AuthenticationProvidersCacheService
    {
        private static ConcurrentDictionary<string, AuthenticationProvider> _store = new ConcurrentDictionary<string, AuthenticationProvider>();

        /// <summary>
        ///  CacheService can store multiple authentication providers as  a dictionary of provider name and provider
        /// </summary>
        public static void Add(Dictionary<string, AuthenticationProvider> input)
        {
            foreach (KeyValuePair<string, AuthenticationProvider> pair in input)
            {
                // Existing entries are never overwritten, and TryAdd also skips a key that another
                // thread added between the check and the insert.
                if (!_store.ContainsKey(pair.Key))
                {
                    _store.TryAdd(pair.Key, pair.Value);
                }
            }
        }

        public static Dictionary<string, AuthenticationProvider> Get()
        {
            if (_store.Count < 1)
            {
                return null;
            }

            // Callers receive a copy, so changes to the returned dictionary do not alter the
            // cache.
            Dictionary<string, AuthenticationProvider> result = new Dictionary<string, AuthenticationProvider>();

            foreach (KeyValuePair<string, AuthenticationProvider> tokenPair in _store)
            {
                result.Add(tokenPair.Key, tokenPair.Value);
            }

            return result;
        }

        public static void Flush()
        {
            // The store reference is swapped for a new empty dictionary rather than cleared.
            _store = new ConcurrentDictionary<string, AuthenticationProvider>();
        }
    }
}
