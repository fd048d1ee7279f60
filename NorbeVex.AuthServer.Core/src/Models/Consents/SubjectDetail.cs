namespace NorbeVex.AuthServer.Core.Models.Consents
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    /// <summary>
    /// A subject: one user of a tenant signed in to a client through one provider and
    /// authentication type (a row of SubjectDetails).
    /// </summary>
    [Serializable()]
    [DataContract()]
    public class SubjectDetail
    {
        [DataMember()] public Guid Id { get; set; }
        [DataMember()] public Guid UserId { get; set; }
        [DataMember()] public Guid? AuthenticationType { get; set; }
        [DataMember()] public Guid? ClientId { get; set; }
        [DataMember()] public string Name { get; set; }
        [DataMember()] public Guid? MembershipId { get; set; }
        [DataMember()] public Guid? TenantId { get; set; }
        [DataMember()] public string ProviderId { get; set; }
        [DataMember()] public Guid? CreatedBy { get; set; }
        [DataMember()] public DateTime? CreatedOn { get; set; }
        [DataMember()] public Guid? UpdatedBy { get; set; }
        [DataMember()] public DateTime? UpdatedOn { get; set; }
        [DataMember()] public bool Status { get; set; }

        public virtual ICollection<UserConsent> UserConsents { get; set; }
    }

    /// <summary>
    /// Criteria of a subject search; an empty value drops that filter, a null Status finds active
    /// subjects only.
    /// </summary>
    [Serializable()]
    public class SubjectDetailSearchCondition
    {
        public string UserId { get; set; }
        public string UserName { get; set; }
        public string ClientId { get; set; }
        public string TenantId { get; set; }
        public string ProviderId { get; set; }
        public string AuthenticationType { get; set; }
        public bool? Status { get; set; }
    }
}
