using System;
using System.Configuration;
using System.Linq;

namespace NorbeVex.Library.Encryption
{
    /// <summary>
    /// Certificate based encryption key Store
    /// </summary>
    public class CertificationBasedEncryptionStore : IEncryptionKeyStore
    {
        private readonly string _aesKey;

        //the secondary AES vector string;
        private readonly byte[] _iv;

        //the triple DES IV for the compatibility
        private readonly byte[] _tripleDESIV;

        //key for defaul key value
        private const string _defaultSalt_Key = "DefaultEncryptionSalt";

        //key for legacy encryption key value
        private const string _defaultEncryptionIV_Key = "DefaultEncryptionIVString";

        private const string _legacyEncryptionSupported_Key = "IsEncryptionCompatibilityEnabled";

        //key for legacy tripledes encryption key value
        private const string TripleDESEncryptionIVString = "TripleDESEncryptionIVString";

        /// <summary>
        /// Static, so each new instance resets this flag for every instance from configuration.
        /// </summary>
        private static bool IsLegacyEncryptionEnabled = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="CertificationBasedEncryptionStore"/> class.
        /// </summary>
        public CertificationBasedEncryptionStore()
        {
            _aesKey = ConfigurationManager.AppSettings[_defaultSalt_Key];
            string vectors = ConfigurationManager.AppSettings[_defaultEncryptionIV_Key];

            // The setting is a comma-separated list of byte values. Without a comma, _iv stays
            // null. byte.Parse throws on any entry that is not a number from 0 to 255.
            if (!string.IsNullOrEmpty(vectors) && vectors.Contains(','))
                _iv = vectors.Split(new char[] { ',' }).Select(x => byte.Parse(x)).ToArray();

            string tripleDESVectors = ConfigurationManager.AppSettings[TripleDESEncryptionIVString];

            if (!string.IsNullOrEmpty(tripleDESVectors) && tripleDESVectors.Contains(','))
                _tripleDESIV = tripleDESVectors.Split(new char[] { ',' }).Select(x => byte.Parse(x)).ToArray();
            // bool.Parse throws if the setting is missing or is not "true" or "false", so
            // construction fails without it.
            IsLegacyEncryptionEnabled = bool.Parse(ConfigurationManager.AppSettings[_legacyEncryptionSupported_Key]);

        }

        /// <summary>
        /// Get vector for triple DES encryption.
        /// </summary>
        public byte[] Get3DESSampleVector()
        {
            // A copy is returned so callers cannot change the stored vector. Outside legacy mode
            // there is no 3DES vector and the result is null.
            if (IsLegacyEncryptionEnabled)
                return _tripleDESIV.Clone() as byte[];

            return null;
        }

        /// <summary>
        /// Get the vector
        /// </summary>
        /// <returns></returns>
        public byte[] GetAESSampleVector()
        {
            // in legacy mode get the provided legacy key
            if (IsLegacyEncryptionEnabled)
                return _iv.Clone() as byte[];

            // Outside legacy mode the vector comes from the configured certificate and throws
            // SecurityException if the certificate is not found or unusable.
            return EncryptionHelper.GetIV().Clone() as byte[];
        }

        /// <summary>
        /// Get the key
        /// </summary>
        /// <returns>Crypt key, else throws exception</returns>
        public string GetCryptKey()
        {
            if (IsLegacyEncryptionEnabled)
                return _aesKey;

            // Outside legacy mode the key is derived from the certificate. See
            // EncryptionHelper.GetKey for when it throws.
            return EncryptionHelper.GetKey();
        }
    }
}
