/*
 * Makes a project's owner the actor for the ProjectApproval task of the running workflow. Execute
 * takes either an XML input, from which the project id is read and the project loaded through the
 * project service, or a ready ProjectWorkflowInput; it then updates the workflow instance's
 * dynamic task details and reports "Assigned". The other IActivity members return fixed answers,
 * and the definition class records the activity's full type name and assembly name.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using NorbeVex.Library;
using NorbeVex.Model;
using NorbeVex.Model.UserManagement;
using NorbeVex.WorkFlow;
using NorbeVex.WorkFlow.Model;
using ProjectManagement.Helper;
using ProjectManagement.ServiceContracts;
using ProjectManagement.Model;
using ProjectManagement.Workflow.Model;

namespace ProjectManagement.Workflow.Activities
{
    class AssignApproverActivity : IActivity
    {

        public NorbeVex.WorkFlow.Model.ITaskActivityDefinition ActivityDefinition
        {
            get;
            set;
        }

        /// <summary>
        /// Inputs
        /// </summary>
        public List<object> Inputs
        {
            // Execute reads only the first element, so a null or empty list throws before any work
            // is done.
            get;
            set;
        }

        /// <summary>
        /// TaskInstanceService
        /// </summary>
        public WorkflowTaskInstanceService TaskInstanceService
        {
            // Must be set before Execute finds a project; its WorkflowInstanceService.InstanceId
            // picks the workflow instance whose task details are updated.
            get;
            set;
        }


        #region IActivity Members
        /// <summary>
        /// Is task completed
        /// </summary>
        public bool CanComplete()
        {
            return true;
        }

        /// <summary>
        /// Can Start task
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
            // The single "Completed" outcome is returned whatever Execute did.
            return new List<string> { "Completed" };
        }

        /// <summary>
        /// Execute the task
        /// </summary>
        public List<string> Execute()
        {
            ProjectWorkflowInput projectWorkFlowInput = null;
            // Any missing piece on the XML path, or an input of another type, leaves
            // projectWorkFlowInput null, which later gives an empty result.
            if (Inputs[0] is WFXmlInput)
            {
                string xml = (Inputs[0] as WFXmlInput).XmlInput;
                if (xml != null)
                {
                    // A null or blank value stops here quietly; a non-blank value that is not a
                    // Guid makes Guid.Parse throw FormatException.
                    string projectID = XmlHelper.EvaluateXPath("//Project/Id", xml);
                    if (projectID != null && !String.IsNullOrWhiteSpace(projectID))
                    {
                        Project project = ServiceLocator.Resolve<IProjectService>().GetProjectById(Guid.Parse(projectID));
                        if (project != null)
                        {
                            // The tenant comes from the current user's identity, not from the
                            // project record.
                            projectWorkFlowInput = new ProjectWorkflowInput
                            {
                                TenantId = UserIdentity.TenantID,
                                Project = project
                            };

                            // Runs only on the XML path; a ProjectWorkflowInput passed in directly
                            // is used as given, without this step.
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
            if (projectWorkFlowInput != null)
            {
                Dictionary<string, List<string>> dictOwnerDetail = new Dictionary<string, List<string>>();

                // One entry: the "ProjectApproval" key maps to a one-item list holding the
                // project's ProjectOwner value as it stands.
                dictOwnerDetail.Add("ProjectApproval", new List<string> { projectWorkFlowInput.Project.ProjectOwner });

                // The null is cast to BatchRepository only to choose that constructor overload.
                WorkflowTaskActorService workflowTaskActorService = new WorkflowTaskActorService((NorbeVex.WorkFlow.SqlDAL.BatchRepository)null);

                // "Assigned" is added only after this call returns, using the input's TenantId
                // rather than the project's.
                workflowTaskActorService.UpdateDynamicTaskDetailsByWfInstanceId(TaskInstanceService.WorkflowInstanceService.InstanceId, dictOwnerDetail, projectWorkFlowInput.TenantId); 
                lstResult.Add("Assigned");
            }
            // Empty when no project input could be built.
            return lstResult;
        }

        /// <summary>
        /// Is Task expired
        /// </summary>
        public bool HasExpired()
        {
            return false;
        }

        #endregion
    }

    [DataContract]
    [Serializable]
    public class AssignApproverActivityDefinition : DLLTaskActivityDefinition
    {
        /// <summary>
        /// Stores the full type name, ProjectManagement.Workflow.Activities.AssignApproverActivity,
        /// and the simple name of the assembly that holds it.
        /// </summary>
        public AssignApproverActivityDefinition()
        {
            FullyQualifiedType = typeof(AssignApproverActivity).FullName;
            Assembly = typeof(AssignApproverActivity).Assembly.GetName().Name;
        }
    }
}
