/*
 * Search criteria for consents, adding provider, tenant, user, client and subject filters to the
 * base search condition.
 */
using NorbeVex.Model;
using System;

namespace NorbeVex.AuthServer.Core.Models.Consents
{
    [Serializable()]
    public class ConsentSearchCondition : SearchCondition
    {
        public string ProviderId { get; set; }
        public Guid TenantId { get; set; }
        public Guid UserId { get; set; }
        public Guid ClientId { get; set; }
        public string SubjectId { get; set; }
    }

    
}
