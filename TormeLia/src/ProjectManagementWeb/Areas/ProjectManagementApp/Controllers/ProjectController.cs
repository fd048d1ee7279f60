/*
 * Serves the project pages: it lists the projects the signed-in user owns or manages, creates and
 * edits projects, deletes them and records approval decisions. Create and edit posts bind form
 * fields into a Project, check them in ValidateProject and save through ProjectServiceProxy. A new
 * project that is not yet approved may start an approval workflow keyed by its id. The approval
 * post finds the user's active workflow task for that project, sets its outcome, and saves the
 * project only when the workflow reports the task as completed. Helpers fill ViewData and ViewBag
 * with dropdowns, permission lists and pending approval ids before each view renders. Caught
 * service errors become ModelState messages instead of escaping.
 */
using ProjectManagement.Helper;
using ProjectManagement.Model;
using ProjectManagement.ServiceProxies;
using ProjectManagement.Workflow.Model;
using ProjectManagementWeb.Areas.ProjectManagementApp.Models;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;

using NorbeVex.EventScheduler.ServiceProxies;
using NorbeVex.WorkFlow.ServiceProxies;
using NorbeVex.WorkFlow;
using NorbeVex.WorkFlow.Model;
using NorbeVex.EventScheduler.Model;
using NorbeVex.Library;
using NorbeVex.View;
using NorbeVex.ServiceProxies.UserManagement;
using NorbeVex.ServiceProxies.AccessControlManagement;
using NorbeVex.Model.UserManagement;
using NorbeVex.Model.ViewManagement;
using NorbeVex.EventScheduler.ServiceContracts;
using NorbeVex.Library.Exceptions;
using NorbeVex.Rules.Core;
using NorbeVex.ServiceProxies.LicenseManagement;
using NorbeVex.ServiceContracts.LicenseManagement;

namespace ProjectManagementWeb.Areas.ProjectManagementApp.Controllers
{
    /// <summary>
    /// Each action catches a fixed set of exception types, logs them through
    /// ExceptionService.HandleException and adds a resource message to ModelState so the view can
    /// show it. Exception types outside those lists propagate. StartWorkflow catches nothing, so
    /// its errors surface in the create action's handlers.
    /// </summary>
    public class ProjectController : CelloController
    {
        /// <summary>
        /// Loads projects of every approval status for the current user. Ajax requests get only the
        /// grid partial; normal requests get the full page, with the same dictionary as the model
        /// in both cases.
        /// </summary>
        public ActionResult Index()
        {
            // The result is null when the user is neither an owner nor a manager, or when
            // LoadProjectDetails caught an error, so the views must handle a null model.
            Dictionary<string, Project> result = LoadProjectDetails(new string[] { ProjectApprovalStatus.All });

            if (Request.IsAjaxRequest())
            {
                return PartialView("ProjectGrid", result);
            }

            return View(result);
        }

        /// <summary>
        /// A missing or empty id yields a blank Project, which the form treats as a create. Any
        /// other id loads the stored project for editing or viewing.
        /// </summary>
        public ActionResult ManageProject(Guid? projectId, string formMode)
        {
            Project project = null;

            try
            {
                project = projectId.HasValue && projectId.Value != Guid.Empty
                    ? ProjectServiceProxy.GetProjectById(projectId.Value) : new Project();

                if (project != null)
                {
                    // The owner, manager and priority dropdowns read ViewData, so they must be
                    // filled before the partial view renders. The project's current values are
                    // passed in so they come up preselected.
                    GetManagerAndOwnerList(project.ProjectOwner, project.ProjectManager);
                    LoadProjectMasterData(project.ProjectPriority);

                    // The match is exact and case-sensitive: only "View" makes the form read-only,
                    // and any other value leaves it editable.
                    if (!string.IsNullOrWhiteSpace(formMode) && formMode.Equals("View"))
                    {
                        ViewBag.FormMode = CurrentFormMode.ReadOnly;
                    }
                }
                else
                {
                    // The project stays null here, so the partial view receives a null model along
                    // with the error.
                    ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_ProjectNotFound);
                }
            }
            catch (UnauthorizedAccessException unAuthorizedAccess)
            {
                ExceptionService.HandleException(unAuthorizedAccess);
                ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_ProjectunauthorizedAccessForEdit);
            }
            catch (ArgumentNullException argException)
            {
                // ArgumentNullException derives from ArgumentException, so this clause must stay
                // above the next one or C# rejects the later clause as unreachable; both give the
                // same message.
                ExceptionService.HandleException(argException);
                ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_ParameterEmptyOrNull);
            }
            catch (ArgumentException argException)
            {
                ExceptionService.HandleException(argException);
                ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_ParameterEmptyOrNull);
            }
            catch (ProjectManagementException pmException)
            {
                ExceptionService.HandleException(pmException);
                ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_EditProject);
            }

            return PartialView(project);
        }

        /// <summary>
        /// Handles both create and edit. An empty identifier means create. Success returns the
        /// plain text "Success". Any validation or service failure re-renders the partial form with
        /// its ModelState errors.
        /// </summary>
        [HttpPost]
        public ActionResult ManageProject(FormCollection forms)
        {
            // Starts non-null so the dropdown reload at the end can read its properties even when
            // an exception was caught.
            Project project = new Project();
            try
            {
                Guid projId = String.IsNullOrEmpty(forms["Project.Identifier"]) ? Guid.Empty : Guid.Parse(forms["Project.Identifier"]);
                // For edits this is replaced by the stored start date. ValidateProject uses it to
                // accept a start date already in the past, as long as the user left it unchanged.
                DateTime startDate = DateTime.Now;

                if (!projId.Equals(Guid.Empty))
                {
                    project = ProjectServiceProxy.GetProjectById(projId);
                    startDate = project != null ? project.StartDate : startDate;
                    if (project == null)
                    {
                        ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_ProjectNotFound);
                        project = new Project();
                    }
                }

                // Binds every field under the "Project" prefix except ProjectStatus and CreatedBy,
                // so the form cannot set them. The create branch sets them on the server, and
                // edits keep the stored values.
                TryUpdateModel<Project>(project, "Project", null, new string[] { "ProjectStatus", "CreatedBy" });

                // Binding errors on the two dates are dropped so that ValidateProject's own date
                // messages are the ones reported. A date that fails to parse leaves the property
                // unchanged, which is DateTime.MinValue on a new project.
                if (ModelState != null)
                {
                    if (ModelState["Project.StartDate"] != null && ModelState["Project.StartDate"].Errors != null && ModelState["Project.StartDate"].Errors.Count > 0)
                        ModelState["Project.StartDate"].Errors.Clear();

                    if (ModelState["Project.EndDate"] != null && ModelState["Project.EndDate"].Errors != null && ModelState["Project.EndDate"].Errors.Count > 0)
                        ModelState["Project.EndDate"].Errors.Clear();
                }

                // On edits, a failed or empty date binding would leave the stored date in place.
                // Forcing MinValue makes the required-date checks fire instead. Example: clearing
                // End Date on an existing project sets EndDate to MinValue and yields e_EndDate.
                if (!projId.Equals(Guid.Empty) && forms != null && forms.HasKeys())
                {
                    if (string.IsNullOrEmpty(forms["Project.StartDate"]))
                        project.StartDate = DateTime.MinValue;
                    if (string.IsNullOrEmpty(forms["Project.EndDate"]))
                        project.EndDate = DateTime.MinValue;
                }

                // After this call, ModelState.IsValid covers both the binding errors and the
                // business checks.
                ValidateProject(project, startDate);

                if (ModelState.IsValid)
                {
                    if (string.IsNullOrEmpty(project.Identifier))
                    {
                        // A creator in the owner role gets an approved project at once; anyone
                        // else's project waits for approval.
                        project.Project_Status = true;
                        project.CreatedBy = Guid.Parse(UserIdentity.UserId);
                        project.ProjectStatus = UserIdentity.IsInRole(ProjectConstant.ProjectOwnerRole) ?
                            ProjectApprovalStatus.Approved.ToString() : ProjectApprovalStatus.WaitingForApproval.ToString();
                        // The returned id becomes the map id of the approval workflow started
                        // below.
                        project.Id = ProjectServiceProxy.AddProject(project);
                        // If the tenant has scheduled jobs for the project-created event, the
                        // workflow is not started here.
                        var projectEvent = ServiceLocator.Resolve<IEventMetadataService>()
                          .GetEventMetadataByName(ProjectConstant.ProjectCreatedEvent, UserIdentity.TenantID);
                        Dictionary<string, Job> jobs = null;
                        if (projectEvent != null)
                        {
                            jobs = EventSchedulerProxy
                                      .GetJobs(projectEvent.EventId, UserIdentity.TenantID);
                        }

                        // Traced: a non-owner creates a project while no jobs exist, so the status
                        // is WaitingForApproval and StartWorkflow runs. An owner's project is
                        // Approved, so no workflow starts whatever the job count.
                        if ((jobs == null
                            || jobs.Count() < 1) && !project.ProjectStatus.Equals(ProjectApprovalStatus.Approved))
                        {
                            StartWorkflow(project);
                        }
                    }
                    else
                    {
                        // ProjectStatus was excluded from binding, so an edit keeps the approval
                        // status loaded from the service.
                        project.UpdatedBy = Guid.Parse(UserIdentity.UserId);
                        ProjectServiceProxy.UpdateProject(project);
                    }
                    return Content("Success");
                }
            }
            catch (UnauthorizedAccessException unAuthorizedAccess)
            {
                ExceptionService.HandleException(unAuthorizedAccess);
                ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_unauthorizedAccessExceptionForAddUpdate);
            }
            catch (DuplicateProjectNameException duplicateException)
            {
                ExceptionService.HandleException(duplicateException);
                ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_DuplictaeProjectName);
            }
            catch (ArgumentNullException argException)
            {
                ExceptionService.HandleException(argException);
                ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_ParameterEmptyOrNull);
            }
            catch (ArgumentException argException)
            {
                ExceptionService.HandleException(argException);
                ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_ParameterEmptyOrNull);
            }
            catch (ProjectManagementException pmException)
            {
                ExceptionService.HandleException(pmException);
                ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_AddorUpdateProject);
            }
            catch (BusinessRuleException ruleException)
            {
                // Each Data entry's value is cast to a sequence of strings. Each message goes
                // under its own numbered key so none overwrites another. Example: entries with two
                // and one messages give Error1, Error2 and Error3.
                ExceptionService.HandleException(ruleException);
                if (ruleException.Data != null)
                {
                    int cont = 1;
                    foreach (DictionaryEntry de in ruleException.Data)
                    {
                        foreach (string erroMessage in ((IEnumerable<string>)de.Value))
                        {
                            ModelState.AddModelError("Error" + (cont++), erroMessage);
                        }
                    }
                }
            }

            // ViewData does not carry over between requests, so the dropdowns must be rebuilt
            // before the form is shown again.
            LoadProjectMasterData(project.ProjectPriority);
            GetManagerAndOwnerList(project.ProjectOwner, project.ProjectManager);
            return PartialView(project);
        }

        /// <summary>
        /// Starts the approval workflow for a newly added project, keyed by its id as a string. A
        /// workflow already mapped to that id and not yet "Completed" is suspended first. The new
        /// instance is created and started under the current user and tenant.
        /// </summary>
        private void StartWorkflow(Project project)
        {
            var projectWorkflow = WorkflowInstanceService.GetInstance(project.Id.ToString(), null);

            if (projectWorkflow != null && !projectWorkflow.Instance.Status.Equals("Completed"))
            {
                projectWorkflow.Suspend();
            }

            ProjectWorkflowInput projInput = new ProjectWorkflowInput()
            {
                TenantId = UserIdentity.TenantID,
                Project = project
            };

            // Adds the owner's and manager's details to the workflow input before the instance is
            // created.
            ProjectHelper.FillProjectOwnerAndManagerDetails(projInput);

            var workflow = WorkflowInstanceService.CreateInstance(UserIdentity.TenantID,
                ProjectConstant.ProjectApprovalWorkflow,
                project.Id.ToString(), projInput, UserIdentity.UserId);
            workflow.Start();
        }

        /// <summary>
        /// An empty id is rejected without calling the service. A ProjectReferredException gets its
        /// own message. Whatever the outcome, the grid is reloaded and returned as a partial.
        /// </summary>
        public ActionResult DeleteProject(Guid projectId)
        {
            try
            {
                if (Guid.Empty != projectId)
                {
                    ProjectServiceProxy.DeleteProject(projectId);
                    // Success is reported through ModelState under the key "Success" instead of a
                    // separate channel, so the grid view finds it among the errors.
                    ModelState.AddModelError("Success", string.Format(Resources.ProjectManagementResource.s_ProjectDeleted));
                }
                else
                {
                    ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_InValidDeleteRequest);
                }
            }
            catch (UnauthorizedAccessException unAuthorizedAccess)
            {
                ExceptionService.HandleException(unAuthorizedAccess);
                ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_ProjectunauthorizedAccessForDelete);
            }
            catch (ProjectReferredException refferException)
            {
                ExceptionService.HandleException(refferException);
                ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_ProjectReferred);
            }
            catch (ArgumentNullException argException)
            {
                ExceptionService.HandleException(argException);
                ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_ParameterEmptyOrNull);
            }
            catch (ArgumentException argException)
            {
                ExceptionService.HandleException(argException);
                ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_ParameterEmptyOrNull);
            }
            catch (ProjectManagementException pmException)
            {
                ExceptionService.HandleException(pmException);
                ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_ProjectDeleted);
            }

            // Reloading after the delete makes the returned grid reflect the removal.
            Dictionary<string, Project> result = LoadProjectDetails(new string[] { ProjectApprovalStatus.All });
            return PartialView("ProjectGrid", result);
        }

        /// <summary>
        /// An empty id gives an error and a null model. Otherwise the project is loaded and the
        /// owner and manager dropdowns filled. ViewBag.CanApprove is true only when the project's
        /// id is among the current user's pending approval tasks.
        /// </summary>
        public ActionResult ApproveProject(Guid projectId)
        {
            Project project = null;
            if (projectId == Guid.Empty)
            {
                ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_ProjectIdNull);
            }
            else
            {
                try
                {
                    project = ProjectServiceProxy.GetProjectById(projectId);
                    if (project == null)
                    {
                        ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_ProjectNotFound);
                    }
                    else
                    {
                        GetManagerAndOwnerList(project.ProjectOwner, project.ProjectManager);
                    }
                }
                catch (ArgumentNullException argException)
                {
                    ExceptionService.HandleException(argException);
                    ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_ParameterEmptyOrNull);
                }
                catch (ArgumentException argException)
                {
                    ExceptionService.HandleException(argException);
                    ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_ParameterEmptyOrNull);
                }
                catch (ProjectManagementException pmException)
                {
                    ExceptionService.HandleException(pmException);
                    ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_EditProject);
                }

                if (project != null)
                {
                    // The helper returns null rather than an empty list when nothing is pending,
                    // so the null check is needed.
                    List<string> result = GetApprovalPendingProjectIds();
                    ViewBag.CanApprove = result != null && result.Contains(project.Id.ToString());
                }
            }

            return View(project);
        }

        /// <summary>
        /// Binds only ProjectStatus and Comments onto the stored project. A valid post finds this
        /// user's active workflow task for the project, sets its outcome and redirects to Index.
        /// The redirect happens even when no matching task is found.
        /// </summary>
        [HttpPost]
        public ActionResult ApproveProject(FormCollection forms)
        {
            Guid projId;
            Project project = null;

            try
            {
                projId = String.IsNullOrEmpty(forms["Project.Identifier"]) ? Guid.Empty : Guid.Parse(forms["Project.Identifier"]);
                if (!projId.Equals(Guid.Empty))
                {
                    project = ProjectServiceProxy.GetProjectById(projId);
                }
                TryUpdateModel<Project>(project, "Project", new string[] { "ProjectStatus", "Comments" });

                // Only Rejected has an extra rule: a rejection with blank comments adds e_Comments
                // and blocks the save.
                if (project.ProjectStatus == ProjectApprovalStatus.Approved.ToString())
                {
                    project.ProjectStatus = ProjectApprovalStatus.Approved.ToString();
                }
                else if (project.ProjectStatus == ProjectApprovalStatus.Rejected.ToString())
                {
                    project.ProjectStatus = ProjectApprovalStatus.Rejected.ToString();
                    if (string.IsNullOrWhiteSpace(project.Comments))
                    {
                        ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_Comments);
                    }
                }

                if (ModelState.IsValid)
                {
                    project.UpdatedBy = Guid.Parse(UserIdentity.UserId);
                    var result = WorkflowServiceProxy.GetActiveTaskInstanceForActor(new TaskActor { UserId = UserIdentity.UserId });

                    if (result != null && result.Count > 0)
                    {
                        // The task's MapId holds the project id as a string, compared
                        // case-insensitively.
                        WorkflowTaskInstance activeInstance = result.Where(x => x.MapId.Equals(project.Id.ToString(), StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
                        if (activeInstance != null)
                        {
                            ProjectWorkflowInput projInput = new ProjectWorkflowInput()
                            {
                                TenantId = UserIdentity.TenantID,
                                Project = project
                            };

                            ProjectHelper.FillProjectOwnerAndManagerDetails(projInput);

                            // The instance is reopened with fresh input so the workflow sees the
                            // project's current values and people.
                            WorkflowInstanceService workFlowService = WorkflowInstanceService.GetInstance(activeInstance.WorkFlowInstanceId, projInput);
                            var taskInstanceService = workFlowService.GetActiveTaskInstanceService("ProjectApproval", new TaskActor { UserId = UserIdentity.UserId });
                            // Any status other than Rejected, compared case-insensitively, is sent
                            // as the outcome "Approve".
                            string outcomes = project.ProjectStatus.Equals(ProjectApprovalStatus.Rejected.ToString(), StringComparison.OrdinalIgnoreCase) ? "Reject" : "Approve";
                            taskInstanceService.ChangeTaskOutcomes(taskInstanceService.TaskInstance.Id.ToString(), new List<string> { outcomes });

                            // The project is saved only when the last status affected by the
                            // outcome change is "Completed", so the new status is stored only once
                            // the workflow finishes the step.
                            string status = taskInstanceService.TaskInstance.AffectedExecutionStatus.LastOrDefault();
                            if (status.Equals("Completed"))
                            {
                                ProjectServiceProxy.UpdateProject(project);
                            }
                        }
                    }

                    // TempData survives the redirect, so Index can show the confirmation.
                    TempData["Success"] = string.Format(Resources.ProjectManagementResource.s_ProjectDetailsStatus, project.ProjectStatus);
                    return RedirectToAction("Index");
                }
            }
            catch (UnauthorizedAccessException unAuthorizedAccess)
            {
                ExceptionService.HandleException(unAuthorizedAccess);
                ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_unauthorizedAccessExceptionForAddUpdate);
            }
            catch (DuplicateProjectNameException duplicateException)
            {
                ExceptionService.HandleException(duplicateException);
                ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_DuplictaeProjectName);
            }
            catch (ArgumentNullException argException)
            {
                ExceptionService.HandleException(argException);
                ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_ParameterEmptyOrNull);
            }
            catch (ArgumentException argException)
            {
                ExceptionService.HandleException(argException);
                ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_ParameterEmptyOrNull);
            }
            catch (ProjectManagementException pmException)
            {
                ExceptionService.HandleException(pmException);
                ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_AddorUpdateProject);
            }
            // On failure the form is shown again with the status set back to waiting and
            // CanApprove recomputed for the current user.
            if (project != null)
            {
                project.ProjectStatus = ProjectApprovalStatus.WaitingForApproval;
                List<string> approvalPendingProjectIds = GetApprovalPendingProjectIds();
                ViewBag.CanApprove = approvalPendingProjectIds != null && approvalPendingProjectIds.Contains(project.Id.ToString());
            }
            return View(project);
        }

        /// <summary>
        /// Builds the priority dropdown from the "Priority" master data, sorted by name and with
        /// the project's current priority preselected. With no master data, a single "No Priority"
        /// item with an empty value is offered.
        /// </summary>
        private void LoadProjectMasterData(string priorityId)
        {
            Dictionary<string, Priority> projectPriorityList;

            projectPriorityList = MasterDataHelper.GetMasterDataList<Priority>("Priority");
            List<SelectListItem> priorityLists = new List<SelectListItem>();
            if (projectPriorityList != null && projectPriorityList.Count > 0)
            {
                priorityLists = projectPriorityList.Values.OrderBy(c => c.Priority_Name).Select(item => new SelectListItem
                {
                    Text = item.Priority_Name,
                    Value = item.Priority_Id.ToString(),
                    Selected = !string.IsNullOrWhiteSpace(priorityId) ? item.Priority_Id.ToString().Equals(priorityId) : false
                }).ToList();
            }
            else
            {
                priorityLists.Add(new SelectListItem
                {
                    Text = "No Priority",
                    Value = string.Empty
                });
            }
            ViewData[ProjectConstant.ProjectPriorityList] = priorityLists;
        }

        /// <summary>
        /// Adds an error to ModelState for each missing required field and each date rule broken.
        /// It does not save or throw. startDate is the project's stored start date on edits.
        /// </summary>
        private void ValidateProject(Project project, DateTime startDate)
        {
            if (string.IsNullOrWhiteSpace(project.ProjectName))
            {
                ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_ProjectName);
            }

            if (string.IsNullOrWhiteSpace(project.ProjectOwner))
            {
                ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_ProjectOwner);
            }

            if (string.IsNullOrWhiteSpace(project.ProjectManager))
            {
                ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_ProjectOwner);
            }

            if (string.IsNullOrWhiteSpace(project.ProjectPriority))
            {
                ModelState.AddModelError("Error", "Please Select Project Priority");
            }

            if (string.IsNullOrWhiteSpace(project.Type))
            {
                ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_ProjectType);
            }

            // MinValue marks a start date that was blank or could not be parsed.
            if (project.StartDate == DateTime.MinValue.Date)
            {
                ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_StartDate);
            }
            else if (project.StartDate < DateTime.Now.Date)
            {
                if (string.IsNullOrWhiteSpace(project.Identifier))
                {
                    ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_StartDateLessToday);
                }
                else
                {
                    if (project.StartDate.Date != startDate.Date)
                        ModelState.AddModelError("Error", string.Format(Resources.ProjectManagementResource.e_StartDateLessTodayForEdit, startDate.ToShortDateString()));
                }
            }

            if (project.EndDate == DateTime.MinValue.Date)
            {
                ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_EndDate);
            }
            else if (project.StartDate >= project.EndDate)
            {
                ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_GtEndDate);
            }
        }

        /// <summary>
        /// Users in the owner role search by their id as owner, users in the manager role by their
        /// id as manager, and users in both roles pass both ids. Users in neither role get null
        /// without a search. Edit and delete privileges, license usage and pending approvals are
        /// then put in ViewBag for the grid.
        /// </summary>
        private Dictionary<string, Project> LoadProjectDetails(string[] projectStatus)
        {
            Dictionary<string, Project> searchProjects = null;
            try
            {
                string projectOwnerId = null, managerId = null;

                if (UserIdentity.IsInRole(ProjectConstant.ProjectOwnerRole))
                {
                    projectOwnerId = UserIdentity.UserId;
                }

                if (UserIdentity.IsInRole(ProjectConstant.ManagerRole))
                {
                    managerId = UserIdentity.UserId;
                }

                if (!string.IsNullOrWhiteSpace(projectOwnerId) || !string.IsNullOrWhiteSpace(managerId))
                {
                    searchProjects = ProjectServiceProxy.SearchProject(new ProjectSearchCondition()
                    {
                        ProjectOwnerId = projectOwnerId,
                        ManangerId = managerId,
                        ProjectStatus = projectStatus
                    });

                    if (searchProjects != null && searchProjects.Count > 0)
                    {
                        // Asks for both privileges on every returned key at once. The result is
                        // grouped by privilege name, then by key.
                        Dictionary<string, Dictionary<string, bool>> editableDeletable = AccessControlProxy
                            .CheckPrivilegeForFields(new Project().EntityIdentifier,
                                                        searchProjects.Keys.ToArray(),
                                                            new string[] { ProjectConstant.P_EditProject, ProjectConstant.P_DeleteProject });

                        if (editableDeletable != null && editableDeletable.Count > 0 && editableDeletable.ContainsKey(ProjectConstant.P_EditProject) &&
                            editableDeletable[ProjectConstant.P_EditProject] != null && editableDeletable[ProjectConstant.P_EditProject].Count > 0)
                        {
                            // Only keys whose privilege is true are kept, so the grid can check
                            // whether each row is editable.
                            ViewBag.EditableProjects = editableDeletable[ProjectConstant.P_EditProject].Where(pp => pp.Value).Select(pp => pp.Key).ToList();
                        }

                        if (editableDeletable != null && editableDeletable.Count > 0 && editableDeletable.ContainsKey(ProjectConstant.P_DeleteProject) &&
                            editableDeletable[ProjectConstant.P_DeleteProject] != null && editableDeletable[ProjectConstant.P_DeleteProject].Count > 0)
                        {
                            ViewBag.DeletableProjects = editableDeletable[ProjectConstant.P_DeleteProject].Where(pp => pp.Value).Select(pp => pp.Key).ToList();
                        }
                    }

                    // Checks the project usage license with a count of 1 for the tenant.
                    // UsageStatus is true only when the returned string equals UsageStatus.Ok.
                    string usageStatus = LicenseProxy.ValidateUsageLicense(null, ProjectConstant.ProjectUsgae, 1, UserIdentity.TenantID);
                    ViewBag.UsageStatus = usageStatus != null && usageStatus.Equals(UsageStatus.Ok.ToString());
                }
                // This runs for every user, even when no search happened.
                ViewBag.MyApprovalPendingProjects = GetApprovalPendingProjectIds();
            }
            catch (LicenseException licenseException)
            {
                // searchProjects is assigned before the privilege and license calls, so if one of
                // those throws, the search results are still returned with the error.
                ExceptionService.HandleException(licenseException);
                ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_SearchProject);
            }
            catch (UnauthorizedAccessException unAuthorizedAccess)
            {
                ExceptionService.HandleException(unAuthorizedAccess);
                ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_unauthorizedAccessExceptionForSearch);
            }
            catch (ArgumentNullException argException)
            {
                ExceptionService.HandleException(argException);
                ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_ParameterEmptyOrNull);
            }
            catch (ArgumentException argException)
            {
                ExceptionService.HandleException(argException);
                ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_ParameterEmptyOrNull);
            }
            catch (ProjectManagementException pmException)
            {
                ExceptionService.HandleException(pmException);
                ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_SearchProject);
            }

            return searchProjects;
        }

        /// <summary>
        /// Fetches users in the owner and manager roles in one call, grouped by role name. If no
        /// users come back, each ViewData key gets a single placeholder item.
        /// </summary>
        private void GetManagerAndOwnerList(string projectOwnerId, string projectManagerId)
        {
            Dictionary<string, Dictionary<string, UserDetails>> userList = UserDetailsProxy.GetUsersInRoles(new string[] { ProjectConstant.ProjectOwnerRole, ProjectConstant.ManagerRole });
            if (userList != null && userList.Count() > 0)
            {
                List<SelectListItem> ownerList = new List<SelectListItem>();

                // An owner may only assign themselves as owner. Anyone else picks from all owners
                // sorted by user name, with the project's current owner preselected.
                if (UserIdentity.IsInRole(ProjectConstant.ProjectOwnerRole))
                {
                    ownerList.Add(new SelectListItem()
                    {
                        Text = UserIdentity.Name,
                        Value = UserIdentity.UserId
                    });
                }
                else
                {
                    Dictionary<string, UserDetails> projOwners = userList.ContainsKey(ProjectConstant.ProjectOwnerRole) ? userList[ProjectConstant.ProjectOwnerRole] : null;

                    if (projOwners != null && projOwners.Count() > 0)
                    {
                        ownerList = projOwners.Values.OrderBy(c => c.MembershipDetails.UserName).Select(item => new SelectListItem
                        {
                            Text = item.MembershipDetails.UserName,
                            Value = item.User.UserId,
                            Selected = !string.IsNullOrWhiteSpace(projectOwnerId) ? item.User.UserId.Equals(projectOwnerId) : false
                        }).ToList();
                    }
                    // The placeholder is inserted at index 0 even when no owners exist. Its empty
                    // value fails ValidateProject's owner check if it is left selected.
                    ownerList.Insert(0, new SelectListItem()
                    {
                        Text = "---Select---",
                        Value = string.Empty
                    });
                }
                ViewData[ProjectConstant.ProjectOwnerList] = ownerList;

                List<SelectListItem> mangerList = new List<SelectListItem>();
                // A manager who is not also an owner is fixed as manager. A user holding both
                // roles is fixed as owner but chooses the manager from the full list.
                if (UserIdentity.IsInRole(ProjectConstant.ManagerRole) && !UserIdentity.IsInRole(ProjectConstant.ProjectOwnerRole))
                {
                    mangerList.Add(new SelectListItem()
                    {
                        Text = UserIdentity.Name,
                        Value = UserIdentity.UserId
                    });
                }
                else
                {
                    Dictionary<string, UserDetails> projOwners = userList.ContainsKey(ProjectConstant.ManagerRole) ? userList[ProjectConstant.ManagerRole] : null;
                    if (projOwners != null && projOwners.Count > 0)
                    {
                        mangerList = projOwners.Values.OrderBy(c => c.MembershipDetails.UserName).Select(item => new SelectListItem
                        {
                            Text = item.MembershipDetails.UserName,
                            Value = item.User.UserId,
                            Selected = !string.IsNullOrWhiteSpace(projectManagerId) ? item.User.UserId.Equals(projectManagerId) : false
                        }).ToList();
                    }
                    mangerList.Insert(0, new SelectListItem()
                           {
                               Text = "---Select---",
                               Value = string.Empty
                           });
                }
                ViewData[ProjectConstant.ProjectManagerList] = mangerList;
            }
            else
            {
                ViewData[ProjectConstant.ProjectOwnerList] = new SelectListItem { Text = "No ProjectOwner", Value = string.Empty };
                ViewData[ProjectConstant.ProjectManagerList] = new SelectListItem { Text = "No ProjectManager", Value = string.Empty };
            }
        }

        /// <summary>
        /// Returns the map ids (project ids as strings) of the current user's active tasks in the
        /// project approval workflow that are not "Completed". It returns null, not an empty list,
        /// when there are none.
        /// </summary>
        private static List<string> GetApprovalPendingProjectIds()
        {
            var result = WorkflowServiceProxy.GetActiveTaskInstanceForActor(new TaskActor { UserId = UserIdentity.UserId });
            List<WorkflowTaskInstance> workflowResult;
            if (result != null && result.Count > 0)
            {
                // The workflow id is compared as a string, case-insensitively, against the
                // approval workflow constant.
                workflowResult = result.Where(x => x.WFId.ToString().Equals(ProjectConstant.ProjectApprovalWorkflow, StringComparison.OrdinalIgnoreCase)
                    && !x.CurrentExecutionStatus.Equals("Completed", StringComparison.OrdinalIgnoreCase)).ToList();
                if (workflowResult != null && workflowResult.Count > 0)
                {
                    return workflowResult.Select(x => x.MapId).ToList();
                }
            }
            return null;
        }
    }
}
