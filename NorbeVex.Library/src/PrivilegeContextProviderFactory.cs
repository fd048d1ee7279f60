/*
 * Each call reads the "PriviligeProvider" configuration section, takes the assembly and type names
 * of its default provider entry, and creates a new instance from them, also keeping it in a static
 * field.
 */
using NorbeVex.Library.Configsections;
using System;
using System.Configuration;

namespace NorbeVex.Library
{
    public static class PrivilegeContextProviderFactory
    {
        static PriviligeProviderConfiguration priviligeProviderConfiguration;
        static IPrivilegeContextProvider iPrivilegeContextProvider;

        public static IPrivilegeContextProvider GetPrivilegeContextProvider()
        {
            priviligeProviderConfiguration = (PriviligeProviderConfiguration)ConfigurationManager.GetSection("PriviligeProvider");
            string provider = priviligeProviderConfiguration.Provider.Get(priviligeProviderConfiguration.DefaultProvider).Assembly;
            string type = priviligeProviderConfiguration.Provider.Get(priviligeProviderConfiguration.DefaultProvider).Type;
            
            // CreateInstance with assembly and type names returns an ObjectHandle, so Unwrap is
            // needed to get the object itself.
            iPrivilegeContextProvider = (IPrivilegeContextProvider)Activator.CreateInstance(provider, type).Unwrap();
            return iPrivilegeContextProvider;
        }
    }
}
