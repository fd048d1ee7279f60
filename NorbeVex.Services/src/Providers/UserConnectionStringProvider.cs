namespace NorbeVex.Services.Providers
{
    using System;
    using System.Configuration;
    using System.Transactions;
    using NorbeVex.Library;
    using NorbeVex.Library.Provider;
    using NorbeVex.ServiceContracts.Providers;
    using NorbeVex.ServiceContracts.SettingsManagement;

    /// <summary>
    /// Only "UserConnectionString" is resolved per tenant. Every other name is read directly from
    /// configuration.
    /// </summary>
    public class UserConnectionStringProvider : IDALConnectionStringProvider
    {
        private const char Delimiter = '~';

        /// <summary>
        /// This should not be used from service layer. This is used by DAL layer.
        /// </summary>
        public ConnectionStringSettings GetNorbeVexConnectionString()
        {
            return ConfigurationManager.ConnectionStrings["NorbeVexConnectionString"];
        }

        /// <summary>
        /// This should not be used from service layer. This is used by DAL layer.
        /// </summary>
        public ConnectionStringSettings GetApplicationConnectionString()
        {
            return ConfigurationManager.ConnectionStrings["ApplicationConnectionString"];
        }

        /// <summary>
        /// Gets the connection string.
        /// </summary>
        /// <param name="connectionStringName">Name of the connection string.</param>
        public ConnectionStringSettings GetConnectionString(string connectionStringName)
        {
            // With an empty tenant id, the user connection always resolves to the NorbeVex
            // connection, because this provider does not read the current identity.
            return this.GetConnectionString(connectionStringName, string.Empty);
        }

        /// <summary>
        /// Gets the connection string.
        /// </summary>
        /// <param name="connectionStringName">Name of the connection string.</param>
        /// <param name="tenantId">The tenant id.</param>
        public ConnectionStringSettings GetConnectionString(string connectionStringName, string tenantId)
        {
            if (!connectionStringName.Equals("UserConnectionString"))
            {
                // No fallback applies here, so an unknown name returns null.
                return ConfigurationManager.ConnectionStrings[connectionStringName];
            }

            if (string.IsNullOrEmpty(tenantId))
            {
                return ConfigurationManager.ConnectionStrings["NorbeVexConnectionString"];
            }

            ITenantSettingsService tenantSettingsService = ServiceLocator.GetServiceImplementation(typeof(ITenantSettingsService)) as ITenantSettingsService;
            TransactionOptions txBoundaryOption = new TransactionOptions() { IsolationLevel = IsolationLevel.ReadCommitted };

            NorbeVex.Model.SettingsManagement.TenantSetting tenantSetting = null;
            // The tenant settings are read with any ambient transaction suppressed, so this read
            // does not join the caller's transaction.
            using (TransactionScope scope = new TransactionScope(TransactionScopeOption.Suppress, txBoundaryOption))
            {
                tenantSetting = tenantSettingsService.GetTenantSettings(tenantId);
                scope.Complete();
            }

            if (tenantSetting != null && tenantSetting.Setting != null && tenantSetting.Setting.Attributes != null && tenantSetting.Setting.Attributes.ContainsKey(connectionStringName) && !string.IsNullOrEmpty(tenantSetting.Setting.Attributes[connectionStringName]))
            {
                string[] connection = tenantSetting.Setting.Attributes[connectionStringName].Split(Delimiter);

                // Unlike the other providers, a stored value that does not split into exactly
                // "connection~provider" throws instead of falling back.
                if (connection != null && connection.Length == 2)
                {
                    return new ConnectionStringSettings() { Name = connectionStringName, ConnectionString = connection[0], ProviderName = connection[1] };
                }
                else
                {
                    throw new UserConnectionStringException("Unable to parse the User Connection String due to invalid connection string parameters");
                }
            }

            // A tenant with no stored user connection shares the NorbeVex connection.
            return ConfigurationManager.ConnectionStrings["NorbeVexConnectionString"];
        }

        public ConnectionStringSettings GetConnectionString(UserTicket userTicket)
        {
            throw new NotImplementedException();
        }

        public string GetProvider()
        {
            throw new NotImplementedException();
        }
    }
}
