using NorbeVex.AuthServer.Core.Ancilliary;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using NorbeVex.Library;
using System.Security;
using NorbeVex.AuthServer.Core.ServiceContracts;
using NorbeVex.AuthServer.Core.Ancilliary.ResourceManagement;
using System.Web.Hosting;
using NorbeVex.AuthServer.Core.Services.CacheServices;
using NorbeVex.Library.Encryption;
using NorbeVex.ServiceContracts.AccessControlManagement;
using NorbeVex.Services;

namespace NorbeVex.AuthServer.Core.Services
{
    /// <summary>
    /// 
    /// Service to store/retrieve certificate
    /// 
    /// </summary>
    public class InMemoryClientCertificateStore : IClientCertificateStore
    {
        #region < Member Variables >

        /// <summary>
        /// Maps a client id to its exported certificate, keyed "FullCertificate" for the PFX bytes
        /// and "PublicKey" for the raw public key.
        /// </summary>
        private static ConcurrentDictionary<string, Dictionary<string, byte[]>> certStore = new ConcurrentDictionary<string, Dictionary<string, byte[]>>();

        // One time copy of the certificate
        private static Dictionary<string, X509Certificate2> _certificates = new Dictionary<string, X509Certificate2>();

        // Cached public signing certificate
        private static X509Certificate2 _publicSigningCertificate;
        #endregion

        #region < Constructor >
        /// <summary>
        /// Initializes a new instance of the <see cref="InMemoryClientCertificateStore"/> class.
        /// </summary>
        public InMemoryClientCertificateStore()
        {
            // Initialize only once
            if(certStore != null && certStore.Count > 0)
            {
                // A populated store means an earlier instance already loaded it, and every later
                // instance reuses the static maps.
                return;
            }

            // X509Store with only a location opens that location's My store, so only the current
            // user's personal certificates are scanned.
            X509Store store = new X509Store(StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadOnly);

            string privateKeyCertName = AppSettingHelpers.GetValue<string>("PrivateCertificateName");

            foreach (X509Certificate2 cert in store.Certificates)
            {
                // Friendly names are matched case-insensitively, the configured private
                // certificate name and one fixed name each map to a fixed client id, and every
                // other certificate is skipped.
                string clientId =
                    cert.FriendlyName.Equals(privateKeyCertName, StringComparison.OrdinalIgnoreCase) ? "company"
                    :
                    cert.FriendlyName.Equals("testcert", StringComparison.OrdinalIgnoreCase) ? "google"
                    :
                    null;

                // if certificate has no clientId then ignore certificate
                if (string.IsNullOrEmpty(clientId)) continue;

                // Both forms are kept so callers can get either one without reopening the
                // certificate store.
                byte[] fullCert = cert.Export(X509ContentType.Pfx);
                byte[] publicKey = cert.GetPublicKey();

                certStore.AddOrUpdate(clientId,
                    new Dictionary<string, byte[]>() { { "FullCertificate", fullCert }, { "PublicKey", publicKey } },
                    (key, coll) =>
                    {
                        return new Dictionary<string, byte[]>();
                    });

                // _certificates is a plain Dictionary rather than a concurrent one, so writes to
                // it are locked.
                lock (_certificates) { _certificates[clientId] = cert; }
            }
        }
        #endregion

        /// <summary>
        /// Generate the Private key based on the Client ID [primarily for assertions from clients]
        /// </summary>
        /// <param name="clientId">A unique Client ID</param>
        /// <returns></returns>
        public async Task<X509Certificate2> GetClientSigningKey(string clientId)
        {
            // An unknown client id or a missing entry returns null instead of throwing.
            if (!certStore.ContainsKey(clientId) || !certStore[clientId].ContainsKey("FullCertificate")) return null;
            // A new X509Certificate2 is built from the stored bytes on every call, so callers
            // never share an instance.
            return new X509Certificate2(certStore[clientId]["FullCertificate"]);
        }

        /// <summary>
        /// Fetch the Public Key for the Client - to verify Client Assertion - Refer OpenID Connect for further details
        /// </summary>
        /// <param name="clientId">A unique Client ID</param>
        /// <returns></returns>
        public async Task<byte[]> GetClientPublicSigningKey(string clientId)
        {
            if (!certStore.ContainsKey(clientId) || !certStore[clientId].ContainsKey("PublicKey")) return null;
            return certStore[clientId]["PublicKey"];
        }

        /// <summary>
        /// Gets the authentication server certificate.
        /// </summary>
        /// <returns>
        /// The AuthServer - Authorization Certificate
        /// </returns>
        public async Task<X509Certificate2> GetAuthServerCertificate()
        {
            X509Certificate2 result = null;

            // Look into the cache first
            if (CertificateCacheService.Store != null)
            {
                // After the first successful load, the cached certificate is returned without
                // reading the setting or the file.
                result = CertificateCacheService.Store;
            }

            // Not in Cache, fetch it from the datastore
            if (result == null)
            {
                // Get the certificate name from appsetting
                string certificateFriendlyName = AppSettingHelpers.GetValue<string>("PrivateCertificateName");

                // Expects "<PrivateCertificateName>.pfx" in the application's Certificates folder,
                // for example the setting "authsrv" gives Certificates\authsrv.pfx.
                string Path = System.IO.Path.Combine(
                                System.Web.Hosting.HostingEnvironment.ApplicationPhysicalPath,
                                "Certificates",
                                certificateFriendlyName + ".pfx");

                // its secret should be encrypted
                string password = CelloSettingsManager.GetProductSetting("AuthServerCertificateKey");

                // A missing secret throws instead of returning null.
                if (string.IsNullOrEmpty(password))
                    throw new SecurityException(AuthServerResourceManager.GetResourceString
                        (ResourceConstants.Exception_AuthServerCertificateSecretNull));

                // Decrypt the secret
                string secret = null;
                try
                {
                    // Service locator usage
                    secret = ServiceLocator.Resolve<IPasswordEncrptionService>().DecryptPassword
                        (ProductAdminConstants.ProductAdminTenantId, password);
                }
                catch (Exception e)
                {
                    // Logging runs on the thread pool so it does not delay the SecurityException.
                    Task.Run(() => ExceptionService.HandleException(e, "AuthServerLogger"));

                    throw new SecurityException(AuthServerResourceManager.GetResourceString
                        (ResourceConstants.Exception_CertificateSecretDecryption));
                }

                try
                {
                    using (FileStream stream = new FileStream(Path, FileMode.Open, FileAccess.Read))
                    {
                        // The certificate is cached only after the PFX opens with the decrypted
                        // secret, so a failed load is tried again on the next call.
                        result = new X509Certificate2(ReadStream(stream), secret);

                        // Set in a global cache - for future use
                        CertificateCacheService.Store = result;
                    }
                }
                catch (Exception e)
                {
                    // Failures to read the file or open the PFX are logged and return null, unlike
                    // failures with the secret above, which throw.
                    Task.Run(() => ExceptionService.HandleException(e, "AuthServerLogger"));
                    result = null;
                }
            }

            return result;
        }

        /// <summary>
        /// Reads the stream.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <returns></returns>
        private static byte[] ReadStream(Stream input)
        {
            // Copies in 16 KB (16,384-byte) chunks until Read returns 0, so the whole file ends up
            // in memory.
            byte[] buffer = new byte[16 * 1024];
            using (MemoryStream ms = new MemoryStream())
            {
                int read;
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    ms.Write(buffer, 0, read);
                }
                return ms.ToArray();
            }
        }

        #region < Public/External Usage >

        /// <summary>
        /// Gets the public signing certificate.
        /// for purpose of verification of client for non-repudiation of
        /// client assertion.
        /// Refer for details: http://openid.net/specs/openid-connect-messages-1_0.html#non_repudiation
        /// </summary>
        /// <returns></returns>
        public async Task<X509Certificate2> GetPublicSigningCertificate()
        {
            X509Certificate2 result = null;
            // Look into the cache first
            if (_publicSigningCertificate != null)
            {
                result = _publicSigningCertificate;
            }

            // Not in Cache, fetch it from the datastore
            if (result == null)
            {
                // Get the certificate name from appsetting
                string certificateFriendlyName = AppSettingHelpers.GetValue<string>("PublicCertificateName");

                string Path = System.IO.Path.Combine(
                                System.Web.Hosting.HostingEnvironment.ApplicationPhysicalPath,
                                "Certificates",
                                certificateFriendlyName + ".cer");

                try
                {
                    // The helper fills the static cache itself, and on failure the cache stays
                    // empty so the next call tries again.
                    result = GetCertificateFromFile(result, Path);
                    return result;
                }
                catch (Exception e)
                {
                    Task.Run(() => ExceptionService.HandleException(e, "AuthServerLogger"));
                    // A missing or unreadable .cer file returns null rather than throwing.
                    return null;
                }
            }
            return result;
        }

        private static X509Certificate2 GetCertificateFromFile(X509Certificate2 result, string path)
        {
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                var value = new X509Certificate2(ReadStream(stream));
                _publicSigningCertificate = value;
                return value;
            }
        }

        #endregion
    }
}
