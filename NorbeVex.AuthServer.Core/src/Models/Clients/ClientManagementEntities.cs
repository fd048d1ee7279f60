using System.Data.Entity;

namespace NorbeVex.AuthServer.Core.Models.Clients
{
    /// <summary>
    /// The client registrations (table ClientDetails), mapped from the classes; the schema is the
    /// database's own, so no initializer creates or checks it.
    /// </summary>
    public class ClientManagementEntities : DbContext
    {
        static ClientManagementEntities()
        {
            Database.SetInitializer<ClientManagementEntities>(null);
        }

        public ClientManagementEntities(string nameOrConnectionString)
            : base(nameOrConnectionString)
        {
        }

        public virtual DbSet<ClientDetail> ClientDetails { get; set; }
    }
}
