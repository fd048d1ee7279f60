/*
 * Carries the fields of a workflow request as a data contract with no behaviour: identity, tenant,
 * workflow and map ids, creator, creation time and status. Every property is a DataMember.
 */
using System;
using System.Runtime.Serialization;


namespace NorbeVex.WorkFlow.Model
{    
    [Serializable]
    [DataContract]
    public class WFRequestModel
    {
        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string TenantId { get; set; }

        [DataMember]
        public string WorkflowId { get; set; }

        [DataMember]
        public string MapId { get; set; }

        [DataMember]
        public string CreatedBy { get; set; }

        [DataMember]
        public DateTime CreatedOn { get; set; }

        [DataMember]
        public WFRecordStatus Status { get; set; }
    }


}
