/*
 * WCF service contract for project tasks: lifecycle operations, a condition search, and lookups by
 * id, by employee within a project, and by project.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using ProjectManagement.Model;

namespace ProjectManagement.ServiceContracts
{
    /// <summary>
    /// Interface for Project Task operations
    /// </summary>
    [ServiceContract]
    public interface IProjectTaskService
    {
        [OperationContract]
        Guid AddProjectTask(ProjectTask projectTask);

        [OperationContract]
        void UpdateProjectTask(ProjectTask projectTask);

        [OperationContract]
        void DeleteProjectTask(Guid projectTaskId);

        [OperationContract]
        Dictionary<string, ProjectTask> SearchProjectTasks(ProjectTaskSearchCondition condition);

        [OperationContract]
        ProjectTask GetProjectTaskById(Guid projectTaskId);

        /// <summary>
        /// Results are keyed by string, as in the condition search.
        /// </summary>
        [OperationContract]
        Dictionary<string, ProjectTask> GetProjectTaskByEmployee(string employeeId,Guid projectId);

        [OperationContract]
        List<Guid> GetTaskIdsByProjectId(Guid projectId);

        /// <summary>
        /// Batch lookup whose result maps project Guids to lists of task Guids, rather than to full
        /// task objects.
        /// </summary>
        [OperationContract]
        Dictionary<Guid, List<Guid>> GetProjectTaskByProjectIds(List<Guid> projectIds);


    }
}
