using System;
using System.Text;
using NorbeVex.Library.Encryption;

namespace NorbeVex.Tests.DataBackup
{
    /// <summary>
    /// The password encryption the backup requests' and data servers' DALs resolve (App.config):
    /// reversible, and only for the salt it was made with.
    /// </summary>
    public class PlainPasswordEncryption : IPasswordEncrptionService
    {
        public string EncryptPassword(string tenantId, string passwordToEncrypt)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(tenantId + "|" + passwordToEncrypt));
        }

        public string DecryptPassword(string tenantId, string passwordToDecrypt)
        {
            string text = Encoding.UTF8.GetString(Convert.FromBase64String(passwordToDecrypt));
            string salt = tenantId + "|";
            if (!text.StartsWith(salt, StringComparison.Ordinal))
            {
                throw new InvalidOperationException("Encrypted with another salt");
            }

            return text.Substring(salt.Length);
        }
    }
}
