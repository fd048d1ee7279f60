using System.Configuration;

namespace NorbeVex.AuthServer.Extensions.Helpers
{
    /// <summary>
    /// The authorization server addresses this part calls, read from the application settings
    /// named in AppSettingConstants.
    /// </summary>
    public static class AppSettingHelpers
    {
        public static string AuthServerUri
        {
            get { return ConfigurationManager.AppSettings[AppSettingConstants.AuthServerURI]; }
        }

        public static string AddUserProfileEndpointUri
        {
            get { return ConfigurationManager.AppSettings[AppSettingConstants.AddUserProfileURI]; }
        }
    }
}
