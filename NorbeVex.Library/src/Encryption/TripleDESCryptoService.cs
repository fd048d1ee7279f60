/*
 * Encrypts and decrypts strings with Triple DES using the provider's default mode and padding,
 * carrying plain text as UTF-8 bytes and cipher text as Base64. Each call builds its own provider
 * and stream, so the methods keep no state, and a value decrypts only with the same key string and
 * vector used to encrypt it.
 */
namespace NorbeVex.Library.Encryption
{
    using System.IO;
    using System.Security.Cryptography;
    using System.Text;

    /// <summary>
    ///  triple DES cryptography helper used to encrypt cello data
    /// </summary>
    public static class TripleDESCryptoService
    {
        /// <summary>
        /// Encrypt the value
        /// </summary>
        /// <param name="encryptionKey">encryption key</param>
        /// <param name="iv">InitialVector</param>
        /// <param name="strToEncrypt">string to encrypt</param>
        /// <returns>encrypted string</returns>
        public static string EncryptValue(string encryptionKey, byte[] iv, string strToEncrypt)
        {
            // Only the first 24 characters form the key, so a shorter string throws; they must
            // encode to 24 UTF-8 bytes (plain ASCII does) to give a valid Triple DES key length.
            byte[] key = Encoding.UTF8.GetBytes(encryptionKey.Substring(0, 24));

            byte[] buffer = Encoding.UTF8.GetBytes(strToEncrypt);

            using (MemoryStream destinationStream = new MemoryStream())
            {
                using (TripleDESCryptoServiceProvider provider = new TripleDESCryptoServiceProvider())
                {
                    using (var cStream = new CryptoStream(destinationStream, provider.CreateEncryptor(key, iv), CryptoStreamMode.Write))
                    {
                        cStream.Write(buffer, 0, buffer.Length);
                        // Writes the last padded block, so the stream must be read only after
                        // this; a 5-byte input pads to 8 bytes and gives 12 Base64 characters.
                        cStream.FlushFinalBlock();
                        return System.Convert.ToBase64String(destinationStream.ToArray());
                    }
                }
            }
        }

        /// <summary>
        /// Decrypt the value
        /// </summary>
        /// <param name="decryptionKey">Decryption key</param>
        /// <param name="iv">InitialVector</param>
        /// <param name="strToDecrypt">encrypted string</param>
        /// <returns>decrypted string</returns>
        public static string DecryptValue(string decryptionKey, byte[] iv, string strToDecrypt)
        {
            byte[] key = Encoding.UTF8.GetBytes(decryptionKey.Substring(0, 24));

            // Puts back '+' characters that arrive as spaces, as happens when Base64 text goes
            // through URL form decoding.
            byte[] buffer = System.Convert.FromBase64String(strToDecrypt.Replace(" ", "+"));
            using (MemoryStream stream = new MemoryStream())
            {
                using (TripleDESCryptoServiceProvider provider = new TripleDESCryptoServiceProvider())
                {
                    using (var cSream = new CryptoStream(stream, provider.CreateDecryptor(key, iv), CryptoStreamMode.Write))
                    {
                        cSream.Write(buffer, 0, buffer.Length);
                        // Checks and strips the padding, which can throw a CryptographicException
                        // when the key or vector does not match.
                        cSream.FlushFinalBlock();

                        return Encoding.UTF8.GetString(stream.ToArray());
                    }
                }
            }
        }
    }
}
