/*
 * Adds a project-name duplicate check and a project-reference check to the generic project data
 * access contract.
 */
using System;
using NorbeVex.DAL;
using ProjectManagement.Model;

namespace ProjectManagement.DAL
{
    public interface IProjectDAL : IEntityDAL<Project>
    {
        bool CheckDuplicateProjectName(Guid projectId, string projectName);

        bool IsProjectReferred(Guid projectId);
    }
}
