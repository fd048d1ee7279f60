using System.Configuration;
using System.Data.Common;

namespace NorbeVex.Library.DataAccessLayer
{
    /// <summary>
    /// Creates the <see cref="Database"/> of a named connection string, through the provider
    /// factory its providerName names (SQL Server when it names none).
    /// </summary>
    public static class CelloDbFactory
    {
        /// <summary>
        /// Creates the database of the named connection string.
        /// </summary>
        public static Database CreateDataBase(string connectionStringName)
        {
            // Some DALs hand the connection text itself (the notification DALs read it from the
            // config); a text that names no configured connection string is taken as SQL Server's.
            ConnectionStringSettings settings = DbMetaData.GetConnectionString(connectionStringName);
            if (settings == null && connectionStringName.Contains("="))
            {
                settings = new ConnectionStringSettings(string.Empty, connectionStringName);
            }

            return CreateDataBase(settings);
        }

        /// <summary>
        /// Creates the database of the named connection string for a tenant.
        /// </summary>
        public static Database CreateDataBase(string connectionStringName, string tenantId)
        {
            return CreateDataBase(DbMetaData.GetConnectionString(connectionStringName, tenantId));
        }

        /// <summary>
        /// Creates the database of the given connection string settings.
        /// </summary>
        public static Database CreateDataBase(ConnectionStringSettings connectionStringSettings)
        {
            if (connectionStringSettings == null || string.IsNullOrEmpty(connectionStringSettings.ConnectionString))
            {
                throw new ConfigurationErrorsException("The connection string is not configured.");
            }

            string providerName = string.IsNullOrEmpty(connectionStringSettings.ProviderName)
                ? DAL.Constants.SqlProvider
                : connectionStringSettings.ProviderName;
            return new Database(connectionStringSettings.ConnectionString, DbProviderFactories.GetFactory(providerName));
        }
    }
}
