/*
 * Exposes a WCF service that drops cache entries by key, using the named cache manager or the
 * default one when no name is given. Both operations return at once on a null or empty key. Update
 * first parses the XML payload and sends any failure to the exception-handling policy.
 */
using System;
using System.Linq;
using NorbeVex.Library.Caching;
using System.ServiceModel;
using NorbeVex.Library;

namespace NorbeVex.Services.Caching
{
    /// <summary>
    /// One shared instance serves all calls, one call at a time.
    /// </summary>
    [ServiceBehaviorAttribute(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Single)]
    public class CacheSyncService : ICacheSyncService
    {
        const string policyName = "GlobalExceptionLogger";

        #region ICacheSyncService Members

        public void Remove(string key, string cacheManagerName)
        {
            if (string.IsNullOrEmpty(key)) return;

            LogService.Write("Removing Cache {0}", key);

            if (string.IsNullOrEmpty(cacheManagerName))
                CacheManager.RemoveFromCache(key);
            else
                CacheManager.RemoveFromCache(cacheManagerName, key);
        }

        public void Update(string key, string xmlValue, string cacheManagerName)
        {
            if (string.IsNullOrEmpty(key)) return;

            try
            {
                LogService.Write("Updating Cache {0}", key);

                // If parsing throws, the removal below is skipped and the entry stays cached.
                CelloXmlSerializer.DeserializeUsingNetDataContractSerializer(xmlValue);

                if (string.IsNullOrEmpty(cacheManagerName))
                    CacheManager.RemoveFromCache(key);
                else
                    CacheManager.RemoveFromCache(cacheManagerName, key);
            }
            catch (Exception ex)
            {
                ExceptionService.HandleException(ex, policyName);
            }
        }

        #endregion
    }
}
