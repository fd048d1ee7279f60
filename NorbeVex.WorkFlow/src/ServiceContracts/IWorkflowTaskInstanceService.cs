/*
 * Declares the WCF contract for driving one workflow task instance. Initialize binds it to a
 * WorkflowInstanceService, a task instance and an actor; GetActivity resolves an IActivity from an
 * activity definition; StartTask, ExecuteTask and CompleteTask each take an untyped params array.
 */
using System.ServiceModel;
using NorbeVex.WorkFlow.Model;
namespace NorbeVex.WorkFlow.ServiceContracts
{
    [ServiceContract]
    public interface IWorkflowTaskInstanceService
    {
        [OperationContract]
        void Initialize(WorkflowInstanceService workflowService, WorkflowTaskInstance workflowTaskInstance, ITaskActor taskActor);

        [OperationContract]
        IActivity GetActivity(ITaskActivityDefinition taskDefinition);

        [OperationContract]
        void StartTask(params object[] objects);

        [OperationContract]
        void ExecuteTask(params object[] inputObjects);

        [OperationContract]
        void CompleteTask(params object[] inputObjects);
    }
}
