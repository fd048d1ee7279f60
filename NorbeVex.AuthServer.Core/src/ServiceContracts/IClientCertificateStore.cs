using System.Threading.Tasks;

using System.Security.Cryptography.X509Certificates;

namespace NorbeVex.AuthServer.Core.ServiceContracts
{
    /// <summary>
    /// To manage client (IDP) certificate
    /// </summary>
    public interface IClientCertificateStore
    {
        /// <summary>
        /// Get client signing certificate (with public and private key) asynchronously
        /// </summary>
        /// <param name="clientId">Client ID</param>
        /// <returns></returns>
        Task<X509Certificate2> GetClientSigningKey(string clientId);
        /// <summary>
        /// Get client's public signing certificate - used by the Auth-Server to validate the JWT signature
        /// asynchronously!
        /// </summary>
        /// <param name="clientId">Client ID</param>
        /// <returns></returns>
        Task<byte[]> GetClientPublicSigningKey(string clientId);        
        /// <summary>
        /// Get auth server's certificate with the private key
        /// </summary>
        /// <returns></returns>
        Task<X509Certificate2> GetAuthServerCertificate();
        /// <summary>
        /// Get auth server's public signing certificate
        /// </summary>
        /// <returns></returns>
        Task<X509Certificate2> GetPublicSigningCertificate();        
    }
}
