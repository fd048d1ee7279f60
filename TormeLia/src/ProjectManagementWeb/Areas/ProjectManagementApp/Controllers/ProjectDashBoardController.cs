/*
 * Serves a project dashboard for the signed-in user. ManageDashBoard finds the projects the user
 * owns or manages that are approved or waiting for approval, counts each status and offers the
 * approved ones as a selection list. ManageTaskDetails takes one chosen project id and builds, for
 * each project task, counts of the employee tasks assigned to it by status. Index renders the
 * dashboard page with the current user's details as its model. Results reach the views through
 * ViewData or ViewBag, and the caught exception types are logged and turned into a model error so
 * the view still renders.
 */
namespace ProjectManagementWeb.Areas.ProjectManagementApp.Controllers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web.Mvc;
    using NorbeVex.Library;
    using NorbeVex.Library.Exceptions;
    using NorbeVex.Model.LicenseManagement;
    using NorbeVex.Model.UserManagement;
    using NorbeVex.ServiceContracts.UserManagement;
    using NorbeVex.ServiceProxies.UserManagement;
    using NorbeVex.View;
    using ProjectManagement.Helper;
    using ProjectManagement.Model;
    using ProjectManagement.ServiceProxies;
    using ProjectManagementWeb.Areas.ProjectManagementApp.Models;

    /// <summary>
    /// ProjectDashBoardController Class
    /// </summary>
    public class ProjectDashBoardController : CelloController
    {
        /// <summary>
        /// ManageDashBoard
        /// </summary>
        /// <returns>
        /// ActionResult instance
        /// </returns>
        public ActionResult ManageDashBoard()
        {
            // Both keys stay null unless the user holds the matching role, and a null key is
            // passed unchanged into the search condition.
            string projectOwnerExternalKey = null;
            string projectManagerExternalKey = null;

            try
            {
                if (UserIdentity.IsInRole("GR$ProjectOwner"))
                {
                    projectOwnerExternalKey = UserIdentity.UserId;
                    ViewData["UserDetails"] = UserDetailsProxy.GetUserDetailsByUserId(projectOwnerExternalKey);
                }

                // A user in both roles gets both keys set to their own id, and this lookup
                // overwrites the owner branch's UserDetails with the same user's details.
                if (UserIdentity.IsInRole("GR$Manager"))
                {
                    projectManagerExternalKey = UserIdentity.UserId;
                    ViewData["UserDetails"] = UserDetailsProxy.GetUserDetailsByUserId(projectManagerExternalKey);
                }

                Dictionary<string, Project> lstProject = null;

                // A user in neither role skips the search, which leaves lstProject null so the
                // placeholder item is added below.
                if (!String.IsNullOrEmpty(projectManagerExternalKey) || !string.IsNullOrEmpty(projectOwnerExternalKey))
                {
                    // Only Approved and WaitingForApproval projects are requested, and the
                    // dictionary key is what later becomes each option's value.
                    lstProject = ProjectServiceProxy.SearchProject(new ProjectSearchCondition() 
                    { 
                        ManangerId = projectManagerExternalKey, 
                        ProjectOwnerId = projectOwnerExternalKey, 
                        ProjectStatus = new string[] 
                        { 
                            ProjectApprovalStatus.Approved, 
                            ProjectApprovalStatus.WaitingForApproval
                        } 
                    });
                }

                List<SelectListItem> lstSelectProjectItem = new List<SelectListItem>();

                if (lstProject != null && lstProject.Count > 0)
                {
                    // The counts are set only when projects exist, so otherwise the view gets no
                    // ViewBag values; for example, 3 approved and 2 waiting projects give 3 and 2.
                    ViewBag.TotalApprovedProject = lstProject.Where(c => c.Value.ProjectStatus.Equals(ProjectApprovalStatus.Approved)).Count();
                    ViewBag.TotalWaitingForApprovedProject = lstProject.Where(c => c.Value.ProjectStatus.Equals(ProjectApprovalStatus.WaitingForApproval)).Count();
                    
                    // Only approved projects become options, so a user whose projects are all
                    // waiting gets an empty list rather than the placeholder.
                    lstSelectProjectItem = (from item in lstProject
                                            where item.Value.ProjectStatus.Equals(ProjectApprovalStatus.Approved)
                                            select new SelectListItem
                                            {
                                                Text = item.Value.ProjectName,
                                                Value = item.Key
                                            }).ToList();
                }
                else
                {
                    // The placeholder carries an empty value, so choosing it sends no project key.
                    lstSelectProjectItem.Insert(0, new SelectListItem { Text = "---No Project available---", Value = string.Empty });
                }

                // ProjectList is set only when nothing above threw, so after a caught error the
                // view has no list.
                ViewData["ProjectList"] = lstSelectProjectItem;
            }
            catch (UserDetailException expUserDetailException)
            {
                // Logs exception audit
                ExceptionService.HandleException(expUserDetailException, null);

                // Each catch logs through ExceptionService and adds a resource message under the
                // "Error" key. ArgumentNullException must be caught before ArgumentException
                // because it derives from it, and both map to the same message.
                ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_UserDetailException);
            }
            catch (UnauthorizedAccessException expUnauthorizedAccessException)
            {
                // Logs exception audit
                ExceptionService.HandleException(expUnauthorizedAccessException, null);

                ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_unauthorizedAccessExceptionForSearch);
            }
            catch (ArgumentNullException expArgumentNullException)
            {
                // Logs exception audit
                ExceptionService.HandleException(expArgumentNullException, null);

                ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_ParameterEmptyOrNull);
            }
            catch (ArgumentException expArgumentException)
            {
                // Logs exception audit
                ExceptionService.HandleException(expArgumentException, null);

                ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_ParameterEmptyOrNull);
            }
            catch (ProjectManagementException expProjectManagementException)
            {
                // Logs exception audit
                ExceptionService.HandleException(expProjectManagementException, null);

                ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_ViewDashBoard);
            }

            // The view is returned whether or not an error was recorded.
            return View();
        }

        /// <summary>
        /// ManageTaskDetails
        /// </summary>
        /// <param name="projectId">project id</param>
        /// <returns>PartialViewResult</returns>
        public PartialViewResult ManageTaskDetails(Guid? projectId)
        {
            // This stays null for a missing or empty id, and in that case neither ViewData entry
            // is set.
            List<Tuple<string, int, int, int, int>> lstProjectTask = null;

            try
            {
                if (projectId.HasValue && !projectId.Value.Equals(Guid.Empty))
                {
                    // Each tuple holds the task name, then the total, completed, rejected and
                    // in-progress counts, in that order.
                    lstProjectTask = new List<Tuple<string, int, int, int, int>>();
                    Project project = ProjectServiceProxy.GetProjectById(projectId.Value);

                    if (project != null)
                    {
                        // The manager and owner fields are overwritten in place with user names
                        // looked up from their ids, for display only.
                        project.ProjectManager = ProjectHelper.GetUserNameByUserId(project.ProjectManager);
                        project.ProjectOwner = ProjectHelper.GetUserNameByUserId(project.ProjectOwner);

                        // Task ids must be unique, since ToDictionary throws ArgumentException on
                        // a duplicate key, which the catch below reports as a parameter error.
                        Dictionary<Guid, string> lstTaskInfo =
                        (project.ProjectTasks == null || project.ProjectTasks.Count <= 0) ? null : project.ProjectTasks.ToDictionary(c => c.Id, c => c.TaskName);

                        if (lstTaskInfo != null && lstTaskInfo.Count > 0)
                        {
                            // One search fetches employee tasks for all of the project's tasks at
                            // once, and the loop then splits them by task id.
                            Dictionary<string, EmployeeTask> lstEmpTask = ProjectManagement.ServiceProxies.EmployeeTaskServiceProxy.SearchEmployeeTask(
                                new EmployeeTaskSearchCondition()
                                {
                                    ProjectTaskIds = lstTaskInfo.Keys.ToList()
                                });

                            foreach (var taskId in lstTaskInfo.Keys)
                            {
                                List<EmployeeTask> selectedEmpTask = null;

                                int completedTask = 0;
                                int rejectedTask = 0;
                                int progressTask = 0;
                                int totalTask = 0;

                                if (lstEmpTask != null && lstEmpTask.Count > 0)
                                {
                                    // For example, a task with 4 employee tasks, 2 "Completed", 1
                                    // "Rejected" and 1 "Progress", yields 4, 2, 1, 1. Any other
                                    // status counts only toward the total.
                                    selectedEmpTask = lstEmpTask.Values.Where(c => c.ProjectTaskId.Equals(taskId)).ToList();

                                    if (selectedEmpTask != null && selectedEmpTask.Count > 0)
                                    {
                                        completedTask = selectedEmpTask.Where(c => c.TaskStatus.Equals("Completed")).Count();
                                        rejectedTask = selectedEmpTask.Where(c => c.TaskStatus.Equals("Rejected")).Count();
                                        progressTask = selectedEmpTask.Where(c => c.TaskStatus.Equals("Progress")).Count();
                                        totalTask = selectedEmpTask.Count;
                                    }
                                }

                                // A task with no employee tasks still gets a row, with all counts
                                // zero.
                                lstProjectTask.Add(Tuple.Create(lstTaskInfo[taskId], totalTask, completedTask, rejectedTask, progressTask));
                            }
                        }
                    }

                    // Earlier ModelState entries, such as model-binding errors, are cleared before
                    // the data goes to the view. If the project was not found, ProjectDetails is
                    // null and the task list is empty.
                    ModelState.Clear();
                    ViewData["ProjectTaskDetails"] = lstProjectTask;    
                    ViewData["ProjectDetails"] = project;
                }
            }
            catch (UserDetailException expUserDetailException)
            {
                // Logs exception audit
                ExceptionService.HandleException(expUserDetailException, null);

                // Failures map to the same logged messages as in ManageDashBoard, and the partial
                // view still renders.
                ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_UserDetailException);
            }
            catch (UnauthorizedAccessException expUnauthorizedAccessException)
            {
                // Logs exception audit
                ExceptionService.HandleException(expUnauthorizedAccessException, null);

                ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_unauthorizedAccessExceptionForSearch);
            }
            catch (ArgumentNullException expArgumentNullException)
            {
                // Logs exception audit
                ExceptionService.HandleException(expArgumentNullException, null);

                ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_ParameterEmptyOrNull);
            }
            catch (ArgumentException expArgumentException)
            {
                // Logs exception audit
                ExceptionService.HandleException(expArgumentException, null);

                ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_ParameterEmptyOrNull);
            }
            catch (ProjectManagementException expProjectManagementException)
            {
                // Logs exception audit
                ExceptionService.HandleException(expProjectManagementException, null);

                ModelState.AddModelError("Error", Resources.ProjectManagementResource.e_ViewDashBoard);
            }

            // The partial view is returned whether or not the data was loaded.
            return PartialView();
        }

        /// <summary>
        /// Index
        /// </summary>
        /// <returns>ActionResult instance</returns>
        public ActionResult Index()
        {
            // The current user's details are loaded and passed as the model to the explicitly
            // named Index view.
            UserDetails createdByUserDetail = UserDetailsProxy.GetUserDetailsByUserId(UserIdentity.UserId);

            return View("~/Areas/ProjectManagementApp/Views/ProjectDashBoard/Index.cshtml", createdByUserDetail);
        }
    }
}
