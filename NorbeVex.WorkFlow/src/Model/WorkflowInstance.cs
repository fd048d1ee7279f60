/*
 * Carries the state of one running workflow: its tenant, its definition, the input, task lists
 * kept separately for each stage, and audit fields. The class has no constructor or initializers,
 * so every list and reference is null until something sets it. NotificationActivity reads Id,
 * TenantId and WorkflowInput from it.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System;

namespace NorbeVex.WorkFlow.Model
{
    /// <summary>
    /// Running instance of a workflow definition, carrying per-state task lists and audit fields.
    /// </summary>
    [Serializable]
    [DataContract]
    public class WorkflowInstance
    {
        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public string TenantId { get; set; }

        [DataMember]
        public string MapId { get; set; }

        [DataMember]
        public string Status { get; set; }

        [DataMember]
        public WorkflowDefinition WorkflowDefinition { get; set; }

        /// <summary>
        /// Kept separately from WorkflowDefinition; nothing here keeps the two in step.
        /// </summary>
        [DataMember]
        public Guid DefinitionId { get; set; }

        /// <summary>
        /// Interface-typed members need their concrete types known to the data contract serializer
        /// to cross the wire.
        /// </summary>
        [DataMember]
        public IWorkflowInput WorkflowInput { get; set; }

        /// <summary>
        /// Interface-typed like WorkflowInput, so it has the same serializer needs.
        /// </summary>
        [DataMember]
        public IWorkflowElement WorkflowElements { get; set; }

        [DataMember]
        public List<WorkflowTaskInstance> CompletedTasks { get; set; }
        [DataMember]
        public List<WorkflowTaskInstance> ActiveTasks { get; set; }
        [DataMember]
        public List<WorkflowTaskInstance> StartedTasks { get; set; }
        [DataMember]
        public List<WorkflowTaskInstance> RoutedTasks { get; set; }
        /// <summary>
        /// Holds a single WorkflowTaskRouter rather than a list.
        /// </summary>
        [DataMember]
        public WorkflowTaskRouter ActiveTaskRouters { get; set; }

        [DataMember]
        public DateTime CreatedOn { get; set; }
        [DataMember]
        public string CreatedBy { get; set; }
        [DataMember]
        public DateTime UpdatedOn { get; set; }
        [DataMember]
        public string UpdatedBy { get; set; }


        [DataMember]    
        public WFState WFState { get; set; }
    }
}
