/*
 * Builds an Entity Framework EntityConnection. It looks up the named connection string through
 * DbMetaData, then wraps that string's provider name and text together with the EF metadata it is
 * given. The connection comes back unopened, and the caller owns it.
 */
using System.Data.EntityClient;
using NorbeVex.Library.DataAccessLayer;

namespace NorbeVex.AuthServer.Core.Ancilliary
{
    public static class DbHelper
    {
        /// <summary>
        /// Gets the connection.
        /// </summary>
        /// <returns></returns>
        public static EntityConnection GetConnection(string connectionStringName, string metadata)
        {
            var conn = DbMetaData.GetConnectionString(connectionStringName);
            return new EntityConnection { ConnectionString = new EntityConnectionStringBuilder { Metadata = metadata, Provider = conn.ProviderName, ProviderConnectionString = conn.ConnectionString }.ConnectionString };
        }
    }
}
