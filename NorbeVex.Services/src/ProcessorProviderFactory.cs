/*
 * Builds processor providers by name from the "processors" configuration section. Each call
 * rereads the section, finds the named entry in the pre- or post-processor collection, and creates
 * an instance of the configured type from the configured assembly. Every call creates a new
 * instance, and the static fields keep only the section and provider from the latest call.
 */
using System;
using System.Configuration;

namespace NorbeVex.Services
{
    /// <summary>
    /// Factory to get the instances of the configured processor providers
    /// </summary>
    public static class ProcessorProviderFactory
    {
        private static IPreProcessorProvider preProcessorProvider;
        private static IPostProcessorProvider postProcessorProvider;
        private static ProcessorConfiguration processorConfiguration;
        /// <summary>
        /// Gets an instance of the pre processor provider
        /// </summary>
        /// <param name="processorName">processorName</param>
        /// <returns>Instance of an IPreProcessorProvider object</returns>
        public static IPreProcessorProvider GetPreProcessorProvider(string processorName)
        {
            if (string.IsNullOrEmpty(processorName))
                throw new ArgumentException("processor name is null or empty");
            // A missing section makes the method return null instead of throwing.
            processorConfiguration = (ProcessorConfiguration)ConfigurationManager.GetSection(ProcessorConfiguration.SectionName);
            if (processorConfiguration != null)
            {
                var providerData = processorConfiguration.PreProcessorProvider.Get(processorName);
                // An unknown name also returns null, so callers must handle null both for a
                // missing section and for a missing entry.
                if (providerData == null)
                    return null;
                var assemblyPath = providerData.Asembly;
                var className = providerData.Type;
                // Loads the assembly by name and runs the type's parameterless constructor. Unwrap
                // returns the created object from its handle.
                var obj = Activator.CreateInstance(assemblyPath, className).Unwrap();
                if (obj == null)
                    throw new ArgumentException("PreProcessor provider should derive from IPreProcess");
                // The cast throws InvalidCastException if the configured type does not implement
                // IPreProcessorProvider.
                preProcessorProvider = (IPreProcessorProvider)obj;
                return preProcessorProvider;
            }

            return null;
        }

        /// <summary>
        /// Gets an instance of the post processor provider
        /// </summary>
        /// <param name="processorName">processorName</param>
        /// <returns>Instance of an IPostProcessorProvider object</returns>
        public static IPostProcessorProvider GetPostProcessorProvider(string processorName)
        {
            if (string.IsNullOrEmpty(processorName))
                throw new ArgumentException("processor name is null or empty");
            processorConfiguration = (ProcessorConfiguration)ConfigurationManager.GetSection(ProcessorConfiguration.SectionName);
            if (processorConfiguration != null)
            {
                var providerData = processorConfiguration.PostProcessorProvider.Get(processorName);
                if (providerData == null)
                    return null;
                var assemblyPath = providerData.Asembly;
                var className = providerData.Type;
                var obj = Activator.CreateInstance(assemblyPath, className).Unwrap();
                if (obj == null)
                    throw new ArgumentException("PostProcessor provider should derive from IPostProcessor");
                // The shared static field is overwritten on every call. The value returned is the
                // instance created by this call.
                postProcessorProvider = (IPostProcessorProvider)obj;
                return postProcessorProvider;
            }

            return null;
        }
    }
}
