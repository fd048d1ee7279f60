using System.Data.Entity;

namespace NorbeVex.AuthServer.Core.Models.Consents
{
    /// <summary>
    /// Consents, subjects and authentication providers and types (tables UserConsents,
    /// SubjectDetails, AuthenticationProviders, AuthenticationTypes), mapped from the classes; the
    /// schema is the database's own, so no initializer creates or checks it.
    /// </summary>
    public class ConsentManagementEntities : DbContext
    {
        static ConsentManagementEntities()
        {
            Database.SetInitializer<ConsentManagementEntities>(null);
        }

        public ConsentManagementEntities(string nameOrConnectionString)
            : base(nameOrConnectionString)
        {
        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            modelBuilder.Entity<UserConsent>()
                .HasOptional(c => c.SubjectDetail)
                .WithMany(s => s.UserConsents)
                .HasForeignKey(c => c.SubjectId);

            modelBuilder.Entity<AuthenticationType>()
                .HasRequired(t => t.AuthenticationProvider)
                .WithMany(p => p.AuthenticationTypes)
                .HasForeignKey(t => t.ProviderId);
        }

        public virtual DbSet<UserConsent> UserConsents { get; set; }
        public virtual DbSet<SubjectDetail> SubjectDetails { get; set; }
        public virtual DbSet<AuthenticationProvider> AuthenticationProviders { get; set; }
        public virtual DbSet<AuthenticationType> AuthenticationTypes { get; set; }
    }
}
