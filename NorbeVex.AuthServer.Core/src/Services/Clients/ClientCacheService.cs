/*
 * Keeps ClientDetail objects in the library CacheManager's "NorbeVex" cache, each under the prefix
 * clientcache_ followed by the client id. Add and Update build the key from the Guid's ToString
 * form, so Get and Remove find an entry only when given the id in that same text form. Update
 * replaces an entry by removing and re-adding it under a lock, while the other calls take no lock.
 */
using NorbeVex.AuthServer.Core.Contracts.Clients;
using NorbeVex.Library;
using NorbeVex.AuthServer.Core.Models.Clients;

namespace NorbeVex.AuthServer.Core.Services.Clients
{
    public static class ClientCacheService
    {
        private const string _clientCacheKey = "clientcache_";

        private const string _celloCacheManagerName = "NorbeVex";
        public static void Flush()
        {
            // Only the cache manager name is passed, so the flush is not limited to keys with the
            // client prefix.
            NorbeVex.Library.CacheManager.Flush(_celloCacheManagerName);
        }

        private static object objLock = new object();

        public static ClientDetail Get(string clientId)
        {
            if (string.IsNullOrEmpty(clientId))
            {
                return null;
            }
            ClientDetail client = NorbeVex.Library.CacheManager.GetData(_celloCacheManagerName, _clientCacheKey + clientId) as ClientDetail;
            return client;
        }

        public static bool Add(ClientDetail clientDetail)
        {
            if (clientDetail == null || clientDetail.Id == System.Guid.Empty)
            {
                return false;
            }

            NorbeVex.Library.CacheManager.AddToCache(_celloCacheManagerName, _clientCacheKey + clientDetail.Id.ToString(), clientDetail);

            return true;            
        }

        public static bool Update(ClientDetail clientDetail)
        {
            if (clientDetail == null || clientDetail.Id == System.Guid.Empty)
            {
                // A null detail or empty Id is reported as success with nothing written.
                return true;
            }

            lock (objLock)
            {
                NorbeVex.Library.CacheManager.RemoveFromCache(_celloCacheManagerName, _clientCacheKey + clientDetail.Id.ToString());
                NorbeVex.Library.CacheManager.AddToCache(_celloCacheManagerName, _clientCacheKey + clientDetail.Id.ToString(), clientDetail);
                return true;
            }
        }

        public static bool Remove(string clientId)
        {
            if (string.IsNullOrEmpty(clientId))
            {
                return true;
            }

            NorbeVex.Library.CacheManager.RemoveFromCache(_celloCacheManagerName, _clientCacheKey + clientId);
            
            return true;
        }
    }
}
