using System;
using System.Runtime.Serialization;

namespace NorbeVex.AuthServer.Core.Models.Clients
{
    /// <summary>
    /// Criteria of a client search: an empty Guid or string drops that filter. A data contract,
    /// as ClientDetail, so that a posted search binds by property name.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ClientSearchCondition
    {
        [DataMember] public Guid Id { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public string Uri { get; set; }
        [DataMember] public Guid TenantId { get; set; }
        [DataMember] public ClientTypes? ClientType { get; set; }
        [DataMember] public ApplicationTypes? ApplicationTypes { get; set; }
        [DataMember] public bool? PublicAccessible { get; set; }
        [DataMember] public string Flows { get; set; }
        [DataMember] public bool IncludeAllClients { get; set; }
        [DataMember] public bool Status { get; set; }
    }
}
