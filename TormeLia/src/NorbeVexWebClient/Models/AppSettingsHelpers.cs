using System.Configuration;

namespace NorbeVexWebClient.Models
{
    /// <summary>
    /// Settings of the web client's calls to the authorization server.
    /// </summary>
    public static class AppSettingsHelpers
    {
        /// <summary>
        /// True when the DisableSSLCertificateCheck setting is "true": server certificates are
        /// then accepted unchecked.
        /// </summary>
        public static bool DisableSSLCheck
        {
            get
            {
                bool value;
                return bool.TryParse(ConfigurationManager.AppSettings["DisableSSLCertificateCheck"], out value) && value;
            }
        }
    }
}
