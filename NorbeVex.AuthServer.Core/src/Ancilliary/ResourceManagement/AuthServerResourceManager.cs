/*
 * Static facade for resource lookups. The static constructor resolves an
 * IAuthServerResourceProvider from ServiceLocator once, and every method passes its arguments
 * unchanged to that provider. The registered implementation therefore decides caching, culture
 * handling and what Flush refreshes.
 */
namespace NorbeVex.AuthServer.Core.Ancilliary.ResourceManagement
{
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;

    using NorbeVex.Library;

    [DebuggerStepThrough]
    public static class AuthServerResourceManager
    {
        #region Constructors

        /// <summary>
        /// Runs once, before the class is first used; provider is assigned nowhere else, so the
        /// null check is always true here.
        /// </summary>
        static AuthServerResourceManager()
        {
            if(provider == null)
            {
                provider = ServiceLocator.Resolve<Ancilliary.ResourceManagement.IAuthServerResourceProvider>();
            }
        }

        #endregion

        #region Fields

        /// <summary>
        /// Shared by every caller for the life of the app domain; no member replaces it after the
        /// static constructor.
        /// </summary>
        private static IAuthServerResourceProvider provider;

        #endregion
        
        #region Methods

        public static string GetResourceString(string key)
        {
            return provider.GetResourceString(key);
        }

        public static string GetString(string name, CultureInfo culture)
        {
            return provider.GetString(name, culture);
        }

        public static UnmanagedMemoryStream GetStream(string name)
        {
            return provider.GetStream(name);
        }

        public static UnmanagedMemoryStream GetStream(string name, CultureInfo culture)
        {
            return provider.GetStream(name, culture);
        }

        /// <summary>
        /// This method would refresh resources from physical/custom/db sources.
        /// Default setting : BuiltInResourceProvider. (Resx file embedded in binary)
        /// </summary>
        public static void Flush()
        {
            provider.Flush();
        }

        #endregion
    }
}
