/*
 * Derives key material from an X.509 certificate, found by a subject name read from app settings.
 * GetKey and GetIV each look the certificate up again on every call. Each throws SecurityException
 * when the certificate, or the value taken from it, is missing. The static constructor reads the
 * settings once, before any member is first used.
 */
using System.Configuration;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml;

namespace NorbeVex.Library.Encryption
{
    /// <summary>
    /// Internal encryption helper for generating the correct vector and encryption key
    /// </summary>
    public static class EncryptionHelper
    {
        private const string EncryptionCerfificateSubject_Key = "EncryptionCertificateSubject";
        private const string _defaultSalt_Key = "DefaultEncryptionSalt";
        private const string _defaultEncryptionIV_Key = "DefaultEncryptionIVString";
        private const string _legacyEncryptionSupported_Key = "IsEncryptionCompatibilityEnabled";

        private static readonly string _certificateSubjectName = null;
        private static readonly string DefaultSalt;
        public static readonly bool IsLegacyEncryptionEnabled = true;

        static EncryptionHelper()
        {
            _certificateSubjectName = ConfigurationManager.AppSettings[EncryptionCerfificateSubject_Key];
            DefaultSalt = ConfigurationManager.AppSettings[_defaultSalt_Key];
            // bool.Parse accepts only "true" or "false", in any case; a missing or other value
            // makes it throw, and because this runs in the static constructor, the first use of
            // the class then fails with a TypeInitializationException.
            IsLegacyEncryptionEnabled = bool.Parse(ConfigurationManager.AppSettings[_legacyEncryptionSupported_Key]);
        }


        /// <summary>
        /// Gets the encryption key.
        /// </summary>
        /// <returns></returns>
        public static string GetKey()
        {
            X509Certificate2 certificate = CertificateUtility.GetCertificateFromDefaultStore(_certificateSubjectName);
            if (certificate == null)
                throw new System.Security.SecurityException("Certificate not found for the encryption / decryption");

           
            var keys = certificate.PrivateKey;
            if (keys == null)
                throw new System.Security.SecurityException("Invalid Certificate used for encryption / decryption");

            // Passing false exports only the public parameters, so the XML holds Modulus and
            // Exponent but no private values.
            var rsaString = keys.ToXmlString(false);
            if (string.IsNullOrEmpty(rsaString))
                throw new System.Security.SecurityException("Invalid Certificate used for encryption / decryption");

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(rsaString);

            var modulus = doc.SelectSingleNode("RSAKeyValue/Modulus");
            if (modulus == null)
                throw new System.Security.SecurityException("Invalid Certificate used for encryption / decryption");



            // The key is the Base64 text of the RSA modulus, exactly as it appears in the XML
            // element.
            return modulus.InnerXml;
        }

        /// <summary>
        /// Gets the vector to use in the encryption, vector is taken from the thumbprint value.
        /// </summary>
        /// <returns></returns>
        public static byte[] GetIV()
        {
            X509Certificate2 certificate = CertificateUtility.GetCertificateFromDefaultStore(_certificateSubjectName);
            if (certificate == null)
                throw new System.Security.SecurityException("Certificate not found for the encryption / decryption");
            var thumprint = certificate.Thumbprint;
            if (string.IsNullOrEmpty(thumprint))
                throw new System.Security.SecurityException("Invalid Certificate used for encryption / decryption");

            // The thumbprint is a hex string, so UTF-8 gives one byte per character: a thumbprint
            // starting "3A7F" yields bytes 0x33, 0x41, 0x37, 0x46, and the first 16 characters
            // become the IV.
            var val = Encoding.UTF8.GetBytes(thumprint);
            if (val.Length < 16)
                throw new System.Security.SecurityException("Invalid Certificate used for encryption / decryption");

            return val.Take(16).ToArray();

        }
    }
}
