/*
 * Encrypts and decrypts tenant passwords with TripleDES, following the same two-level scheme as
 * the AES service but with the 3DES sample vector. The tenant's stored key value is decrypted with
 * the shared crypt key, and that plaintext then encrypts or decrypts the password. Values
 * encrypted here can be read only through this service, with the same tenant key.
 */
using NorbeVex.Library;
using NorbeVex.Library.Encryption;

namespace NorbeVex.EncryptionProvider
{
    public class TripleDESPasswordEncryptionService : IPasswordEncrptionService
    {
        public string EncryptPassword(string tenantId, string passwordToEncrypt)
        {
            // An empty password fails before any key lookup is done.
            Guard.NullOrEmpty("passwordToEncrypt", passwordToEncrypt, false);

            //Get the Decrypted Vector 
            var sampleVector = EncryptionKeyStoreHelper.Get3DESSampleVector();
            var tenantKeyStoreService = ServiceLocator.Resolve<ITenantKeyStoreService>();
            // The key comes from the cache or the database and can be the shared NULL-tenant row
            // when the tenant has none of its own.
            var tenantCryptKey = tenantKeyStoreService.GetTenantKey(tenantId);

            //Decrypt the Tenant Private key
            string tenantPrivateKeyPlainText = TripleDESCryptoService.DecryptValue(EncryptionKeyStoreHelper.GetCryptKey(), sampleVector, tenantCryptKey.PublicKey);

            //Encryption for the given String Value
            return TripleDESCryptoService.EncryptValue(tenantPrivateKeyPlainText, sampleVector, passwordToEncrypt);
        }

        /// <summary>
        /// This is the inverse of EncryptPassword and depends on the same tenant key and 3DES
        /// vector.
        /// </summary>
        public string DecryptPassword(string tenantId, string passwordToDecrypt)
        {
            Guard.NullOrEmpty("passwordToDecrypt", passwordToDecrypt, false);

            //Get the Decrypted Vector 
            var sampleVector = EncryptionKeyStoreHelper.Get3DESSampleVector();
            var tenantKeyStoreService = ServiceLocator.Resolve<ITenantKeyStoreService>();
            var tenantCryptKey = tenantKeyStoreService.GetTenantKey(tenantId);

            //Decrypt the Tenant Private key
            string tenantPrivateKeyPlainText = TripleDESCryptoService.DecryptValue(EncryptionKeyStoreHelper.GetCryptKey(), sampleVector, tenantCryptKey.PublicKey);

            //Decryption for the given String Value
            return TripleDESCryptoService.DecryptValue(tenantPrivateKeyPlainText, sampleVector, passwordToDecrypt);
        }
    }
}
