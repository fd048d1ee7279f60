/*
 * WCF service contract for employee tasks: assigning a task returns a Guid, lookups and deletes go
 * by Guid, and searches return dictionaries keyed by string.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using ProjectManagement.Model;

namespace ProjectManagement.ServiceContracts
{
    /// <summary>
    /// Interface for Employee Task operations
    /// </summary>
    [ServiceContract]
    public interface IEmployeeTaskService
    {
        [OperationContract]
        Dictionary<string, EmployeeTask> SearchEmployeeTask(EmployeeTaskSearchCondition employeeTaskSearchCondition);

        [OperationContract]
        EmployeeTask GetEmployeeTaskById(Guid employeeTaskId);

        [OperationContract]
        Guid AssignTask(EmployeeTask employeeTask);

        /// <summary>
        /// Status changes are sent as a whole EmployeeTask object, not as an id and status pair.
        /// </summary>
        [OperationContract]
        void UpdateTaskStatus(EmployeeTask employeeTask);

        [OperationContract]
        void DeleteEmployeeTask(Guid employeeTaskId);

        
    }
}
