namespace NorbeVex.Services.Providers
{
    using System;
    using System.Configuration;
    using NorbeVex.Library;
    using NorbeVex.Library.Provider;
    using NorbeVex.Model.TenantManagement;
    using NorbeVex.PartitionManagement.Model;
    using NorbeVex.PartitionManagement.ServiceProxies;
    using NorbeVex.ServiceContracts.TenantManagement;

    /// <summary>
    /// Resolves connection strings through the tenant's assigned data partition, falling back to
    /// the application configuration.
    /// </summary>
    public class TenantPartitionDALConnectionStringProvider : IDALConnectionStringProvider
    {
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
            // The application connection is tied to the current identity's tenant.
            return this.GetConnectionString("ApplicationConnectionString", UserIdentity.TenantID);
        }

        /// <summary>
        /// Gets the connection string.
        /// </summary>
        /// <param name="connectionStringName">Name of the connection string.</param>
        public ConnectionStringSettings GetConnectionString(string connectionStringName)
        {
            // Unlike the other providers, the single-argument form always passes the current
            // identity's tenant.
            return this.GetConnectionString(connectionStringName, UserIdentity.TenantID);
        }

        /// <summary>
        /// Gets the connection string.
        /// </summary>
        /// <param name="connectionStringName">Name of the connection string.</param>
        /// <param name="tenantId">The tenant id.</param>
        public ConnectionStringSettings GetConnectionString(string connectionStringName, string tenantId)
        {
            if (connectionStringName.Equals("NorbeVexConnectionString"))
            {
                return ConfigurationManager.ConnectionStrings["NorbeVexConnectionString"];
            }
            else if (connectionStringName.Equals("UserConnectionString"))
            {
                // User connections are not partitioned. They always use the shared NorbeVex
                // connection.
                return ConfigurationManager.ConnectionStrings["NorbeVexConnectionString"];
            }
            else if (!string.IsNullOrEmpty(tenantId))
            {
                var tenantDetails = ServiceLocator.Resolve<ITenantService>().GetTenantDetailsByTenantId(tenantId);
                var dataPartitionGuid = Guid.Empty;
                // The partition id must parse as a GUID and must not be Guid.Empty. Otherwise the
                // partition lookup is skipped and configuration is used.
                if (tenantDetails != null && tenantDetails.TenantDetails != null && !string.IsNullOrEmpty(tenantDetails.TenantDetails.DataPartitionId) && Guid.TryParse(tenantDetails.TenantDetails.DataPartitionId, out dataPartitionGuid) && dataPartitionGuid != Guid.Empty)
                {
                    string connectionString = DataPartitionProxy.GetConnectionString(dataPartitionGuid, connectionStringName);
                    // A blank partition string falls through to configuration instead of being
                    // returned.
                    if (!string.IsNullOrWhiteSpace(connectionString))
                    {
                        // The provider is always SQL Server for partition strings, matching
                        // GetProvider.
                        return new ConnectionStringSettings() { Name = connectionStringName, ConnectionString = connectionString, ProviderName = "System.Data.SqlClient" };
                    }
                }
            }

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
            return "System.Data.SqlClient";
        }
    }

}
