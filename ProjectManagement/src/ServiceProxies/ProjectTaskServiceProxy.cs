using System;
using System.Collections.Generic;
using ProjectManagement.Model;
using ProjectManagement.ServiceContracts;
using NorbeVex.Library;
using NorbeVex.View;

namespace ProjectManagement.ServiceProxies
{
    /// <summary>
    /// Represents the ProjectTask Service proxy class.
    /// </summary>
    public static class ProjectTaskServiceProxy
    {
        /// <summary>
        /// To add new project task
        /// </summary>
        /// <param name="projectTask"></param>
        /// <returns></returns>
        public static Guid AddProjectTask(ProjectTask projectTask)
        {

            // Tenant is not set here; ProjectTask.TenantId always reads the current identity
            // instead.
            IProjectTaskService channelService = ServiceLocator.Resolve<IProjectTaskService>();

            // Returns the id the service gives back for the new task.
            return channelService.AddProjectTask(projectTask);
        }

        /// <summary>
        /// To update the project task details
        /// </summary>
        /// <param name="projectTask"></param>
        public static void UpdateProjectTask(ProjectTask projectTask)
        {

            IProjectTaskService channelService = ServiceLocator.Resolve<IProjectTaskService>();

            // No merge or null check here; the full object is forwarded.
            channelService.UpdateProjectTask(projectTask);
        }

        /// <summary>
        /// To delete the project task
        /// </summary>
        /// <param name="projectTaskId"></param>
        public static void DeleteProjectTask(Guid projectTaskId)
        {

            IProjectTaskService channelService = ServiceLocator.Resolve<IProjectTaskService>();

            // Failures from the service propagate to the caller.
            channelService.DeleteProjectTask(projectTaskId);
        }

        /// <summary>
        /// To search the project tasks
        /// </summary>
        /// <param name="condition"></param>
        /// <returns></returns>
        public static Dictionary<string, ProjectTask> SearchProjectTasks(ProjectTaskSearchCondition condition)
        {

            IProjectTaskService channelService = ServiceLocator.Resolve<IProjectTaskService>();

            // Null lists in the condition are forwarded unchanged, so the service decides what a
            // null or empty filter means.
            return channelService.SearchProjectTasks(condition);
        }

        /// <summary>
        /// To get the project task by its id
        /// </summary>
        /// <returns></returns>
        public static ProjectTask GetProjectTaskById(Guid projectTaskId)
        {

            IProjectTaskService channelService = ServiceLocator.Resolve<IProjectTaskService>();

            // An unknown id gives whatever the service returns.
            return channelService.GetProjectTaskById(projectTaskId);

        }

        /// <summary>
        /// To get the project task by its employee
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, ProjectTask> GetProjectTaskByEmployee(string employeeId, Guid projectId)
        {

            IProjectTaskService channelService = ServiceLocator.Resolve<IProjectTaskService>();

            // The employee id is a string while the project id is a GUID, matching the search
            // condition types.
            return channelService.GetProjectTaskByEmployee(employeeId,projectId);

        }

        /// <summary>
        /// To get the project task ids by its project id
        /// </summary>
        /// <param name="projectId">Project Id</param>
        /// <returns></returns>
        public static List<Guid> GetTaskIdsByProjectId(Guid projectId)
        {

            IProjectTaskService channelService = ServiceLocator.Resolve<IProjectTaskService>();
            // Returns only ids, for callers that need no task details.
            return channelService.GetTaskIdsByProjectId(projectId);

        }

        /// <summary>
        /// To get the project Tasks IdList by projectIdlist
        /// </summary>
        /// <returns></returns>
        public static Dictionary<Guid, List<Guid>> GetProjectTaskByProjectIds(List<Guid> projectIds)
        {

            IProjectTaskService channelService = ServiceLocator.Resolve<IProjectTaskService>();

            // The result maps each project id to its task ids; the input list is passed through
            // unchecked, even when empty or null.
            return channelService.GetProjectTaskByProjectIds(projectIds);
        }

    }
}
