/*
 * Builds the global context provider named as the default in the GlobalContextProvider
 * configuration section. It loads the configured assembly and type by reflection and unwraps the
 * created instance.
 */
using System;
using System.Configuration;
using NorbeVex.Library.Configuration;



namespace NorbeVex.Library
{
    /// <summary>
    /// Factory class to get the global context provider dynamically.
    /// </summary>
    public static class GlobalContextProviderProviderFactory
    {
        private static GlobalContextProviderConfiguration globalContextProviderConfiguration;

        private static IGlobalContextProvider iGlobalContextProvider;

        public static IGlobalContextProvider GetGlobalContextProvider()
        {
            // If the section is missing, the cast yields null and the next line throws.
            globalContextProviderConfiguration = (GlobalContextProviderConfiguration)ConfigurationManager.GetSection("GlobalContextProvider");
            string assemblyName = globalContextProviderConfiguration.Provider.Get(globalContextProviderConfiguration.DefaultProvider).Assembly;
            string typeName = globalContextProviderConfiguration.Provider.Get(globalContextProviderConfiguration.DefaultProvider).Type;
            // Each call creates a new instance and overwrites the static field. GlobalContext
            // calls this only while its own cached provider is null.
            iGlobalContextProvider = (IGlobalContextProvider)Activator.CreateInstance(assemblyName, typeName).Unwrap();
            return iGlobalContextProvider;
        }
    }
}
