/*
 * Workflow input pairing a project with owner and manager user details; activities set Project and
 * the inherited TenantId.
 */
using NorbeVex.Model.UserManagement;
using NorbeVex.WorkFlow.Model;
using ProjectManagement.Model;

namespace ProjectManagement.Workflow.Model
{
    public class ProjectWorkflowInput : WorkflowInput
    {
        public Project Project { get; set; }
        public UserDetails ProjectOwner { get; set; }
        public UserDetails ProjectManager { get; set; }
    }
}
