/*
 * Holds the profile registration service's fixed English error texts as read-only properties, each
 * returning its literal; nothing is localized.
 */
namespace NorbeVex.AuthServer.Extensions.Services
{
    /// <summary>
    /// Messages of the profile registration service.
    /// </summary>
    internal static class NorbeVex_AuthServer_Extensions_ServicesResource
    {
        internal static string e_ProfileNull
        {
            get { return "The user authentication profile is required."; }
        }

        internal static string e_NullResponse
        {
            get { return "The authorization server returned no registration result."; }
        }
    }
}
