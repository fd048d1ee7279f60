/*
 * Stores and queries employee task assignments through an Entity Framework context. Each call
 * opens its own context from DbContextHelper and disposes it before returning. The create, delete,
 * fetch, search and update overrides plug into the EntityDAL base, which supplies request objects
 * carrying the entity, its identifier or a search condition. Entities arrive detached, so delete
 * and update attach them and set their state before saving.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Common;
using System.Data.Entity;
using System.Linq;

using System.Data.Entity.SqlServer;

using NorbeVex.Model.TenantManagement;
using NorbeVex.DAL;
using NorbeVex.Rules.Execution;
using NorbeVex.Library;
using ProjectManagement.Model;
using ProjectManagement.DAL;

namespace ProjectManagement.SqlDAL
{
    class EmployeeTaskDAL : EntityDAL<EmployeeTask>, IEmployeeTaskDAL
    {
        #region DataAccess Overrides

        protected override string DoCreate(DataCreateRequest dataCreateRequest)
        {
            EmployeeTask entity = dataCreateRequest.Entity as EmployeeTask;

            using (ProjectManagementModelContext context = DbContextHelper.GetContext<EmployeeTask>())
            {
                context.EmployeeTasks.Add(entity);               
                context.SaveChanges();

                // Id is only known after SaveChanges, so Identifier is copied from it afterwards;
                // the fetch path parses this same string form back into a Guid.
                entity.Identifier = entity.Id.ToString();
                return entity.Identifier;
            }
        }

        protected override void DoDelete(DataDeleteRequest dataDeleteRequest)
        {
            EmployeeTask entity = dataDeleteRequest.Entity as EmployeeTask;

            using (ProjectManagementModelContext context = DbContextHelper.GetContext<EmployeeTask>())
            {
                // Attaching and then marking the entity Deleted issues the delete without loading
                // the row first, so the passed entity needs at least its key set.
                context.EmployeeTasks.Attach(entity);
                context.Entry(entity).State = EntityState.Deleted;

                context.SaveChanges();
            }
        }

        protected override EmployeeTask DoFetch(DataFetchRequest dataFetchRequest)
        {
            EmployeeTask entity = null;
            // Guid.Parse throws on an identifier that is not a GUID string, before any query runs.
            Guid id = Guid.Parse(dataFetchRequest.Identifier);
            using (ProjectManagementModelContext context = DbContextHelper.GetContext<EmployeeTask>())
            {
                // ProjectTask is loaded in the same query because the context is disposed before
                // the caller uses the entity.
                entity = context.EmployeeTasksQuery.Include("ProjectTask").Where(x => x.Id == id).FirstOrDefault();
                if (entity != null)
                {
                    entity.Identifier = entity.Id.ToString();
                }
            }

            return entity;
        }

        protected override Dictionary<string, EmployeeTask> DoSearch(DataSearchRequest dataSearchRequest)
        {
            EmployeeTaskSearchCondition condition = dataSearchRequest.SearchCondition as EmployeeTaskSearchCondition;

            using (ProjectManagementModelContext context = DbContextHelper.GetContext<EmployeeTask>())
            {
                var searchResult = context.EmployeeTasksQuery.Include("ProjectTask");

                // Each filter is applied only when its condition value is set, and the filters are
                // combined with AND; with none set, every assignment is returned.
                if (condition.TaskId != Guid.Empty)
                {
                    searchResult = searchResult.Where(c => c.ProjectTaskId.Equals(condition.TaskId));
                }
                if (!String.IsNullOrWhiteSpace(condition.EmployeeId))
                {
                    searchResult = searchResult.Where(c => c.EmployeeId.Equals(condition.EmployeeId));
                }
                if (condition.ProjectTaskIds != null && condition.ProjectTaskIds.Count > 0)
                {
                    searchResult = searchResult.Where(c => condition.ProjectTaskIds.Contains(c.ProjectTaskId));
                }
                if (!condition.createdBy.Equals(Guid.Empty))
                {
                    // Matches rows that the given user either created or last updated.
                    searchResult = searchResult.Where(c => c.CreatedBy.Equals(condition.createdBy) || c.UpdatedBy.Equals(condition.createdBy));
                }

                // Keys are the Id strings, the same form that Identifier holds.
                var returnValue = searchResult.ToDictionary(c => c.Id.ToString(), c => c);
                return returnValue;
            }
        }

        protected override void DoUpdate(DataUpdateRequest dataUpdateRequest)
        {
            EmployeeTask entity = dataUpdateRequest.Entity as EmployeeTask;

            using (ProjectManagementModelContext context = DbContextHelper.GetContext<EmployeeTask>())
            {
                context.EmployeeTasks.Attach(entity);
                // Modified marks every property as changed, so all columns are written from the
                // passed entity, including those the caller left unset.
                context.Entry(entity).State = EntityState.Modified;

                context.SaveChanges();
            }
        }

        #endregion

        public bool IsTaskAssigned(Guid employeeTaskId, string employeeId, Guid taskId)
        {
            using (ProjectManagementModelContext context = DbContextHelper.GetContext<EmployeeTask>())
            {
                // An empty employeeTaskId means a new assignment, so any row for the same task and
                // employee counts. Otherwise that row is excluded, so saving an existing
                // assignment does not match itself.
                if (employeeTaskId == Guid.Empty)
                {
                    return context.EmployeeTasksQuery.Any(c => c.ProjectTaskId.Equals(taskId) && c.EmployeeId.Equals(employeeId));
                }
                return context.EmployeeTasksQuery.Any(c => c.Id != employeeTaskId && c.ProjectTaskId.Equals(taskId) && c.EmployeeId.Equals(employeeId));
            }
        }

        public bool IsTaskRejected(Guid employeeTaskId)
        {
            using (ProjectManagementModelContext context = DbContextHelper.GetContext<EmployeeTask>())
            {
                // True when this assignment has the status text "Rejected".
                return context.EmployeeTasksQuery.Where(c => c.Id.Equals(employeeTaskId)).Any(c => c.TaskStatus.Equals("Rejected"));
            }
        }

        public bool CheckEmployeeTask(string employeeId, Guid projectId)
        {
            using (ProjectManagementModelContext context = DbContextHelper.GetContext<EmployeeTask>())
            {
                // Goes through the ProjectTask navigation, so this is true when the employee holds
                // any assignment on any task of the project.
                return context.EmployeeTasksQuery.Where(c => c.ProjectTask.ProjectId.Equals(projectId)).Any(c => c.EmployeeId.Equals(employeeId));
            }
        }
    }
}
