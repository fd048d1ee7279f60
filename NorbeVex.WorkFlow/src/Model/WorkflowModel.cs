using System;
using System.Runtime.Serialization;

namespace NorbeVex.WorkFlow.Model
{
    /// <summary>
    /// A workflow: its name, owning tenant, the definition version that runs and the finder that
    /// gives the inputs of its instances ("TypeName,AssemblyName").
    /// </summary>
    [Serializable]
    [DataContract]
    public class WorkflowModel
    {
        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public string TenantId { get; set; }

        [DataMember]
        public int ActiveVersion { get; set; }

        [DataMember]
        public string WFInputFinderType { get; set; }
    }
}
