namespace NorbeVex.AuthServer.Core.Models.Context
{
    using NorbeVex.Library.DataAccessLayer;
    using System.Data.Entity;

    public class AuthServerDbContext : DbContext
    {
        public AuthServerDbContext(string connectionStringName) : base(connectionStringName) { }

        /// <summary>
        /// Builds a context of type T (DbContext or a subtype taking a connection string) from a
        /// stored connection string with lazy loading and proxies off.
        /// </summary>
        public static T GetContext<T>(string connectionStringName) where T : DbContext
        {
            var context = (T)System.Activator.CreateInstance(typeof(T), DbMetaData.GetConnectionString(connectionStringName).ConnectionString);
            context.Configuration.LazyLoadingEnabled = false;
            context.Configuration.ProxyCreationEnabled = false;
            return context;
        }
    }
}
