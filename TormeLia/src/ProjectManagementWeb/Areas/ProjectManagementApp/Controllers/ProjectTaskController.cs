/*
 * Handles the web pages for the tasks of a project and for assigning those tasks to employees. GET
 * actions build a view model from the project, task and employee-task service proxies, fill
 * dropdown lists into ViewData and return a page or a grid partial. POST actions reload the stored
 * record, bind the posted form fields onto it while excluding identity, tenant and audit fields,
 * validate it into ModelState, and only then convert it back to a model entity and save it through
 * a proxy. Errors and success messages go into ModelState under the keys "Error" and "Success".
 * Proxy exceptions are passed to ExceptionService.HandleException and turned into resource
 * messages. Delete and status actions always finish by reloading the matching grid so the client
 * can replace it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ProjectManagement.ServiceProxies;
using NorbeVex.Model.UserManagement;
using NorbeVex.ServiceProxies.UserManagement;
using ProjectManagement.Configuration.ViewModel;
using ProjectManagement.Model;
using ProjectManagement.Helper;
using NorbeVex.View;
using NorbeVex.Library;
using NorbeVex.ServiceContracts.UserManagement;
using NorbeVex.Notification.NotificationManager;
using NorbeVex.Notification.Model;
using NorbeVex.EventScheduler.Model;
using ProjectManagement.Configuration;
using ProjectManagementWeb.Areas.ProjectManagementApp.Helper;
using ProjectManagementWeb.Areas.ProjectManagementApp.Models;
using NorbeVex.Model.ViewManagement;
using NorbeVex.ServiceProxies.AccessControlManagement;

namespace ProjectManagementWeb.Areas.ProjectManagementApp.Controllers
{
    /// <summary>
    ///  Defines Project Task.
    /// </summary>
    public class ProjectTaskController : CelloController
    {
        /// <summary>
        /// Project Task Home page
        /// </summary>
        public ActionResult Index(Guid projectId)
        {
            Dictionary<string, ProjectTaskView> projectTask = null;

            // An empty project id gets a 404 before any service call is made.
            if (Guid.Empty == projectId)
            {
                return HttpNotFound();
            }

            // This can be null when the user lacks the search privilege, the project is missing or
            // has no tasks, or a proxy call fails; the reason is left in ModelState for the view.
            projectTask = GetProjectTaskList(projectId);

            // Ajax calls get only the grid partial, so the grid can be refreshed in place;
            // ViewBag.ProjectId is set only for the full page below.
            if (Request.IsAjaxRequest())
            {
                return PartialView("ProjectTaskGrid", projectTask);
            }

            ViewBag.ProjectId = projectId;
            return View("Index", projectTask);
        }

        /// <summary>
        /// Controllor action to manage project task
        /// </summary>
        /// <param name="projectId">Project Id</param>
        /// <param name="projectTaskId">Project Task Id</param>
        /// <returns>Project Task</returns>
        public ActionResult ManageProjectTask(Guid? projectId, Guid? projectTaskId,string formMode)
        {
            ProjectTaskView projectTask = null;
            // With no usable project id the action records an error and renders the form partial
            // with a null model; no service is called.
            if (!projectId.HasValue || Guid.Empty == projectId.Value)
            {
                ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_ProjectIdNull);
            }
            else
            {
                try
                {
                    // A null or empty task id gives a blank view for a new task that is already
                    // filled with the project's name, owner, manager and date range; an id the
                    // project does not contain gives null.
                    projectTask = GetProjectTaskView(projectId.Value, projectTaskId);
                    // Null covers both a missing project and a task id that was not found in it.
                    if (projectTask == null)
                    {
                        ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_ProjectTaskNotFound);
                    }

                    // Only the exact, case-sensitive value "View" switches the form to read-only
                    // mode; any other value, or none, leaves ViewBag.formMode unset.
                    if (!string.IsNullOrWhiteSpace(formMode)&& formMode.Equals("View"))
                    {
                        ViewBag.formMode = CurrentFormMode.View;
                    }
                   

                    // The dropdowns are built only when there is a model, with the task's current
                    // priority, type and group marked as selected.
                    if (projectTask != null)
                    {
                        LoadProjectTaskMasterData(projectTask.TaskPriority, projectTask.TaskType, projectTask.TaskGroup);
                    }
                }
                catch (UserDetailException ex)
                {
                    ExceptionService.HandleException(ex);
                    ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_UserDetailException);
                }
                catch (ArgumentNullException ex)
                {
                    // ArgumentNullException must be caught before ArgumentException because it
                    // derives from it; both give the same empty-parameter message.
                    ExceptionService.HandleException(ex);
                    ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_ParameterEmptyOrNull);
                }
                catch (ArgumentException ex)
                {
                    ExceptionService.HandleException(ex);
                    ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_ParameterEmptyOrNull);
                }
                catch (ProjectManagementException ex)
                {
                    ExceptionService.HandleException(ex);
                    ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_EditProjectTask);
                }
            }

            // The same partial is rendered on success and on failure; on failure the model may be
            // null and the messages are in ModelState.
            return PartialView(projectTask);
        }

        /// <summary>
        /// Handle to save Project Task data
        /// </summary>
        /// <param name="forms">FormCollection</param>
        /// <returns>Result</returns>
        [HttpPost]
        public ActionResult ManageProjectTask(FormCollection forms)
        {
            ProjectTaskView projectTask = null;
            try
            {
                // An empty or missing hidden field maps to Guid.Empty, which is then reported as a
                // missing project id.
                Guid projectId = !string.IsNullOrEmpty(forms["ProjectTask.ProjectId"]) ?
                                 Guid.Parse(forms["ProjectTask.ProjectId"]) :
                                 Guid.Empty;

                // An empty identifier means the form holds a new task, which decides between add
                // and update further down.
                Guid projectTaskId = !string.IsNullOrEmpty(forms["ProjectTask.Identifier"]) ?
                                     Guid.Parse(forms["ProjectTask.Identifier"]) :
                                     Guid.Empty;
                if (Guid.Empty == projectId)
                {
                    ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_ProjectIdNull);
                }
                else
                {
                    // The stored task, or a blank one for a new task, is loaded first, so posted
                    // values are laid over stored values and fields that are not posted keep what
                    // is stored; this can be null when the project or task is not found.
                    projectTask = GetProjectTaskView(projectId, projectTaskId);

                    // The stored start date is captured before binding overwrites it, so
                    // ValidateProjectTask can tell whether an edit changed a start date that is
                    // already in the past; a new task has DateTime.MinValue here and falls back to
                    // the current time.
                    var prevStartDate = projectTask != null && projectTask.Estimated_StartDate != DateTime.MinValue ? projectTask.Estimated_StartDate : System.DateTime.Now;
                    // Binding uses the "ProjectTask" prefix and skips the listed properties, so
                    // ids, tenant, audit fields and the project date range always come from the
                    // stored data and never from the form.
                    TryUpdateModel(projectTask, "ProjectTask", null, new[] { "Id", "Identifier", "ProjectId", "TenantId", "CreatedBy", "CreatedOn", "UpdatedBy", "UpdatedOn", "ProjectStartDate", "ProjectEndDate" });

                    // Binding errors on the two date fields are cleared, so a date that failed to
                    // parse does not block the save by itself; ValidateProjectTask applies its own
                    // date rules and messages instead.
                    if (ModelState != null)
                    {
                        if (ModelState["ProjectTask.Estimated_StartDate"] != null && ModelState["ProjectTask.Estimated_StartDate"].Errors != null && ModelState["ProjectTask.Estimated_StartDate"].Errors.Count > 0)
                            ModelState["ProjectTask.Estimated_StartDate"].Errors.Clear();
                        if (ModelState["ProjectTask.Estimated_EndDate"] != null && ModelState["ProjectTask.Estimated_EndDate"].Errors != null && ModelState["ProjectTask.Estimated_EndDate"].Errors.Count > 0)
                            ModelState["ProjectTask.Estimated_EndDate"].Errors.Clear();
                    }

                    // An empty posted date field would otherwise leave the stored date in place;
                    // setting it to DateTime.MinValue makes the validator report the date as
                    // missing.
                    if (!projectId.Equals(Guid.Empty) && forms != null && forms.HasKeys())
                    {
                        if (string.IsNullOrEmpty(forms["ProjectTask.Estimated_StartDate"])) projectTask.Estimated_StartDate = DateTime.MinValue;
                        if (string.IsNullOrEmpty(forms["ProjectTask.Estimated_EndDate"])) projectTask.Estimated_EndDate = DateTime.MinValue;
                    }

                    // Validation runs after all the date adjustments above and only adds errors to
                    // ModelState; it never throws for invalid input.
                    ValidateProjectTask(projectTask, prevStartDate);

                    if (ModelState.IsValid)
                    {
                        // Estimated hours are whole days between the two dates times 9, because
                        // TimeSpan.Days truncates. For example, a start on the 1st and an end on
                        // the 5th gives 4 days and 36 hours; a span of 3 days and 20 hours gives 3
                        // days and 27 hours.
                        projectTask.Estimated_Hours = projectTask.Estimated_EndDate.Subtract(projectTask.Estimated_StartDate).Days * 9;
                        if (projectTaskId == Guid.Empty)
                        {
                            // The current user id string is parsed as a Guid for the audit field;
                            // the other audit field keeps its stored value because it was excluded
                            // from binding.
                            projectTask.CreatedBy = Guid.Parse(UserIdentity.UserId);
                            ProjectTaskServiceProxy.AddProjectTask(GetProjectTask(projectTask));
                        }
                        else
                        {
                            projectTask.UpdatedBy = Guid.Parse(UserIdentity.UserId);
                            ProjectTaskServiceProxy.UpdateProjectTask(GetProjectTask(projectTask));
                        }

                        // The plain text "Success" is the response for a successful save; any
                        // other response is the form partial with its errors.
                        return Content("Success");
                    }
                }
            }
            catch (UserDetailException ex)
            {
                ExceptionService.HandleException(ex);
                ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_UserDetailException);
            }
            catch (DuplicateProjectTaskName ex)
            {
                // A duplicate task name reported by the service is shown as its own message, and
                // the form is rendered again with the posted values.
                ExceptionService.HandleException(ex);
                ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_DuplictaeProjectTaskName);
            }
            catch (UnauthorizedAccessException ex)
            {
                ExceptionService.HandleException(ex);
                ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_TaskunauthorizedAccessForAddUpdate);
            }
            catch (ArgumentNullException ex)
            {
                ExceptionService.HandleException(ex);
                ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_ParameterEmptyOrNull);
            }
            catch (ArgumentException ex)
            {
                ExceptionService.HandleException(ex);
                ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_ParameterEmptyOrNull);
            }
            catch (ProjectManagementException ex)
            {
                ExceptionService.HandleException(ex);
                ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_AddorUpdateProjectTask);
            }

            // The dropdowns must be rebuilt before the form is rendered again, because ViewData
            // does not survive from the GET request.
            if (projectTask != null)
            {
                LoadProjectTaskMasterData(projectTask.TaskPriority, projectTask.TaskType, projectTask.TaskGroup);
            }
            // The form view is named by its full path and gets the partly bound model, so the user
            // sees what they entered next to the errors.
            return PartialView("~/Areas/ProjectManagementApp/Views/ProjectTask/ManageProjectTask.cshtml", projectTask);
        }

        /// <summary>
        /// Delete Project Task
        /// </summary>
        /// <param name="projectId">Project Id</param>
        /// <param name="projectTaskId">Project Task Id</param>
        /// <returns>Project Task List</returns>
        public ActionResult DeleteProjectTask(Guid projectId, Guid projectTaskId)
        {
            // An empty project id is only reported; the grid reload below still runs with it.
            if (projectId.Equals(Guid.Empty))
            {
                ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_ProjectIdNull);
            }
            else
            {
                try
                {
                    if (!projectTaskId.Equals(Guid.Empty))
                    {
                        // The task is deleted by its own id alone; the project id is used only to
                        // reload the grid afterwards.
                        ProjectTaskServiceProxy.DeleteProjectTask(projectTaskId);
                        // The success text is stored as a model error under the key "Success",
                        // which also makes ModelState invalid; the grid partial reads messages
                        // from ModelState.
                        ModelState.AddModelError("Success", Resources.ProjectManagementResource.s_ProjectTaskDeleted);
                    }
                    else
                    {
                        ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_ProjectTaskIdNull);
                    }
                }
                catch (ProjectTaskReferredException ex)
                {
                    ExceptionService.HandleException(ex);
                    // The service reports a task that is still referred to elsewhere with this
                    // exception, and the delete is then shown as refused.
                    ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_ProjectTaskReferred);
                }
                catch (UnauthorizedAccessException ex)
                {
                    ExceptionService.HandleException(ex);
                    ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_TaskunauthorizedAccessForDelete);
                }
                catch (ArgumentNullException ex)
                {
                    ExceptionService.HandleException(ex);
                    ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_ParameterEmptyOrNull);
                }
                catch (ArgumentException ex)
                {
                    ExceptionService.HandleException(ex);
                    ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_ParameterEmptyOrNull);
                }
                catch (ProjectManagementException ex)
                {
                    ExceptionService.HandleException(ex);
                    ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_ProjectTaskDeleted);
                }
            }

            // The grid is reloaded whatever the outcome, so the partial shows the current list
            // together with any message added above.
            Dictionary<string, ProjectTaskView> projectTask = GetProjectTaskList(projectId);

            return PartialView("ProjectTaskGrid", projectTask);
        }

        /// <summary>
        /// Load the priority, task type and task group lists
        /// </summary>
        /// <param name="priorityId">Selected Priority Id</param>
        /// <param name="taskTypeId">Selected Task Type Id</param>
        /// <param name="groupId">Selected Task Group Id</param>
        private void LoadProjectTaskMasterData(string priorityId, string taskTypeId, string groupId)
        {
            // Master data is fetched by its type name and keyed by id; each of the three lists
            // below is built the same way: sorted by name, with the item whose id string equals
            // the given id marked as selected.
            Dictionary<string, ProjectManagement.Model.Priority> priorities = MasterDataHelper.GetMasterDataList<ProjectManagement.Model.Priority>("Priority");
            var priorityList = new List<SelectListItem>();

            if (priorities != null && priorities.Count > 0)
            {
                priorityList = priorities.Values.OrderBy(c => c.Priority_Name).Select(item => new SelectListItem()
                {
                    Text = item.Priority_Name,
                    Value = item.Priority_Id.ToString(),
                    Selected = !string.IsNullOrWhiteSpace(priorityId) ? item.Priority_Id.ToString().Equals(priorityId) : false
                }).ToList();
            }
            else
            {
                // With no priorities the list holds a single entry with an empty value, so
                // submitting it leaves TaskPriority blank and the validator rejects it.
                priorityList.Add(new SelectListItem() { Text = "No Priority", Value = string.Empty });
            }

            // The view reads the three lists from the ViewData keys set in this method, so the key
            // names must match the view.
            ViewData["TaskPriorityList"] = priorityList;

            Dictionary<string, ProjectManagement.Model.TaskType> taskTypes = MasterDataHelper.GetMasterDataList<ProjectManagement.Model.TaskType>("TaskType");
            var taskTypeList = new List<SelectListItem>();

            if (taskTypes != null && taskTypes.Count > 0)
            {
                taskTypeList = taskTypes.Values.OrderBy(c => c.TaskType_Name).Select(item => new SelectListItem()
                {
                    Text = item.TaskType_Name,
                    Value = item.TaskType_Id.ToString(),
                    Selected = !string.IsNullOrWhiteSpace(taskTypeId) ? item.TaskType_Id.ToString().Equals(taskTypeId) : false
                }).ToList();
            }
            else
            {
                // An empty task type list falls back to one entry with an empty value, like the
                // priority list.
                taskTypeList.Add(new SelectListItem() { Text = "No Type", Value = string.Empty });
            }

            ViewData["TaskTypeList"] = taskTypeList;

            Dictionary<string, ProjectManagement.Model.TaskGroup> taskGroups = MasterDataHelper.GetMasterDataList<ProjectManagement.Model.TaskGroup>("TaskGroup");
            var taskGroupList = new List<SelectListItem>();

            if (taskGroups != null && taskGroups.Count > 0)
            {
                taskGroupList = taskGroups.Values.OrderBy(c => c.TaskGroup_Name).Select(item => new SelectListItem()
                {
                    Text = item.TaskGroup_Name,
                    Value = item.TaskGroup_Id.ToString(),
                    Selected = !string.IsNullOrWhiteSpace(groupId) ? item.TaskGroup_Id.ToString().Equals(groupId) : false
                }).ToList();
            }
            else
            {
                // An empty task group list also falls back to one entry with an empty value, so no
                // group can be submitted.
                taskGroupList.Add(new SelectListItem() { Text = "No Type", Value = string.Empty });
            }

            ViewData["TaskGroupList"] = taskGroupList;
        }

        /// <summary>
        /// Get Project Task List
        /// </summary>
        /// <param name="projectId">Project Id</param>
        /// <returns>Project Task List</returns>
        private Dictionary<string, ProjectTaskView> GetProjectTaskList(Guid projectId)
        {
            // The tenant-level privilege "Search_ProjectTask" is checked before the project is
            // fetched; without it the method returns null at once with an error message.
            if (!AccessControlProxy.CheckTenantAccessPrivilege(UserIdentity.UserId, "Search_ProjectTask", UserIdentity.TenantID))
            {
                ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_TaskunauthorizedAccessForSearch);
                return null;
            }

            Dictionary<string, ProjectTaskView> projectTaskList = null;

            try
            {
                Project project = ProjectServiceProxy.GetProjectById(projectId);

                // A missing project or a project without tasks leaves the result null rather than
                // an empty dictionary, so callers and the grid must handle null.
                if (project != null && project.ProjectTasks != null && project.ProjectTasks.Count > 0)
                {
                    projectTaskList = new Dictionary<string, ProjectTaskView>();
                    // Owner and manager ids are resolved to display names once per project and not
                    // once per task.
                    Dictionary<string, string> userNames = ProjectHelper.GetUserNameByUserIds(new[] { project.ProjectOwner, project.ProjectManager });

                    if (userNames != null && userNames.Count() > 0)
                    {
                        // The fetched project is changed in place: each id is replaced by its name
                        // when one was found and is otherwise kept as the raw id.
                        project.ProjectOwner = userNames.ContainsKey(project.ProjectOwner) ? userNames[project.ProjectOwner] : project.ProjectOwner;
                        project.ProjectManager = userNames.ContainsKey(project.ProjectManager) ? userNames[project.ProjectManager] : project.ProjectManager;
                    }

                    // Priorities are loaded once, outside the loop, and used to turn each task's
                    // priority id into its name.
                    Dictionary<string, ProjectManagement.Model.Priority> Priorities = MasterDataHelper.GetMasterDataList<ProjectManagement.Model.Priority>("Priority");

                    foreach (var item in project.ProjectTasks)
                    {
                        var projectTask = GetProjectTaskView(item);
                        projectTask.ProjectName = project.ProjectName;
                        projectTask.ProjectOwnerName = project.ProjectOwner;
                        projectTask.ProjectManagerName = project.ProjectManager;
                        // The priority id is replaced by the name of the entry whose key equals
                        // it; an unknown id, or no priority data at all, leaves TaskPriority null
                        // in the grid.
                        projectTask.TaskPriority = (Priorities != null && Priorities.Count() > 0) ?
                                                        Priorities.Where(c => c.Key.Equals(projectTask.TaskPriority)).Select(c => c.Value.Priority_Name).FirstOrDefault() : null;
                            
                        // Tasks with an empty id are left out; the rest are keyed by their id
                        // string, so a repeated id keeps only the last task.
                        if (projectTask.Id != Guid.Empty)
                        {
                            projectTaskList[projectTask.Id.ToString()] = projectTask;
                        }
                                               
                    }
                }
            }
            catch (UnauthorizedAccessException ex)
            {
                ExceptionService.HandleException(ex);
                ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_TaskunauthorizedAccessForSearch);
            }
            catch (UserDetailException ex)
            {
                ExceptionService.HandleException(ex);
                ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_UserDetailException);
            }
            catch (ArgumentNullException ex)
            {
                ExceptionService.HandleException(ex);
                ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_ParameterEmptyOrNull);
            }
            catch (ArgumentException ex)
            {
                ExceptionService.HandleException(ex);
                ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_ParameterEmptyOrNull);
            }
            catch (ProjectManagementException ex)
            {
                ExceptionService.HandleException(ex);
                ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_SearchProjectTask);
            }

            // After an exception inside the loop the dictionary holds the tasks added so far, and
            // the error is in ModelState.
            return projectTaskList;
        }

        /// <summary>
        /// Get Project Task View
        /// </summary>
        /// <param name="item">Project Task</param>
        /// <returns>Project Task View</returns>
        private static ProjectTaskView GetProjectTaskView(ProjectTask item)
        {
            // Copies the stored task field by field into a view model; the project's name, owner,
            // manager and dates are not set here and are filled in by the callers.
            ProjectTaskView view = new ProjectTaskView();
            view.ExtendedRow = item.ExtendedRow;
            view.Estimated_Hours = item.Estimated_Hours;
            view.TaskGroup = item.TaskGroup;
            view.TaskType = item.TaskType;
            // Identifier is the id's string form; an identifier that is not empty is what makes
            // ValidateProjectTask treat the task as an edit rather than a new task.
            view.Identifier = item.Id.ToString();
            view.TaskPriority = item.TaskPriority;
            view.Id = item.Id;
            view.ProjectId = item.ProjectId;
            view.TaskName = item.TaskName;
            view.TaskDescription = item.TaskDescription;
            view.Estimated_StartDate = item.Estimated_StartDate;
            view.Status = item.Status;
            view.Estimated_EndDate = item.Estimated_EndDate;
            view.CreatedBy = item.CreatedBy;
            view.CreatedOn = item.CreatedOn;
            view.UpdatedOn = item.UpdatedOn;
            view.UpdatedBy = item.UpdatedBy;
            view.TenantId = item.TenantId;
            return view;
        }

        /// <summary>
        /// Get Project Task View
        /// </summary>
        /// <param name="projectId">Project Id</param>
        /// <param name="projectTaskId">Project Task Id</param>
        /// <returns>Project Task View</returns>
        private ProjectTaskView GetProjectTaskView(Guid projectId, Guid? projectTaskId)
        {
            // The task is looked up through its project, so a task id that belongs to another
            // project is not found.
            Project project = ProjectServiceProxy.GetProjectById(projectId);

            if (project == null)
            {
                return null;
            }

            // This blank view is what is returned for a new task when no task id is given.
            var item = new ProjectTaskView();

            if (project.ProjectTasks != null && project.ProjectTasks.Count > 0)
            {
                // The lookup only runs when the project has tasks and a non-empty id is given; on
                // a project with no tasks a non-empty id leaves the blank view in place.
                if (projectTaskId.HasValue && Guid.Empty != projectTaskId.Value)
                {
                    // FirstOrDefault gives null when no task in the project has this id, which the
                    // check below turns into a null result.
                    item = project.ProjectTasks.Where(item1 => item1.Id == projectTaskId.Value).Select(task => GetProjectTaskView(task)).FirstOrDefault();
                }
            }

            if (item == null)
            {
                return null;
            }

            // The project id is set from the argument so a blank new task is tied to its project.
            item.ProjectId = projectId;            

            // Owner and manager ids are translated into names for display; ids that cannot be
            // resolved are shown as they are.
            Dictionary<string, string> userNames = ProjectHelper.GetUserNameByUserIds(new[] { project.ProjectOwner, project.ProjectManager });

            if (userNames != null && userNames.Count() > 0)
            {
                item.ProjectOwnerName = userNames.ContainsKey(project.ProjectOwner) ? userNames[project.ProjectOwner] : project.ProjectOwner;
                item.ProjectManagerName = userNames.ContainsKey(project.ProjectManager) ? userNames[project.ProjectManager] : project.ProjectManager;
            }

            item.ProjectName = project.ProjectName;
            // The project's start and end dates are copied so ValidateProjectTask can keep the
            // task dates inside the project's range.
            item.ProjectStartDate = project.StartDate;
            item.ProjectEndDate = project.EndDate;

            return item;
        }

        /// <summary>
        /// Validate Project Task Detail
        /// </summary>
        /// <param name="projectTask">Project Task</param>
        /// <param name="startDate">Previous Start Date</param>
        private void ValidateProjectTask(ProjectTaskView projectTask, DateTime startDate)
        {
            // Each failure adds one readable message under "Error" and an empty error under the
            // field's key, so the field is marked without showing the message twice.
            if (string.IsNullOrWhiteSpace(projectTask.TaskName))
            {
                ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_TaskName);
                ModelState.AddModelError("ProjectTask.TaskName", string.Empty);
                
            }
            if (string.IsNullOrWhiteSpace(projectTask.TaskPriority))
            {
                ModelState.AddModelError("Error", "Please Select Task Priority");
                ModelState.AddModelError("ProjectTask.TaskPriority", string.Empty);
            }
            if (string.IsNullOrWhiteSpace(projectTask.TaskGroup))
            {
                ModelState.AddModelError("Error", "Please Select Task Group");
                ModelState.AddModelError("ProjectTask.TaskGroup", string.Empty);
            }
            if (string.IsNullOrWhiteSpace(projectTask.TaskType))
            {
                ModelState.AddModelError("Error", "Please Select Task Type");
                ModelState.AddModelError("ProjectTask.TaskType", string.Empty);
            }
            // A date whose day equals DateTime.MinValue counts as missing; the POST action sets
            // empty date fields to that value before calling this method.
            if (projectTask.Estimated_StartDate.Date == DateTime.MinValue.Date)
            {
                ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_StartDate);
                ModelState.AddModelError("ProjectTask.StartDate", string.Empty);
            }
            else if (projectTask.Estimated_StartDate.Date < projectTask.ProjectStartDate ||
                     projectTask.Estimated_StartDate.Date >= projectTask.ProjectEndDate)
            {
                ModelState.AddModelError("Error", string.Format(Resources.ProjectManagementResource.e_TaskStartDate,projectTask.ProjectStartDate.ToShortDateString(),projectTask.ProjectEndDate.ToShortDateString()));
                ModelState.AddModelError("ProjectTask.StartDate", string.Empty);
            }
            else if (projectTask.Estimated_StartDate.Date < DateTime.Now.Date)
            {
                // A new task, one with no identifier, may never start before today.
                if (string.IsNullOrWhiteSpace(projectTask.Identifier))
                {
                    ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_StartDateLessToday);
                }
                else
                {
                    // An edited task may keep a start date that is already past, but may not move
                    // it to a different date. For example, with a stored start on the 3rd and
                    // today the 10th, sending the 3rd passes and sending the 5th fails with a
                    // message naming the 3rd.
                    if (projectTask.Estimated_StartDate.Date != startDate.Date)
                    ModelState.AddModelError("Error", string.Format(Resources.ProjectManagementResource.e_StartDateLessTodayForEdit, startDate.ToShortDateString()));
                }
                                
                // The start field is marked under the same conditions that produced a message just
                // above.
                if (string.IsNullOrWhiteSpace(projectTask.Identifier) || projectTask.Estimated_StartDate.Date != startDate.Date)
                ModelState.AddModelError("ProjectTask.StartDate", string.Empty);
            }

            // The end date rules follow the same order: missing, then outside the project range,
            // then not after the start.
            if (projectTask.Estimated_EndDate.Date == DateTime.MinValue.Date)
            {
                ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_EndDate);
                ModelState.AddModelError("ProjectTask.EndDate", string.Empty);
            }
            else if (projectTask.Estimated_EndDate.Date <= projectTask.ProjectStartDate ||
                     projectTask.Estimated_EndDate.Date > projectTask.ProjectEndDate)
            {
                ModelState.AddModelError("Error", string.Format(Resources.ProjectManagementResource.e_TaskEndDate, projectTask.ProjectStartDate.ToShortDateString(), projectTask.ProjectEndDate.ToShortDateString()));
                ModelState.AddModelError("ProjectTask.EndDate", string.Empty);
            }
            else if (projectTask.Estimated_EndDate.Date <= projectTask.Estimated_StartDate.Date)
            {
                ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_GtEndDate);
                ModelState.AddModelError("ProjectTask.EndDate", string.Empty);
            }

        }

        /// <summary>
        /// Get Project Task object from Project Task View
        /// </summary>
        /// <param name="item">Project Task View</param>
        /// <returns>Project Task</returns>
        private ProjectTask GetProjectTask(ProjectTaskView item)
        {
            // Copies the view model back into the entity sent to the service; only task fields are
            // copied, and project names and dates shown on the form are left out.
            var projectTask = new ProjectTask();
            projectTask.ExtendedRow = item.ExtendedRow;
            projectTask.Estimated_Hours = item.Estimated_Hours;
            projectTask.TaskGroup = item.TaskGroup;
            projectTask.TaskType = item.TaskType;
            // Identifier is carried over as bound from the stored record, since the POST action
            // excludes it from binding.
            projectTask.Identifier = item.Identifier;
            projectTask.Id = item.Id;
            projectTask.TaskPriority = item.TaskPriority;
            projectTask.ProjectId = item.ProjectId;
            projectTask.TaskName = item.TaskName;
            projectTask.TaskDescription = item.TaskDescription;
            projectTask.Estimated_StartDate = item.Estimated_StartDate;
            projectTask.Status = item.Status;
            projectTask.Estimated_EndDate = item.Estimated_EndDate;
            projectTask.CreatedOn = item.CreatedOn;
            projectTask.CreatedBy = item.CreatedBy;
            projectTask.UpdatedBy = item.UpdatedBy;
            projectTask.UpdatedOn = item.UpdatedOn;
            projectTask.TenantId = item.TenantId;
            return projectTask;
        }

        /// <summary>
        /// Manage Employee Task
        /// </summary>
        /// <param name="projectId">Project Id</param>
        /// <param name="projectTaskId">Project Task Id</param>
        /// <returns>Employee Task</returns>
        public ActionResult ManageEmployeeTask(Guid projectId, Guid projectTaskId)
        {
            Dictionary<string, EmployeeTaskView> employeeTask = null;

            // Both ids are required for this page; either one being empty gives a 404.
            if (Guid.Empty == projectId || Guid.Empty == projectTaskId)
            {
                return HttpNotFound();
            }
            // Assignments are searched by project task only, so the grid lists every employee
            // assigned to this task.
            employeeTask = LoadEmployeeTask(null,projectTaskId);
            // Ajax requests get only the grid partial; the full page also receives both ids
            // through ViewBag.
            if (Request.IsAjaxRequest())
            {
                return PartialView("EmployeeTaskViewGrid", employeeTask);
            }
        
            ViewBag.ProjectId = projectId;
            ViewBag.ProjectTaskId = projectTaskId;
            
            return View(employeeTask);
        }

        /// <summary>
        /// Controllor action to Add employee Task
        /// </summary>
        /// <param name="projectId">Project Id</param>
        /// <param name="projectTaskId">Project Task Id</param>
        /// <param name="employeeTaskId">Employee Task Id</param>
        /// <param name="formMode">Form Mode</param>
        /// <returns>Employee Task</returns>
        public ActionResult AddEmployeeTask(Guid? projectId, Guid? projectTaskId, Guid? employeeTaskId,string formMode)
        {
            EmployeeTaskView employeeTask = null;

            // Project and task ids are checked in that order, so only the first missing one is
            // reported.
            if (!projectId.HasValue || Guid.Empty == projectId)
            {
                ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_ProjectIdNull);
            }
            else if (!projectTaskId.HasValue || Guid.Empty == projectTaskId)
            {
                ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_ProjectTaskIdNull);
            }
            else 
            {
                try
                {
                    // With no employee task id this returns a blank assignment filled with the
                    // project's details; with an id it loads that assignment, and null means
                    // either the project or the assignment was not found.
                    employeeTask = GetEmployeeTaskView(projectId.Value, employeeTaskId);

                    if (employeeTask == null)
                    {
                        // A null view is reported with the missing-project message in both of
                        // those cases.
                        ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_ProjectIdNull);
                    }
                    else
                    {
                        // Owner and manager ids are replaced by display names for the form; ids
                        // without a name are kept.
                        Dictionary<string, string> userNames = ProjectHelper.GetUserNameByUserIds(new[] { employeeTask.ProjectOwner, employeeTask.ProjectManager });

                        if (userNames != null && userNames.Count() > 0)
                        {
                            employeeTask.ProjectOwner = userNames.ContainsKey(employeeTask.ProjectOwner) ? userNames[employeeTask.ProjectOwner] : employeeTask.ProjectOwner;
                            employeeTask.ProjectManager = userNames.ContainsKey(employeeTask.ProjectManager) ? userNames[employeeTask.ProjectManager] : employeeTask.ProjectManager;
                        }

                        // The task dropdown holds at most the one task given by projectTaskId, and
                        // only when that task belongs to this project.
                        GetAssignableTaskList(projectId.Value, projectTaskId.Value);
                        // The employee dropdown lists users in the employee role, with the
                        // assignment's current employee selected.
                        GetEmployeeList(employeeTask.EmployeeId);
                    }
                    
                    // The read-only mode flag is set even when no model could be loaded.
                    if (!string.IsNullOrWhiteSpace(formMode)&& formMode.Equals("View"))
                    {
                        ViewBag.formMode = CurrentFormMode.View;
                    }
                }
                catch (UserDetailException ex)
                {
                    ExceptionService.HandleException(ex);
                    ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_UserDetailException);
                }
                catch (ArgumentNullException ex)
                {
                    ExceptionService.HandleException(ex);
                    ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_ParameterEmptyOrNull);
                }
                catch (ArgumentException ex)
                {
                    ExceptionService.HandleException(ex);
                    ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_ParameterEmptyOrNull);
                }
                catch (ProjectManagementException ex)
                {
                    ExceptionService.HandleException(ex);
                    ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_EditEmployeeTask);
                }
            }

            return PartialView(employeeTask);
        }

        /// <summary>
        /// Handle to save employee Task data
        /// </summary>
        /// <param name="forms">FormCollection</param>
        /// <returns>Result</returns>
        [HttpPost]
        public ActionResult AddEmployeeTask(FormCollection forms)
        {
            EmployeeTaskView employeeTask = null;

            try
            {
                // Form fields use the "EmployeeTaskView" prefix; an empty identifier maps to
                // Guid.Empty and means a new assignment.
                Guid employeeTaskId = !string.IsNullOrEmpty(forms["EmployeeTaskView.Identifier"]) ?
                                      Guid.Parse(forms["EmployeeTaskView.Identifier"]) :
                                      Guid.Empty;

                Guid projectId = !string.IsNullOrEmpty(forms["EmployeeTaskView.ProjectId"]) ?
                                 Guid.Parse(forms["EmployeeTaskView.ProjectId"]) :
                                 Guid.Empty;

                // The stored assignment, or a blank one when the identifier is empty, is loaded so
                // posted values are laid over it; a missing project gives null.
                employeeTask = GetEmployeeTaskView(projectId, employeeTaskId);

                // ModelState is cleared so that only errors from the binding and the validation
                // below decide whether the assignment is saved.
                ModelState.Clear();
                // Ids, audit fields, both status fields and the project's names are excluded from
                // binding, so the form can set only fields such as the employee and the project
                // task.
                TryUpdateModel(employeeTask, "EmployeeTaskView", null, new[] { "Id", "Identifier", "ProjectId", "TenantId", "CreatedBy", "CreatedOn", "UpdatedBy", "UpdatedOn", "Status", "TaskStatus", "ProjectTask", "ProjectName", "ProjectOwner", "ProjectManager" });

                // Only the project task and the employee are required; each missing one adds its
                // own message under "Error".
                ValidateEmployeeTask(employeeTask);

                if (ModelState.IsValid)
                {
                    // Only a new assignment, one with no identifier, is stored in this branch.
                    if (string.IsNullOrEmpty(employeeTask.Identifier))
                    {
                        employeeTask.CreatedBy = Guid.Parse(UserIdentity.UserId);
                        // A new assignment always starts with Status false, no matter what the
                        // form sent.
                        employeeTask.Status = false;
                        // AssignTask returns the new assignment's id; Guid.Empty skips the event
                        // and the notification but the action still reports success.
                        Guid assignedTaskId = EmployeeTaskServiceProxy.AssignTask(GetEmployeeTask(employeeTask));
                        if (assignedTaskId != Guid.Empty)
                        {
                            // The assignment is reloaded by its new id to get the stored values
                            // and the project's owner and manager ids for the notification.
                            EmployeeTaskView TaskView = GetEmployeeTaskView(projectId, assignedTaskId);
                            // The event and email are skipped unless the employee, owner and
                            // manager ids are all present.
                            if (TaskView != null && !string.IsNullOrWhiteSpace(TaskView.EmployeeId) && !string.IsNullOrWhiteSpace(TaskView.ProjectOwner) && !string.IsNullOrWhiteSpace(TaskView.ProjectManager))
                            {
                                // One call fetches all three users, keyed by user id; a user who
                                // is not returned yields a null detail below.
                                Dictionary<string, UserDetails> userDetails = UserDetailsProxy.GetUserDetails(new[] { TaskView.ProjectOwner, TaskView.EmployeeId, TaskView.ProjectManager });
                                if (userDetails != null && userDetails.Count > 0)
                                {

                                    MembershipDetails managerDetail = userDetails.ContainsKey(TaskView.ProjectManager) ? userDetails[TaskView.ProjectManager].MembershipDetails : null;
                                    MembershipDetails employeeDetail = userDetails.ContainsKey(TaskView.EmployeeId) ? userDetails[TaskView.EmployeeId].MembershipDetails : null;
                                    MembershipDetails ownerDetail = userDetails.ContainsKey(TaskView.ProjectOwner) ? userDetails[TaskView.ProjectOwner].MembershipDetails : null;

                                    // The event and email need the employee's details; missing
                                    // owner or manager details fall back to their raw ids as
                                    // names.
                                    if (employeeDetail != null)
                                    {
                                        TaskView.EmployeeName = !string.IsNullOrWhiteSpace(employeeDetail.UserName) ? employeeDetail.UserName : TaskView.EmployeeId;
                                        TaskView.ProjectOwner = (ownerDetail != null && !string.IsNullOrWhiteSpace(ownerDetail.UserName)) ? ownerDetail.UserName : TaskView.ProjectOwner;
                                        TaskView.ProjectManager = (managerDetail != null && !string.IsNullOrWhiteSpace(managerDetail.UserName)) ? managerDetail.UserName : TaskView.ProjectManager;
                                        // The "Task_Assigned" event is raised before the email, so
                                        // a failed event stops the email from being sent.
                                        ProjectNotificationandEventHelper.SentCustomEvent("Task_Assigned", TaskView);
                                        // The email goes to the employee and only when they have
                                        // an address; manager and owner addresses are passed when
                                        // known and null otherwise.
                                        if (!string.IsNullOrWhiteSpace(employeeDetail.EmailId))
                                        {
                                            ProjectNotificationandEventHelper.SendTaskAssignedNotification(employeeDetail.EmailId, managerDetail != null ? managerDetail.EmailId : null, ownerDetail != null ? ownerDetail.EmailId : null, TaskView);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // "Success" is returned as plain text for any valid post, after the save and
                    // any notification have finished.
                    return Content("Success");
                }
            }
            catch (NotificationException ex)
            {
                // The assignment is stored before the event and the email, so a notification or
                // event failure caught here leaves it saved while the form is shown again with an
                // error.
                ExceptionService.HandleException(ex);
                ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_TaskAssignedNotifcation);
            }
            catch (EventTemplateException ex)
            {
                ExceptionService.HandleException(ex);
                ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_TaskAssignedEvent);
            }
            catch (TaskAssignedException ex)
            {
                ExceptionService.HandleException(ex);
                ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_TaskAssigned);
            }
            catch (UnauthorizedAccessException ex)
            {
                ExceptionService.HandleException(ex);
                ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_EmployeeTaskunauthorizedAccessForSearch);
            }
            catch (UserDetailException ex)
            {
                ExceptionService.HandleException(ex);
                ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_AssignTask);
            }
            catch (ArgumentNullException ex)
            {
                ExceptionService.HandleException(ex);
                ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_ParameterEmptyOrNull);
            }
            catch (ArgumentException ex)
            {
                ExceptionService.HandleException(ex);
                ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_ParameterEmptyOrNull);
            }
            catch (ProjectManagementException ex)
            {
                ExceptionService.HandleException(ex);
                ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_AssignTask);
            }

            if (employeeTask != null)
            {
                // On failure the form is shown again, so the owner id is turned into a display
                // name and both dropdowns are rebuilt from the values that were bound.
                employeeTask.ProjectOwner = ProjectHelper.GetUserNameByUserId(employeeTask.ProjectOwner);
                GetAssignableTaskList(employeeTask.ProjectId, employeeTask.ProjectTaskId);
                GetEmployeeList(employeeTask.EmployeeId);
            }
            return PartialView(employeeTask);
        }

        /// <summary>
        /// Delete Employee Task
        /// </summary>
        /// <param name="employeeTaskId">Employee Task Id</param>
        /// <param name="projectTaskId">Project Task Id</param>
        /// <returns>Result</returns>
        public ActionResult DeleteEmployeeTask(Guid employeeTaskId, Guid projectTaskId)
        {
            // An empty project task id is only reported; the grid reload below still runs with it.
            if (projectTaskId == Guid.Empty)
            {
                ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_ProjectTaskIdNull);
            }
            else
            {
                try
                {
                    if (employeeTaskId != Guid.Empty)
                    {
                        // The assignment is deleted by its own id; the project task id is used
                        // only to reload the grid.
                        EmployeeTaskServiceProxy.DeleteEmployeeTask(employeeTaskId);
                        ModelState.AddModelError("Success", Resources.ProjectManagementResource.s_EmployeeTaskDeleted);
                    }
                    else
                    {
                        ModelState.AddModelError("Success", Resources.ProjectManagementResource.e_DeleteEmployeeTaskId);
                    }
                }
                catch (EmployeeTaskDeletedException ex)
                {
                    // The service reports an assignment it will not delete with this exception,
                    // shown as its own message.
                    ExceptionService.HandleException(ex);
                    ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_EmployeeTaskDelete);
                }
                catch (UnauthorizedAccessException ex)
                {
                    ExceptionService.HandleException(ex);
                    ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_EmployeeTaskunauthorizedAccessForDelete);
                }
                catch (ArgumentNullException ex)
                {
                    ExceptionService.HandleException(ex);
                    ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_ParameterEmptyOrNull);
                }
                catch (ArgumentException ex)
                {
                    ExceptionService.HandleException(ex);
                    ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_ParameterEmptyOrNull);
                }
                catch (ProjectManagementException ex)
                {
                    ExceptionService.HandleException(ex);
                    ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_EmployeeTaskDeleted);
                }
            }
            // The assignment grid for the project task is reloaded in every case, so the partial
            // shows the current list and any message.
            Dictionary<string, EmployeeTaskView> employeeTask = LoadEmployeeTask(null,projectTaskId);
            return PartialView("EmployeeTaskViewGrid", employeeTask);
        }

        /// <summary>
        /// Handle to change employee Task status
        /// </summary>
        /// <param name="employeeTaskId">Employee Task Id</param>
        /// <param name="taskStatus">Task Status</param>
        /// <returns>Result</returns>
        public PartialViewResult TaskStatus(Guid employeeTaskId, string taskStatus)
        {
            EmployeeTask employeeTask = null;

            // Without an assignment id nothing is fetched, and the grid below is reloaded with
            // only an error.
            if (employeeTaskId == Guid.Empty)
            {
                ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_EmployeeTaskId);
            }
            else
            {
                try
                {
                    // The stored assignment is fetched, its status is changed and the whole record
                    // is sent back; a null result is reported as not found.
                    employeeTask = EmployeeTaskServiceProxy.GetEmployeeTaskById(employeeTaskId);
                    if (employeeTask != null)
                    {
                        // A blank status changes nothing and sends no update.
                        if (!string.IsNullOrWhiteSpace(taskStatus))
                        {
                            // "Completed" sets Status true and "Rejected" sets it false; any other
                            // non-blank value keeps the stored status but still saves the record
                            // with the current user as the one who updated it.
                            if (taskStatus.Equals("Completed"))
                            {
                                employeeTask.TaskStatus = "Completed";
                                employeeTask.Status = true;
                            }
                            else if (taskStatus.Equals("Rejected"))
                            {
                                employeeTask.TaskStatus = "Rejected";
                                employeeTask.Status = false;
                            }

                            employeeTask.UpdatedBy = Guid.Parse(UserIdentity.UserId);
                            EmployeeTaskServiceProxy.UpdateTaskStatus(employeeTask);
                            // The success message names the task from the fetched assignment's
                            // ProjectTask together with the resulting status.
                            ModelState.AddModelError("Success", string.Format(Resources.ProjectManagementResource.s_TaskStatusUpdated, employeeTask.ProjectTask.TaskName, employeeTask.TaskStatus));

                            // The view is reloaded through the assignment's project so the owner
                            // and manager ids are available for the notification.
                            EmployeeTaskView TaskView = GetEmployeeTaskView(employeeTask.ProjectTask.ProjectId, employeeTask.Id);
                            // The event and email are skipped unless the employee, owner and
                            // manager ids are all present.
                            if (TaskView != null && !string.IsNullOrWhiteSpace(TaskView.EmployeeId) && !string.IsNullOrWhiteSpace(TaskView.ProjectOwner) && !string.IsNullOrWhiteSpace(TaskView.ProjectManager))
                            {
                                Dictionary<string, UserDetails> userDetails = UserDetailsProxy.GetUserDetails(new[] { TaskView.ProjectOwner, TaskView.EmployeeId, TaskView.ProjectManager });
                                if (userDetails != null && userDetails.Count > 0)
                                {

                                    MembershipDetails managerDetail = userDetails.ContainsKey(TaskView.ProjectManager) ? userDetails[TaskView.ProjectManager].MembershipDetails : null;
                                    MembershipDetails employeeDetail = userDetails.ContainsKey(TaskView.EmployeeId) ? userDetails[TaskView.EmployeeId].MembershipDetails : null;
                                    MembershipDetails ownerDetail = userDetails.ContainsKey(TaskView.ProjectOwner) ? userDetails[TaskView.ProjectOwner].MembershipDetails : null;

                                    // Status notices hinge on the manager's details, while
                                    // assignment notices hinge on the employee's.
                                    if (managerDetail != null)
                                    {
                                        TaskView.EmployeeName = (employeeDetail != null && !string.IsNullOrWhiteSpace(employeeDetail.UserName)) ? employeeDetail.UserName : TaskView.EmployeeId;
                                        TaskView.ProjectOwner = (ownerDetail != null && !string.IsNullOrWhiteSpace(ownerDetail.UserName)) ? ownerDetail.UserName : TaskView.ProjectOwner;
                                        TaskView.ProjectManager = !string.IsNullOrWhiteSpace(managerDetail.UserName) ? managerDetail.UserName : TaskView.ProjectManager;

                                        // The "Task_Status" event is raised before the email, so
                                        // an event failure stops the email from being sent.
                                        ProjectNotificationandEventHelper.SentCustomEvent("Task_Status", TaskView);
                                        if (!string.IsNullOrWhiteSpace(managerDetail.EmailId))
                                        {
                                            // The status email is sent only when the manager has
                                            // an address; employee and owner addresses are passed
                                            // when known and null otherwise.
                                            ProjectNotificationandEventHelper.SendTaskStatusNotification(employeeDetail != null ? employeeDetail.EmailId : null, managerDetail.EmailId, ownerDetail != null ? ownerDetail.EmailId : null, TaskView);
                                        }
                                    }
                                }
                            }

                        }
                    }
                    else
                    {
                        ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_EmployeeTaskNull);
                    }
                }
                catch (NotificationException ex)
                {
                    ExceptionService.HandleException(ex);
                    ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_TaskAssignedNotifcation);
                }
                catch (EventTemplateException ex)
                {
                    ExceptionService.HandleException(ex);
                    ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_TaskAssignedEvent);
                }
                catch (UnauthorizedAccessException ex)
                {
                    ExceptionService.HandleException(ex);
                    ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_EmployeeTaskunauthorizedAccessForTaskStatus);
                }
                catch (UserDetailException ex)
                {
                    ExceptionService.HandleException(ex);
                    ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_UpdateTaskStatus);
                }
                catch (ArgumentNullException ex)
                {
                    ExceptionService.HandleException(ex);
                    ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_ParameterEmptyOrNull);
                }
                catch (ArgumentException ex)
                {
                    ExceptionService.HandleException(ex);
                    ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_ParameterEmptyOrNull);
                }
                catch (ProjectManagementException ex)
                {
                    ExceptionService.HandleException(ex);
                    ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_UpdateTaskStatus);
                }
            }
            // The grid returned is the current user's own assignment list, not a list for one
            // task, so this action serves the assigned-task page.
            Dictionary<string, EmployeeTaskView> employeeTaskList = LoadEmployeeTask(UserIdentity.UserId,Guid.Empty);
            return PartialView("PartialEmployeeTaskGrid", employeeTaskList);

        }

        /// <summary>
        /// Handle to get assigned task
        /// </summary>
        /// <returns></returns>
        public ActionResult AssignedTaskList()
        {
            // Users in the role "GR$Employee" see only their own assignments; other users pass
            // null, and with Guid.Empty as well no search runs and the page gets a null model.
            var UserId = UserIdentity.IsInRole("GR$Employee") ? UserIdentity.UserId : null;
            Dictionary<string, EmployeeTaskView> employeeTaskList = LoadEmployeeTask(UserId,Guid.Empty);
            return View("AssignedTaskList", employeeTaskList);
        }

        /// <summary>
        /// Get Employee Task object from Employee Task View
        /// </summary>
        /// <param name="item">Employee Task View</param>
        /// <returns>Employee Task</returns>
        private EmployeeTask GetEmployeeTask(EmployeeTaskView item)
        {
            // Only the assignment's own fields are copied; the ProjectTask object is not, so the
            // service relies on ProjectTaskId.
            var employeeTask = new EmployeeTask();
            employeeTask.TenantId = item.TenantId;
            employeeTask.Identifier = item.Identifier;
            employeeTask.TaskStatus = item.TaskStatus;
            employeeTask.Id = item.Id;
            employeeTask.EmployeeId = item.EmployeeId;
            employeeTask.ProjectTaskId=item.ProjectTaskId;
            employeeTask.Status = item.Status;
            employeeTask.CreatedBy = item.CreatedBy;
            employeeTask.CreatedOn = item.CreatedOn;
            employeeTask.UpdatedBy = item.UpdatedBy;
            employeeTask.UpdatedOn = item.UpdatedOn;
            return employeeTask;
        }

        /// <summary>
        /// Get Assignable task list
        /// </summary>
        /// <param name="projectId">Project Id</param>
        /// <param name="projectTaskId">Project Task Id</param>
        private void GetAssignableTaskList(Guid projectId, Guid projectTaskId)
        {
            // The list stays empty when the task id is empty, the task is not found, or it belongs
            // to a different project; otherwise it holds that single task.
            var projectTaskList = new List<SelectListItem>();
            if (!projectTaskId.Equals(Guid.Empty))
            {
                var projectTask = ProjectTaskServiceProxy.GetProjectTaskById(projectTaskId);
                if (projectTask != null)
                {
                    if (projectId.Equals(projectTask.ProjectId))
                    {
                        projectTaskList.Add(new SelectListItem()
                            {
                                Text = projectTask.TaskName,
                                Value = projectTask.Id.ToString()
                            });
                    }
                }
            }

            // The view reads this list from ViewData under this key, so the key must match the
            // view.
            ViewData["ProjectTaskList"] = projectTaskList;
        }



        /// <summary>
        /// To load the employee list
        /// </summary>
        /// <param name="employeeId"></param>
        /// <returns></returns>
        private void GetEmployeeList(string employeeId)
        {
            // Every user in the "GR$Employee" role can be chosen, keyed by user id.
            Dictionary<string, UserDetails> userDetails = UserDetailsProxy.GetUsersInRole("GR$Employee");

            var employeeList = new List<SelectListItem>();

            if (userDetails != null && userDetails.Count > 0)
            {
                // Employees appear in the order the proxy returns them; the one whose user id
                // equals employeeId exactly is selected.
                employeeList = userDetails.Values.Select(item => new SelectListItem()
                {
                    Text = item.MembershipDetails.UserName,
                    Value = item.User.UserId,
                    Selected = !string.IsNullOrWhiteSpace(employeeId) ? item.User.UserId.Equals(employeeId) : false,
                }).ToList();
            }

            // A placeholder with an empty value is always put first, even when there are no
            // employees, so submitting it fails the employee check in ValidateEmployeeTask.
            employeeList.Insert(0, new SelectListItem() { Text = "---Select---", Value = string.Empty });
            ViewData["EmployeeList"] = employeeList;
        }

        /// <summary>
        /// To Load employee task
        /// </summary>
        /// <param name="employeeId"></param>
        /// <returns></returns>
        private Dictionary<string, EmployeeTaskView> LoadEmployeeTask(string employeeId,Guid projectTaskId)
        {
            Dictionary<string, EmployeeTaskView> employeeTask = null;
            try
            {
                Dictionary<string, EmployeeTask> employeeTasks = null;
                // The search runs only when an employee id or a task id is given; with neither,
                // the result stays null.
                if (employeeId != null || !projectTaskId.Equals(Guid.Empty))
                {
                    // Both filters are passed together, so a search by employee also carries
                    // Guid.Empty as the task id and a search by task carries a null employee id.
                    employeeTasks = EmployeeTaskServiceProxy.SearchEmployeeTask(new EmployeeTaskSearchCondition()
                      {
                          TaskId=projectTaskId,
                          EmployeeId = employeeId
                      });
                }
                if (employeeTasks != null && employeeTasks.Count > 0)
                {
                    employeeTask = new Dictionary<string, EmployeeTaskView>();
                    var projectList = employeeTasks.Values.Select(c => c.ProjectTask.ProjectId).ToList();
                    // Project details are fetched in one call for the projects of all found
                    // assignments, limited to approved projects.
                    var projectDetailList = ProjectServiceProxy.SearchProject(new ProjectSearchCondition { ProjectIds = projectList, ProjectStatus = new string[] { ProjectApprovalStatus.Approved } });

                    // Employee names are resolved in one call for all assignments and matched to
                    // each row below.
                    var userNames = ProjectHelper.GetUserNameByUserIds(employeeTasks.Values.Select(c => c.EmployeeId).ToArray());
                   
                    foreach (var item in employeeTasks.Values)
                    {
                        if (item != null && item.ProjectTask != null)
                        {
                            var result = GetEmployeeTaskView(item);
                            
                            // Rows with an empty id are left out of the grid.
                            if (result != null && result.Id != Guid.Empty)
                            {
                                // Only rows whose project came back from the approved search get
                                // the project name, owner and manager; other rows are still listed
                                // without them.
                                if (projectDetailList != null && projectDetailList.Count > 0 && projectDetailList.ContainsKey(result.ProjectTask.ProjectId.ToString()))
                                {
                                    Project projectDetail = null;
                                    projectDetail = projectDetailList[result.ProjectTask.ProjectId.ToString()];
                                    if (projectDetail != null)
                                    {
                                        result.ProjectId = projectDetail.Id;
                                        result.ProjectName = projectDetail.ProjectName;
                                        // Owner and manager are set as the raw ids from the
                                        // project, not as display names.
                                        result.ProjectOwner = projectDetail.ProjectOwner;
                                        result.ProjectManager = projectDetail.ProjectManager;
                                    }
                                }


                                // A row whose employee id has no resolved name gets a null
                                // EmployeeName.
                                result.EmployeeName = (userNames!=null && userNames.Count>0)? userNames.Where(c => c.Key.Equals(item.EmployeeId)).Select(c => c.Value).FirstOrDefault() :null;
                                // Dictionary.Add throws ArgumentException on a repeated id; the
                                // catch below reports it and the method returns the rows added so
                                // far.
                                employeeTask.Add(item.Id.ToString(), result);
                            }
                        }
                    }
                }
            }
            catch (UnauthorizedAccessException ex)
            {
                ExceptionService.HandleException(ex);
                ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_EmployeeTaskunauthorizedAccessForSearch);
            }
            catch (UserDetailException ex)
            {
                ExceptionService.HandleException(ex);
                ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_SearchEmployeeTask);
            }
            catch (ArgumentNullException ex)
            {
                ExceptionService.HandleException(ex);
                ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_ParameterEmptyOrNull);
            }
            catch (ArgumentException ex)
            {
                ExceptionService.HandleException(ex);
                ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_ParameterEmptyOrNull);
            }
            catch (ProjectManagementException ex)
            {
                ExceptionService.HandleException(ex);
                ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_SearchEmployeeTask);
            }
            
            // Returns null when no search ran or nothing was found, and a possibly partial
            // dictionary after a caught exception.
            return employeeTask;
        }

        /// <summary>
        /// Get Employee Task View from Employee Task
        /// </summary>
        /// <param name="item">Employee Task</param>
        /// <returns>Employee Task View</returns>
        private static EmployeeTaskView GetEmployeeTaskView(EmployeeTask item)
        {
            // Copies the assignment into a view model; project name, owner, manager and employee
            // name are left for the callers, and the updated-by and updated-on fields are not
            // copied.
            var view = new EmployeeTaskView();
            view.ProjectId = item.ProjectTask.Id;
            view.ProjectTaskName = item.ProjectTask.TaskName;
            view.TenantId = item.TenantId;
            view.TaskStatus = item.TaskStatus;
            view.Identifier = item.Id.ToString();
            view.Id = item.Id;
            view.EmployeeId = item.EmployeeId;
            view.ProjectTask = item.ProjectTask;
            view.ProjectTaskId = item.ProjectTaskId;
            view.Status = item.Status;
            view.CreatedBy = item.CreatedBy;
            view.CreatedOn = item.CreatedOn;
            return view;
        }

        /// <summary>
        /// Get Employee Task View
        /// </summary>
        /// <param name="projectId">Project Id</param>
        /// <param name="employeeTaskId">Employee Task Id</param>
        /// <returns>Employee Task View</returns>
        private EmployeeTaskView GetEmployeeTaskView(Guid projectId, Guid? employeeTaskId)
        {
            EmployeeTaskView employeeTask = null;

            // The project must exist; otherwise null is returned before the assignment is looked
            // up.
            Project project = ProjectServiceProxy.GetProjectById(projectId);

            if (project == null)
            {
                return null;
            }

            // A real id loads the stored assignment and gives null when it is not found; a missing
            // or empty id starts a blank assignment.
            if (employeeTaskId.HasValue && Guid.Empty != employeeTaskId.Value)
            {
                var item = ProjectManagement.ServiceProxies.EmployeeTaskServiceProxy.GetEmployeeTaskById(employeeTaskId.Value);
                if (item != null)
                {
                    employeeTask = GetEmployeeTaskView(item);
                }
            }
            else
            {
                employeeTask = new EmployeeTaskView();
            }

            if (employeeTask == null)
            {
                return null;
            }

            // Project fields are taken from the project passed in and override anything set by the
            // conversion; owner and manager are ids here, and callers turn them into names.
            employeeTask.ProjectId = project.Id;
            employeeTask.ProjectName = project.ProjectName;
            employeeTask.ProjectOwner = project.ProjectOwner;
            employeeTask.ProjectManager = project.ProjectManager;

            return employeeTask;
        }

        /// <summary>
        /// To validate task
        /// </summary>
        /// <param name="employeeTask"></param>
        private void ValidateEmployeeTask(EmployeeTaskView employeeTask)
        {                      
            // Only the project task and the employee are checked, each with its own message under
            // "Error" and no field key, so no single field is marked.
            if (employeeTask.ProjectTaskId.Equals(Guid.Empty))
            {
                ModelState.AddModelError("Error", "Please select the task");
            }
            if (string.IsNullOrWhiteSpace(employeeTask.EmployeeId))
            {
                ModelState.AddModelError("Error", "Please select the employee");
            }
        }
        
    }
}
