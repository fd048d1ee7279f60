namespace NorbeVex.Library.Encryption
{
    using System.IO;
    using System.Security.Cryptography;
    using System.Text;

    /// <summary>
    /// AES cryptography helper used to encrypt cello data; the key is the first 32, 24 or 16
    /// characters of the given key, the longest it has.
    /// </summary>
    public static class AESCryptoService
    {
        /// <summary>
        /// Encrypt the value
        /// </summary>
        /// <param name="encryptionKey">encryption key</param>
        /// <param name="iv">InitialVector (16 bytes)</param>
        /// <param name="strToEncrypt">string to encrypt</param>
        /// <returns>encrypted string</returns>
        public static string EncryptValue(string encryptionKey, byte[] iv, string strToEncrypt)
        {
            byte[] buffer = Encoding.UTF8.GetBytes(strToEncrypt);
            using (MemoryStream destinationStream = new MemoryStream())
            using (Aes provider = Aes.Create())
            using (var cStream = new CryptoStream(destinationStream, provider.CreateEncryptor(GetKey(encryptionKey), iv), CryptoStreamMode.Write))
            {
                cStream.Write(buffer, 0, buffer.Length);
                cStream.FlushFinalBlock();
                return System.Convert.ToBase64String(destinationStream.ToArray());
            }
        }

        /// <summary>
        /// Decrypt the value
        /// </summary>
        /// <param name="decryptionKey">Decryption key</param>
        /// <param name="iv">InitialVector (16 bytes)</param>
        /// <param name="strToDecrypt">encrypted string</param>
        /// <returns>decrypted string</returns>
        public static string DecryptValue(string decryptionKey, byte[] iv, string strToDecrypt)
        {
            byte[] buffer = System.Convert.FromBase64String(strToDecrypt.Replace(" ", "+"));
            using (MemoryStream stream = new MemoryStream())
            using (Aes provider = Aes.Create())
            using (var cStream = new CryptoStream(stream, provider.CreateDecryptor(GetKey(decryptionKey), iv), CryptoStreamMode.Write))
            {
                cStream.Write(buffer, 0, buffer.Length);
                cStream.FlushFinalBlock();
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        private static byte[] GetKey(string key)
        {
            int length = key.Length >= 32 ? 32 : key.Length >= 24 ? 24 : 16;
            return Encoding.UTF8.GetBytes(key.Substring(0, length));
        }
    }
}
