/*
 * Creates the tracking adapter named by the DefaultProvider entry of the TrackingProvider
 * configuration section, by instantiating its type from assembly and type name through reflection.
 * Each successful call rereads the section, builds a new instance and overwrites the static
 * fields.
 */
using System;
using System.Configuration;
using System.Linq;
using NorbeVex.Library.Configuration;

namespace NorbeVex.Library.Tracking
{
    /// <summary>
    /// Tracking Adapter factory
    /// </summary>
    public static class TrackingAdapterFactory
    {
        private static string sectionName = "TrackingProvider";
        private static ITrackingAdapter trackingAdapter;
        private static ProviderConfiguration providerConfiguration;
        /// <summary>
        /// Get Tracking Adapter using Reflection
        /// </summary>
        /// <returns>Configured tracking adapter</returns>
        public static ITrackingAdapter GetTrackingAdapter()
        {
            // A missing section or provider entry yields null rather than an exception.
            providerConfiguration = (ProviderConfiguration)ConfigurationManager.GetSection(sectionName);
            if (providerConfiguration == null)
                return null;
            Configuration.Provider defaultProvider = providerConfiguration.Provider.Get("DefaultProvider");
            if (defaultProvider == null)
                return null;
            string assemblyName = defaultProvider.Assembly;
            string typeName = defaultProvider.Type;
            // The cast below throws InvalidCastException if the created type does not implement
            // ITrackingAdapter.
            object unwrapped = Activator.CreateInstance(assemblyName, typeName).Unwrap();
            if (unwrapped == null)
                throw new ArgumentException("TrackingAdapter should derive from ITrackingAdapter");
            trackingAdapter = (ITrackingAdapter)unwrapped;
            return trackingAdapter;
        }

    }
}
