using System;
using System.Configuration;

using NorbeVex.Library.Encryption;

namespace NorbeVex.ServiceContracts.Encryption
{
    /// <summary>
    /// Builds the tenant key store named in appSettings.
    /// </summary>
    public static class TenantKeyStoreFactory
    {
        public static ITenantKeyStore GetKeyStore()
        {
            // Expects a value of the form "TypeName, AssemblyName"; the second comma part is used
            // as the assembly name.
            string configValue = ConfigurationManager.AppSettings["TenantKeyStore"];
            if (string.IsNullOrEmpty(configValue))
            {
                // A missing or empty setting stops key store creation at this point.
                throw new ConfigurationErrorsException("Key Store Not Configured");
            }
            string[] configParts = configValue.Split(',');
            // Requires at least one comma, otherwise an IndexOutOfRangeException is thrown.
            string assemblyName = configParts[1].Trim();
            // Creates the type named before the comma from the named assembly and unwraps the
            // object handle into the instance.
            ITenantKeyStore keyStore = (ITenantKeyStore)Activator.CreateInstance(assemblyName, configParts[0].Trim()).Unwrap();
            return keyStore;
        }
    }
}
