using NorbeVex.Library.Encryption;

namespace NorbeVex.Library.Utilities
{
    /// <summary>
    /// Utility class used to decrypt and encrypt the given value using TripleDES
    /// </summary>
    public static class TripleDESEncryption
    {
        // The vector and the default key are the configured encryption key store's, not constants in the code.
        private static byte[] iv { get { return EncryptionKeyStoreHelper.Get3DESSampleVector(); } }
        private static string DefaultSalt { get { return EncryptionKeyStoreHelper.GetCryptKey(); } }

        /// <summary>
        /// Encrypts the specified source. Uses default salt/key.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <returns></returns>
        public static string Encrypt(string source)
        {
            return Encrypt(source, DefaultSalt);
        }

        /// <summary>
        /// Encrypts the specified source.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="salt">The salt.</param>
        /// <returns></returns>
        public static string Encrypt(string source, string salt)
        {
            if (string.IsNullOrEmpty(source))
            {
                return string.Empty;
            }
            if (string.IsNullOrEmpty(salt))
            {
                salt = DefaultSalt;
            }
            return TripleDESCryptoService.EncryptValue(salt, iv, source);
        }


        /// <summary>
        /// Decrypts the specified source. Uses default salt/key.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <returns></returns>
        public static string Decrypt(string source)
        {
            return Decrypt(source, DefaultSalt);
        }

        /// <summary>
        /// Decrypts the specified source.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="salt">The salt.</param>
        /// <returns></returns>
        public static string Decrypt(string source, string salt)
        {

            if (string.IsNullOrEmpty(source))
            {
                return string.Empty;
            }
            if (string.IsNullOrEmpty(salt))
            {
                salt = DefaultSalt;
            }
            return TripleDESCryptoService.DecryptValue(salt, iv, source);
        }
    }
}
