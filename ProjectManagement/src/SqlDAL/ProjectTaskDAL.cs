using System;
using System.Collections.Generic;
using System.Linq;
using NorbeVex.DAL;
using NorbeVex.Model.DataManagement;
using ProjectManagement.Model;
using ProjectManagement.DAL;

namespace ProjectManagement.SqlDAL
{
    /// <summary>
    /// This class interacts with database and performs all CRUD operations related to Projecttask details
    /// </summary>
    internal class ProjectTaskDAL : EntityDAL<ProjectTask>, IProjectTaskDAL
    {
        /// <summary>
        /// Returns projecttask identifier string
        /// </summary>
        /// <param name="dataCreateRequest">dataCreateRequest having projecttask, user, tenant and time zone details</param>
        /// <returns>projecttask identifier string</returns>
        protected override string DoCreate(DataCreateRequest dataCreateRequest)
        {
            // The cast yields null for any other entity type, and the Add call below would then
            // throw.
            ProjectTask projectTask = dataCreateRequest.Entity as ProjectTask;
            // Create opens the context with no entity identifier or privilege, unlike the other
            // operations.
            using (ProjectManagementModelContext entityContext = DbContextHelper.GetContext<ProjectTask>())
            {
                entityContext.ProjectTasks.Add(projectTask);
                // The Id is only read after SaveChanges, so Identifier is set from the stored key.
                entityContext.SaveChanges();
                // Identifier is the Id in string form, the same key that DoFetch parses with
                // Guid.Parse.
                projectTask.Identifier = projectTask.Id.ToString();
                return projectTask.Identifier;
            }
        }

        /// <summary>
        /// Invokes the database method to delete projecttask details
        /// </summary>
        /// <param name="dataDeleteRequest">dataDeleteRequest having name, key, tenant and time zone details</param>
        protected override void DoDelete(DataDeleteRequest dataDeleteRequest)
        {
            ProjectTask projectTask = dataDeleteRequest.Entity as ProjectTask;
            // The delete privilege is the delete prefix joined to the entity identifier carried on
            // the task itself.
            using (ProjectManagementModelContext entityContext = DbContextHelper.GetContext<ProjectTask>(projectTask.EntityIdentifier, EntityPrivilegePrefix.DeletePrefix + projectTask.EntityIdentifier))
            {
                // Attaching and marking the entity Deleted removes the row by key without loading
                // it first.
                entityContext.ProjectTasks.Attach(projectTask);
                entityContext.Entry(projectTask).State = System.Data.Entity.EntityState.Deleted;
                entityContext.SaveChanges();
            }
        }

        /// <summary>
        /// Soft delete is not supported for projecttask details; this does nothing
        /// </summary>
        /// <param name="dataDeleteRequest">dataDeleteRequest having name, key, tenant and time zone details</param>
        protected override void DoSoftDelete(DataDeleteRequest dataDeleteRequest)
        {
        }        

        /// <summary>
        /// Invokes the database procedure to update a projecttask details
        /// </summary>
        /// <param name="dataUpdateRequest">dataUpdateRequest having projecttask details, name,key,tenant and time zone details</param>
        protected override void DoUpdate(DataUpdateRequest dataUpdateRequest)
        {
            ProjectTask projectTask = dataUpdateRequest.Entity as ProjectTask;
            using (ProjectManagementModelContext entityContext = DbContextHelper.GetContext<ProjectTask>(ProjectConstant.projectTaskIdentifier, EntityPrivilegePrefix.EditPrefix + ProjectConstant.projectTaskIdentifier))
            {
                // Marking the entity Modified writes every mapped column, so a field left unset on
                // the entity is saved in that state.
                entityContext.ProjectTasks.Attach(projectTask);
                entityContext.Entry(projectTask).State = System.Data.Entity.EntityState.Modified;
                entityContext.SaveChanges();
            }
        }

        /// <summary>
        /// Invokes the database procedure to fetch a projecttask details
        /// </summary>
        /// <param name="dataFetchRequest">dataFetchRequest having projecttask details, name, key, tenant and time zone details</param>
        /// <returns>projecttask details</returns>
        protected override ProjectTask DoFetch(DataFetchRequest dataFetchRequest)
        {
            // Guid.Parse throws on a null or malformed identifier before any database call is
            // made.
            Guid projectTaskId = Guid.Parse(dataFetchRequest.Identifier);
            using (ProjectManagementModelContext entityContext = DbContextHelper.GetContext<ProjectTask>(ProjectConstant.projectTaskIdentifier, EntityPrivilegePrefix.ViewPrefix + ProjectConstant.projectTaskIdentifier))
            {
                // This returns null when no task matches; the caller gets null rather than an
                // exception.
                ProjectTask projectTask = entityContext.ProjectTasksQuery.Where(x => x.Id == projectTaskId).FirstOrDefault();
                if (projectTask != null)
                {
                    projectTask.Identifier = projectTask.Id.ToString();
                }
                return projectTask;
            }
        }

        /// <summary>
        /// Invokes the database procedure to search a projecttask details
        /// </summary>
        /// <param name="dataSearchRequest">dataSearchRequest having search parameterm, name, key, tenant information</param>
        /// <returns>Matching projecttask details</returns>
        protected override Dictionary<string, ProjectTask> DoSearch(DataSearchRequest dataSearchRequest)
        {
            var projectTaskSearchCondition = dataSearchRequest.SearchCondition as ProjectTaskSearchCondition;
            // The trailing true argument is passed only by the search call.
            using (ProjectManagementModelContext entityContext = DbContextHelper.GetContext<ProjectTask>(ProjectConstant.projectTaskIdentifier, EntityPrivilegePrefix.ViewPrefix + ProjectConstant.projectTaskIdentifier, true))
            {
                var result = entityContext.ProjectTasksQuery;

                // Each filter below applies only when its condition field is set; with none set,
                // every task the context exposes is returned.
                if (!string.IsNullOrWhiteSpace(projectTaskSearchCondition.ProjectTaskName))
                {
                    result = result.Where(c => c.TaskName.Equals(projectTaskSearchCondition.ProjectTaskName));
                }
                // DateTime.MinValue means no start bound, and the bound is inclusive.
                if (projectTaskSearchCondition.StartDate != DateTime.MinValue)
                {
                    result = result.Where(c => c.Estimated_StartDate >= projectTaskSearchCondition.StartDate);
                }
                if (projectTaskSearchCondition.EndDate != DateTime.MinValue)
                {
                    result = result.Where(c => c.Estimated_EndDate <= projectTaskSearchCondition.EndDate);
                }
                // Guid.Empty means no project filter.
                if (projectTaskSearchCondition.ProjectId != Guid.Empty)
                {
                    result = result.Where(c => c.ProjectId.Equals(projectTaskSearchCondition.ProjectId));
                }
                // A null or empty id list adds no filter; this list is matched against the task
                // Id.
                if (projectTaskSearchCondition.projectTaskIds != null && projectTaskSearchCondition.projectTaskIds.Count > 0)
                {
                    result = result.Where(c => projectTaskSearchCondition.projectTaskIds.Contains(c.Id));
                }
                

                // Keys are task Ids in string form, so each key is unique.
                return result.ToDictionary(c => c.Id.ToString(), c => c);
            }
        }

        #region IProjectTaskDAL
        /// <summary>
        /// Check project task name is unique for project
        /// </summary>
        /// <param name="projectTaskId">project task id</param>
        /// <param name="projectTaskName">project task name</param>
        /// <param name="projectId">project id</param>
        /// <returns>true if duplicated</returns>
        public bool CheckDuplicateProjectTaskName(Guid projectTaskId, string projectTaskName,Guid projectId)
        {
            using (ProjectManagementModelContext entityContext = DbContextHelper.GetContext<ProjectTask>())
            {
                // An empty projectTaskId means a new task, so any task with the same name in the
                // project counts; otherwise the task itself is left out so it can keep its own
                // name.
                return projectTaskId.Equals(Guid.Empty) ? entityContext.ProjectTasksQuery.Any(c => c.TaskName.Equals(projectTaskName) && c.ProjectId.Equals(projectId)) : entityContext.ProjectTasksQuery.Any(c => c.Id != projectTaskId && c.TaskName.Equals(projectTaskName) && c.ProjectId.Equals(projectId));               
            }
        }

        /// <summary>
        /// Check is project task referred
        /// </summary>
        /// <param name="projectTaskId">project task id</param>
        /// <returns>true if referred</returns>
        public bool IsProjectTaskReferred(Guid projectTaskId)
        {
            using (ProjectManagementModelContext entityContext = DbContextHelper.GetContext<ProjectTask>())
            {
                // A task counts as referred when at least one employee task row points to it.
                return entityContext.EmployeeTasksQuery.Any(c => c.ProjectTaskId.Equals(projectTaskId));
            }
        }

        #endregion
    }
}
