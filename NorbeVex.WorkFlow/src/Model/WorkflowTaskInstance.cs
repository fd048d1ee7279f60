/*
 * Models one executed step of a workflow instance: the task and definition it runs, who acts on
 * it, its status and outcome histories and its timestamps. The base class holds all of this state.
 * The automatic subclass adds only a constructor, and the manual subclass adds a constructor plus
 * an actor list. The base constructor sets the id and creates the four string lists empty, so none
 * of them is null right after construction.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System;
namespace NorbeVex.WorkFlow.Model
{
    [Serializable]
    [DataContract]
    public class WorkflowTaskInstance : IWorkflowElement
    {
        public WorkflowTaskInstance(Guid taskInstanceId, int executionOrder)
        {
            Id = taskInstanceId;

            ExecutionStatus = new List<string>();
            OutComes = new List<string>();

            AffectedOutComes = new List<string>();
            AffectedExecutionStatus = new List<string>();
        }

        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public WorkflowTask Task { get; set; }

        [DataMember]
        public Guid WFId { get; set; }

        [DataMember]
        public string MapId { get; set; }

        /// <summary>
        /// The value comes from Task: null when no Task is set, otherwise Task.TaskDefinition. The
        /// setter discards its value, so on data-contract deserialization the serialized copy is
        /// dropped and the property again reads through Task.
        /// </summary>
        [DataMember]
        public TaskDefinition TaskDefinition
        {
            get
            {
                if (Task == null)
                    return null;

                return Task.TaskDefinition;
            }
            private set { }
        }

        [DataMember]
        public Guid WorkFlowInstanceId { get; set; }

        [DataMember]
        public Guid WorkFlowDefinitionId { get; set; }

        [DataMember]
        public string CurrentExecutionStatus { get; set; }

        [DataMember]
        public string ActorId { get; set; }

        [DataMember]
        public int ExecutionOrder { get; set; }

        [DataMember]
        public List<string> OutComes { get; set; }

        [DataMember]
        public List<string> ExecutionStatus { get; set; }

        [DataMember]
        public List<string> AffectedOutComes { get; set; }

        [DataMember]
        public List<string> AffectedExecutionStatus { get; set; }

        [DataMember]
        public Guid? InvokedTaskDefinitionRouterId { get; set; }

        [DataMember]
        public DateTime? StartTime { get; set; }

        [DataMember]
        public DateTime? DateTimeUpdated { get; set; }

        [DataMember]
        public DateTime? DateTimeCompleted { get; set; }

        [DataMember]
        public DateTime? DateTimeExpired { get; set; }

        [DataMember]
        public string PreviousExecutionStatus { get; set; }

        [DataMember]
        public Guid RoutingTaskInstanceId { get; set; }

    }

    [Serializable]
    [DataContract]
    public class AutoWorkflowTaskInstance : WorkflowTaskInstance
    {
        public AutoWorkflowTaskInstance(Guid taskInstanceId, int executionOrder)
            : base(taskInstanceId, executionOrder)
        {
        }
    }

    [Serializable]
    [DataContract]
    public class ManualWorkflowTaskInstance : WorkflowTaskInstance
    {
        public ManualWorkflowTaskInstance(Guid taskInstanceId, int execOrder)
            : base(taskInstanceId, execOrder)
        { }

        /// <summary>
        /// The constructor does not create this list, so Actors is null until assigned, unlike the
        /// base class's string lists.
        /// </summary>
        [DataMember]
        public List<ITaskActor> Actors { get; set; }
    }
}
