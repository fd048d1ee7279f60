using System.Collections.Generic;
using System.Linq;
using System.Workflow.ComponentModel.Serialization;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Compiler;
using NorbeVex.ServiceContracts.AccessControlManagement;
using NorbeVex.ServiceProxies.AccessControlManagement;

namespace NorbeVex.WorkFlow.Model
{
    /// <summary>
    /// Each stage has a check paired with an action: CanStart before Execute, CanComplete before
    /// Complete. HasExpired lets a workflow move on from a task that has timed out.
    /// </summary>
    public interface IActivity
    {

        /// <summary>
        /// The input present in the value store
        /// </summary>
        List<object> Inputs { get; set; }

        /// <summary>
        /// The activity definition to prepare the activity from
        /// </summary>
        ITaskActivityDefinition ActivityDefinition { get; set; }

        /// <summary>
        /// The task instance of the current activity
        /// </summary>
        WorkflowTaskInstanceService TaskInstanceService { get; set; }

        /// <summary>
        /// Check if the activity can start
        /// </summary>
        /// <returns></returns>
        bool CanStart();

        /// <summary>
        /// Execute the activity task
        /// </summary>
        /// <returns></returns>
        List<string> Execute();

        /// <summary>
        /// Check if the activity can complete
        /// </summary>
        /// <returns></returns>
        bool CanComplete();
        /// <summary>
        /// Complete the activity
        /// </summary>
        /// <returns></returns>
        List<string> Complete();

        /// <summary>
        /// Check if the activity has expired and take the 
        /// workflow forward
        /// </summary>
        /// <returns></returns>
        bool HasExpired();
    }
}
