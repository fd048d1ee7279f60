using System.Configuration;

namespace NorbeVex.Library.Provider
{
    /// <summary>
    /// Provider for connection string settings
    /// </summary>
    public interface IDALConnectionStringProvider
    {
        /// <summary>
        /// Gets the norbevex connection string.
        /// </summary>
        ConnectionStringSettings GetNorbeVexConnectionString();

        /// <summary>
        /// Gets the default connection string from the configuration
        /// </summary>
        ConnectionStringSettings GetApplicationConnectionString();

        /// <summary>
        /// Gets named connection string
        /// </summary>
        /// <param name="connectionStringName">name of the connection</param>
        ConnectionStringSettings GetConnectionString(string connectionStringName);

        /// <summary>
        /// Gets named connection string for a tenant
        /// </summary>
        /// <param name="connectionStringName">name of the connection</param>
        /// <param name="tenantId">id of the tenant</param>
        ConnectionStringSettings GetConnectionString(string connectionStringName, string tenantId);

        /// <summary>
        /// Gets named connection string for a tenant (from the user ticket)
        /// </summary>
        /// <param name="userTicket">User Ticket</param>
        ConnectionStringSettings GetConnectionString(UserTicket userTicket);


        /// <summary>
        /// Gets the config provider being used by the current dal
        /// </summary>
        /// <returns></returns>
        string GetProvider();
    }
}
