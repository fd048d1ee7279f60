/*
 * Passes text and an optional salt to AESCryptoService together with a fixed IV, and supplies
 * DefaultSalt when no salt is given. Null or empty input returns an empty string without calling
 * the service.
 */
using NorbeVex.Library.Encryption;

namespace NorbeVex.Library.Utilities
{
    public static class EncryptionUtility
    {
        private const string DefaultSalt = "REPLACE_WITH_DEFAULT_KEY";
        /// <summary>
        /// Encrypt and Decrypt share this one IV, so for a given salt both calls give
        /// AESCryptoService the same IV.
        /// </summary>
        private static readonly byte[] iv = new byte[] { 01, 02, 03, 04, 05, 06, 07, 08, 0x43, 0x17, 0x2D, 0x19, 0x98, 0xCB, 0xF4, 0x6F };

        public static string Encrypt(string source, string salt = null)
        {
            if (string.IsNullOrEmpty(source))
                return string.Empty;
            // A null or empty salt is treated like an omitted one, so Encrypt(x) and Encrypt(x,
            // "") use the same salt.
            if (string.IsNullOrEmpty(salt))
                salt = DefaultSalt;

            return AESCryptoService.EncryptValue(salt, iv, source);
        }

        public static string Decrypt(string source, string salt = null)
        {
            if (string.IsNullOrEmpty(source))
                return string.Empty;
            if (string.IsNullOrEmpty(salt))
                salt = DefaultSalt;

            return AESCryptoService.DecryptValue(salt, iv, source);
        }
    }
}
