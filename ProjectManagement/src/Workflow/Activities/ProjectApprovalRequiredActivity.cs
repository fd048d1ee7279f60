using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using NorbeVex.WorkFlow;
using NorbeVex.WorkFlow.Model;
using ProjectManagement.Helper;
using ProjectManagement.ServiceContracts;
using ProjectManagement.Workflow.Model;
using NorbeVex.Library;
using ProjectManagement.Model;

namespace ProjectManagement.Workflow.Activities
{
    /// <summary>
    /// Project Approval Required Activity
    /// </summary>
    class ProjectApprovalRequiredActivity : IActivity
    {
        #region User Defined Properties


        /// <summary>
        /// Activity definition
        /// </summary>
        public NorbeVex.WorkFlow.Model.ITaskActivityDefinition ActivityDefinition
        {
            get;
            set;
        }

        /// <summary>
        /// Is task completed
        /// </summary>
        public bool CanComplete()
        {
            return true;
        }

        /// <summary>
        /// Can start the task
        /// </summary>
        public bool CanStart()
        {
            return true;
        }

        /// <summary>
        /// Complete the task
        /// </summary>
        public List<string> Complete()
        {
            return new List<string> { "Completed" };
        }
        /// <summary>
        /// Check whether need to move the current task
        /// </summary>
        public List<string> Execute()
        {
            ProjectWorkflowInput projectWorkFlowInput = null;
            // Inputs[0] must exist; an empty list throws here.
            if (Inputs[0] is WFXmlInput)
            {
                string xml = (Inputs[0] as WFXmlInput).XmlInput;
                if (xml != null)
                {
                    string projectID = XmlHelper.EvaluateXPath("//Project/Id", xml);
                    if (projectID != null && !String.IsNullOrWhiteSpace(projectID))
                    {
                        // Guid.Parse throws if the XPath value is not a valid Guid.
                        Project project = ServiceLocator.Resolve<IProjectService>().GetProjectById(Guid.Parse(projectID));
                        if (project != null)
                        {
                            projectWorkFlowInput = new ProjectWorkflowInput
                            {
                                Project = project,
                                TenantId = UserIdentity.TenantID
                            };

                            ProjectHelper.FillProjectOwnerAndManagerDetails(projectWorkFlowInput);
                        }
                    }
                }
            }
            else if (Inputs[0] is ProjectWorkflowInput)
            {
                projectWorkFlowInput = Inputs[0] as ProjectWorkflowInput;
            }
            List<String> lstResult = new List<string>();
            // The owner is compared with the creator as a string; a null ProjectOwner ends the
            // workflow, as does a null input.
            if (projectWorkFlowInput == null || projectWorkFlowInput.Project.ProjectOwner == null || projectWorkFlowInput.Project.ProjectOwner.Equals(projectWorkFlowInput.Project.CreatedBy.ToString()))
            {
                //end the workflow if there is no project owner or project owner is the project creator
                lstResult.Add("Failure");
            }
            else
            {
                // Start sends the workflow on to owner approval.
                lstResult.Add("Start");
            }

            // Returns Failure with no actor assignment when no input could be resolved.
            if (projectWorkFlowInput == null)
            {
                return lstResult;
            }

            // Actors are still assigned when the result is Failure because the owner is the
            // creator.
            Dictionary<string, List<string>> dictOwnerDetail = new Dictionary<string, List<string>>();

            dictOwnerDetail.Add("ProjectApproval", new List<string> { projectWorkFlowInput.Project.ProjectOwner });

            WorkflowTaskActorService workflowTaskActorService = new WorkflowTaskActorService((NorbeVex.WorkFlow.SqlDAL.BatchRepository)null);

            // Here the tenant comes from the project, not from the workflow input as in
            // AssignApproverActivity.
            workflowTaskActorService.UpdateDynamicTaskDetailsByWfInstanceId(TaskInstanceService.WorkflowInstanceService.InstanceId, dictOwnerDetail, projectWorkFlowInput.Project.TenantId.ToString()); 
            return lstResult;
        }

        /// <summary>
        /// Is Task expired
        /// </summary>
        public bool HasExpired()
        {
            return false;
        }

        /// <summary>
        /// Inputs
        /// </summary>
        public List<object> Inputs
        {
            get;
            set;
        }

        /// <summary>
        /// TaskInstanceService
        /// </summary>
        public WorkflowTaskInstanceService TaskInstanceService
        {
            get;
            set;
        }

        #endregion

    }

    /// <summary>
    /// Project Approval Required Activity Definition
    /// </summary>
    [DataContract]
    [Serializable]
    public class ProjectApprovalRequiredActivityDefinition : DLLTaskActivityDefinition
    {
        /// <summary>
        /// Project Approval Required Activity Definition
        /// </summary>
        public ProjectApprovalRequiredActivityDefinition()
        {
            // The type and assembly names let the workflow engine load this activity by
            // reflection.
            FullyQualifiedType = typeof(ProjectApprovalRequiredActivity).FullName;
            Assembly = typeof(ProjectApprovalRequiredActivity).Assembly.GetName().Name;
        }
    }


}
