/*
 * Resolves data-layer connection settings, preferring a per-tenant override kept in tenant
 * settings and falling back to the application configuration file. The tenant comes from an
 * explicit argument or from UserIdentity.TenantID, and with no tenant, configuration entries are
 * returned directly. A stored override is one string split on the delimiter into a connection
 * string and a provider name, and it is used only when it has exactly two parts. The
 * NorbeVex-named connection is read only from configuration.
 */
namespace NorbeVex.Services.Providers
{
    using System;
    using System.Configuration;
    using System.Transactions;
    using NorbeVex.ServiceContracts.SettingsManagement;
    using NorbeVex.Library;
    using NorbeVex.Library.Provider;

    public class PartitionDALConnectionStringProvider : IDALConnectionStringProvider
    {
        /// <summary>
        /// Splits stored values, so "Server=a;Database=b~System.Data.SqlClient" gives a connection
        /// string and a provider name; a '~' inside the connection string itself yields three parts
        /// and the override is skipped.
        /// </summary>
        private const char Delimiter = '~';

        /// <summary>
        /// This should not be used from service layer. This is used by DAL layer.
        /// </summary>
        public System.Configuration.ConnectionStringSettings GetNorbeVexConnectionString()
        {
            return ConfigurationManager.ConnectionStrings["NorbeVexConnectionString"];
        }

        /// <summary>
        /// This should not be used from service layer. This is used by DAL layer.
        /// </summary>
        public System.Configuration.ConnectionStringSettings GetApplicationConnectionString()
        {
            // With no tenant there is nothing to look up, so the configured entry is returned
            // without calling the settings service.
            if (string.IsNullOrEmpty(UserIdentity.TenantID))
            {
                return ConfigurationManager.ConnectionStrings["ApplicationConnectionString"];
            }
            ITenantSettingsService tenantSettingsService =
               ServiceLocator.GetServiceImplementation(typeof(ITenantSettingsService)) as ITenantSettingsService;

            NorbeVex.Model.SettingsManagement.TenantSetting tenantSetting = null;
            // Reads the tenant's settings for a fixed settings identifier; a null result or a
            // missing attribute falls through to configuration below.
            tenantSetting = tenantSettingsService.GetTenantSettings(UserIdentity.TenantID, "c971b848-2164-4cb7-93c3-3b37dd15535e");

            if (tenantSetting != null && tenantSetting.Setting != null && tenantSetting.Setting.Attributes != null && tenantSetting.Setting.Attributes.ContainsKey("ApplicationConnectionString"))
            {
                string[] connection = tenantSetting.Setting.Attributes["ApplicationConnectionString"].Split(Delimiter);
                if (connection != null && connection.Length == 2)
                {
                    return new ConnectionStringSettings() { Name = "ApplicationConnectionString", ConnectionString = connection[0], ProviderName = connection[1] };
                }
            }

            // Reached when the attribute is absent or does not split into exactly two parts.
            return ConfigurationManager.ConnectionStrings["ApplicationConnectionString"];
        }

        /// <summary>
        /// Gets the connection string.
        /// </summary>
        /// <param name="connectionStringName">Name of the connection string.</param>
        public ConnectionStringSettings GetConnectionString(string connectionStringName)
        {
            // The empty tenant id makes the two-argument overload use UserIdentity.TenantID
            // instead.
            return this.GetConnectionString(connectionStringName, string.Empty);
        }

        /// <summary>
        /// Gets the connection string.
        /// </summary>
        /// <param name="connectionStringName">Name of the connection string.</param>
        /// <param name="tenantId">The tenant id.</param>
        public ConnectionStringSettings GetConnectionString(string connectionStringName, string tenantId)
        {
            // The shared NorbeVex connection is never overridden per tenant.
            if (connectionStringName.Equals("NorbeVexConnectionString"))
            {
                return ConfigurationManager.ConnectionStrings["NorbeVexConnectionString"];
            }

            // An explicit tenant id takes precedence over the current identity; if both are empty,
            // only configuration is consulted.
            var tenant = string.IsNullOrEmpty(tenantId) ? UserIdentity.TenantID : tenantId;
            if (string.IsNullOrEmpty(tenant))
            {
                return ConfigurationManager.ConnectionStrings[connectionStringName];
            }

            ITenantSettingsService tenantSettingsService =
               ServiceLocator.GetServiceImplementation(typeof(ITenantSettingsService)) as ITenantSettingsService;
            TransactionOptions txBoundaryOption = new TransactionOptions() { IsolationLevel = IsolationLevel.ReadCommitted };

            NorbeVex.Model.SettingsManagement.TenantSetting tenantSetting = null;

            // Suppress runs the settings read outside any ambient transaction, so the lookup is
            // not enlisted in the caller's transaction; Complete then ends the scope normally.
            using (TransactionScope txScope = new TransactionScope(TransactionScopeOption.Suppress, txBoundaryOption))
            {
                tenantSetting = tenantSettingsService.GetTenantSettings(tenant);
                txScope.Complete();
            }

            // An empty stored value is treated the same as a missing one.
            if (tenantSetting != null && tenantSetting.Setting != null && tenantSetting.Setting.Attributes != null && tenantSetting.Setting.Attributes.ContainsKey(connectionStringName) && !string.IsNullOrEmpty(tenantSetting.Setting.Attributes[connectionStringName]))
            {
                string[] connection = tenantSetting.Setting.Attributes[connectionStringName].Split(Delimiter);
                // A value that splits into one part or three or more parts is ignored here rather
                // than raising an error.
                if (connection != null && connection.Length == 2)
                {
                    return new ConnectionStringSettings() { Name = connectionStringName, ConnectionString = connection[0], ProviderName = connection[1] };
                }
            }

            // Names missing from configuration resolve to the NorbeVex connection, so this method
            // returns the configured NorbeVex entry rather than null.
            if (ConfigurationManager.ConnectionStrings[connectionStringName] != null)
                return ConfigurationManager.ConnectionStrings[connectionStringName];

            return ConfigurationManager.ConnectionStrings["NorbeVexConnectionString"];
        }

        public System.Configuration.ConnectionStringSettings GetConnectionString(UserTicket userTicket)
        {
            throw new NotImplementedException();
        }

        public string GetProvider()
        {
            throw new NotImplementedException();
        }
    }

}
