/*
 * Reads the metadata messages from the embedded MetadataResource resources, in the culture set on
 * Culture or the current UI culture.
 */
using System.Globalization;
using System.Resources;

namespace NorbeVex.AuthorizationServer.Localization
{
    /// <summary>
    /// The metadata messages (MetadataResource.resx), in the current UI culture.
    /// </summary>
    public static class MetadataResource
    {
        /// <summary>
        /// The name must match the embedded resource, or reads throw
        /// MissingManifestResourceException.
        /// </summary>
        private static readonly ResourceManager Manager = new ResourceManager("NorbeVex.AuthorizationServer.Localization.MetadataResource", typeof(MetadataResource).Assembly);

        /// <summary>
        /// This property is static; null means the current UI culture.
        /// </summary>
        public static CultureInfo Culture { get; set; }

        public static string ex_ClientIdNull => Manager.GetString("ex_ClientIdNull", Culture);
        public static string ex_CompanyCodeNull => Manager.GetString("ex_CompanyCodeNull", Culture);
        public static string ex_FederationMetadataUriNull => Manager.GetString("ex_FederationMetadataUriNull", Culture);
    }
}
