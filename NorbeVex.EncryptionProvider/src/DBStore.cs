/*
 * Keeps tenant crypt keys in the database with a cache in front of it. StoreTenantKey writes
 * through the DAL and then to the cache, while GetTenantKey reads from the cache and falls back to
 * the DAL on a miss. Cache keys are the constant prefix plus the tenant id, upper-cased, so tenant
 * ids differing only in case share one entry. Entries pass through CelloXmlSerializer.Clone on the
 * way in and on the way out.
 */
using System;
using NorbeVex.EncryptionProvider.DAL;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Library.Encryption;

namespace NorbeVex.EncryptionProvider
{
    public class DBStore : ITenantKeyStoreService
    {
        private const string TenantCryptKeyCacheKey = "TenantCryptKeyCacheKey";

        public bool StoreTenantKey(string tenantId, TenantCryptKey tenantCryptKey)
        {
            Guard.NullOrEmpty("tenantId", tenantId, false);

            //Raise exception if Tenant Crypt key is NULL
            Guard.Null("tenantCryptKey", tenantCryptKey, false);

            //Raise an exception if tenant private key is null
            Guard.NullOrEmpty("tenantCryptKey.PublicKey", tenantCryptKey.PublicKey, true);

            //Store SecretData in Storage
            string tenantCryptKeyId = DALImplementationFactory.Resolve<ITenantCryptKeyDAL>().InsertTenantCryptKey(tenantId, tenantCryptKey);

            // The key is cached even when the insert returned an empty id.
            AddToCache(tenantId, tenantCryptKey);

            // Success means only that the DAL returned a non-empty row id.
            return !string.IsNullOrEmpty(tenantCryptKeyId);
        }

        public TenantCryptKey GetTenantKey(string tenantId)
        {
            //Get from Cache
            var tenantCryptKey = GetFromCache(tenantId);
            // A cached entry missing PublicKey or TenantId counts as a miss and triggers a
            // database read.
            if (tenantCryptKey == null || string.IsNullOrEmpty(tenantCryptKey.PublicKey) || string.IsNullOrEmpty(tenantCryptKey.TenantId))
            {
                //Get tenant crypt key from Storage
                tenantCryptKey = DALImplementationFactory.Resolve<ITenantCryptKeyDAL>().GetTenantCryptKey(tenantId);

                // A null result is not cached, since AddToCache skips it, so the next call queries
                // storage again.
                AddToCache(tenantId, tenantCryptKey);
            }
          
            return tenantCryptKey;
        }

        static void AddToCache(string tenantId, TenantCryptKey cryptKey)
        {
            if (string.IsNullOrEmpty(tenantId) || cryptKey == null)
            {
                return;
            }

            // This stamps the requested id onto the passed-in object, so a shared row read with an
            // empty TenantId is cached as tenant-owned; for tenant "abc" the key becomes
            // "TENANTCRYPTKEYCACHEKEYABC".
            cryptKey.TenantId = tenantId;
          
            //Save to cache
            CelloCacheManager.AddToCache((TenantCryptKeyCacheKey + tenantId).ToUpperInvariant(), CelloXmlSerializer.Clone(cryptKey));
        }

        public static TenantCryptKey GetFromCache(string tenantId)
        {
            // An empty id returns null without reading the cache, which sends GetTenantKey to the
            // database.
            if (string.IsNullOrEmpty(tenantId))
            {
                return null;
            }

            //Get from cache
            return CelloXmlSerializer.Clone<TenantCryptKey>(CelloCacheManager.GetData((TenantCryptKeyCacheKey + tenantId).ToUpperInvariant()));
        }
    }
}
