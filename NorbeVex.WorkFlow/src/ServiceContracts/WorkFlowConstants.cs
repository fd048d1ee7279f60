namespace NorbeVex.WorkFlow.ServiceContracts
{
    /// <summary>
    /// Class contains workflow system constants
    /// </summary>
    public class WorkflowConstants
    {
        /// <summary>
        /// Connection string name for workflow service
        /// </summary>
        public const string ConnectionString = "WorkFlowConnectionString";

        /// <summary>
        ///  ModuleConfigurationId
        /// </summary>
        public const string ModuleConfigurationId = "749ed883-579f-e111-98c8-000000000000";
    }

    /// <summary>
    /// Class contains workFlowPrivilege Constants
    /// </summary>
    public class WorkFlowPrivilegeConstants
    {
        /// <summary>
        /// Const specifies the View_WorkflowDesign
        /// </summary>
        public const string ViewWorkflowDesign = "View_WorkflowDesign";

        /// <summary>
        /// Const specifies the Edit_WorkflowDesign
        /// </summary>
        public const string EditWorkflowDesign = "Edit_WorkflowDesign";

        /// <summary>
        /// Const specifies the Delete_WorkflowDesign
        /// </summary>
        public const string DeleteWorkflowDesign = "Delete_WorkflowDesign";

        /// <summary>
        /// Const specifies the Add_WorkflowDesign
        /// </summary>
        public const string AddWorkflowDesign = "Add_WorkflowDesign";

        /// <summary>
        /// Const specifies the Publish_WorkflowDesign
        /// </summary>
        public const string PublishWorkflowDesign = "Publish_WorkflowDesign";
    }


    /// <summary>
    /// Class contains worflow execution status values
    /// </summary>
    public class WorkFlowExecutionStatus
    {
        /// <summary>
        /// Const specifies the task instance status Routed
        /// </summary>
        public const string Routed = "Routed";

        /// <summary>
        /// Const specifies the task instance status Skipped
        /// </summary>
        public const string Skipped = "Skipped";

        /// <summary>
        /// Const specifies the task instance status Started
        /// </summary>
        public const string Started = "Started";

        /// <summary>
        /// Const specifies the task instance status Executed
        /// </summary>
        public const string Executed = "Executed";

        /// <summary>
        /// Const specifies the task instance status Completed
        /// </summary>
        public const string Completed = "Completed";

        /// <summary>
        /// Const specifies the task instance status Errored
        /// </summary>
        public const string Errored = "Errored";

        /// <summary>
        /// Const specifies the task instance status Expired
        /// </summary>
        public const string Expired = "Expired";
    }

    /// <summary>
    /// Customized WorkFlow Exception
    /// </summary>
    [System.Serializable]
    public class WorkFlowException : System.Exception
    {
        /// <summary>
        /// Initializes a new instance of the WorkFlowException class
        /// </summary>
        public WorkFlowException() { }        
        
        /// <summary>
        /// Initializes a new instance of the WorkFlowException class
        /// </summary>
        /// <param name="message"></param>
        public WorkFlowException(string message) : base(message) { }

        /// <summary>
        /// Initializes a new instance of the WorkFlowException class
        /// </summary>
        public WorkFlowException(string message, System.Exception innerException)
            : base(message, innerException) { }

    }

    /// <summary>
    /// Duplicate WorkFlow name Exception
    /// </summary>
    [System.Serializable]
    public class DuplicateWorkflowNameException : System.Exception
    {
       

        /// <summary>
        /// Initializes a new instance of the DuplicateWorkflowNameException class
        /// </summary>
        /// <param name="message"></param>
        public DuplicateWorkflowNameException(string message)
            : base(message)
        { }
    }
}
