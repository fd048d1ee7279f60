using System;
using System.Runtime.Serialization;


namespace NorbeVex.WorkFlow.Model
{
    /// <summary>
    /// Base input passed into a workflow instance, with the tenant the request runs under.
    /// </summary>
    [Serializable]
    [DataContract]
    public class WorkflowInput : IWorkflowInput
    {
        [DataMember]
        public string FilterId
        {
            get;
            set;
        }

        /// <summary>
        /// Property to get and set the tenant to which the particular request is being passed 
        /// </summary>
        [DataMember]
        public string TenantId
        {
            get;
            set;
        }
    }
}
