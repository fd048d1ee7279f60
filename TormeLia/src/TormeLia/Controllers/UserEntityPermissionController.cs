/*
 * Manages per-record permissions (add, view, edit, delete and a list of extra privilege strings)
 * that a user or role holds on one reference of an entity, always scoped to the current tenant.
 * The GET form fills the user, role, entity and reference dropdowns into ViewData and pre-fills
 * the checkboxes from any matching stored record. The POST rebuilds a UserEntityPermission from
 * the posted fields, counting a checkbox as granted only when its value is "on", then adds or
 * updates it and redirects back to the form. Load, GetUserReferenceDetails and
 * GetUserEntityPermissionDetails answer with JSON, while UserEntityPermissionDetails renders a
 * paged listing. Most failures are logged through ExceptionService and recorded in ModelState, so
 * the view still renders.
 */
using NorbeVex.Library;
using NorbeVex.Model.AccessControlManagement;
using NorbeVex.ServiceContracts.AccessControlManagement;
using NorbeVex.ServiceContracts.DataManagement;
using NorbeVex.ServiceProxies.AccessControlManagement;
using NorbeVex.ServiceProxies.DataManagement;
using NorbeVex.ServiceProxies.UserManagement;
using System.Web.Mvc;

using NorbeVex.ServiceProxies.LicenseManagement;
using NorbeVex.Model.LicenseManagement;
using System;
using System.Collections.Generic;
using System.Linq;
using NorbeVex.Model.UserManagement;
namespace TormeLia.Controllers
{
    /// <summary>
    /// This controller deals with the creation and updation of UserEntityPermission. User Entity Permission to perform add,edit,view and delete operations of a Specific Record by the user is managed
    /// </summary>       
    public class UserEntityPermissionController : NorbeVex.View.CelloController
    {
        #region UserEntityPermission operation

        #region  Controller Action Method

        /// <summary>
        /// UserEntityPermission main page
        /// </summary>
        /// <returns></returns>
        public ActionResult Index()
        {
            // No data is prepared here; the ViewData used by the form and the listing is filled
            // only by UserEntityPermissionForm and UserEntityPermissionDetails.
            return View();
        }

        /// <summary>
        /// User entity permission form.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="entityId">The entity id.</param>
        /// <param name="referenceId">The reference id.</param>
        /// <param name="roleId">The role id.</param>
        /// <returns></returns>
        public PartialViewResult UserEntityPermissionForm(string userId, string entityId, string referenceId, string roleId)
        {
            // The four loaders run before the lookup, so the dropdowns are in ViewData even when
            // the lookup fails. Their ViewData keys match the field names that the POST action
            // reads. LoadUserList and LoadEntityList have no handlers of their own, so their
            // exceptions are caught by the handlers below or, for other types, leave the action.
            // When entityId or referenceId is empty, no permission ViewData is set at all.
            try
            {
                //Loads all User names into userList
                LoadUserList(userId);

                //Loads all Role names into roleList
                LoadRoleList(roleId);

                //Loads all Entity names into entityList
                LoadEntityList(entityId);

                //Loads all reference names entityId into referenceList
                LoadReferenceList(entityId, referenceId);

                //Get UserEntityPermission by passing entityid and reference id
                if (!string.IsNullOrEmpty(entityId) && !string.IsNullOrEmpty(referenceId))
                {
                    // The service result is filtered again in memory. A record that has a UserId
                    // must match userId; failing that, a record that has a RoleId must match
                    // roleId; a record with neither matches on entity and reference. For example,
                    // a returned record with UserId "u1" is skipped when userId is "u2", even if
                    // its role matches. Only the first surviving record is used, in the order the
                    // service returned them.
                    var userEntityPermission =
                        UserEntityPermissionProxy.SearchUserEntityPermissionDetails
                             (new UserEntityPermissionSearchCondition { UserId = userId, RoleId = roleId, EntityId = entityId, ReferenceId = referenceId, Status = true, TenantId = UserIdentity.TenantID }).Values
                                .Where(uep => !string.IsNullOrEmpty(uep.UserId) ? uep.UserId == userId :
                                        ((!string.IsNullOrEmpty(uep.RoleId)) ? uep.RoleId == roleId
                                                : (uep.EntityId == entityId && uep.ReferenceId == referenceId)))
                                .FirstOrDefault();

                    // A found record supplies its Id, which the POST later uses to choose update
                    // over add. With no record, the Id becomes an empty string and every checkbox
                    // defaults to false. OtherPrivileges is written only in the new-record branch.
                    if (userEntityPermission != null)
                    {
                        // To Set User Entity Permission Id to View Data
                        ViewData["UserEntityPermissionId"] = userEntityPermission.Id;

                        // To Set Add Permission to View Data
                        ViewData["AddPermission"] = userEntityPermission.AddPermission;

                        // To Set View Permission to View Data
                        ViewData["ViewPermission"] = userEntityPermission.ViewPermission;

                        // To Set Edit Permission to View Data
                        ViewData["EditPermission"] = userEntityPermission.EditPermission;

                        // To Set Delete Permission to View Data
                        ViewData["DeletePermission"] = userEntityPermission.DeletePermission;
                    }
                    else // If Entity and Reference is new then entering  into this else
                    {
                        // To Set User Entity Permission Id to View Data as null
                        ViewData["UserEntityPermissionId"] = string.Empty;

                        // To Set Add Permission to View Data
                        ViewData["AddPermission"] = false;

                        // To Set View Permission to View Data
                        ViewData["ViewPermission"] = false;

                        // To Set Edit Permission to View Data
                        ViewData["EditPermission"] = false;

                        // To Set Delete Permission to View Data
                        ViewData["DeletePermission"] = false;

                        // To Set  Other Privileges  is null in the View Data
                        ViewData["OtherPrivileges"] = null;
                    }
                }
            }
            catch (UnauthorizedAccessException UnAutEx)
            {
                // Each handler logs the exception under DefaultPolicy and puts its message in
                // ModelState under "UserEntityPermissionErrorMessage", so the partial view can
                // show it next to whatever ViewData was set before the failure.
                ExceptionService.HandleException(UnAutEx, DefaultPolicy);
                ModelState.AddModelError("UserEntityPermissionErrorMessage", UnAutEx.Message.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            catch (ArgumentNullException argException)
            {
                // ArgumentNullException derives from ArgumentException, so this clause must stay
                // above the ArgumentException clause or it could never be reached.
                ExceptionService.HandleException(argException, DefaultPolicy);
                ModelState.AddModelError("UserEntityPermissionErrorMessage", argException.Message.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            catch (ArgumentException argException)
            {
                // This also catches the ArgumentException that Dictionary.Add throws on a
                // duplicate key inside LoadUserList or LoadEntityList.
                ExceptionService.HandleException(argException, DefaultPolicy);
                ModelState.AddModelError("UserEntityPermissionErrorMessage", argException.Message.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            catch (UserEntityPermissionException userentityException)
            {
                // This is the service-specific failure type; other exception types are not caught
                // and leave the action.
                ExceptionService.HandleException(userentityException, DefaultPolicy);
                ModelState.AddModelError("UserEntityPermissionErrorMessage", userentityException.Message.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            // The same partial view is returned on success and after every caught error.
            return PartialView();
        }


        /// <summary>
        /// User entity permission form post method.
        /// </summary>
        /// <param name="formCollection">The form collection.</param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult UserEntityPermissionForm(FormCollection formCollection)
        {
            // To Assign the  values to the UserEntityPermission Object from formCollection
            UserEntityPermission userEntityPermissionDetails = new UserEntityPermission
            {
                UserId = formCollection["UserList"].ToString(System.Globalization.CultureInfo.InvariantCulture),
                RoleId = formCollection["RoleList"].ToString(System.Globalization.CultureInfo.InvariantCulture),
                EntityId = formCollection["EntityList"].ToString(System.Globalization.CultureInfo.InvariantCulture),
                ReferenceId = formCollection["ReferenceList"].ToString(System.Globalization.CultureInfo.InvariantCulture),
                ViewPermission = formCollection["ViewPermission"] == null ? false : (formCollection["ViewPermission"].ToString(System.Globalization.CultureInfo.InvariantCulture) == "on" ? true : false),
                AddPermission = formCollection["AddPermission"] == null ? false : (formCollection["AddPermission"].ToString(System.Globalization.CultureInfo.InvariantCulture) == "on" ? true : false),
                EditPermission = formCollection["EditPermission"] == null ? false : (formCollection["EditPermission"].ToString(System.Globalization.CultureInfo.InvariantCulture) == "on" ? true : false),
                DeletePermission = formCollection["DeletePermission"] == null ? false : (formCollection["DeletePermission"].ToString(System.Globalization.CultureInfo.InvariantCulture) == "on" ? true : false),
                TenantId = UserIdentity.TenantID,
                Status = true
            };

            // To add the User Enity Parivleges in the list
            if (!string.IsNullOrEmpty(formCollection["Privileges"]))
            {
                // The privileges arrive as one comma-separated string, for example "Export,Print,"
                // which splits into "Export", "Print" and "". Values are not trimmed, so " Print"
                // keeps its leading space, and duplicates such as "Print,Print" produce two
                // entries.
                List<string> privileges = formCollection["Privileges"].Split(',').ToList();

                List<UserEntityOtherPrivilege> userEntityPrivileges = new List<UserEntityOtherPrivilege>();

                foreach (var privilege in privileges)
                {
                    // This check drops the empty pieces left by trailing or doubled commas, so no
                    // blank privilege is stored.
                    if (!string.IsNullOrEmpty(privilege))
                    {
                        UserEntityOtherPrivilege userEntityPrivilege = new UserEntityOtherPrivilege();
                        userEntityPrivilege.Privilege = privilege;
                        userEntityPrivileges.Add(userEntityPrivilege);
                    }
                }
                // The list replaces any privileges the record had. Whatever is posted becomes the
                // full set.
                userEntityPermissionDetails.UserEntityOtherPrivileges = userEntityPrivileges;
            }
            else
            {
                // A missing or empty Privileges field still yields an empty list rather than null,
                // so the record always carries a collection.
                userEntityPermissionDetails.UserEntityOtherPrivileges = new List<UserEntityOtherPrivilege>();
            }

            //check UserEntityPermission Id,if Id is null add UserEntityPermission otherwise update the UserEntityPermission
            if (string.IsNullOrEmpty(formCollection["UserEntityPermissionId"].ToString(System.Globalization.CultureInfo.InvariantCulture)))
            {
                // An empty UserEntityPermissionId means the GET form found no record, so this is
                // an insert and only the Created fields are stamped. The UserList, RoleList,
                // EntityList, ReferenceList and UserEntityPermissionId fields must all be posted,
                // because their values are converted with ToString without a null check.
                userEntityPermissionDetails.CreatedBy = UserIdentity.UserId;
                userEntityPermissionDetails.CreatedOn = NorbeVex.Library.Helpers.DateTimeHelper.GetDatabaseDateTime();

                // Exceptions from the add or update call are not caught in this action.
                UserEntityPermissionProxy.AddUserEntityPermission(userEntityPermissionDetails);
            }
            else
            {
                // The posted Id picks the record to update. Only the Updated fields are stamped,
                // and the Created fields are left unset on this object.
                userEntityPermissionDetails.Id = formCollection["UserEntityPermissionId"].ToString(System.Globalization.CultureInfo.InvariantCulture);
                userEntityPermissionDetails.UpdatedBy = UserIdentity.UserId;
                userEntityPermissionDetails.UpdatedOn = NorbeVex.Library.Helpers.DateTimeHelper.GetDatabaseDateTime();

                UserEntityPermissionProxy.UpdateUserEntityPermission(userEntityPermissionDetails);
            }

            // Redirecting to the GET form with the same four ids makes it query the service again
            // and show the saved state, and a browser refresh does not resubmit the POST.
            return RedirectToAction("UserEntityPermissionForm",
                                     new
                                     {
                                         userId = userEntityPermissionDetails.UserId,
                                         entityId = userEntityPermissionDetails.EntityId,
                                         referenceId = userEntityPermissionDetails.ReferenceId,
                                         roleId = userEntityPermissionDetails.RoleId
                                     });
        }

        /// <summary>
        /// Loads the specified user id.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="entityId">The entity id.</param>
        /// <param name="referenceId">The reference id.</param>
        /// <param name="roleId">The role id.</param>
        /// <returns></returns>
        public JsonResult Load(string userId, string entityId, string referenceId, string roleId)
        {
            // These defaults are what the caller receives when entityId or referenceId is empty,
            // when no record matches, or when an error is caught: an empty id, all four flags
            // false and null privileges.
            string id = string.Empty;
            bool addPermission = false;
            bool viewPermission = false;
            bool editPermission = false;
            bool deletePermission = false;
            List<UserEntityOtherPrivilege> otherPrivileges = null;
            try
            {
                // Get  the userEntityPermission Details by user id and entity id and reference id
                if (!string.IsNullOrEmpty(entityId) && !string.IsNullOrEmpty(referenceId))
                {
                    // To Convert empty string to null
                    userId = string.IsNullOrEmpty(userId) ? null : userId;
                    // Blank userId and roleId are turned into null because the exact-match filter
                    // below compares with ==, which treats "" and null as different. Inside this
                    // branch entityId and referenceId are already non-empty, so their two lines
                    // never change them.
                    entityId = string.IsNullOrEmpty(entityId) ? null : entityId;
                    referenceId = string.IsNullOrEmpty(referenceId) ? null : referenceId;
                    roleId = string.IsNullOrEmpty(roleId) ? null : roleId;

                    // This filter is stricter than the one in the GET form: all four ids must be
                    // equal. For example, userId "u1" with roleId null matches only records whose
                    // UserId is "u1" and whose RoleId is null, never a role-level record.
                    var userEntityPermission =
                        UserEntityPermissionProxy.SearchUserEntityPermissionDetails
                             (new UserEntityPermissionSearchCondition { UserId = userId, RoleId = roleId, EntityId = entityId, ReferenceId = referenceId, Status = true, TenantId = UserIdentity.TenantID }).Values
                                .Where(uep => uep.UserId == userId && uep.RoleId == roleId && uep.EntityId == entityId && uep.ReferenceId == referenceId)
                                .FirstOrDefault();

                    // Convert.ToBoolean with the invariant culture turns each stored permission
                    // into a plain bool for the JSON payload.
                    if (userEntityPermission != null)
                    {
                        // To Get User Entity Id from userEntityPermission
                        id = userEntityPermission.Id;

                        // To Get AddPermission from userEntityPermission
                        addPermission = Convert.ToBoolean(userEntityPermission.AddPermission, System.Globalization.CultureInfo.InvariantCulture);

                        // To Get ViewPermission from userEntityPermission
                        viewPermission = Convert.ToBoolean(userEntityPermission.ViewPermission, System.Globalization.CultureInfo.InvariantCulture);

                        // To Get EditPermission from userEntityPermission
                        editPermission = Convert.ToBoolean(userEntityPermission.EditPermission, System.Globalization.CultureInfo.InvariantCulture);

                        // To Get DeletePermission from userEntityPermission
                        deletePermission = Convert.ToBoolean(userEntityPermission.DeletePermission, System.Globalization.CultureInfo.InvariantCulture);

                        // The stored privilege list is passed through as is. It stays null when
                        // nothing matched.
                        otherPrivileges = userEntityPermission.UserEntityOtherPrivileges;
                    }
                }
            }
            catch (UnauthorizedAccessException UnAutEx)
            {
                // Errors are logged and added to ModelState, but the JSON below does not include
                // ModelState, so the caller only sees the default values.
                ExceptionService.HandleException(UnAutEx, DefaultPolicy);
                ModelState.AddModelError("UserEntityPermissionErrorMessage", UnAutEx.Message.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            catch (ArgumentNullException argException)
            {
                ExceptionService.HandleException(argException, DefaultPolicy);
                ModelState.AddModelError("UserEntityPermissionErrorMessage", argException.Message.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            catch (ArgumentException argException)
            {
                ExceptionService.HandleException(argException, DefaultPolicy);
                ModelState.AddModelError("UserEntityPermissionErrorMessage", argException.Message.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            catch (UserEntityPermissionException userentityException)
            {
                ExceptionService.HandleException(userentityException, DefaultPolicy);
                ModelState.AddModelError("UserEntityPermissionErrorMessage", userentityException.Message.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            // The response echoes back the ids after the blank-to-null step, together with the
            // permission values. Json without JsonRequestBehavior.AllowGet keeps the MVC default
            // of refusing GET requests, so this action answers only non-GET requests.
            return Json(new
            {
                userId,
                entityId,
                referenceId,
                roleId,
                id,
                addPermission,
                viewPermission,
                editPermission,
                deletePermission,
                otherPrivileges
            });
        }

        /// <summary>
        /// To load all user details in view
        /// </summary>
        /// <param name="selectedUserId">User Id</param>
        private void LoadUserList(string selectedUserId)
        {
            // Users are keyed by Identifier behind an empty-key "Select User" placeholder.
            // Dictionary.Add throws if two users share an Identifier, or if one has an empty
            // Identifier, since "" is already taken by the placeholder.
            Dictionary<string, string> allUsers = new Dictionary<string, string>();
            // Sorting by FirstName sets the order in which the options are added to the
            // dictionary.
            var allUserList = UserDetailsProxy.GetAllUserDetailsByTenantId(UserIdentity.TenantID).Values.ToList().OrderBy(u => u.User.FirstName);
            allUsers.Add("", "Select User");
            foreach (var user in allUserList)
            {
                allUsers.Add(user.Identifier, user.User.FirstName + " " + user.User.LastName);
            }

            // A null selected value leaves no option marked as selected. Otherwise the option
            // whose key equals selectedUserId is selected.
            ViewData["UserList"] = !string.IsNullOrEmpty(selectedUserId) ? new SelectList(allUsers, "Key", "Value", selectedUserId) : new SelectList(allUsers, "Key", "Value", null);
        }

        /// <summary>
        /// Loads the Roles
        /// </summary>
        /// <param name="selectedRoleId">The selected role id.</param>
        private void LoadRoleList(string selectedRoleId)
        {
            Dictionary<string, string> roles = new Dictionary<string, string>();
            // RoleList returns null when it finds no roles or fails early. In that case only the
            // placeholder is offered.
            List<Role> roleList = RoleList();
            roles.Add("", "Select Role");
            if (roleList != null)
            {
                foreach (var role in roleList)
                {
                    // A repeated RoleId, for example one appearing in both the global and the
                    // tenant lists, makes Dictionary.Add throw.
                    roles.Add(role.RoleId, role.RoleName);
                }
            }
            ViewData["RoleList"] = !string.IsNullOrEmpty(selectedRoleId) ? new SelectList(roles, "Key", "Value", selectedRoleId) : new SelectList(roles, "Key", "Value", null);
        }

        /// <summary>
        /// To Get All Roles
        /// </summary>
        /// <returns></returns>
        private List<Role> RoleList()
        {
            // Which roles are returned depends on the caller's role. Service admins with licensed
            // services get the roles of those services. Everyone else gets the tenant's global
            // roles plus its tenant roles.
            List<Role> roleList = null;
            try
            {
                // For a service admin, the keys of the licensed-services dictionary are used as
                // the service ids to look up roles.
                if (UserIdentity.IsInRole("GR$Service_Admin"))
                {
                    Dictionary<string, Service> allMappedService = LicenseProxy.GetServicesByUserId(UserIdentity.UserId);

                    if (allMappedService != null
                            && allMappedService.Count > 0)
                    {
                        // The role dictionary is keyed by role id, so the two admin roles can be
                        // removed by key. Removing a key that is not present does nothing.
                        Dictionary<string, Role> serviceRoleList = RoleProxy.GetRolesByServiceIds(allMappedService.Keys.ToArray());
                        if (serviceRoleList != null && serviceRoleList.Count > 0)
                        {
                            serviceRoleList.Remove("GR$Product_Admin");
                            serviceRoleList.Remove("GR$Service_Admin");
                            roleList = serviceRoleList.Values.ToList<Role>();
                        }
                        // This return skips the global and tenant roles even when no service roles
                        // were found, and then roleList is null. A service admin with no mapped
                        // services instead falls through to the path below.
                        return roleList;
                    }
                }

                //3.Get the Global roles and tenant roles                
                roleList = RoleProxy.GetGlobalRolesByTenant(UserIdentity.TenantID);
                // If the tenant has no global roles, the tenant roles are not added either, and
                // the result is null or empty.
                if (roleList != null && roleList.Count > 0)
                {
                    //if the logged in User is ProductAdmin,SaaSAdmin then allow the role to assign the Product and service adin otherwise not allowed
                    if (!UserIdentity.IsInRole("GR$Product_Admin"))
                        roleList.RemoveAll(r => r.RoleId.Equals("GR$Service_Admin", StringComparison.Ordinal));

                    // Tenant roles are appended after the global roles, minus the product admin
                    // role, which is removed for every caller.
                    List<Role> tenantRoles = RoleProxy.GetAllTenantRoleDetails(UserIdentity.TenantID);
                    if (tenantRoles != null && tenantRoles.Count > 0)
                    {
                        tenantRoles.RemoveAll(r => r.RoleId.Equals("GR$Product_Admin", StringComparison.Ordinal));
                        roleList.AddRange(tenantRoles);
                    }
                }
            }
            catch (UnauthorizedAccessException exception)
            {
                // Failures go to ModelState under "RoleListMessage" as localized resource text.
                // The method then returns whatever roleList holds; for example, if the tenant-role
                // call throws, the global roles are still returned.
                ExceptionService.HandleException(exception, DefaultPolicy);
                ModelState.AddModelError("RoleListMessage", Resources.RolesResource.e_AccessDenied);
            }
            catch (ArgumentException exception)
            {
                ExceptionService.HandleException(exception, DefaultPolicy);
                ModelState.AddModelError("RoleListMessage", Resources.RolesResource.e_ParameterEmptyOrNull);
            }
            catch (RoleException exception)
            {
                ExceptionService.HandleException(exception, DefaultPolicy);
                ModelState.AddModelError("RoleListMessage", Resources.RolesResource.e_RoleLoad);
            }
            return roleList;
        }

        /// <summary>
        /// Loads the Entities
        /// </summary>
        /// <param name="selectedEntityId">The selected entity id.</param>
        private void LoadEntityList(string selectedEntityId)
        {
            Dictionary<string, string> entities = new Dictionary<string, string>();

            // The entity dictionary comes from the proxy and is modified in place below.
            Dictionary<string, NorbeVex.Model.DataManagement.EntityMetaData> entityList = DataManagementProxy.GetAllEntityMetaData(UserIdentity.TenantID);

            entities.Add("", "Select Entity");
            if (entityList != null)
            {
                // Each entity named in celloEntities is removed, so those entities are never
                // offered for record permissions. Names that are not present are ignored.
                foreach (string entityId in celloEntities)
                {
                    entityList.Remove(entityId);
                }

                foreach (var item in entityList)
                {
                    // The EntityIdentifier serves as both the option value and its label. Two
                    // entries with the same identifier would make Add throw.
                    entities.Add(item.Value.EntityIdentifier, item.Value.EntityIdentifier);
                }
            }

            ViewData["EntityList"] = !string.IsNullOrEmpty(selectedEntityId) ? new SelectList(entities, "Key", "Value", selectedEntityId) : new SelectList(entities, "Key", "Value", null);
        }

        /// <summary>
        /// Loads the Reference list
        /// </summary>
        /// <param name="entityId">The entity id.</param>
        /// <param name="selectedReferenceId">The selected reference id.</param>
        private void LoadReferenceList(string entityId, string selectedReferenceId)
        {
            Dictionary<string, string> references = new Dictionary<string, string>();

            try
            {
                // The placeholder is added before the proxy call, so it survives a failure. Unlike
                // the other loaders, any exception is caught here and recorded under "Error"
                // without logging, so a failed reference load never stops the form.
                references.Add("", "Select Reference");
                if (!string.IsNullOrEmpty(entityId))
                {
                    // References are sorted by their display value. If a duplicate key makes Add
                    // throw partway through, the entries added before it remain.
                    var referenceList = DataManagementProxy.GetEntityKeyValuePair(entityId, UserIdentity.TenantID).OrderBy(r => r.Value);

                    foreach (var item in referenceList)
                    {
                        references.Add(item.Key, item.Value);
                    }
                }
            }
            catch (DataManagementException dataManagementException)
            {
                ModelState.AddModelError("Error", dataManagementException.Message);
            }
            catch (Exception exception)
            {
                ModelState.AddModelError("Error", exception.Message);
            }
            ViewData["ReferenceList"] = !string.IsNullOrEmpty(selectedReferenceId) ? new SelectList(references, "Key", "Value", selectedReferenceId) : new SelectList(references, "Key", "Value", null);
        }

        /// <summary>
        /// Loads the User Reference Details
        /// </summary>
        /// <param name="entityId">The entity id.</param>
        /// <returns></returns>
        public JsonResult GetUserReferenceDetails(string entityId)
        {
            // The JSON is null when entityId is empty or a DataManagementException occurs, and
            // only that exception type is caught. The pairs are sorted by display value before
            // being copied into a dictionary.
            Dictionary<string, string> references = null;
            try
            {
                if (!string.IsNullOrEmpty(entityId))
                {
                    references = DataManagementProxy.GetEntityKeyValuePair(entityId, UserIdentity.TenantID).OrderBy(r => r.Value).ToDictionary(d => d.Key, d => d.Value);
                }
            }
            catch (DataManagementException dataManagementException)
            {
                ModelState.AddModelError("Error", dataManagementException.Message);
            }
            return Json(references);
        }

        /// <summary>
        /// Gets the user entity permission details.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="entityId">The entity id.</param>
        /// <param name="referenceId">The reference id.</param>
        /// <param name="roleId">The role id.</param>
        /// <returns></returns>
        public JsonResult GetUserEntityPermissionDetails(string userId, string entityId, string referenceId, string roleId)
        {
            Dictionary<string, UserEntityPermission> userEntityPermissionList = null;

            // userId, entityId and referenceId are all required, and roleId is optional. If any
            // required id is empty, the JSON is null.
            if (!string.IsNullOrEmpty(userId) && !string.IsNullOrEmpty(entityId) && !string.IsNullOrEmpty(referenceId))
            {
                UserEntityPermissionSearchCondition condition = new UserEntityPermissionSearchCondition { UserId = userId, RoleId = roleId, EntityId = entityId, ReferenceId = referenceId, Status = true, TenantId = UserIdentity.TenantID };
                // The raw search result is returned without the in-memory filtering used by the
                // form and by Load. Exceptions are not caught here.
                userEntityPermissionList = UserEntityPermissionProxy.SearchUserEntityPermissionDetails(condition);
                ViewData["UserEntityPermission"] = userEntityPermissionList;
            }
            return Json(userEntityPermissionList);
        }

        /// <summary>
        /// To display the Details of the User Entity Permission
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="entityId">The entity id.</param>
        /// <param name="referenceId">The reference id.</param>
        /// <param name="roleId">The role id.</param>
        /// <param name="sortString">The sort string.</param>
        /// <param name="sortDirection">The sort direction.</param>
        /// <param name="page">The page.</param>
        /// <param name="pageSize">Size of the page.</param>
        /// <returns></returns>
        public ActionResult UserEntityPermissionDetails(string userId, string entityId, string referenceId, string roleId, string sortString, string sortDirection, int page = 1, int pageSize = 10)
        {
            // The request parameters are echoed into ViewData so the listing can rebuild its sort
            // and paging links. TotalCount is preset to 0, so the view has a value even if the
            // search throws.
            ViewData["referenceId"] = referenceId;
            ViewData["UserIdentifier"] = userId;
            ViewData["RoleIdentifier"] = roleId;
            ViewData["EntityId"] = entityId;
            ViewData["SortString"] = sortString ?? string.Empty;
            ViewData["SortDirection"] = sortDirection ?? string.Empty;
            ViewData["PageNumber"] = page;
            ViewData["TotalCount"] = 0;
            ViewData["PageSize"] = pageSize;

            try
            {
                // The page maps to an inclusive record range. With page 3 and pageSize 10,
                // RecordStart is 21 and RecordEnd is 30; with page 1 the range is 1 to 10. Page
                // and pageSize are not validated.
                var condition = new UserEntityPermissionSearchCondition
                {
                    UserId = userId,
                    RoleId = roleId,
                    EntityId = entityId,
                    ReferenceId = referenceId,
                    Status = true,
                    RecordStart = (page - 1) * pageSize + 1,
                    RecordEnd = page * pageSize,
                    SetTotalCount = true,
                    TenantId = UserIdentity.TenantID
                };

                Dictionary<string, UserEntityPermission> list = UserEntityPermissionProxy.SearchUserEntityPermissionDetails(condition);
                // The total is fetched by a second call with the same condition, and it drives the
                // paging.
                int totalCount = UserEntityPermissionProxy.SearchUserEntityPermissionDetailsCount(condition);
                ViewData["TotalCount"] = totalCount;

                // Only the records of the current page are re-sorted: by UserId when a user is
                // given, otherwise by RoleId when a role is given, otherwise in the service's
                // order.
                if (!string.IsNullOrEmpty(userId))
                    ViewData["UserEntityPermission"] = list = list.OrderBy(uep => uep.Value.UserId).ToDictionary(x => x.Key, x => x.Value);
                else if (!string.IsNullOrEmpty(roleId))
                    ViewData["UserEntityPermission"] = list = list.OrderBy(uep => uep.Value.RoleId).ToDictionary(x => x.Key, x => x.Value);
                else
                    ViewData["UserEntityPermission"] = list;

                // For  User List                   
                ViewData["UserDetailsList"] = UserDetailsProxy.GetAllUserDetailsByTenantId(UserIdentity.TenantID);

                // For Role List
                List<Role> roleList = RoleProxy.GetAllTenantRoleDetails(UserIdentity.TenantID);
                // RoleDetailsList is reset to null so the view can tell when no tenant roles were
                // found. ToDictionary below throws on a duplicate RoleId, and that exception is
                // not caught.
                ViewData["RoleDetailsList"] = null;
                if (roleList != null)
                {
                    Dictionary<string, string> roleDetails = roleList.ToDictionary(role => role.RoleId, role => role.RoleName);
                    ViewData["RoleDetailsList"] = roleDetails;
                }

                // For Reference List
                if (!string.IsNullOrEmpty(entityId))
                {
                    // The entity's key-value pairs are passed to the view only when entityId is
                    // given.
                    ViewData["ReferenceListDetails"] = DataManagementProxy.GetEntityKeyValuePair(entityId, UserIdentity.TenantID);
                }
            }
            catch (DataManagementException dataManagementException)
            {
                // Only DataManagementException is caught. Any other failure leaves the action.
                ModelState.AddModelError("Error", dataManagementException.Message);
            }

            return PartialView();
        }

        #endregion

        #region Class Memebers

        /// <summary>
        /// This is the policy name passed to every ExceptionService.HandleException call in this
        /// controller. LoadReferenceList, GetUserReferenceDetails and UserEntityPermissionDetails
        /// record errors in ModelState without calling it.
        /// </summary>
        private const string DefaultPolicy = "GlobalExceptionLogger";

        #endregion

        /// <summary>
        /// To Store the list of celloEntities into celloEntities variable
        /// </summary>
        public string[] celloEntities = new string[] { "Tenant", "User", "Address", "ContactDetails" };

        #endregion
    }
}
