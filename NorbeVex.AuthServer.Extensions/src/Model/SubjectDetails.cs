/*
 * Holds one record of identifiers, a name, a provider user id and audit fields as plain settable
 * properties, with no checks or behaviour of its own.
 */
namespace NorbeVex.AuthServer.Extensions.Model
{
    public class SubjectDetails
    {
        /// <summary>
        /// Guid properties not assigned stay at Guid.Empty.
        /// </summary>
        public System.Guid Id { get; set; }
        public System.Guid UserId { get; set; }
        public System.Guid AuthenticationTypeId { get; set; }
        public System.Guid ClientId { get; set; }
        public string Name { get; set; }
        public System.Guid MembershipId { get; set; }
        public System.Guid TenantId { get; set; }
        public System.Guid ProviderId { get; set; }
        public string ProviderUserId { get; set; }
        public System.DateTime CreatedOn { get; set; }
        public string CreatedBy { get; set; }
        public System.DateTime UpdatedOn { get; set; }
        public string UpdatedBy { get; set; }
        /// <summary>
        /// Nullable, so null is a third state apart from true and false that readers must handle.
        /// </summary>
        public bool? Status { get; set; }
    }
}
