/*
 * Holds process-wide caches of AuthenticationType entries keyed by string, in two static
 * concurrent dictionaries: a general store and a provider store. The Add overloads insert entries
 * without replacing keys already present. Get with no arguments returns a copy of the general
 * store. Get with provider ids returns the provider-store entries whose ProviderId matches one of
 * those ids. Flush swaps both stores for new empty ones, so everything is dropped until Add runs
 * again.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using NorbeVex.AuthServer.Core.Models.Consents;

namespace NorbeVex.AuthServer.Core.Services.CacheServices
{
    public static class AuthenticationTypesCacheService
    {
        /// <summary>
        /// Filled by Add(input) and read by Get(); not static readonly, because Flush replaces the
        /// instance.
        /// </summary>
        private static ConcurrentDictionary<string, AuthenticationType> _store = new ConcurrentDictionary<string, AuthenticationType>();
        /// <summary>
        /// Filled only by the two-argument Add and read only by Get(string[]), which filters it by
        /// ProviderId.
        /// </summary>
        private static ConcurrentDictionary<string, AuthenticationType> _providerStore = new ConcurrentDictionary<string, AuthenticationType>();

        /// <summary>
        /// Insert Authentication types to store
        /// </summary>
        /// <param name="input"></param>
        public static void Add(Dictionary<string, AuthenticationType> input)
        {
            foreach (var kvpRolePair in input.OrderBy(o => o.Value.Name))
            {
                // The first value stored for a key wins, and later duplicates are ignored; TryAdd
                // also returns false without overwriting if another thread adds the key between
                // the check and the insert.
                if (!_store.ContainsKey(kvpRolePair.Key))
                {
                    _store.TryAdd(kvpRolePair.Key, kvpRolePair.Value);
                }
            }
        }

        /// <summary>
        /// Insert Authentication types to store
        /// </summary>
        /// <param name="input"></param>
        /// <param name="providerIds"></param>
        public static void Add(Dictionary<string, AuthenticationType> input, string[] providerIds)
        {
            if (providerIds == null || providerIds.Length < 1)
            {
                Add(input);
            }

            foreach (var kvpRolePair in input.OrderBy(o => o.Value.Name))
            {
                if (!_providerStore.ContainsKey(kvpRolePair.Key))
                {
                    _providerStore.TryAdd(kvpRolePair.Key, kvpRolePair.Value);
                }
            }
        }

        /// <summary>
        /// Get authentication types from store
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, AuthenticationType> Get()
        {
            // An empty store gives null rather than an empty dictionary, so callers must check for
            // null.
            if (_store.Count < 1)
            {
                return null;
            }

            var resultTypes = new Dictionary<string, AuthenticationType>();
            foreach (var kvpRolePair in _store.OrderBy(o => o.Value.Name))
            {
                resultTypes.Add(kvpRolePair.Key, kvpRolePair.Value);
            }

            return resultTypes;
        }

        /// <summary>
        /// Get authentication types from store
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, AuthenticationType> Get(string[] providers)
        {
            // Null or empty provider ids return null, as an empty provider store does.
            if (providers == null || providers.Length < 1)
            {
                return null;
            }

            if (_providerStore.Count < 1)
            {
                return null;
            }

            // Select is lazy, so each id is parsed while Where runs; a string that is not a valid
            // GUID throws FormatException there, but only when the provider store has entries.
            var gProviderIds = providers.Select(x => Guid.Parse(x));

            return _providerStore.Where(rp => gProviderIds.Contains(rp.Value.ProviderId))
              .ToDictionary(t => t.Key, t => t.Value);
        }

        /// <summary>
        /// Flush cached items
        /// </summary>
        public static void Flush()
        {
            // Both stores are replaced by new instances rather than cleared; code already holding
            // a reference to an old instance keeps seeing the old contents.
            _store = new ConcurrentDictionary<string, AuthenticationType>();
            _providerStore = new ConcurrentDictionary<string, AuthenticationType>();
        }
    }
}
