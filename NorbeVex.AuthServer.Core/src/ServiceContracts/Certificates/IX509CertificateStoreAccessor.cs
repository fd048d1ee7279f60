/*
 * Declares a parameterless way to obtain one X509Certificate2.
 */
using System.Security.Cryptography.X509Certificates;

namespace NorbeVex.AuthServer.Core.ServiceContracts.Certificates
{
    public interface IX509CertificateStoreAccessor
    {
        X509Certificate2 GetCertificate();
    }
}
