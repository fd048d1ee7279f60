/*
 * Each public method looks up the configured default provider afresh and, when there is one,
 * delegates to it. Otherwise it reads the file's connectionStrings by name.
 */
using System;
using System.Configuration;
using NorbeVex.Library.Configuration;
using NorbeVex.Library.Provider;

namespace NorbeVex.Library.DataAccessLayer
{
    /// <summary>
    /// Resolves connection strings: through the default provider of the "dalConnectionStringManager"
    /// section when the configuration has one, else from the connectionStrings of the config file.
    /// </summary>
    public static class DbMetaData
    {
        public static ConnectionStringSettings GetNorbeVexConnectionString()
        {
            IDALConnectionStringProvider provider = GetProvider();
            // An absent name gives null here, which CelloDbFactory turns into a
            // ConfigurationErrorsException.
            return provider != null ? provider.GetNorbeVexConnectionString() : ConfigurationManager.ConnectionStrings[DAL.Constants.NorbeVexConnectionString];
        }

        public static ConnectionStringSettings GetApplicationConnectionString()
        {
            IDALConnectionStringProvider provider = GetProvider();
            return provider != null ? provider.GetApplicationConnectionString() : ConfigurationManager.ConnectionStrings[DAL.Constants.ApplicationConnectionString];
        }

        public static ConnectionStringSettings GetConnectionString(string connectionStringName)
        {
            Guard.NullOrEmpty("connectionStringName", connectionStringName);
            IDALConnectionStringProvider provider = GetProvider();
            return provider != null ? provider.GetConnectionString(connectionStringName) : ConfigurationManager.ConnectionStrings[connectionStringName];
        }

        public static ConnectionStringSettings GetConnectionString(string connectionStringName, string tenantId)
        {
            Guard.NullOrEmpty("connectionStringName", connectionStringName);
            IDALConnectionStringProvider provider = GetProvider();
            // Without a provider the tenant id is ignored, and the plain named entry is returned.
            return provider != null ? provider.GetConnectionString(connectionStringName, tenantId) : ConfigurationManager.ConnectionStrings[connectionStringName];
        }

        /// <summary>
        /// Creates the configured default connection string provider, or returns null when the
        /// configuration names none.
        /// </summary>
        private static IDALConnectionStringProvider GetProvider()
        {
            var section = ConfigurationManager.GetSection(DALConnectionStringProviderConfiguration.SectionName) as DALConnectionStringProviderConfiguration;
            // A missing section or an empty DefaultProvider returns null, which sends callers to
            // the connectionStrings fallback.
            if (section == null || string.IsNullOrEmpty(section.DefaultProvider))
            {
                return null;
            }

            // A DefaultProvider that names no entry in the provider collection throws rather than
            // falling back.
            DALConnectionStringProviderData data = section.DALConnectionStringProvider.Get(section.DefaultProvider);
            if (data == null)
            {
                throw new ConfigurationErrorsException("The connection string provider " + section.DefaultProvider + " is not configured.");
            }

            // A new instance is built from the entry's assembly and type names on every call; a
            // type that does not implement IDALConnectionStringProvider makes the cast throw
            // InvalidCastException.
            return (IDALConnectionStringProvider)Activator.CreateInstance(data.Assembly, data.Type).Unwrap();
        }
    }
}
