/*
 * Exposes search, lookup by id, assignment, status update and deletion of employee task records.
 * Search, assignment, status update and deletion first ask AccessControlProxy whether the caller
 * holds a named privilege. Each method then resolves an IEmployeeTaskDAL on every call and sends
 * it a request object. Entity validation and database failures are passed to
 * ExceptionService.HandleException and rethrown wrapped in ProjectManagementException. When
 * ProjectManagementSettings.UseUserEntityPermission is set, assignment and deletion also grant or
 * remove the employee's permission on the project.
 */
using NorbeVex.Library;
using System;
using System.Collections.Generic;
using System.Data.Common;
using NorbeVex.Model.AccessControlManagement;
using NorbeVex.Model.ViewManagement;
using NorbeVex.ServiceContracts.ViewManagement;
using NorbeVex.Model.TenantManagement;
using NorbeVex.Services;
using NorbeVex.Services.ViewManagement; 
using NorbeVex.ServiceProxies.AccessControlManagement;
using NorbeVex.ServiceContracts.AccessControlManagement;
using NorbeVex.Rules.Execution;
using NorbeVex.Library.DataAccessLayer;
using ProjectManagement.Model;
using ProjectManagement.DAL;
using ProjectManagement.Helper;
using ProjectManagement.ServiceContracts;
using System.Data.Entity.Validation;

namespace ProjectManagement.Services
{
    public class EmployeeTaskService : BaseService, IEmployeeTaskService
    {
        /// <summary>
        /// Searches the Employee Task
        /// </summary>
        public Dictionary<string, EmployeeTask> SearchEmployeeTask(EmployeeTaskSearchCondition employeeTaskSearchCondition)
        {
            // The argument check runs before the privilege check, so a null condition fails
            // without calling AccessControlProxy.
            Guard.Null("EmployeeTaskSerachCondition", employeeTaskSearchCondition);

            // The privilege is checked against the caller's user id and tenant id. A refusal is
            // thrown outside the try block, so it reaches the caller as
            // UnauthorizedAccessException and is not wrapped.
            if (!AccessControlProxy.CheckTenantAccessPrivilege(UserIdentity.UserId,"Search_EmployeeTask", UserIdentity.TenantID))
            {
                throw new UnauthorizedAccessException("You do not have permission to search employee tasks!");
            }

            try
            {
                IEmployeeTaskDAL employeeTaskDAL = DALImplementationFactory.Resolve<IEmployeeTaskDAL>();

                // The whole search condition goes to the DAL, and its string-keyed result is
                // returned as is, with no filtering here.
                return employeeTaskDAL.Search(new NorbeVex.DAL.DataSearchRequest(employeeTaskSearchCondition));
            }
            catch (DbEntityValidationException eve)
            {
                // The exception is handed to ExceptionService before wrapping, and it is also kept
                // as the inner exception of the one thrown.
                ExceptionService.HandleException(eve);
                throw new ProjectManagementException("Exception while getting employee task details based on the search condition.", eve);
            }
            catch (DbException dbexc)
            {
                ExceptionService.HandleException(dbexc);
                throw new ProjectManagementException("Exception while getting employee task details based on the search condition.", dbexc);
            }
        }

        /// <summary>
        /// Get Employee Task detail based on the Employee Task Id
        /// </summary>
        public EmployeeTask GetEmployeeTaskById(Guid employeeTaskId)
        {
            // No privilege check is made here; DeleteEmployeeTask calls this method after making
            // its own check.
            Guard.NullGuid("EmployeeTaskId", employeeTaskId);

            try
            {
                IEmployeeTaskDAL employeeTaskDAL = DALImplementationFactory.Resolve<IEmployeeTaskDAL>();

                // The Guid is sent as text. DeleteEmployeeTask treats a null result as a missing
                // task.
                return employeeTaskDAL.Fetch(new NorbeVex.DAL.DataFetchRequest(employeeTaskId.ToString()));
            }
            catch (DbEntityValidationException eve)
            {
                ExceptionService.HandleException(eve);
                throw new ProjectManagementException("Exception while getting employee task details.", eve);
            }
            catch (DbException dbexc)
            {
                ExceptionService.HandleException(dbexc);
                throw new ProjectManagementException("Exception while getting employee task details.", dbexc);
            }
        }

        /// <summary>
        /// Assigns the Task to Employee
        /// </summary>
        public Guid AssignTask(EmployeeTask employeeTask)
        {
            Guard.Null("EmployeeTask", employeeTask);
            // All three argument checks run before the privilege check and before the DAL is
            // resolved.
            Guard.NullGuid("EmployeeTask.ProjectTaskId", employeeTask.ProjectTaskId, true);
            Guard.NullOrEmpty("EmployeeTask.EmployeeId", employeeTask.EmployeeId, true);

            if (!AccessControlProxy.CheckTenantAccessPrivilege(UserIdentity.UserId,"Assign_Task", UserIdentity.TenantID))
            {
                throw new UnauthorizedAccessException("You do not have permission to Assign Task!");
            }

            try
            {
                IEmployeeTaskDAL employeeTaskDAL = DALImplementationFactory.Resolve<IEmployeeTaskDAL>();

                // The duplicate test gets the Id the caller supplied, before a new Id is generated
                // below, along with the employee and project task ids. A match stops with
                // TaskAssignedException, and nothing is created.
                if (employeeTaskDAL.IsTaskAssigned(employeeTask.Id, employeeTask.EmployeeId, employeeTask.ProjectTaskId))
                {
                    throw new TaskAssignedException("The given task is already assigned to this employee.");
                }

                // Any caller-supplied Id is replaced, so the returned value is this new Guid.
                // CreatedOn uses local time, and each new assignment starts active with TaskStatus
                // "Progress".
                employeeTask.Id = Guid.NewGuid();
                employeeTask.CreatedOn = DateTime.Now;
                employeeTask.Status = true;
                employeeTask.TaskStatus = "Progress";

                employeeTaskDAL.Create(new NorbeVex.DAL.DataCreateRequest(employeeTask));
                
                // The project task is looked up only after the create call. If this lookup or the
                // permission grant fails, the create request has already been sent.
                ProjectTask projectTask = ServiceLocator.Resolve<IProjectTaskService>().GetProjectTaskById(employeeTask.ProjectTaskId);
                
                // With the setting on but no project task found, the assignment still succeeds,
                // and no permission is granted.
                if (ProjectManagementSettings.UseUserEntityPermission && projectTask != null)
                {
                    ProjectHelper.AddProjectPermissionToUser(projectTask.ProjectId, employeeTask.EmployeeId, false);
                }

                return employeeTask.Id;
            }
            catch(NorbeVex.ServiceContracts.AccessControlManagement.UserEntityPermissionException ex)
            {
                // A failure while granting the permission gets its own message, separate from the
                // database-failure messages below.
                ExceptionService.HandleException(ex);
                throw new ProjectManagementException("Exception while adding project permission.", ex);
            }
            catch (DbEntityValidationException eve)
            {
                ExceptionService.HandleException(eve);
                throw new ProjectManagementException("Exception while assign the task to employee.", eve);
            }
            catch (DbException dbexc)
            {
                ExceptionService.HandleException(dbexc);
                throw new ProjectManagementException("Exception while assign the task to employee.", dbexc);
            }
        }

        /// <summary>
        /// Updates the Task status
        /// </summary>
        public void UpdateTaskStatus(EmployeeTask employeeTask)
        {
            Guard.Null("EmployeeTask", employeeTask);
            // Only the Id is checked; the other fields are sent as the caller set them.
            Guard.NullGuid("EmployeeTask.Id", employeeTask.Id, true);

            if (!AccessControlProxy.CheckTenantAccessPrivilege(UserIdentity.UserId,"Update_TaskStatus", UserIdentity.TenantID))
            {
                throw new UnauthorizedAccessException("You do not have permission to update task status!");
            }

            try
            {
                // UpdatedOn and Status are overwritten on every call, so a status update always
                // marks the record active.
                employeeTask.UpdatedOn = DateTime.Now;
                employeeTask.Status = true;

                IEmployeeTaskDAL employeeTaskDAL = DALImplementationFactory.Resolve<IEmployeeTaskDAL>();

                // The record is located by Identifier, read through a cast to
                // ProjectManagement.Model.EmployeeTask, and the whole object is sent as the new
                // values.
                employeeTaskDAL.Update(new NorbeVex.DAL.DataUpdateRequest((employeeTask as ProjectManagement.Model.EmployeeTask).Identifier, employeeTask));
            }
            catch (DbEntityValidationException eve)
            {
                ExceptionService.HandleException(eve);
                throw new ProjectManagementException("Exception while updating employee task status.", eve);
            }
            catch (DbException dbexc)
            {
                ExceptionService.HandleException(dbexc);
                throw new ProjectManagementException("Exception while updating employee task status.", dbexc);
            }
        }

        /// <summary>
        /// Deletes the Employee Task
        /// </summary>
        public void DeleteEmployeeTask(Guid employeeTaskId)
        {
            Guard.NullGuid("employeeTaskId", employeeTaskId);

            if (!AccessControlProxy.CheckTenantAccessPrivilege(UserIdentity.UserId,"Delete_EmployeeTask", UserIdentity.TenantID))
            {
                throw new UnauthorizedAccessException("You do not have permission to delete employee Task!");
            }

            try
            {
                IEmployeeTaskDAL employeeTaskDAL = DALImplementationFactory.Resolve<IEmployeeTaskDAL>();

                // Deletion stops with EmployeeTaskDeletedException when IsTaskRejected returns
                // false for this task.
                if (!employeeTaskDAL.IsTaskRejected(employeeTaskId))
                {
                    throw new EmployeeTaskDeletedException("You have only permission for delete task which is rejected by employee");
                }

                // Fetching through GetEmployeeTaskById means database failures at this step are
                // first wrapped by that method.
                EmployeeTask employeeTask = GetEmployeeTaskById(employeeTaskId);
                if (employeeTask == null)
                {
                    // ArgumentException is not handled by any catch clause below, so it reaches
                    // the caller unwrapped.
                    throw new ArgumentException("Employee Task details not available.");
                }

                // The loaded navigation property is used when present; otherwise the project task
                // service is asked. Either way it is resolved before the delete, so its ProjectId
                // is available for the permission cleanup afterwards.
                ProjectTask projectTask = employeeTask.ProjectTask != null
                                              ? employeeTask.ProjectTask
                                              : ServiceLocator.Resolve<IProjectTaskService>().GetProjectTaskById(employeeTask.ProjectTaskId);
                
                // The delete request carries both the id as text and the fetched entity.
                employeeTaskDAL.Delete(new NorbeVex.DAL.DataDeleteRequest( employeeTaskId.ToString(), employeeTask));

                // All four conditions must hold before a permission is removed: the setting is on,
                // a project task was found, the employee id is not blank, and CheckEmployeeTask
                // returns false for that employee and project. With the setting off, the row is
                // deleted and permissions stay as they are.
                if (ProjectManagementSettings.UseUserEntityPermission && projectTask!=null
                    && !string.IsNullOrWhiteSpace(employeeTask.EmployeeId) && !employeeTaskDAL.CheckEmployeeTask(employeeTask.EmployeeId, projectTask.ProjectId))
                {
                    // Permissions are removed for the single project id, under the tenant id of
                    // the deleted task and the entity identifier of a new Project instance.
                    ServiceLocator.Resolve<NorbeVex.ServiceContracts.AccessControlManagement.IUserEntityPermissionService>().
                        DeletePermissions(employeeTask.EmployeeId, employeeTask.TenantId.ToString(), new Project().EntityIdentifier, 
                        new string[] { projectTask.ProjectId.ToString()});            
                }
            }
            catch (NorbeVex.ServiceContracts.AccessControlManagement.UserEntityPermissionException ex)
            {
                // As in AssignTask, the permission failure is wrapped; the delete request was
                // already sent before this point.
                ExceptionService.HandleException(ex);
                throw new ProjectManagementException("Exception while deleting project permission.", ex);
            }
            catch (DbEntityValidationException eve)
            {
                ExceptionService.HandleException(eve);
                throw new ProjectManagementException("Exception while deleting the employee task details.", eve);
            }
            catch (DbException dbexc)
            {
                ExceptionService.HandleException(dbexc);
                throw new ProjectManagementException("Exception while deleting the employee task details.", dbexc);
            }
        }
    }
}
