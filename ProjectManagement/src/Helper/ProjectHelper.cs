/*
 * Looks up user display names and details through UserDetailsProxy, and grants users per-project
 * permissions through the user-entity permission service resolved from ServiceLocator. The name
 * lookups return null for empty input without calling the proxy. FillProjectOwnerAndManagerDetails
 * fetches owner and manager details in one proxy call and copies them onto the workflow input.
 * AddProjectPermissionToUser first reads the user's existing project permissions, then loads the
 * project. It adds a new permission record only when none is keyed by that project and the user is
 * not the project's owner.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProjectManagement.Model;
using ProjectManagement.Workflow.Model;
using NorbeVex.ServiceProxies.UserManagement;
using NorbeVex.ServiceContracts.AccessControlManagement;
using NorbeVex.Model.AccessControlManagement;
using NorbeVex.Library;


namespace ProjectManagement.Helper
{
    public class ProjectHelper    
    {
        /// <summary>
        /// Returns null for a blank id, or when the proxy returns null or an empty dictionary.
        /// </summary>
        public static string GetUserNameByUserId(string userId)
        {
            if (string.IsNullOrWhiteSpace(userId))
            {
                return null;
            }

            // Wraps the single id in a one-element array so the batch lookup can be reused.
            Dictionary<string, string> userName = UserDetailsProxy.GetUserNameForAudit(new string[] { userId });

            if (userName == null || userName.Count() <= 0)
            {
                return null;
            }

            // Takes the value of the first entry the proxy returned for the single requested id.
            return userName.FirstOrDefault().Value;
        }

        public static Dictionary<string, string> GetUserNameByUserIds(string[] userIds)
        {
            // A null or empty array gives null rather than an empty dictionary, so callers must
            // null-check, and the proxy is not called.
            if (userIds == null || userIds.Count() <= 0)
            {
                return null;
            }

            // The proxy result is passed through unchanged, so it may itself be null.
            return UserDetailsProxy.GetUserNameForAudit(userIds);
        }

        /// <summary>
        /// Mutates the given input in place. Each of ProjectManager and ProjectOwner keeps its
        /// previous value when the proxy returns nothing or has no entry for that id.
        /// </summary>
        public static void FillProjectOwnerAndManagerDetails(ProjectWorkflowInput projectWorkflowInput)
        {
            List<string> UserIdArray = new List<string>();

            // Owner is added first, then manager. When one user holds both roles, the same id
            // appears twice in the array sent to the proxy.
            UserIdArray.Add(projectWorkflowInput.Project.ProjectOwner);
            UserIdArray.Add(projectWorkflowInput.Project.ProjectManager);

            var userDetailList = UserDetailsProxy.GetUserDetails(UserIdArray.ToArray());

            if (userDetailList != null && userDetailList.Count > 0)
            {
                // ContainsKey guards against ids the proxy did not resolve; indexing a missing key
                // would throw KeyNotFoundException.
                if (userDetailList.ContainsKey(projectWorkflowInput.Project.ProjectManager))
                {
                    projectWorkflowInput.ProjectManager =
                    userDetailList[projectWorkflowInput.Project.ProjectManager];
                }
                if (userDetailList.ContainsKey(projectWorkflowInput.Project.ProjectOwner))
                {
                    projectWorkflowInput.ProjectOwner =
                    userDetailList[projectWorkflowInput.Project.ProjectOwner];
                }
            }
        }

        /// <summary>
        /// Adding project permisson to users
        /// </summary>        
        internal static void AddProjectPermissionToUser(Guid projectId, string userId, bool isDelete)
        {
            // Does nothing unless the user id is non-blank and the project id is not Guid.Empty.
            if (!string.IsNullOrWhiteSpace(userId) && projectId != Guid.Empty)
            {
                var userEntityPermissionService = ServiceLocator.Resolve<IUserEntityPermissionService>();

                // The entity identifier comes from a fresh Project instance, and the lookup is
                // scoped to the current user's tenant.
                var entityPermissions = userEntityPermissionService.GetPermissionsforUserEntity(userId,
                    new Project().EntityIdentifier, UserIdentity.TenantID);

                // Permission keys are compared with projectId.ToString(), the lowercase hyphenated
                // form. Any existing entry for the project stops a second record from being added.
                if (entityPermissions == null || entityPermissions.Count() < 1 || !entityPermissions.ContainsKey(projectId.ToString()))
                {
                    var projectService = ServiceLocator.Resolve<ProjectManagement.ServiceContracts.IProjectService>();
                    var project = projectService.GetProjectById(projectId);

                    // The owner gets no record. string.Equals here is an ordinal, case-sensitive
                    // comparison, so ids must match exactly.
                    if (project != null && !project.ProjectOwner.Equals(userId))
                    {
                        // Grants view and edit, grants delete only when isDelete is true, and
                        // never grants add. CreatedOn uses local time from DateTime.Now.
                        UserEntityPermission userEntityPermission = new UserEntityPermission
                        {
                            EntityId = project.EntityIdentifier,
                            ReferenceId = project.Identifier,
                            ReferenceName = project.ProjectName,
                            UserId = userId,
                            ViewPermission = true,
                            EditPermission = true,
                            DeletePermission = isDelete,
                            CreatedBy = UserIdentity.UserId,
                            CreatedOn = DateTime.Now,
                            Status = true,
                            TenantId = project.TenantId.ToString(),
                            AddPermission = false
                        };

                        userEntityPermissionService.AddUserEntityPermission(userEntityPermission);
                    }
                }
            }
        }
    }
}
