/*
 * Implements create, update, delete, search and fetch operations for projects. It wraps a
 * data-access object from DALImplementationFactory with tenant privilege checks, optional per-user
 * entity permissions, license metering and a per-tenant project cache. Each public operation
 * checks inputs and privileges first, then works inside a try block that logs data and license
 * exceptions through ExceptionService and rethrows them as ProjectManagementException.
 * GetProjectById is the shared read path: UpdateProject and DeleteProject load the stored project
 * through it, so its cache lookup and view check run before their own checks. Writes remove the
 * project from the cache so the next read fetches it again.
 */
#region Namespace Directives

using System;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Validation;
using NorbeVex.ServiceContracts.AccessControlManagement;
using NorbeVex.ServiceContracts.LicenseManagement;
using NorbeVex.ServiceContracts.UserManagement;
using NorbeVex.Services;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.ServiceProxies.LicenseManagement;
using NorbeVex.Library;
using NorbeVex.ServiceProxies.AccessControlManagement;
using NorbeVex.Model;
using NorbeVex.Model.AccessControlManagement;
using NorbeVex.View;
using ProjectManagement.DAL;
using ProjectManagement.Helper;
using ProjectManagement.Model;
using ProjectManagement.ServiceContracts;
using IsolationLevel = System.Transactions.IsolationLevel;
using TransactionScope = System.Transactions.TransactionScope;
using TransactionScopeOption = System.Transactions.TransactionScopeOption;
using TransactionOptions = System.Transactions.TransactionOptions;

#endregion

namespace ProjectManagement.Services
{
    /// <summary>
    /// Project service.
    /// </summary>
    internal class ProjectService : BaseService, IProjectService
    {
        /// <summary>
        /// Method to add Project Information. 
        /// </summary>
        /// <param name="project">To Create Project Object</param>
        /// <returns>Return "Project"'s Object</returns>
        public Guid AddProject(Project project)
        {
            Guard.Null("Project", project, false);

            // Passing the current time as the stored start date means a new project may start
            // today or later: a start date of yesterday is before today and differs from today, so
            // it fails.
            this.ValidateProject(project, DateTime.Now);

            // Only the tenant-level Add_Project privilege is checked here; HasAccess is not
            // applied because the project does not exist yet.
            if (!AccessControlProxy.CheckTenantAccessPrivilege(UserIdentity.UserId, "Add_Project", UserIdentity.TenantID))
                throw new UnauthorizedAccessException("You do not have permission to add Project!");

            try
            {
                var projectDal = DALImplementationFactory.Resolve<IProjectDAL>();

                // The duplicate check runs with the Id the caller supplied, before a new Id is
                // assigned below.
                if (projectDal.CheckDuplicateProjectName(project.Id, project.ProjectName))
                    throw new DuplicateProjectNameException("Project name is already exists.");

                var retVal = Guid.Empty;

                // Usage is metered before the row is written; when the increment returns false no
                // project is created, retVal stays Guid.Empty and that empty value is returned
                // instead of an exception.
                if (MeteringProxy.IncrementMeterUsage(UserIdentity.TenantID, "ProjectUsage", 1))
                {
                    // Any Id and CreatedOn sent by the caller are replaced here, so the Id
                    // returned after a create is newly generated.
                    project.Id = Guid.NewGuid();
                    project.CreatedOn = DateTime.Now;
                    projectDal.Create(new NorbeVex.DAL.DataCreateRequest(project));

                    retVal = project.Id;
                }

                // The manager gets an explicit entity permission only when a project was created
                // and the manager differs from the creator, since creators already pass HasAccess
                // through the CreatedBy comparison. CreatedBy is a Guid compared through its
                // string form, so a manager equal to the creator is only recognized when
                // ProjectManager holds that same text.
                if (retVal != Guid.Empty && ProjectManagementSettings.UseUserEntityPermission && !project.ProjectManager.Equals(project.CreatedBy.ToString()))
                    ProjectHelper.AddProjectPermissionToUser(retVal, project.ProjectManager, true);

                return retVal;
            }
            catch (UserEntityPermissionException ue)
            {
                // Each catch logs through ExceptionService, then wraps the exception with the
                // original as inner exception; exceptions not matched by these catches propagate
                // unchanged.
                ExceptionService.HandleException(ue, null);
                throw new ProjectManagementException("Exception while adding project permission to user.", ue);
            }
            catch (NorbeVex.ServiceContracts.UserManagement.LicenseLimitException lle)
            {
                // The license-limit catch precedes the LicenseException catch; if it derives from
                // LicenseException, this order is what lets it get its own message.
                ExceptionService.HandleException(lle, null);
                throw new ProjectManagementException("Project usage limit was exceeded.", lle);
            }
            catch (LicenseException le)
            {
                ExceptionService.HandleException(le, null);
                throw new ProjectManagementException("Exception while increment metering details.", le);
            }
            catch (DbEntityValidationException de)
            {
                ExceptionService.HandleException(de, null);
                throw new ProjectManagementException("Exception while adding project details.", de);
            }
            catch (DbException dbe)
            {
                ExceptionService.HandleException(dbe, null);
                throw new ProjectManagementException("Exception while adding project details.", dbe);
            }
        }

        /// <summary>
        /// Method to Update Project Information. 
        /// </summary>
        /// <param name="project">To Update Project Object</param>
        public void UpdateProject(Project project)
        {
            Guard.Null("Project", project, false);
            Guard.NullGuid("ProjectId", project.Id, true);
            Guard.NullGuid("TenantId", project.TenantId, false);

            // The stored project is read through GetProjectById, so it may come from the cache and
            // the current user must pass the View check before any update checks run. Its start
            // date becomes the reference date, letting an unchanged past start date pass
            // validation.
            var prevPro = GetProjectById(project.Id);
            // When no stored project is found, today is used, which validates the same way as
            // AddProject.
            var startDate = prevPro != null ? prevPro.StartDate : DateTime.Now;

            this.ValidateProject(project, startDate);

            // Either Edit_Project or Approval_Project is enough to update.
            if (!AccessControlProxy.CheckTenantAccessPrivilege(UserIdentity.UserId, "Edit_Project", UserIdentity.TenantID) &&
                !AccessControlProxy.CheckTenantAccessPrivilege(UserIdentity.UserId, "Approval_Project", UserIdentity.TenantID))
                throw new UnauthorizedAccessException("You do not have permission to update the Project!");

            try
            {
                // The Update permission is checked against the owner and creator values in the
                // incoming object, not the stored ones.
                HasAccess(project, EntityOperation.Update);
                var projectDal = DALImplementationFactory.Resolve<IProjectDAL>();

                if (projectDal.CheckDuplicateProjectName(project.Id, project.ProjectName))
                    throw new DuplicateProjectNameException("The project name is already exists.");

                project.UpdatedOn = DateTime.Now;
                projectDal.Update(new NorbeVex.DAL.DataUpdateRequest(project.Id.ToString(), project));

                // The cached copy is removed after the write so the next GetProjectById reloads
                // it, including its task list.
                ProjectCachingService.RemoveProjectFromCache(project.Id, UserIdentity.TenantID);

                // When the manager changes, the previous manager's permission on this project is
                // deleted before the new manager is granted one; the grant happens even when the
                // new manager is the creator, unlike in AddProject.
                if (ProjectManagementSettings.UseUserEntityPermission && !prevPro.ProjectManager.Equals(project.ProjectManager))
                {
                    var userEntityPerSvr = ServiceLocator.Resolve<IUserEntityPermissionService>();
                    userEntityPerSvr.DeletePermissions(prevPro.ProjectManager, prevPro.TenantId.ToString(), prevPro.EntityIdentifier, new[] {prevPro.Identifier});

                    ProjectHelper.AddProjectPermissionToUser(project.Id, project.ProjectManager, true);
                }
            }
            catch (UserEntityPermissionException ue)
            {
                ExceptionService.HandleException(ue, null);
                throw new ProjectManagementException("Exception while adding project permission to user.", ue);
            }
            catch (DbEntityValidationException de)
            {
                ExceptionService.HandleException(de, null);
                throw new ProjectManagementException("Exception while updating project details.", de);
            }
            catch (DbException dbe)
            {
                ExceptionService.HandleException(dbe, null);
                throw new ProjectManagementException("Exception while updating project details.", dbe);
            }
        }

        /// <summary>
        /// HasAccess method is to check whether user has access to the project or not.
        /// </summary>
        /// <param name="project">Project object</param>
        /// <param name="entityOperation">Entity operation</param>
        private static void HasAccess(Project project, EntityOperation entityOperation)
        {
            // The check is skipped when entity permissions are off, the project is null, or the
            // current user is its owner or creator; a null project therefore passes, leaving
            // callers to handle a missing project.
            if (ProjectManagementSettings.UseUserEntityPermission && project != null && !UserIdentity.UserId.Equals(project.ProjectOwner) && !UserIdentity.UserId.Equals(project.CreatedBy.ToString()))
            {
                // A new Project is created only to read its EntityIdentifier, which names the
                // entity type for the permission lookup.
                var hasAccess = ServiceLocator.Resolve<IUserEntityPermissionService>().CheckUserEntityPermissionByEntityOperation(new Project().EntityIdentifier, UserIdentity.UserId, project.Id.ToString(), entityOperation, UserIdentity.TenantID);

                if (!hasAccess)
                    throw new UnauthorizedAccessException("You do not have permission to update project detail!");
            }
        }

        /// <summary>
        /// Method to Delete Project Information. 
        /// </summary>
        /// <param name="projectId">To Create ProjectId Object</param>
        public void DeleteProject(Guid projectId)
        {
            Guard.NullGuid("ProjectId", projectId, true);

            if (!AccessControlProxy.CheckTenantAccessPrivilege(UserIdentity.UserId, "Delete_Project", UserIdentity.TenantID))
                throw new UnauthorizedAccessException("You do not have permission to delete Project!");

            try
            {
                var projectDal = DALImplementationFactory.Resolve<IProjectDAL>();
                // Loading through GetProjectById applies the cache and the View check; the Delete
                // check follows on the loaded project, so a user who is neither owner nor creator
                // needs both permissions.
                var project = GetProjectById(projectId);

                if (project == null)
                    throw new ArgumentException("Project details not available.");

                HasAccess(project, EntityOperation.Delete);

                // Projects that still have tasks are refused before any metering or deletion
                // happens.
                if (projectDal.IsProjectReferred(projectId))
                    throw new ProjectReferredException("You can't delete project, because it has tasks.");

                // Metering, the delete, cache removal and permission removal share one
                // ReadCommitted scope; if any of them throws, Complete is never reached and
                // disposing the scope rolls back the work enlisted in it.
                using (var scope = new TransactionScope(TransactionScopeOption.Required, new TransactionOptions { IsolationLevel = IsolationLevel.ReadCommitted }))
                {
                    // When the decrement returns false, the project is left in place and the scope
                    // still completes, so the call returns normally without deleting.
                    if (MeteringProxy.DecrementMeterUsage(UserIdentity.TenantID, "ProjectUsage", 1))
                    {
                        projectDal.Delete(new NorbeVex.DAL.DataDeleteRequest(projectId.ToString(), project));
                        ProjectCachingService.RemoveProjectFromCache(projectId, UserIdentity.TenantID);

                        // Permissions are removed with null as the user, where UpdateProject
                        // passes the previous manager.
                        if (ProjectManagementSettings.UseUserEntityPermission)
                            ServiceLocator.Resolve<IUserEntityPermissionService>().DeletePermissions(null, project.TenantId.ToString(), project.EntityIdentifier, new[] {project.Identifier});
                    }

                    scope.Complete();
                }
            }
            catch (UserEntityPermissionException ue)
            {
                ExceptionService.HandleException(ue, null);
                throw new ProjectManagementException("Exception while deleting project permission.", ue);
            }
            catch (NorbeVex.ServiceContracts.UserManagement.LicenseLimitException lle)
            {
                ExceptionService.HandleException(lle, null);
                throw new ProjectManagementException("Project usage limit was exceeded.", lle);
            }
            catch (LicenseException le)
            {
                ExceptionService.HandleException(le, null);
                throw new ProjectManagementException("Exception while decrement metering details.", le);
            }
            catch (DbEntityValidationException de)
            {
                ExceptionService.HandleException(de, null);
                throw new ProjectManagementException("Exception while deleting project details.", de);
            }
            catch (DbException dbe)
            {
                ExceptionService.HandleException(dbe, null);
                throw new ProjectManagementException("Exception while deleting project details.", dbe);
            }
        }

        /// <summary>
        /// Method to Search Project Information. 
        /// </summary>
        /// <param name="projectSearchCondition">To Create ProjectSearchCondition Object</param>
        /// <returns>Return "Dictionary<String, Project>"'s Object</returns>
        public Dictionary<string, Project> SearchProject(ProjectSearchCondition projectSearchCondition)
        {
            Guard.Null("ProjectSerachCondition", projectSearchCondition, false);

            if (!AccessControlProxy.CheckTenantAccessPrivilege(UserIdentity.UserId, "Search_Project", UserIdentity.TenantID))
                throw new UnauthorizedAccessException("You do not have permission to View the Project List!");

            try
            {
                // The permission query is built up front but is used only when entity permissions
                // are enabled and the search returned results.
                var userSearchCond = new UserEntityPermissionSearchCondition
                {
                    EntityId = new Project().EntityIdentifier,
                    UserId = UserIdentity.UserId,
                    TenantId = UserIdentity.TenantID,
                    Status = true,
                    ViewPermission = true
                };

                var projectDal = DALImplementationFactory.Resolve<IProjectDAL>();
                var retVal = projectDal.Search(new NorbeVex.DAL.DataSearchRequest(projectSearchCondition));

                // With entity permissions on, results are narrowed to the projects this user may
                // see.
                if (ProjectManagementSettings.UseUserEntityPermission && retVal != null && retVal.Count > 0)
                {
                    var userEntityPerSvr = ServiceLocator.Resolve<IUserEntityPermissionService>();
                    var permissions = userEntityPerSvr.SearchUserEntityPermissionDetails(userSearchCond);
                    var referenceIds = new List<string>();

                    // Only grants whose ViewPermission is set and true contribute their
                    // ReferenceId, which is then matched against the result dictionary's keys.
                    if (permissions != null && permissions.Count > 0)
                        referenceIds = permissions.Where(x => x.Value.ViewPermission.HasValue && x.Value.ViewPermission.Value).Select(x => x.Value.ReferenceId).ToList();

                    referenceIds = referenceIds ?? new List<string>();
                    
                    // A project stays when its key is among those ids, when the user is its owner,
                    // or when its CreatedBy equals the user id parsed as a Guid. A user id that is
                    // not a Guid makes Guid.Parse throw, which the general catch wraps. If nothing
                    // matches, the result is an empty dictionary, not null.
                    retVal = retVal != null && retVal.Count > 0 ? retVal.Where(c => referenceIds.Contains(c.Key) || c.Value.ProjectOwner.Equals(UserIdentity.UserId) || c.Value.CreatedBy.Equals(Guid.Parse(UserIdentity.UserId))).ToDictionary(c => c.Key, c => c.Value) : null;
                }

                // Enrichment runs only when at least one project remains; a null or empty result
                // is returned as is.
                if (retVal != null && retVal.Count > 0)
                {
                    // Identifier is filled from Id for each returned project, as GetProjectById
                    // does.
                    foreach (var project in retVal.Values)
                        project.Identifier = project.Id.ToString();

                    //To get user name, based on id for project manager and project owner
                    List<string> lstUserIds = new List<string>();
                    // Owner and manager ids are gathered into one list, possibly with repeats, for
                    // a single name lookup.
                    lstUserIds = retVal.Values.Select(c => c.ProjectOwner).ToList();
                    lstUserIds.AddRange(retVal.Values.Select(c => c.ProjectManager).ToList());

                    var users = ProjectHelper.GetUserNameByUserIds(lstUserIds.ToArray());

                    if (users != null && users.Count() > 0)
                    {
                        foreach (var project in retVal.Values)
                        {
                            // Ids are replaced by names where found and kept otherwise. Example:
                            // owner u1 and manager u2 with a lookup holding only u1 gives the
                            // owner u1's name and leaves the manager as u2. The returned projects
                            // therefore hold names, not ids, in these fields.
                            project.ProjectManager = users.ContainsKey(project.ProjectManager) ? users[project.ProjectManager] : project.ProjectManager;
                            project.ProjectOwner = users.ContainsKey(project.ProjectOwner) ? users[project.ProjectOwner] : project.ProjectOwner;
                        }
                    }

                    //To get project priority name based on project priority
                    var prioritys = MasterDataHelper.GetMasterDataList<Priority>("Priority");

                    if (prioritys != null && prioritys.Count() > 0)
                    {
                        // ProjectPriority is replaced by the matching master-data name; when no
                        // key matches, FirstOrDefault sets it to null.
                        foreach (var project in retVal.Values)
                            project.ProjectPriority = prioritys.Where(c => c.Key.Equals(project.ProjectPriority)).Select(c => c.Value.Priority_Name).FirstOrDefault();
                    }
                }

                return retVal;
            }
            catch (DbEntityValidationException de)
            {
                ExceptionService.HandleException(de, null);
                throw new ProjectManagementException("Exception while getting project list based on the project search condition.", de);
            }
            catch (DbException dbe)
            {
                ExceptionService.HandleException(dbe, null);
                throw new ProjectManagementException("Exception while getting project list based on the project search condition.", dbe);
            }
            catch (Exception e)
            {
                // Any other exception from the search, permission or name lookups is also logged
                // and wrapped, unlike in the other operations, which let unmatched types through.
                ExceptionService.HandleException(e, null);
                throw new ProjectManagementException("Exception while getting project list based on the project search condition.", e);
            }
        }

        /// <summary>
        /// Method to Fetch Project Information based on project identifier. 
        /// </summary>
        /// <param name="projectId">The project identifier</param>
        /// <returns>Return "Project"'s Object</returns>
        public Project GetProjectById(Guid projectId)
        {
            // No tenant privilege is checked here; access rests on HasAccess below.
            Guard.NullGuid("id", projectId, false);

            try
            {
                // The cache is keyed by project and tenant, and its entries hold the project with
                // its task list; the access check below runs on every call, whether the project
                // came from the cache or the database.
                var project = ProjectCachingService.GetProjectFromCache(projectId, UserIdentity.TenantID);

                if (project == null)
                {
                    var projectDal = DALImplementationFactory.Resolve<IProjectDAL>();
                    project = projectDal.Fetch(new NorbeVex.DAL.DataFetchRequest(projectId.ToString()));

                    if (project != null)
                    {
                        project.Identifier = project.Id.ToString();
                        var projectTaskDal = DALImplementationFactory.Resolve<IProjectTaskDAL>();
                        // Tasks are loaded once with the project and cached with it; a null search
                        // result leaves ProjectTasks null rather than empty.
                        var projectTaskRetVal = projectTaskDal.Search(new NorbeVex.DAL.DataSearchRequest(new ProjectTaskSearchCondition {ProjectId = project.Id}));
                        project.ProjectTasks = projectTaskRetVal != null ? projectTaskRetVal.Values.ToList() : null;
                        // The project is cached before the access check, so a user refused below
                        // still leaves it cached for the tenant.
                        ProjectCachingService.AddProjectToCache(projectId, UserIdentity.TenantID, project);
                    }
                }

                // A project that is not found stays null, HasAccess lets it pass, and null is
                // returned.
                HasAccess(project, EntityOperation.View);
                return project;
            }
            catch (DbEntityValidationException de)
            {
                ExceptionService.HandleException(de, null);
                throw new ProjectManagementException("Exception while getting project details based on the project identifier.", de);
            }
            catch (DbException dbe)
            {
                ExceptionService.HandleException(dbe, null);
                throw new ProjectManagementException("Exception while getting project details based on the project identifier.", dbe);
            }
        }

        /// <summary>
        /// Method to Fetch Project Information based on employee identifier. 
        /// </summary>
        /// <param name="employeeId">The employee Id</param>
        /// <param name="tenantId">The tenant Id</param>
        /// <returns>Returns "Dictionary of Project"</returns>
        public Dictionary<string, Project> GetProjectDetailsByEmployeeId(string employeeId, Guid tenantId)
        {
            Guard.NullOrEmpty("EmployeeId", employeeId, false);
            Guard.NullGuid("tenantId", tenantId, false);

            if (!AccessControlProxy.CheckTenantAccessPrivilege(UserIdentity.UserId, "Search_Project", UserIdentity.TenantID))
                throw new UnauthorizedAccessException("You do not have permission to View the Project List!");

            try
            {
                // Employee tasks are searched for the given tenant, and null is returned when
                // there are none.
                var employeeTasks = ServiceLocator.Resolve<IEmployeeTaskService>().SearchEmployeeTask(new EmployeeTaskSearchCondition { EmployeeId = employeeId, TenantId = tenantId });

                if (employeeTasks == null || employeeTasks.Count < 1)
                    return null;

                // Tasks are filtered to the tenant again and reduced to distinct project ids, so
                // an employee with several tasks on one project yields that project once.
                var projectIds = employeeTasks.Where(c => c.Value.TenantId == tenantId).Select(c => c.Value.ProjectTask.ProjectId).Distinct().ToList();

                // The final lookup goes through SearchProject, which repeats the Search_Project
                // check and applies its entity-permission filter and name substitution, so fewer
                // projects than ids may come back.
                if (projectIds == null || projectIds.Count < 1)
                    return null;

                //To get project based on project identifier
                return SearchProject(new ProjectSearchCondition {ProjectIds = projectIds});
            }
            catch (DbEntityValidationException de)
            {
                // Exceptions from SearchProject arrive already wrapped by its own catches.
                ExceptionService.HandleException(de, null);
                throw new ProjectManagementException("Exception while getting project details based on the employee identifier.", de);
            }
            catch (DbException dbe)
            {
                ExceptionService.HandleException(dbe, null);
                throw new ProjectManagementException("Exception while getting project details based on the employee identifier.", dbe);
            }
        }

        /// <summary>
        /// Method to validate the project.
        /// </summary>
        /// <param name="project">The project</param>
        /// <param name="startDate">The project start date</param>
        private void ValidateProject(Project project, DateTime startDate)
        {
            Guard.NullOrEmpty("project.ProjectName", project.ProjectName, true);
            Guard.NullOrEmpty("project.ProjectOwner", project.ProjectOwner, true);
            Guard.NullOrEmpty("project.Type", project.Type, true);
            Guard.NullOrEmpty("project.ProjectName", project.ProjectName, true);
            Guard.NullOrEmpty("project.ProjectManager", project.ProjectManager, true);

            // The start date must be set. A date before today is accepted only when it equals the
            // date passed in. Example: today is 10 Mar and the stored start is 1 Mar at 00:00.
            // Keeping 1 Mar passes, but moving it to 2 Mar fails.
            if (project.StartDate.Date == DateTime.MinValue.Date || (project.StartDate.Date < DateTime.Now.Date && project.StartDate.Date != startDate.Date))
                throw new ArgumentException("Please select valid start date!");

            // The end date must be set and strictly later than the start, comparing full date and
            // time: a start at 09:00 with an end at 09:00 on the same day fails, and an end at
            // 10:00 passes.
            if (project.EndDate.Date == DateTime.MinValue.Date || project.StartDate >= project.EndDate)
                throw new ArgumentException("Please select valid end date!");
        }
    }
}
