using System;
using System.Collections.Generic;
using ProjectManagement.Model;
using ProjectManagement.ServiceContracts;
using NorbeVex.Library;
using NorbeVex.View;

namespace ProjectManagement.ServiceProxies
{
    /// <summary>
    /// Represents the Project Service proxy class.
    /// </summary>
    public static class ProjectServiceProxy
    {
        /// <summary>
        /// To add new project
        /// </summary>
        /// <param name="project"></param>
        /// <returns></returns>
        public static Guid AddProject(Project project)
        {

            // Resolved on every call, so registration in the service locator must happen before
            // first use.
            IProjectService channelService = ServiceLocator.Resolve<IProjectService>();

            // Returns the id the service gives back for the new project.
            return channelService.AddProject(project);
        }

        /// <summary>
        /// To update the project details
        /// </summary>
        /// <param name="project"></param>
        public static void UpdateProject(Project project)
        {

            IProjectService channelService = ServiceLocator.Resolve<IProjectService>();

            // No local validation; the whole project object goes to the service as is.
            channelService.UpdateProject(project);
        }

        /// <summary>
        /// To delete the project
        /// </summary>
        /// <param name="projectId"></param>
        public static void DeleteProject(Guid projectId)
        {

            IProjectService channelService = ServiceLocator.Resolve<IProjectService>();

            // Deletion is forwarded directly; any effect on the project's tasks belongs to the
            // service.
            channelService.DeleteProject(projectId);
        }

        /// <summary>
        /// To search the projects
        /// </summary>
        /// <param name="projectSearchCondition"></param>
        /// <returns></returns>
        public static Dictionary<string, Project> SearchProject(ProjectSearchCondition projectSearchCondition)
        {

            IProjectService channelService = ServiceLocator.Resolve<IProjectService>();

            // Result keys are strings and come from the service; the condition is not checked
            // here.
            return channelService.SearchProject(projectSearchCondition);
        }

        /// <summary>
        /// To get the project by its id
        /// </summary>
        /// <returns></returns>
        public static Project GetProjectById(Guid projectId)
        {

            IProjectService channelService = ServiceLocator.Resolve<IProjectService>();

            // An unknown id gives whatever the service returns, with no null check here.
            return channelService.GetProjectById(projectId);

        }

        /// <summary>
        /// To get the project details by its employee
        /// </summary>
        /// <param name="employeeId">Employee Id</param>
        /// <param name="tenantId">tenant Id</param>
        /// <returns></returns>
        public static Dictionary<string, Project> GetProjectDetailsByEmployeeId(string employeeId, Guid tenantId)
        {
            // The tenant is passed explicitly here and is not taken from the user identity.
            IProjectService channelService = ServiceLocator.Resolve<IProjectService>();
            return channelService.GetProjectDetailsByEmployeeId(employeeId, tenantId);
        }
    }
}
