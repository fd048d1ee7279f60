/*
 * Adds a per-project duplicate task-name check and an employee-task reference check to the generic
 * project-task data access.
 */
using System;
using NorbeVex.DAL;
using ProjectManagement.Model;

namespace ProjectManagement.DAL
{
    internal interface IProjectTaskDAL : IEntityDAL<ProjectTask>
    {
        bool CheckDuplicateProjectTaskName(Guid projectTaskId, string projectTaskName, Guid projectId);

        bool IsProjectTaskReferred(Guid projectTaskId);
    }
}
