namespace NorbeVex.WorkFlow.Model
{
    /// <summary>
    /// The enum the defines the workflow definition status
    /// </summary>
    public enum WorkflowDefinitionStatus
    {
        /// <summary>
        /// The work flow status draft
        /// </summary>
        Draft,
        /// <summary>
        /// The workflow status published
        /// </summary>
        Published
    }
}
