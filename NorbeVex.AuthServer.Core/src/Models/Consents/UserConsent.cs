/*
 * Holds one serializable record of a consent decision. It links a client, an optional subject and
 * a tenant, and stores the consented scopes as a single string. Flags record whether consent was
 * granted, remembered and allowed to be stored, and audit fields track who created or updated the
 * record and when.
 */
using System;
using System.Runtime.Serialization;

namespace NorbeVex.AuthServer.Core.Models.Consents
{
    [Serializable]
    [DataContract()]
    public class UserConsent
    {
        [DataMember()]
        public System.Guid Id { get; set; }
        [DataMember()]
        public System.Guid ClientId { get; set; }
        [DataMember()]
        public Nullable<System.Guid> SubjectId { get; set; }
        [DataMember()]
        public System.Guid TenantId { get; set; }
        [DataMember()]
        public bool IsConsentStorageAllowed { get; set; }
        [DataMember()]
        public string ConsentedScopes { get; set; }
        [DataMember()]
        public System.Guid CreatedBy { get; set; }
        [DataMember()]
        public System.DateTime CreatedOn { get; set; }
        [DataMember()]
        public Nullable<System.DateTime> UpdatedOn { get; set; }
        [DataMember()]
        public Nullable<System.Guid> UpdatedBy { get; set; }
        [DataMember()]
        public bool Status { get; set; }
        [DataMember()]
        public bool RememberConsent { get; set; }
        [DataMember()]
        public bool WasConsentGranted { get; set; }
        [DataMember()]
        public virtual SubjectDetail SubjectDetail { get; set; }
    }
}
