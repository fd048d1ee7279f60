/*
 * An XML-serializable condition that holds an expression string and decides whether it holds for a
 * given workflow instance.
 */
using System.ServiceModel;
using System.Workflow.ComponentModel.Serialization;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Compiler;

namespace NorbeVex.WorkFlow.Model
{
    public interface ITaskCondition : IWFXMLSerializable
    {
        string ConditionExpression { get; set; }
        
        bool Evaluate(WorkflowInstance workFlowInstance);
    }
}
