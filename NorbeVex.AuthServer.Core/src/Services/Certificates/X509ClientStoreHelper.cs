namespace NorbeVex.AuthServer.Core.Services.Certificates
{
    using NorbeVex.AuthServer.Core.ServiceContracts.Certificates;
    using System;
    using System.Collections.Concurrent;
    using System.Security;
    using System.Security.Cryptography.X509Certificates;
    using System.Web.Configuration;

    /// <summary>
    /// This class contains that Certificate retreival logic for the X509ClientCert password attribute
    /// </summary>
    public class X509ClientStoreHelper : IX509CertificateStoreAccessor
    {
        /// <summary>
        /// Constant to store the certificate store location
        /// </summary>
        static string X509StoreLocation = System.Configuration.ConfigurationManager.AppSettings["StoreLocation"] ?? "LocalMachine";

        /// <summary>
        /// Constant to store the find value for the client certificate search (ClientCertificateValue;
        /// the server certificate's value where no client certificate is configured)
        /// </summary>
        static string CertificateFindValue = System.Configuration.ConfigurationManager.AppSettings["ClientCertificateValue"] ?? System.Configuration.ConfigurationManager.AppSettings["ServerCertificateValue"] ?? "8CBE424591F9B12ED22E23B1CA5956F082EBBB4D";
        static string CertificateFindType = System.Configuration.ConfigurationManager.AppSettings["CertificateFindType"] ?? X509FindType.FindByThumbprint.ToString("F");
        /// <summary>
        /// The cache is static and shared across instances, so the certificate is read from the
        /// store once per process under the "Client" key.
        /// </summary>
        static ConcurrentDictionary<string, X509Certificate2> _certStore = new ConcurrentDictionary<string, X509Certificate2>();

        /// <summary>
        /// Method to fetch the certificate from the store 
        /// </summary>
        /// <returns>The certificate if found with the matching find value in the current store location</returns>
        public X509Certificate2 GetCertificate()
        {
            // ContainsKey followed by the indexer is not atomic, but entries are never removed, so
            // the second read cannot miss.
            if (_certStore.ContainsKey("Client"))
            {
                return _certStore["Client"];
            }

            // Parse the store location with the value as specified in the config
            StoreLocation location = (StoreLocation)Enum.Parse(typeof(StoreLocation), X509StoreLocation);
            // Enum.Parse throws on a config value that is not a member name, such as a misspelled
            // store location or find type.
            X509FindType findType = (X509FindType)Enum.Parse(typeof(X509FindType), CertificateFindType);
            X509Store store = new X509Store(location);

            // Open the store in readonly mode
            store.Open(OpenFlags.ReadOnly);
            // Only certificates that are currently valid match, so an expired or untrusted
            // certificate counts as not found.
            var certCollection = store.Certificates.Find(findType, CertificateFindValue, true);

            if (certCollection == null || certCollection.Count < 1)
            {
                throw new SecurityException("Client Certificate not found");
            }
            // More than one match is an error rather than a pick, so the choice of certificate is
            // never arbitrary.
            if (certCollection.Count > 1)
            {
                throw new SecurityException("Multiple Matches found for the given certificate find criterion");
            }

            // Two concurrent first calls may both search the store; TryAdd keeps the first result,
            // while the second caller returns its own copy.
            _certStore.TryAdd("Client", certCollection[0]);
            return certCollection[0];
        }
    }
}
