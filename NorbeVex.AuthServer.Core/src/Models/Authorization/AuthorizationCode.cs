/*
 * Persisted authorization code record, marked for both binary and data-contract serialization,
 * with an Entity Framework context exposing a set of these records. The context does not build its
 * model by Code First conventions; it relies on the named connection string to supply the model
 * mapping.
 */
namespace NorbeVex.AuthServer.Core.Models.Authorization
{
    using System;
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    using System.Runtime.Serialization;

    [Serializable()]
    [DataContract()]
    public class AuthorizationCode
    {
        [DataMember()]
        public System.Guid Id { get; set; }

        [DataMember()]
        public string CodeString { get; set; }

        [DataMember()]
        public string CompanyCode { get; set; }

        [DataMember()]
        public System.Guid SubjectId { get; set; }

        [DataMember()]
        public System.Guid ClientId { get; set; }

        [DataMember()]
        public System.Guid CreatedBy { get; set; }

        [DataMember()]
        public System.DateTime CreatedOn { get; set; }

        [DataMember()]
        public DateTime? UpdatedOn { get; set; }

        [DataMember()]
        public Guid? UpdatedBy { get; set; }

        [DataMember()]
        public bool Status { get; set; }

        [DataMember()]
        public string ScopeRestrictions { get; set; }

        [DataMember()]
        public string AccessTokenType { get; set; }
    }

    public class AuthorizationCodeEntities : DbContext
    {
        /// <summary>
        /// Uses the connection string registered under the name "AuthorizationCodeEntities".
        /// </summary>
        public AuthorizationCodeEntities() : base("AuthorizationCodeEntities") { }

        public AuthorizationCodeEntities(string nameOrConnectionString) : base(nameOrConnectionString) { }

        /// <summary>
        /// Entity Framework calls this only when building a model by Code First. Throwing here
        /// makes any such attempt fail, so the connection string must carry the model mapping.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            throw new UnintentionalCodeFirstException();
        }

        public virtual DbSet<AuthorizationCode> AuthorizationCodes { get; set; }
    }
}
