namespace NorbeVex.AuthServer.Core.Models.Context
{
    using NorbeVex.Library.DataAccessLayer;
    using System.Data.Entity;

    public class AuthServerDbContext : DbContext
    {
        public AuthServerDbContext(string connectionStringName) : base(connectionStringName) { }

        /// <summary>
        /// Builds a plain DbContext from a stored connection string with lazy loading and proxies
        /// off. T must be DbContext itself, since any subtype makes the cast throw
        /// InvalidCastException.
        /// </summary>
        public static T GetContext<T>(string connectionStringName) where T : DbContext
        {
            var context =  new DbContext(DbMetaData.GetConnectionString(connectionStringName).ConnectionString);
            context.Configuration.LazyLoadingEnabled = false;
            context.Configuration.ProxyCreationEnabled = false;
            return (T)(object)context;
        }
    }
}
