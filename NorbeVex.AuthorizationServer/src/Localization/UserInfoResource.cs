/*
 * Reads the user info messages from the embedded UserInfoResource resources, in the culture set on
 * Culture or the current UI culture.
 */
using System.Globalization;
using System.Resources;

namespace NorbeVex.AuthorizationServer.Localization
{
    /// <summary>
    /// The userinfo messages (UserInfoResource.resx), in the current UI culture.
    /// </summary>
    public static class UserInfoResource
    {
        /// <summary>
        /// The name must match the embedded resource, or reads throw
        /// MissingManifestResourceException.
        /// </summary>
        private static readonly ResourceManager Manager = new ResourceManager("NorbeVex.AuthorizationServer.Localization.UserInfoResource", typeof(UserInfoResource).Assembly);

        /// <summary>
        /// This property is static; null means the current UI culture.
        /// </summary>
        public static CultureInfo Culture { get; set; }

        public static string msg_clientnull => Manager.GetString("msg_clientnull", Culture);
        public static string msg_profilenull => Manager.GetString("msg_profilenull", Culture);
        public static string msg_useridclaimnull => Manager.GetString("msg_useridclaimnull", Culture);
    }
}
