/*
 * Reads the clients messages from the embedded ClientsResource resources, in the culture set on
 * Culture or the current UI culture.
 */
using System.Globalization;
using System.Resources;

namespace NorbeVex.AuthorizationServer.Localization
{
    /// <summary>
    /// The clients messages (ClientsResource.resx), in the current UI culture.
    /// </summary>
    public static class ClientsResource
    {
        /// <summary>
        /// The name must match the embedded resource; otherwise the first read throws
        /// MissingManifestResourceException.
        /// </summary>
        private static readonly ResourceManager Manager = new ResourceManager("NorbeVex.AuthorizationServer.Localization.ClientsResource", typeof(ClientsResource).Assembly);

        /// <summary>
        /// This property is static and shared across threads; when it is null, the thread's current
        /// UI culture is used.
        /// </summary>
        public static CultureInfo Culture { get; set; }

        /// <summary>
        /// A key that is absent from the resources reads as null.
        /// </summary>
        public static string msg_ClientAddSuccess => Manager.GetString("msg_ClientAddSuccess", Culture);
        public static string msg_ClientDeactivationSuccess => Manager.GetString("msg_ClientDeactivationSuccess", Culture);
        public static string msg_ClientIdNull => Manager.GetString("msg_ClientIdNull", Culture);
        public static string msg_ClientNull => Manager.GetString("msg_ClientNull", Culture);
        public static string msg_InvalidSearchCondition => Manager.GetString("msg_InvalidSearchCondition", Culture);
        public static string msg_SearchConditionNull => Manager.GetString("msg_SearchConditionNull", Culture);
        public static string msg_SubjectAddSuccessful => Manager.GetString("msg_SubjectAddSuccessful", Culture);
    }
}
