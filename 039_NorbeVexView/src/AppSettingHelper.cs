namespace NorbeVex.View
{
    using System.Configuration;

    /// <summary>
    /// Settings of the web application that its pages and OWIN start read.
    /// </summary>
    public static class AppSettingHelper
    {
        private const string AuthServerURI = "AuthServerURI";

        /// <summary>
        /// The authorization server's base address (the AuthServerURI setting, the one the
        /// authorization server's extensions read), ending with "/" so endpoint paths can follow it.
        /// </summary>
        public static string GetAuthServerUri()
        {
            return ConfigurationManager.AppSettings[AuthServerURI];
        }
    }
}
