using System;

namespace NorbeVex.AuthServer.Extensions.Models
{
    /// <summary>
    /// A subject links one user, tenant, client and identity provider. Nothing here checks the
    /// values: an unset Guid stays Guid.Empty and an unset DateTime stays DateTime.MinValue, so a
    /// zero id can mean "not filled in" rather than a real record. Status is nullable, so null
    /// means unknown or not set and is distinct from false (invalid). Callers must decide how to
    /// treat null before testing validity.
    /// </summary>
    public class SubjectDetails
    {
        /// <summary>
        /// The Subject Id.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// The User Id.
        /// </summary>
        public Guid UserId { get; set; }

        /// <summary>
        /// The Authentication type Id.
        /// </summary>
        public Guid AuthenticationTypeId { get; set; }

        /// <summary>
        /// The client Id.
        /// </summary>
        public Guid ClientId { get; set; }

        /// <summary>
        /// The subject (user) name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Company user id mapped.
        /// </summary>
        public Guid MembershipId { get; set; }

        /// <summary>
        /// The company Id.
        /// </summary>
        public Guid TenantId { get; set; }

        /// <summary>
        /// The identity provider Id.
        /// </summary>
        public Guid ProviderId { get; set; }

        /// <summary>
        /// The user id used within the identity provider.
        /// </summary>
        public string ProviderUserId { get; set; }

        /// <summary>
        /// The created on date time.
        /// </summary>
        public DateTime CreatedOn { get; set; }

        /// <summary>
        /// The created by (user name).
        /// </summary>
        public string CreatedBy { get; set; }

        /// <summary>
        /// The last updated on date time.
        /// </summary>
        public DateTime UpdatedOn { get; set; }

        /// <summary>
        /// The user name of the person who last updated this.
        /// </summary>
        public string UpdatedBy { get; set; }

        /// <summary>
        /// The status that indicates if the subject is valid or not.
        /// True for valid subject and false otherwise.
        /// </summary>
        public bool? Status { get; set; }
    }
}
