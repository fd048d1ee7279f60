namespace NorbeVex.Services.Encryption
{
    #region Using Directives

    using System;
    using System.Data.Common;
    using System.Security.Cryptography;

    using NorbeVex.Library;
    using NorbeVex.Library.Encryption;
    using NorbeVex.Library.Helpers;

    using NorbeVex.Model.AccessControlManagement;
    using NorbeVex.Model.Encryption;
    using NorbeVex.ServiceContracts.AccessControlManagement;
    using NorbeVex.ServiceContracts.Encryption;

    #endregion

    /// <summary>
    /// Double Encryption Service
    /// </summary>
    /// <remarks>
    /// Uses AES encryption for each tenant with a unique key, the key itself being protected by asymmetric encryption as another layer
    /// </remarks>
    public class DoubleEncryptionService : ITenantEncryption
    {
        /// <summary>
        /// Encrypts the data.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="data">The data.</param>
        /// <returns></returns>
        public string EncryptData(string tenantId, string data)
        {
            // The AES key is looked up per call from the tenant's record. Two tenants never share
            // an encrypter instance.
            var key = GetEncryptionKey(tenantId);
            var encrypter = new RijndaelEnhanced(key);
            return encrypter.Encrypt(data);
        }

        /// <summary>
        /// Decrypts the data.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="encryptedData">The encrypted data.</param>
        /// <returns></returns>
        public string DecryptData(string tenantId, string encryptedData)
        {
            // Data must be decrypted with the same tenant id it was encrypted under, because both
            // paths derive the AES key from that tenant's stored key.
            var key = GetEncryptionKey(tenantId);
            var decrypter = new RijndaelEnhanced(key);
            return decrypter.Decrypt(encryptedData);
        }

        /// <summary>
        /// Gets the encryption key.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        static string GetEncryptionKey(string tenantId)
        {
            TenantKey tenantKey = TenantKeyStoreFactory.GetKeyStore().GetTenantKey(tenantId);
            // The stored tenant key is itself encrypted, so it is first decrypted with the
            // tenant's key-pair XML. Every call reads the key store again.
            return AsymmetricEncryptionService.DecryptString(tenantKey.EncryptionKey, tenantKey.PublicPrivateKeyXML);
        }
    }
}
