using System.Security.Cryptography.X509Certificates;

namespace NorbeVex.Library.Encryption
{
    /// <summary>
    /// Finds certificates in the certificate stores of the machine.
    /// </summary>
    public static class CertificateUtility
    {
        /// <summary>
        /// Gets the valid certificate of the subject name from the personal store of the local
        /// machine, else of the current user; null when neither has one.
        /// </summary>
        public static X509Certificate2 GetCertificateFromDefaultStore(string subjectName)
        {
            return Find(StoreLocation.LocalMachine, subjectName) ?? Find(StoreLocation.CurrentUser, subjectName);
        }

        private static X509Certificate2 Find(StoreLocation location, string subjectName)
        {
            X509Store store = new X509Store(StoreName.My, location);
            try
            {
                store.Open(OpenFlags.ReadOnly | OpenFlags.OpenExistingOnly);
                X509Certificate2Collection found = store.Certificates.Find(X509FindType.FindBySubjectName, subjectName, false);
                return found.Count > 0 ? found[0] : null;
            }
            catch (System.Security.Cryptography.CryptographicException)
            {
                return null;
            }
            finally
            {
                store.Close();
            }
        }
    }
}
