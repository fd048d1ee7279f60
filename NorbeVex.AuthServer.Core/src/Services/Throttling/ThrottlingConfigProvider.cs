using NorbeVex.AuthServer.Core.Models;
using NorbeVex.AuthServer.Core.Contracts.Throttling;
using System.Collections.Generic;
using NorbeVex.Library;

namespace NorbeVex.AuthServer.Core.Services.Throttling
{
    /// <summary>
    /// Provides the throttling configuration from the registered configuration provider.
    /// </summary>
    public static class ThrottlingConfigProvider
    {
        private static IThrottlingConfigurationProvider _provider;

        /// <summary>
        /// A static constructor runs once per AppDomain, so the provider is resolved once and
        /// reused, and a failed resolve surfaces as TypeInitializationException on first use.
        /// </summary>
        static ThrottlingConfigProvider()
        {
            if (_provider == null)
            {
                _provider = ServiceLocator.Resolve<IThrottlingConfigurationProvider>();
            }
        }

        /// <summary>
        /// Get the configuration from application provider
        /// </summary>
        /// <returns>
        /// The list which contains the configurations applied on the service
        /// </returns>
        public static List<ThrottleConfiguration> GetConfiguration()
        {
            // Returns the provider's list as it is, so callers share one instance.
            return _provider.GetThrottlingConfiguration();
        }
    }
}
