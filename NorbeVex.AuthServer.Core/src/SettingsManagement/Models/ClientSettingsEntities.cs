/*
 * Entity Framework context exposing tenant and user setting tables, connecting through the named
 * ClientSettingsEntities connection string or one passed in.
 */
using NorbeVex.AuthServer.Core.Models.Clients.Settings;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;

namespace NorbeVex.AuthServer.Core.SettingsManagement.Models
{
    public class ClientSettingsEntities : DbContext
    {
        public ClientSettingsEntities()
            : base("name=ClientSettingsEntities")
        {
        }

        public ClientSettingsEntities(string nameOrConnectionString)
            : base(nameOrConnectionString)
        {
        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Throwing here refuses code-first model building, so the context works only with a
            // connection string that carries the model's mapping metadata.
            throw new UnintentionalCodeFirstException();
        }

        public virtual DbSet<TenantSetting> TenantSettings { get; set; }
        public virtual DbSet<UserSetting> UserSettings { get; set; }
    }
}
