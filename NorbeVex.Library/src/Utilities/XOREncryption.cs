using System;
using System.Text;
using System.Web.Security;

namespace NorbeVex.Library.Utilities
{
    /// <summary>
    /// Simple XOR cryptography, protected (encrypted and signed) with the machine key
    /// </summary>
    public static class XOREncryption
    {
        /// <summary>
        /// XOR Crypto Key.
        /// </summary>
        private const char XORKey = '$';

        private const string Purpose = "NorbeVex.Library.Utilities.XOREncryption";

        /// <summary>
        /// Encrypt user string value with xor encryption.
        /// </summary>
        /// <param name="value">user string value.</param>
        /// <returns>Encrypted value for the user value.</returns>
        public static string Encrypt(string value)
        {
            StringBuilder str = new StringBuilder();
            for (int n = 0; n < value.Length; n++)
                str.Append((char)(value[n] ^ XORKey));
            return Convert.ToBase64String(MachineKey.Protect(Encoding.UTF8.GetBytes(str.ToString()), Purpose));
        }

        /// <summary>
        /// Decrypt xor encrypted value to actual string.
        /// </summary>
        /// <param name="value">user encrypted value.</param>
        /// <returns>Decrypted string from user encrypted value.</returns>
        public static string Decrypt(string value)
        {
            string decodedValue = Encoding.UTF8.GetString(MachineKey.Unprotect(Convert.FromBase64String(value), Purpose));
            StringBuilder str = new StringBuilder();
            for (int n = 0; n < decodedValue.Length; n++)
                str.Append((char)(decodedValue[n] ^ XORKey));
            return str.ToString();
        }
    }
}
