namespace NorbeVex.AuthServer.Core.Services
{
    /// <summary>
    /// Certificate constants for key identifiers
    /// </summary>
    internal static class CertificateConstants
    {
        /// <summary>
        /// Key that selects the full certificate data.
        /// </summary>
        internal const string FullCertificateData = "FullCertificate";
        /// <summary>
        /// Key that selects only the public key.
        /// </summary>
        internal const string PublicKey = "PublicKey";
    }
}
