using System.ServiceModel;
using System.Workflow.ComponentModel.Serialization;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Compiler;

namespace NorbeVex.WorkFlow.Model
{
    /// <summary>
    /// The enum the defines the WorkFlow task type
    /// </summary>
    public enum WFTaskType
    {
        /// <summary>
        /// The start type task
        /// </summary>
        Start,

        /// <summary>
        /// The close type task
        /// </summary>
        Close,

        /// <summary>
        /// The auto type task
        /// </summary>
        Auto,

        /// <summary>
        /// The manual type task
        /// </summary>
        Manual
    }
}
