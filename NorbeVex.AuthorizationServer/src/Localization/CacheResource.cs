/*
 * Reads the cache messages from the embedded CacheResource resources, in the culture set on
 * Culture or the current UI culture.
 */
using System.Globalization;
using System.Resources;

namespace NorbeVex.AuthorizationServer.Localization
{
    /// <summary>
    /// The cache messages (CacheResource.resx), in the current UI culture.
    /// </summary>
    public static class CacheResource
    {
        /// <summary>
        /// The name must match the embedded resource; otherwise the first read throws
        /// MissingManifestResourceException.
        /// </summary>
        private static readonly ResourceManager Manager = new ResourceManager("NorbeVex.AuthorizationServer.Localization.CacheResource", typeof(CacheResource).Assembly);

        /// <summary>
        /// This property is static, so a value set here affects reads on every thread.
        /// </summary>
        public static CultureInfo Culture { get; set; }

        /// <summary>
        /// A key that is absent reads as null.
        /// </summary>
        public static string ex_CacheClearFail => Manager.GetString("ex_CacheClearFail", Culture);
        public static string msg_AppCacheClearSuccess => Manager.GetString("msg_AppCacheClearSuccess", Culture);
        public static string msg_CacheClearSuccess => Manager.GetString("msg_CacheClearSuccess", Culture);
        public static string msg_ObjCacheClearSuccess => Manager.GetString("msg_ObjCacheClearSuccess", Culture);
        public static string msg_RsrcCacheClearSuccess => Manager.GetString("msg_RsrcCacheClearSuccess", Culture);
        public static string msg_UserCacheClearSuccess => Manager.GetString("msg_UserCacheClearSuccess", Culture);
    }
}
