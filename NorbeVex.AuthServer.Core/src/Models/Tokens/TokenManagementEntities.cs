/*
 * Entity Framework context over the token detail set, using the named connection string unless a
 * caller passes another.
 */
using System.Data.Entity;
using System.Data.Entity.Infrastructure;

namespace NorbeVex.AuthServer.Core.Models.Tokens
{
    public class TokenManagementEntities : DbContext
    {
        public TokenManagementEntities()
            : base("name=TokenManagementEntities")
        {
        }

        public TokenManagementEntities(string nameOrConnectionString)
            : base(nameOrConnectionString)
        {
        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Throws if Entity Framework tries to build the model from code, so the mapping must
            // come from the connection's model metadata.
            throw new UnintentionalCodeFirstException();
        }

        public virtual DbSet<TokenDetail> TokenDetails { get; set; }
    }
}
