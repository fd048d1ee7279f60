using NorbeVex.Library.Utilities;

namespace NorbeVex.Library
{
    /// <summary>
    /// Extensions the services, DALs and web pages call on values: XML text of an object, the
    /// default encryption of a string, and a copy of an object.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// Serializes the value with the data contract serializer; empty for null.
        /// </summary>
        public static string SerializeToXml(this object value)
        {
            return CelloXmlSerializer.SerializeUsingDataContract(value);
        }

        /// <summary>
        /// Reads the value that SerializeToXml wrote; the type's default for empty text.
        /// </summary>
        public static T DeserializeToObject<T>(this string xml)
        {
            return CelloXmlSerializer.DeserializeUsingDataContract<T>(xml);
        }

        /// <summary>
        /// Encrypts the text with the default key (and the salt, when one is given).
        /// </summary>
        public static string Encrypt(this string value, string salt = null)
        {
            return EncryptionUtility.Encrypt(value, salt);
        }

        /// <summary>
        /// Decrypts text that Encrypt wrote.
        /// </summary>
        public static string Decrypt(this string value)
        {
            return EncryptionUtility.Decrypt(value, null);
        }

        /// <summary>
        /// A deep copy of the value, through its serialized form.
        /// </summary>
        public static T Clone<T>(this object value) where T : class
        {
            return CelloXmlSerializer.Clone<T>(value);
        }
    }
}
