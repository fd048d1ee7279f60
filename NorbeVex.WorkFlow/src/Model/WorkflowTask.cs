/*
 * Pairs a task id, held in a public field, with its TaskDefinition; both are serialized data
 * members.
 */
using System;
using System.Runtime.Serialization;

namespace NorbeVex.WorkFlow.Model
{
    [Serializable]
    [DataContract]
    public class WorkflowTask
    {
        [DataMember]
        public Guid TaskId;

        [DataMember]
        public TaskDefinition TaskDefinition { get; set; }
    }
}
