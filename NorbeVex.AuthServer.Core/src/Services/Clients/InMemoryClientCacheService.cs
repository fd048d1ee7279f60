/*
 * Holds ClientDetail objects in a process-wide ConcurrentDictionary keyed by the client Guid's
 * ToString form, offering the same Get, Add, Update, Remove and Flush calls as the
 * CacheManager-based cache but keeping everything inside the process. Update is built from Remove
 * followed by Add.
 */
using NorbeVex.AuthServer.Core.Contracts.Clients;
using System.Collections.Concurrent;
using NorbeVex.AuthServer.Core.Models.Clients;

namespace NorbeVex.AuthServer.Core.Services.Clients
{
    public static class InMemoryClientCacheService
    {
        private static ConcurrentDictionary<string, ClientDetail> _clientStore
            = new ConcurrentDictionary<string, ClientDetail>();

        public static void Flush()
        {
            // Flush swaps in a new empty dictionary rather than clearing the old one.
            _clientStore = new ConcurrentDictionary<string, ClientDetail>();
        }

        public static ClientDetail Get(string clientId)
        {
            if (string.IsNullOrEmpty(clientId))
            {
                return null;
            }

            ClientDetail client = null;
            // for whatever reason, could not get the client back from the ConcurrentDictionary.
            if (!_clientStore.TryGetValue(clientId, out client))
            {
                return null;
            }

            return client;
        }

        public static bool Add(ClientDetail clientDetail)
        {
            // Add refuses null, empty-Id and already-present clients; TryAdd can still return
            // false if another thread adds the same key after the check.
            if (clientDetail == null
                || clientDetail.Id == System.Guid.Empty
                || _clientStore.ContainsKey(clientDetail.Id.ToString()))
            {
                return false;
            }

            // for whatever reason, could not add the client to the dictionary
            return _clientStore.TryAdd(clientDetail.Id.ToString(), clientDetail);
        }

        public static bool Update(ClientDetail clientDetail)
        {
            if (clientDetail == null 
                || clientDetail.Id == System.Guid.Empty
                || !_clientStore.ContainsKey(clientDetail.Id.ToString()))
            {
                // A client that is not already stored is reported as updated without being
                // inserted.
                return true;
            }
            // If Remove returns false, short-circuiting skips Add and the method returns false.
            return Remove(clientDetail.Id.ToString()) && Add(clientDetail);
        }

        public static bool Remove(string clientId)
        {
            if (string.IsNullOrEmpty(clientId))
            {
                return true;
            }

            if (_clientStore.ContainsKey(clientId))
            {
                ClientDetail client = null;
                return _clientStore.TryRemove(clientId, out client);
            }

            return true;
        }
    }
}
