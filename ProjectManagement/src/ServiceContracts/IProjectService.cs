/*
 * WCF service contract for adding, updating, deleting, searching and fetching projects; adding
 * returns a Guid and searches return string-keyed dictionaries.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using NorbeVex.Model.LicenseManagement;
using ProjectManagement.Model;

namespace ProjectManagement.ServiceContracts
{
    /// <summary>
    /// Contract to handle project related operations
    /// </summary>
    [ServiceContract]
    public interface IProjectService
    {
        [OperationContract]
        Guid AddProject(Project project);

        [OperationContract]
        void UpdateProject(Project project);

        [OperationContract]
        void DeleteProject(Guid projectId);

        [OperationContract]
        Dictionary<string, Project> SearchProject(ProjectSearchCondition projectSearchCondition);

        /// <summary>
        /// The workflow activities call this with the Guid parsed from their XML //Project/Id value
        /// and skip building their input when it returns null.
        /// </summary>
        [OperationContract]
        Project GetProjectById(Guid projectId);

        [OperationContract]
        Dictionary<string, Project> GetProjectDetailsByEmployeeId(string employeeId, Guid tenantId);

    }
}
