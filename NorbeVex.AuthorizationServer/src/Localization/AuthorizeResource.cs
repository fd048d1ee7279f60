/*
 * Reads the authorize messages from the embedded AuthorizeResource resources, in the culture set
 * on Culture or the current UI culture.
 */
using System.Globalization;
using System.Resources;

namespace NorbeVex.AuthorizationServer.Localization
{
    /// <summary>
    /// The authorize messages (AuthorizeResource.resx), in the current UI culture.
    /// </summary>
    public static class AuthorizeResource
    {
        /// <summary>
        /// The name must match the embedded resource; any other name throws
        /// MissingManifestResourceException on the first read.
        /// </summary>
        private static readonly ResourceManager Manager = new ResourceManager("NorbeVex.AuthorizationServer.Localization.AuthorizeResource", typeof(AuthorizeResource).Assembly);

        /// <summary>
        /// This property is static and shared by every thread; when it is null, the current UI
        /// culture is used.
        /// </summary>
        public static CultureInfo Culture { get; set; }

        /// <summary>
        /// A key missing from the resources reads as null.
        /// </summary>
        public static string e_SecurityTokenValidationFailed => Manager.GetString("e_SecurityTokenValidationFailed", Culture);
        public static string msg_CompanyCodeInferenceFailed => Manager.GetString("msg_CompanyCodeInferenceFailed", Culture);
        public static string msg_ConsentNotReceived => Manager.GetString("msg_ConsentNotReceived", Culture);
        public static string msg_ParametersNull => Manager.GetString("msg_ParametersNull", Culture);
        public static string msg_TenantIdInferenceFailed => Manager.GetString("msg_TenantIdInferenceFailed", Culture);
        public static string msg_UserNotAuthenticated => Manager.GetString("msg_UserNotAuthenticated", Culture);
    }
}
