/*
 * Carries out create, update, delete and lookup of project tasks for the current user's tenant.
 * Writes, searches and employee lookups first check a named tenant privilege through the access
 * control proxy, then resolve the task data layer from the factory. Add and Update first run
 * ValidateProjectTask, which loads the parent project and checks the estimated dates against its
 * range. Every successful write then removes the parent project from the project cache. Each
 * public method passes DbEntityValidationException and DbException to the exception service and
 * rethrows them wrapped in ProjectManagementException. Lookups by employee or project go through
 * the employee task and project services from the service locator.
 */
#region
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Entity.Validation;

using System.Linq;
using System.Transactions;
using NorbeVex.DAL;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Model;
using NorbeVex.ServiceProxies.AccessControlManagement;
using NorbeVex.Services;
using NorbeVex.View;
using ProjectManagement.DAL;
using ProjectManagement.Model;
using ProjectManagement.ServiceContracts;
#endregion

namespace ProjectManagement.Services
{
    /// <summary>
    /// Internal, so other code reaches it through IProjectTaskService.
    /// </summary>
    internal class ProjectTaskService : BaseService, IProjectTaskService
    {
        /// <summary>
        /// Adds the project task.
        /// </summary>
        /// <param name="projectTask">The project task.</param>
        /// <returns>
        /// The primary key of the inserted object.
        /// </returns>
        /// <exception cref="System.UnauthorizedAccessException">
        /// You do not have permission to create Task!
        /// </exception>
        /// <exception cref="ProjectManagement.Model.DuplicateProjectTaskName">Task name is already exists.</exception>
        /// <exception cref="ProjectManagement.Model.ProjectManagementException"></exception>
        public Guid AddProjectTask(ProjectTask projectTask)
        {
            Guard.Null("ProjectTask", projectTask);

            // Validation runs before the permission and duplicate checks. Using DateTime.Now as
            // the reference date means a new task's start date must be today or later, and within
            // the project range.
            ValidateProjectTask(projectTask,DateTime.Now);
            
            // Each operation checks its own privilege name; this one checks Add_ProjectTask.
            if (!AccessControlProxy.CheckTenantAccessPrivilege(UserIdentity.UserId, "Add_ProjectTask", UserIdentity.TenantID))
            {
                throw new UnauthorizedAccessException("You do not have permission to create Task!");
            }

            try
            {
                IProjectTaskDAL dalCollection = DALImplementationFactory.Resolve<IProjectTaskDAL>();
                // The duplicate check runs before the new Id is assigned, so it receives whatever
                // Id the caller set on the task.
                if (dalCollection.CheckDuplicateProjectTaskName(projectTask.Id, projectTask.TaskName, projectTask.ProjectId))
                    throw new DuplicateProjectTaskName("Task name is already exists.");
                // Id and CreatedOn are always set here, replacing any values from the caller; the
                // generated Id is what the method returns.
                projectTask.Id = Guid.NewGuid();
                projectTask.CreatedOn = DateTime.Now;
                dalCollection.Create(new DataCreateRequest(projectTask));
                //We remove the the parent project from cache,
                //so that tasks count will be incremented when is build the view model.
                ProjectCachingService.RemoveProjectFromCache(projectTask.ProjectId, UserIdentity.TenantID);
                return projectTask.Id;
            }
            catch (DbEntityValidationException ex)
            {
                ExceptionService.HandleException(ex);
                // Only these two exception types are wrapped. UnauthorizedAccessException and
                // DuplicateProjectTaskName are not caught by these blocks and reach the caller
                // unwrapped.
                throw new ProjectManagementException("Exception while creating new task.", ex);
            }
            catch (DbException ex)
            {
                ExceptionService.HandleException(ex);
                throw new ProjectManagementException("Exception while creating new task.", ex);
            }
        }

        /// <summary>
        /// Updates the project task.
        /// </summary>
        /// <param name="projectTask">The project task.</param>
        /// <exception cref="System.UnauthorizedAccessException">
        /// You do not have permission to update Task!
        /// </exception>
        /// <exception cref="ProjectManagement.Model.DuplicateProjectTaskName">Task name is already exists</exception>
        /// <exception cref="ProjectManagement.Model.ProjectManagementException"></exception>
        public void UpdateProjectTask(ProjectTask projectTask)
        {
            Guard.Null("ProjectTask", projectTask);
            Guard.NullGuid("ProjectTaskID", projectTask.Id);
            // The stored task is read before validation so that its saved start date can serve as
            // the reference date.
            ProjectTask existingProjectTask = GetProjectTaskById(projectTask.Id);
            // Example: a task stored with a start date three days ago can be saved again with that
            // same start date, although a new task could not start in the past. When no task is
            // stored, or its start date is unset (MinValue), today is the reference instead.
            DateTime fromDate = existingProjectTask != null && existingProjectTask.Estimated_StartDate != DateTime.MinValue ? existingProjectTask.Estimated_StartDate : DateTime.Now;
            ValidateProjectTask(projectTask, fromDate);

            if (!AccessControlProxy.CheckTenantAccessPrivilege(UserIdentity.UserId, "Edit_ProjectTask", UserIdentity.TenantID))
            {
                throw new UnauthorizedAccessException("You do not have permission to update Task!");
            }

            try
            {
                IProjectTaskDAL dalCollection = DALImplementationFactory.Resolve<IProjectTaskDAL>();
                // Unlike in AddProjectTask, the Id passed here is the stored task's own Id.
                if (dalCollection.CheckDuplicateProjectTaskName(projectTask.Id, projectTask.TaskName, projectTask.ProjectId))
                    throw new DuplicateProjectTaskName("Task name is already exists");

                projectTask.UpdatedOn = DateTime.Now;
                // Identifier mirrors Id as a string, and the update request is keyed by that same
                // string.
                projectTask.Identifier = projectTask.Id.ToString();
                dalCollection.Update(new DataUpdateRequest(projectTask.Id.ToString(), projectTask));
               // As in AddProjectTask, the cached parent project is dropped after the write.
               ProjectCachingService.RemoveProjectFromCache(projectTask.ProjectId, UserIdentity.TenantID);
            }
            catch (DbEntityValidationException ex)
            {
                ExceptionService.HandleException(ex);
                throw new ProjectManagementException("Exception while updating task.", ex);
            }
            catch (DbException ex)
            {
                ExceptionService.HandleException(ex);
                throw new ProjectManagementException("Exception while updating task.", ex);
            }
        }

        /// <summary>
        /// Deletes the project task.
        /// </summary>
        /// <param name="projectTaskId">The project task identifier.</param>
        /// <exception cref="System.UnauthorizedAccessException">
        /// You do not have permission to delete the Task!
        /// </exception>
        /// <exception cref="ProjectManagement.Model.ProjectTaskReferredException">You can't delete the project task because it is assigned to employee.</exception>
        /// <exception cref="System.ArgumentException">Project Task details are not available.</exception>
        /// <exception cref="ProjectManagement.Model.ProjectManagementException"></exception>
        public void DeleteProjectTask(Guid projectTaskId)
        {
            Guard.NullGuid("projectTaskId", projectTaskId);
            if (!AccessControlProxy.CheckTenantAccessPrivilege(UserIdentity.UserId, "Delete_ProjectTask", UserIdentity.TenantID))
            {
                throw new UnauthorizedAccessException("You do not have permission to delete the Task!");
            }

            try
            {
                IProjectTaskDAL dalCollection = DALImplementationFactory.Resolve<IProjectTaskDAL>();
                // The referral check comes before the task is loaded, so a referred task is
                // rejected even if the fetch below would find nothing.
                if (dalCollection.IsProjectTaskReferred(projectTaskId))
                    throw new ProjectTaskReferredException("You can't delete the project task because it is assigned to employee.");

                ProjectTask projectTask = GetProjectTaskById(projectTaskId);
                if (projectTask == null)
                {
                    // This is thrown inside the try, but neither catch block handles
                    // ArgumentException, so callers receive it unwrapped.
                    throw new ArgumentException("Project Task details are not available.");
                }
                // The project Id is captured before the delete so that the cache can still be
                // cleared afterwards.
                Guid projectId = projectTask.ProjectId;
                dalCollection.Delete(new DataDeleteRequest(projectTaskId.ToString(), projectTask));
               ProjectCachingService.RemoveProjectFromCache(projectId, UserIdentity.TenantID);
            }
            catch (DbEntityValidationException ex)
            {
                ExceptionService.HandleException(ex);
                throw new ProjectManagementException("Exception while deleting task details.", ex);
            }
            catch (DbException ex)
            {
                ExceptionService.HandleException(ex);
                throw new ProjectManagementException("Exception while deleting task details.", ex);
            }
        }

        /// <summary>
        /// Searches the project tasks.
        /// </summary>
        /// <param name="projectTaskSearchCondition">The project task search condition.</param>
        /// <returns></returns>
        /// <exception cref="System.UnauthorizedAccessException">
        /// You do not have permission to search the Task!
        /// </exception>
        /// <exception cref="ProjectManagement.Model.ProjectManagementException"></exception>
        public Dictionary<string, ProjectTask> SearchProjectTasks(ProjectTaskSearchCondition projectTaskSearchCondition)
        {
            Guard.Null("projectTaskSearchCondition", projectTaskSearchCondition);

            if (!AccessControlProxy.CheckTenantAccessPrivilege(UserIdentity.UserId, "Search_ProjectTask", UserIdentity.TenantID))
            {
                throw new UnauthorizedAccessException("You do not have permission to search the Task!");
            }
            try
            {
                IProjectTaskDAL dalCollection = DALImplementationFactory.Resolve<IProjectTaskDAL>();
                Dictionary<string, ProjectTask> projectTasks = dalCollection.Search(new DataSearchRequest(projectTaskSearchCondition));
                // An empty or missing result is returned as null, not as an empty dictionary, so
                // callers must check for null.
                if (projectTasks == null || projectTasks.Count <= 0)
                {
                    return null;
                }

                foreach (ProjectTask projectTask in projectTasks.Values)
                {
                    projectTask.Identifier = projectTask.Id.ToString();
                }

                // Tasks arrive with TaskPriority holding a master-data key, and the loop below
                // replaces it with the matching entry's Priority_Name.
                Dictionary<string, Priority> taskPriorityList = MasterDataHelper.GetMasterDataList<Priority>("Priority");
                // If the priority list is missing or empty, TaskPriority keeps its raw stored
                // value.
                if (taskPriorityList != null && taskPriorityList.Count() > 0)
                {
                    foreach (ProjectTask projectTask in projectTasks.Values)
                    {
                        // Each task scans the whole priority list. If no key equals the stored
                        // value, FirstOrDefault yields null and TaskPriority becomes null.
                        projectTask.TaskPriority = taskPriorityList.Where(p => p.Key.Equals(projectTask.TaskPriority)).Select(c => c.Value.Priority_Name).FirstOrDefault();
                    }
                }
                return projectTasks;
            }
            catch (DbEntityValidationException ex)
            {
                ExceptionService.HandleException(ex);
                throw new ProjectManagementException("Exception while getting project task list based on the project task search condition.", ex);
            }
            catch (DbException ex)
            {
                ExceptionService.HandleException(ex);
                throw new ProjectManagementException("Exception while getting project task list based on the project task search condition.", ex);
            }
        }

        /// <summary>
        /// Gets the project task by identifier.
        /// </summary>
        /// <param name="projectTaskId">The project task identifier.</param>
        /// <returns></returns>
        /// <exception cref="ProjectManagement.Model.ProjectManagementException"></exception>
        public ProjectTask GetProjectTaskById(Guid projectTaskId)
        {
            // Unlike the write methods, this makes no privilege check. UpdateProjectTask and
            // DeleteProjectTask call it to load the stored task.
            Guard.NullGuid("ProjectTaskId", projectTaskId, false);

            try
            {
                IProjectTaskDAL dalCollection = DALImplementationFactory.Resolve<IProjectTaskDAL>();
                ProjectTask projectTask = dalCollection.Fetch(new DataFetchRequest(projectTaskId.ToString()));
                if (projectTask == null)
                {
                    // A missing task yields null rather than an exception.
                    return null;
                }
                projectTask.Identifier = projectTask.Id.ToString();
                return projectTask;
            }
            catch (DbEntityValidationException ex)
            {
                ExceptionService.HandleException(ex);
                throw new ProjectManagementException("Exception while fetching project task based on the projectTask Identifier.", ex);
            }
            catch (DbException ex)
            {
                ExceptionService.HandleException(ex);
                throw new ProjectManagementException("Exception while fetching project task based on the projectTask Identifier.", ex);
            }
        }

        /// <summary>
        /// Gets the project task by employee identifier.
        /// </summary>
        /// <param name="employeeId">The employee identifier.</param>
        /// <returns></returns>
        /// <exception cref="System.UnauthorizedAccessException">
        /// You do not have permission to view the Task!
        /// </exception>
        /// <exception cref="ProjectManagement.Model.ProjectManagementException"></exception>
        public Dictionary<string, ProjectTask> GetProjectTaskByEmployee(string employeeId, Guid projectId)
        {
            // Tasks are found through the employee's task assignments in the current tenant, and
            // only the tasks of the given project are kept.
            Guard.NullOrEmpty("EmployeeId", employeeId);
            Guard.NullGuid("projectId", projectId);
            // Uses the same Search_ProjectTask privilege as SearchProjectTasks.
            if (!AccessControlProxy.CheckTenantAccessPrivilege(UserIdentity.UserId, "Search_ProjectTask", UserIdentity.TenantID))
            {
                throw new UnauthorizedAccessException("You do not have permission to view the Task!");
            }
            try
            {
                IEmployeeTaskService employeeTaskService = ServiceLocator.Resolve<IEmployeeTaskService>();

                // Guid.Parse throws FormatException if the tenant ID string is not a valid Guid.
                Dictionary<string, EmployeeTask> employeetasks = employeeTaskService.SearchEmployeeTask(new EmployeeTaskSearchCondition
                {
                    EmployeeId = employeeId,
                    TenantId = Guid.Parse(UserIdentity.TenantID)
                }
                    );

                if (employeetasks != null && employeetasks.Count > 0 && employeetasks.Values.Count > 0)
                {

                    // Only tasks of projectId are kept, keyed by their Id string. If the employee
                    // has tasks but none in this project, an empty dictionary is returned; if the
                    // employee has no tasks at all, the result is null. Distinct relies on the
                    // ProjectTask type's equality.
                    Dictionary<string, ProjectTask> projectTask = employeetasks.Values.Where(c => c.ProjectTask.ProjectId == projectId).Select(c => c.ProjectTask).Distinct().ToDictionary(c => c.Id.ToString(), c => c);
                return projectTask;

                }

                return null;
            }

            catch (DbEntityValidationException ex)
            {
                ExceptionService.HandleException(ex);
                throw new ProjectManagementException("Exception while fetching project task list based on the employee Identifier.", ex);
            }
            catch (DbException ex)
            {
                ExceptionService.HandleException(ex);
                throw new ProjectManagementException("Exception while fetching project task list  based on the employee Identifier.", ex);
            }
        }


        /// <summary>
        /// Reads the task Ids from the project loaded through the project service. Returns null
        /// when the project is missing or has no tasks, so an empty list is never returned.
        /// </summary>
        public List<Guid> GetTaskIdsByProjectId(Guid projectId)
        {
            Guard.NullGuid("ProjectId", projectId, false);

            try
            {
                IProjectService projectService = NorbeVex.Library.ServiceLocator.Resolve<IProjectService>();
                Project project = projectService.GetProjectById(projectId);
                if (project != null && project.ProjectTasks != null && project.ProjectTasks.Count > 0)
                {
                    return  project.ProjectTasks.Select(c => c.Id).ToList() ;
                }
               
                return null;
            }
            catch (DbEntityValidationException ex)
            {
                ExceptionService.HandleException(ex);
                throw new ProjectManagementException("Exception while fetching project task id list based on the projectId Identifier.", ex);
            }
            catch (DbException ex)
            {
                ExceptionService.HandleException(ex);
                throw new ProjectManagementException("Exception while fetching project task id list based on the projectId Identifier.", ex);
            }
        }

        /// <summary>
        /// Maps each found project's Id to the Ids of its tasks. Example: project A with tasks t1
        /// and t2 and project B with no tasks give {A: [t1, t2]}, and B is left out. If the search
        /// finds no projects the result is null; if the projects found all lack tasks, the result
        /// is an empty dictionary.
        /// </summary>
        public Dictionary<Guid, List<Guid>> GetProjectTaskByProjectIds(List<Guid> projectIds)
        {
            Guard.NullOrEmptyEnumerable("ProjectID", projectIds);
            try
            {
                ProjectSearchCondition projectSearchCondition = new ProjectSearchCondition
                {
                    ProjectIds = projectIds
                };
                Dictionary<string, Project> projects = NorbeVex.Library.ServiceLocator.Resolve<IProjectService>().SearchProject(projectSearchCondition);
                if (projects != null && projects.Count > 0)
                {
                    Dictionary<Guid, List<Guid>> projectTaskList = new Dictionary<System.Guid, List<System.Guid>>();
                    List<Guid> taskIdList = null;

                    foreach (Project project in projects.Values)
                    {
                        // Reset on each pass so that a project without tasks never inherits the
                        // previous project's list.
                        taskIdList = null;
                        if (project != null && project.ProjectTasks != null && project.ProjectTasks.Count > 0)
                        {
                            taskIdList = project.ProjectTasks.Select(c => c.Id).ToList();
                        }

                        if (taskIdList != null && taskIdList.Count > 0)
                        {

                            // The indexer overwrites, so a project Id seen twice keeps its last
                            // list.
                            projectTaskList[project.Id] = taskIdList;
                        }
                    }
                    return projectTaskList;
                }
                return null;
            }
            catch (DbEntityValidationException ex)
            {
                ExceptionService.HandleException(ex);
                throw new ProjectManagementException("Exception while fetching project task  list based on the projectId Identifiers.", ex);
            }
            catch (DbException ex)
            {
                ExceptionService.HandleException(ex);
                throw new ProjectManagementException("Exception while fetching project task  list based on the projectId Identifiers", ex);
            }
        }

        /// <summary>
        /// Checks the required fields and the estimated dates against the parent project, and
        /// throws ArgumentException on any failure. startDate is one extra accepted start day
        /// besides today or later.
        /// </summary>
        private void ValidateProjectTask(ProjectTask projectTask, DateTime startDate)
        {
            Guard.NullOrEmpty("ProjectTask.TaskName", projectTask.TaskName);
            Guard.NullGuid("ProjectTask.ProjectId", projectTask.ProjectId);

            IProjectService projectService = ServiceLocator.Resolve<IProjectService>();
            Project existingProject = projectService.GetProjectById(projectTask.ProjectId);
            if (existingProject != null)
            {
                // The start day must be set, must be today or later or equal to startDate's day,
                // and must lie between the project's StartDate and EndDate. The empty branch means
                // success; anything else falls through to the throw.
                if (projectTask.Estimated_StartDate.Date != DateTime.MinValue.Date
                    && (projectTask.Estimated_StartDate.Date >= DateTime.Now.Date || projectTask.Estimated_StartDate.Date == startDate.Date)
                    && projectTask.Estimated_StartDate.Date >= existingProject.StartDate
                    && projectTask.Estimated_StartDate.Date <= existingProject.EndDate)
                {

                }
                else
                {
                    throw new ArgumentException("Please select valid start date!");
                }
                // The end is compared with the start as full date-times. An end on the same day
                // but later in the day passes (start 09:00, end 17:00), while equal values fail.
                // The end day must also fall within the project range.
                if (projectTask.Estimated_EndDate.Date != DateTime.MinValue.Date
                   && (projectTask.Estimated_StartDate < projectTask.Estimated_EndDate)
               && projectTask.Estimated_EndDate.Date >= existingProject.StartDate
               && projectTask.Estimated_EndDate.Date <= existingProject.EndDate)
                {

                }
                else
                {
                    throw new ArgumentException("Please select valid end date!");
                }
            }
            else
            {
                // A project Id that resolves to no project gets this message, even when the Id
                // itself is set.
                throw new ArgumentException("Project Id cannot be empty");
            }
        }

    }
}
