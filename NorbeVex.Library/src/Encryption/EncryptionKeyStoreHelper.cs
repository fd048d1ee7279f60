namespace NorbeVex.Library.Encryption
{
    /// <summary>
    /// Exposes the keys and vectors of the configured encryption key store
    /// </summary>
    public static class EncryptionKeyStoreHelper
    {
        private static IEncryptionKeyStore store;

        static EncryptionKeyStoreHelper()
        {
            // The store is resolved once, on first use of this type. A failure here resurfaces as
            // TypeInitializationException on every later call.
            store = ServiceLocator.Resolve<IEncryptionKeyStore>();
        }

        /// <summary>
        /// Gets the crypt key
        /// </summary>
        /// <returns>crypt key</returns>
        public static string GetCryptKey()
        {
            return store.GetCryptKey();
        }
        /// <summary>
        /// Gets 3DES sample vector
        /// </summary>
        /// <returns>Tripple DES sample vector</returns>
        public static byte[] Get3DESSampleVector()
        {
            return store.Get3DESSampleVector();
        }

        /// <summary>
        /// Gets AES sample vector
        /// </summary>
        /// <returns>AES sample vector</returns>
        public static byte[] GetAESSampleVector()
        {
            return store.GetAESSampleVector();
        }
    }
}
