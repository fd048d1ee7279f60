/*
 * Creates the user identity provider named as the default in the IdentityProvider configuration
 * section, loading its assembly and type by reflection. FormIdentityProvider and
 * QuartzUserIdentity are implementations of that interface in this library.
 */
using System;
using System.Configuration;
using NorbeVex.Library.Configuration;
using NorbeVex.Library;


namespace NorbeVex.Library
{
    /// <summary>
    /// Factory class to get the Identity provider dynamically.
    /// </summary>
    public static class UserIdentityProviderFactory
    {
        private static IdentityProviderConfiguration identityProviderConfiguration;

        private static IUserIdentityProvider iUserIdentityProvider;

        public static IUserIdentityProvider GetUserIdentityProvider()
        {
            // The section is read again on each call, so every call returns a new provider and
            // replaces the one in the static field.
            identityProviderConfiguration = (IdentityProviderConfiguration)ConfigurationManager.GetSection("IdentityProvider");
            string assemblyName = identityProviderConfiguration.Provider.Get(identityProviderConfiguration.DefaultProvider).Assembly;
            string typeName = identityProviderConfiguration.Provider.Get(identityProviderConfiguration.DefaultProvider).Type;
            // The configured type must implement IUserIdentityProvider, or this cast throws
            // InvalidCastException.
            iUserIdentityProvider = (IUserIdentityProvider)Activator.CreateInstance(assemblyName, typeName).Unwrap();
            return iUserIdentityProvider;
        }
    }
}
