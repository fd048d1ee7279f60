using System;

namespace NorbeVex.AuthServer.Core.Models.Clients
{
    /// <summary>
    /// Criteria of a client search: an empty Guid or string drops that filter.
    /// </summary>
    [Serializable]
    public class ClientSearchCondition
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Uri { get; set; }
        public Guid TenantId { get; set; }
        public ClientTypes? ClientType { get; set; }
        public ApplicationTypes? ApplicationTypes { get; set; }
        public bool? PublicAccessible { get; set; }
        public string Flows { get; set; }
        public bool IncludeAllClients { get; set; }
        public bool Status { get; set; }
    }
}
