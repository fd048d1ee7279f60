using System.Threading;
using NorbeVex.Library.Provider;

namespace NorbeVex.Library
{
    /// <summary>
    /// Checks the current user's access to a page through the authorization rule that the
    /// "Url" category of the "EntityPermission" section gives the page's path; a page with no
    /// rule is open.
    /// </summary>
    public static class UISecurityManager
    {
        public const string UrlCategory = "Url";

        /// <summary>
        /// Tells whether the current user may open the url (its query string aside).
        /// </summary>
        public static bool CheckPermission(string url)
        {
            Guard.NullOrEmpty("url", url);
            int query = url.IndexOf('?');
            string path = query < 0 ? url : url.Substring(0, query);
            SerializableEntity entity = EntityPermissionConfigurationProvider.GetEntity(UrlCategory, path);
            if (entity == null || string.IsNullOrEmpty(entity.AuthorizationRule))
            {
                return true;
            }

            return AuthorizationManager.CheckRule(entity.AuthorizationRule, Thread.CurrentPrincipal);
        }
    }
}
