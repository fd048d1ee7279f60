namespace NorbeVex.Library.Encryption
{
    /// <summary>
    /// Encryption Service
    /// </summary>
    public class EncryptionKeyStore : IEncryptionKeyStore
    {
        /// <summary>
        /// Crypt key
        /// </summary>
        private const string _cryptoKey = "REPLACE_WITH_24CHAR_KEY!";

        /// <summary>
        /// sample vectors
        /// </summary>
        private readonly byte[] _aesiv = new byte[] { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x43, 0x17, 0x2D, 0x19, 0x98, 0xCB, 0xF4, 0x6F };

        /// <summary>
        /// Tripple DES SamleVector
        /// </summary>
        private readonly byte[] _tripledesiv = new byte[] { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08 };

        /// <summary>
        /// Gets the crypt key
        /// </summary>
        /// <returns>crypt key</returns>
        public string GetCryptKey()
        {
            // TripleDESCryptoService uses the first 24 characters of this value as the key, so it
            // must be at least 24 characters long.
            return _cryptoKey;
        }

        /// <summary>
        /// Gets 3DES sample vector
        /// </summary>
        /// <returns>Tripple DES sample vector</returns>
        public byte[] Get3DESSampleVector()
        {
            // 3DES takes an 8-byte IV, one block. A copy is returned so callers cannot change the
            // stored bytes.
            return _tripledesiv.Clone() as byte[];
        }

        /// <summary>
        /// Gets AES sample vector
        /// </summary>
        /// <returns>AES sample vector</returns>
        public byte[] GetAESSampleVector()
        {
            // AES takes a 16-byte IV that matches its block size. It is copied for the same
            // reason.
            return _aesiv.Clone() as byte[];
        }
    }
}
