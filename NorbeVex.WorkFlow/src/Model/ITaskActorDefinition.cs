/*
 * An XML-serializable description of a task's actors, with a flag that says whether they are
 * calculated at runtime.
 */
using System.Security.Principal;
using System.Workflow.ComponentModel.Serialization;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Compiler;

namespace NorbeVex.WorkFlow.Model
{
    public interface ITaskActorDefinition : IWFXMLSerializable
    {
        /// <summary>
        /// Is Runtime Calculated
        /// </summary>
        bool IsRuntimeCalculated { get; set; }
    }
}
