namespace NorbeVex.WorkFlow.Model
{
    /// <summary>
    /// An item of a workflow definition (a task or a router), stored in the definition's XML.
    /// </summary>
    public interface IWorkflowItemDefinition : IWFXMLSerializable
    {
    }
}
