using ProjectManagement.Model;
using ProjectManagement.ServiceContracts;
using System;
using System.Collections.Generic;
using NorbeVex.Library;
using NorbeVex.View;


namespace ProjectManagement.ServiceProxies
{
    /// <summary>
    /// Represents the EmployeeTask Service proxy class.
    /// </summary>
    public static class EmployeeTaskServiceProxy
    {
        /// <summary>
        /// To search the employee tasks
        /// </summary>
        /// <param name="employeeTaskSearchCondition"></param>
        /// <returns></returns>
        public static Dictionary<string, EmployeeTask> SearchEmployeeTask(EmployeeTaskSearchCondition employeeTaskSearchCondition)
        {

            // Each call resolves a fresh contract from the service locator; nothing is cached in
            // this static class.
            IEmployeeTaskService channelService = ServiceLocator.Resolve<IEmployeeTaskService>();

            // Passes the condition through unchanged; a null condition is not checked here.
            return channelService.SearchEmployeeTask(employeeTaskSearchCondition);
        }

        /// <summary>
        /// To get the employee task by its id
        /// </summary>
        /// <returns></returns>
        public static EmployeeTask GetEmployeeTaskById(Guid employeeTaskId)
        {

            IEmployeeTaskService channelService = ServiceLocator.Resolve<IEmployeeTaskService>();

            // No null handling here; whatever the service returns for an unknown id goes back to
            // the caller.
            return channelService.GetEmployeeTaskById(employeeTaskId);
        }

        /// <summary>
        /// To add new employee task
        /// </summary>
        /// <param name="employeeTask"></param>
        /// <returns></returns>
        public static Guid AssignTask(EmployeeTask employeeTask)
        {
            // Returns the id the service gives back for the new assignment.
            IEmployeeTaskService channelService = ServiceLocator.Resolve<IEmployeeTaskService>();

            return channelService.AssignTask(employeeTask);

        }

        /// <summary>
        /// To update the employee task status
        /// </summary>
        /// <param name="employeeTask"></param>
        public static void UpdateTaskStatus(EmployeeTask employeeTask)
        {
            // Only forwards the entity; which fields count as the status is decided by the
            // service.
            IEmployeeTaskService channelService = ServiceLocator.Resolve<IEmployeeTaskService>();

            channelService.UpdateTaskStatus(employeeTask);
        }

        /// <summary>
        /// To delete the employee task
        /// </summary>
        /// <param name="employeeTaskId"></param>
        public static void DeleteEmployeeTask(Guid employeeTaskId)
        {
            // Any service failure surfaces to the caller, since no exception is caught.
            IEmployeeTaskService channelService = ServiceLocator.Resolve<IEmployeeTaskService>();

            channelService.DeleteEmployeeTask(employeeTaskId);
        }
    }
}
