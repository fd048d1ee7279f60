using System.ServiceModel;
using System.Workflow.ComponentModel.Serialization;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Compiler;

namespace NorbeVex.WorkFlow.Model
{
    /// <summary>
    /// The enum the defines the workflow router type
    /// </summary>
    public enum RouterType
    {
        /// <summary>
        /// The default router type
        /// </summary>
        Default,
        /// <summary>
        /// The if else router type
        /// </summary>
        IfElse
    };

}
