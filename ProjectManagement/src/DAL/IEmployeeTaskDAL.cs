/*
 * Adds three yes/no checks to the generic employee-task data access: assignment, rejection, and an
 * employee's tasks within a project.
 */
using System;
using NorbeVex.DAL;
using ProjectManagement.Model;

namespace ProjectManagement.DAL
{
    internal interface IEmployeeTaskDAL:IEntityDAL<EmployeeTask>
    {
        bool IsTaskAssigned(Guid employeeTaskId, string employeeId,Guid taskId);

        bool IsTaskRejected(Guid employeeTaskId);

        bool CheckEmployeeTask(string employeeId, Guid projectId);
    }
}
