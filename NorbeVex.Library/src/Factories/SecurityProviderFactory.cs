using NorbeVex.AccessControl.ServiceContracts;
using NorbeVex.Library.Configuration;
using NorbeVex.Library.Provider;
using System.Security.Principal;

namespace NorbeVex.Library.Factories
{
    /// <summary>
    /// Security Provide Factory
    /// </summary>
    public static class SecurityProviderFactory
    {
        /// <summary>
        /// Method to get IEntitySecurityProvider instance.
        /// </summary>
        /// <returns>
        /// Configured IEntitySecurityProvider
        /// </returns>
        public static IEntitySecurityProvider GetEntitySecurityProvider()
        {
            // A new ConfigEntitySecurityProvider is returned on every call; nothing is cached, so
            // callers never share an instance.
            return new Provider.ConfigEntitySecurityProvider();
        }
    }
}
