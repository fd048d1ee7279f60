/*
 * Serves the MVC actions that let administrators do the following: create, edit and deactivate
 * roles; grant privileges to roles with a data scope for each privilege; manage the module, entity
 * and field privilege grids; set dynamic data scope values; and maintain extended entity fields.
 * Each action calls the static proxies (RoleProxy, PrivilegeProxy, LicenseProxy, DataAccessProxy,
 * DataManagementProxy and others), fills ViewData with lists and dropdowns, and renders a view or
 * a partial view. Both status and success texts travel back to the view as ModelState errors under
 * named keys. The listed exception types are logged through ExceptionService with the
 * GlobalExceptionLogger policy and turned into resource messages instead of propagating. Private
 * loaders such as RoleList, GetPrivilegeAndDataScopeDetails, LoadRolesForTenant and privileges
 * rebuild the view data after every post, so the same page can be redrawn after either success or
 * failure.
 */
#region Namespaces

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Security;
using System.Web.UI.WebControls;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using Microsoft.Practices.EnterpriseLibrary.Data;

using NorbeVex.Library;
using NorbeVex.Model;
using NorbeVex.Model.AccessControlManagement;
using NorbeVex.Model.Configuration;
using NorbeVex.Model.DataManagement;
using NorbeVex.Model.LicenseManagement;
using NorbeVex.Model.ViewManagement;
using NorbeVex.ServiceContracts.AccessControlManagement;
using NorbeVex.ServiceContracts.DataManagement;
using NorbeVex.ServiceContracts.LicenseManagement;
using NorbeVex.ServiceProxies.AccessControlManagement;
using NorbeVex.ServiceProxies.DataManagement;
using NorbeVex.ServiceProxies.LicenseManagement;
using NorbeVex.View;
using NorbeVex.ServiceProxies.Configuration;

#endregion
namespace TormeLia.Controllers
{
    /// <summary>
    /// HandleError lets MVC render its error view for exceptions that escape the actions' own catch
    /// blocks, such as any exception type that no catch block below lists.
    /// </summary>
    [HandleError]

    public class DataScopeRolesController : CelloController
    {
        #region Private Constants

        /// <summary>
        /// Computed when the controller instance is created, from the tenant context for the Role
        /// entity. Most proxy calls below are scoped by it, and every tenant-specific RolePrivilege
        /// built here is tagged with it.
        /// </summary>
        private string TenantId = TenantContext.GetTenantId(new Role().EntityIdentifier);

        /// <summary>
        /// Policy name passed to ExceptionService.HandleException by the role and privilege
        /// actions. The data-definition actions further down use policyName, which holds the same
        /// text.
        /// </summary>
        private const string DefaultPolicy = "GlobalExceptionLogger";

        #endregion

        #region Field Privilege Prefix Constants

        /// <summary>
        /// Prefixes that build privilege ids. Field privileges are ViewField_{field} and
        /// EditField_{field}, and entity privileges are View_{entity} and Edit_{entity}; the Add_
        /// and Delete_ entity prefixes are written inline. For entity Order and field Total this
        /// gives ViewField_Total and View_Order.
        /// </summary>
        private const string viewFieldPrefix = "ViewField_";
        private const string editFieldPrefix = "EditField_";
        private const string viewEntityPrefix = "View_";
        private const string editEntityPrefix = "Edit_";

        #endregion

        #region Field Constants

        private string policyName = "GlobalExceptionLogger";

        /// <summary>
        /// Instance-level messages written by ManageField, EntityList, FieldList, BaseFieldList,
        /// DeleteEntityField and privileges. A non-empty value is copied into ModelState under
        /// StatusMessage before the view renders. Because they live on the instance, a value set by
        /// one method is still present when that method calls another in the same request.
        /// </summary>
        private string statusMessage = string.Empty;
        private string statusMessageSuccess = string.Empty;

        #endregion

        #region Role

        #region RoleDetails

        ///<summary>
        /// <para>Summary  : Gets the list of Department Roles(RoleId,RoleName) that belongs to the Tenant Id from the RoleProxy Proxy class</para>
        /// <returns>Department Role Details</returns>
        public ActionResult RoleDetails()
        {
            // Fills ViewData["RoleDetails"] (and any error in ModelState) and returns only the
            // RoleList partial.
            RoleList();

            return PartialView("RoleList");
        }

        public ActionResult RoleDetailsList()
        {
            // Loads the same data as RoleDetails; only the returned view differs, so changes to
            // how roles are listed belong in RoleList.
            RoleList();

            return View();

        }


        #endregion

        #region AddRoleDetails

        /// <summary>
        /// <para>Summary : Gets the Add Role as HTML</para>
        /// </summary>
        /// <returns>Add Role HTML</returns>
        public ActionResult AddRoleDetails()
        {
            // An empty Role backs the form, and the service list supplies the choices used when a
            // role is created as global.
            var objRole = new Role();
            ViewData["ServiceList"] = GetServiceList();


            return PartialView("AddRole", objRole);
        }

        /// <summary>
        /// Product admins (GR$Product_Admin) get every service, while any other user gets only the
        /// services linked to their user id. The proxy dictionary is flattened to its values, and a
        /// null dictionary yields a null list, which views reading ViewData["ServiceList"] must
        /// tolerate.
        /// </summary>
        private static IList<Service> GetServiceList()
        {
            var services = UserIdentity
                .IsInRole("GR$Product_Admin")
                ? LicenseProxy.GetAllServices()
                : LicenseProxy.GetServicesByUserId(UserIdentity.UserId);
            return services != null ? services.Values.ToList() : null;
        }

        /// <summary>
        /// <para>Summary : Gets the Add Role as HTML</para>
        /// </summary>
        /// <param name="formcollection">Role Details computing the required data</param>
        /// <returns>Add Role HTML</returns>
        [AcceptVerbs(HttpVerbs.Post)]
        public object AddRoleDetails(FormCollection formcollection)
        {
            // Flow: bind the posted form into role, validate it, enforce the service-admin rule,
            // then create either a tenant role or a global role. Success returns the plain success
            // string instead of a view. Any failure falls through to re-render AddRole with the
            // bound values and messages.
            var role = new Role();
            try
            {
                // UpdateModel copies matching form fields onto role and throws
                // InvalidOperationException if binding fails; that exception type is not caught in
                // this method.
                UpdateModel(role);
                ValidateRole(role);

                // roleService arrives as one comma-joined value, so "svcA,svcB" becomes
                // ["svcA","svcB"]. When the field is absent, the array is null.
                string[] selectedServices = Request.Form["roleService"] != null ? Request.Form["roleService"].Split(',').ToArray() : null;

                // A service admin may only create global roles tied to at least one service. An
                // empty IsGlobalRole or no selected services adds a summary error, which makes
                // ModelState invalid and skips creation.
                if (UserIdentity.Roles.Contains("GR$Service_Admin"))
                {
                    if (string.IsNullOrEmpty(formcollection["IsGlobalRole"]) || selectedServices == null || selectedServices.Count() == 0)
                    {
                        ModelState.AddModelError("RoleStatusMessageSummary", Resources.RolesResource.e_SelectOneService);
                    }
                }

                if (ModelState.IsValid)
                {
                    string addRoleId = string.Empty;

                    // With IsGlobalRole empty, the role is created for the current TenantId
                    // without services. Otherwise it is created with a null tenant id and the
                    // selected service ids.
                    addRoleId = string.IsNullOrEmpty(formcollection["IsGlobalRole"]) ? RoleProxy.AddRole(TenantId, role.RoleName, role.Description) : RoleProxy.AddRole(null, role.RoleName, role.Description, selectedServices);

                    // A null or empty id from the proxy is treated as a failed creation and
                    // produces e_RoleCreate instead of the success string.
                    if (!String.IsNullOrEmpty(addRoleId))
                    {
                        ModelState.AddModelError("RoleStatusMessage", Resources.RolesResource.s_RoleCreate);

                        return Resources.RolesResource.s_SuccessMessage;
                    }

                    ModelState.AddModelError("RoleStatusMessage", Resources.RolesResource.e_RoleCreate);
                }
            }
            catch (UnauthorizedAccessException Ex)
            {
                ExceptionService.HandleException(Ex, DefaultPolicy);

                // Access errors go under RoleListMessage rather than RoleStatusMessage, so the
                // text appears only where the view reads that key.
                ModelState.AddModelError("RoleListMessage", Resources.RolesResource.e_AccessDenied);
            }
            catch (ArgumentException Ex)
            {
                ExceptionService.HandleException(Ex, DefaultPolicy);

                ModelState.AddModelError("RoleStatusMessage", Resources.RolesResource.e_ParameterEmptyOrNull);
            }
            catch (RoleException Ex)
            {
                ExceptionService.HandleException(Ex, DefaultPolicy);

                ModelState.AddModelError("RoleStatusMessage", Resources.RolesResource.e_RoleCreate);
            }
            catch (DataException Ex)
            {
                // Any DataException during creation is reported to the user with the
                // duplicate-role-name message.
                ExceptionService.HandleException(Ex, DefaultPolicy);

                ModelState.AddModelError("RoleStatusMessage", Resources.RolesResource.e_DuplicateRoleName);
            }
            // The service list is reloaded on every failure path because ViewData starts empty for
            // the re-rendered AddRole partial.
            ViewData["ServiceList"] = GetServiceList();

            return PartialView("AddRole", role);
        }

        #endregion

        #region RoleUpdate

        /// <summary>
        /// <para>Summary  : Update the Department Roles(RoleId,RoleName) that belongs to the Tenant Id from the RoleProxy Proxy class</para>
        /// </summary>
        /// <param name="roleId">Role Id</param>
        /// <returns>Role Details</returns>
        public ActionResult RoleUpdate(string roleId)
        {
            // If loading throws, role stays as this empty instance so EditRole still renders, with
            // the error carried in ModelState.
            var role = new Role();
            try
            {
                // The service lists are loaded only after the role itself, so a failure loading
                // the role leaves ServiceList and RoleServices unset.
                role = RoleProxy.GetRoleDetailsByRoleId(roleId);
                ViewData["ServiceList"] = GetServiceList();
                // ViewData["RoleServices"] holds only the ids (keys) of the services already
                // linked to the role, next to the full ServiceList. A null result stores null.
                var roleServices = LicenseProxy.GetServicesByRoleId(roleId);
                ViewData["RoleServices"] = roleServices != null ? roleServices.Keys.ToArray() : null;
            }
            catch (ArgumentException Ex)
            {
                ExceptionService.HandleException(Ex, DefaultPolicy);

                ModelState.AddModelError("RoleStatusMessage", Resources.RolesResource.e_ParameterEmptyOrNull);
            }
            catch (UnauthorizedAccessException Ex)
            {
                ExceptionService.HandleException(Ex, DefaultPolicy);

                ModelState.AddModelError("RoleListMessage", Resources.RolesResource.e_AccessDenied);
            }
            catch (RoleException Ex)
            {
                ExceptionService.HandleException(Ex, DefaultPolicy);

                ModelState.AddModelError("RoleStatusMessage", Resources.RolesResource.e_RoleLoad);
            }
            return PartialView("EditRole", role);
        }

        /// <summary>
        /// <para>Summary  : Update the Department Roles(RoleId,RoleName) that belongs to the Tenant Id from the RoleProxy Proxy class</para>
        /// </summary>
        /// <returns>Role Details</returns>

        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult RoleUpdate()
        {
            var role = new Role();
            try
            {
                UpdateModel(role);

                // The bound role carries its RoleId on update, so ValidateRole skips the name
                // checks and only requires a description.
                ValidateRole(role);

                if (ModelState.IsValid)
                {
                    string result = string.Empty;

                    // The role's id, name and description all come from the posted form through
                    // UpdateModel; the second argument is passed as an empty string.
                    result = RoleProxy.UpdateRole(role, string.Empty);

                    // A non-empty result means success and returns the success text as raw
                    // content. An empty result stays on the EditRole partial with e_RoleUpdate.
                    if (!String.IsNullOrEmpty(result))
                    {
                        ModelState.AddModelError("RoleStatusMessage", Resources.RolesResource.s_RoleUpdate);

                        return Content(Resources.RolesResource.s_SuccessMessage);
                    }
                    else
                    {
                        ModelState.AddModelError("RoleStatusMessage", Resources.RolesResource.e_RoleUpdate);
                    }
                }
            }
            catch (UnauthorizedAccessException Ex)
            {
                ExceptionService.HandleException(Ex, DefaultPolicy);

                ModelState.AddModelError("RoleStatusMessage", Resources.RolesResource.e_AccessDenied);
            }
            catch (ArgumentException Ex)
            {
                ExceptionService.HandleException(Ex, DefaultPolicy);

                ModelState.AddModelError("RoleStatusMessage", Resources.RolesResource.e_ParameterEmptyOrNull);
            }
            catch (RoleException Ex)
            {
                ExceptionService.HandleException(Ex, DefaultPolicy);

                ModelState.AddModelError("RoleStatusMessage", Resources.RolesResource.e_RoleUpdate);
            }
            // On failure only the full service list is reloaded, not RoleServices as in the GET
            // overload.
            ViewData["ServiceList"] = GetServiceList();

            return PartialView("EditRole", role);

        }

        #endregion

        #region DeactivateRole

        /// <summary>
        /// <para>Summary  : Deactivate the Roles from the list of Department Roles(RoleId,RoleName) that belongs to the Tenant Id from the RoleProxy Proxy class</para>
        /// <param name="roleId">Role Id</param>
        /// </summary>
        /// <returns> Department Role(RoleId,RoleName)</returns>
        [AcceptVerbs(HttpVerbs.Post)]
        [ValidateAntiForgeryToken]
        public ActionResult DeactivateRole(string roleId)
        {
            try
            {
                // Global roles (see IsGlobalRole) are deleted with an empty tenant id, and tenant
                // roles with the current TenantId. For example, GR$Editor goes with string.Empty,
                // while GR$Service_Admin counts as non-global here and is deleted under TenantId.
                RoleProxy.DeleteRole(!IsGlobalRole(roleId) ? TenantId : string.Empty, roleId);

                ModelState.AddModelError("RoleListMessage", Resources.RolesResource.s_RoleDelete);
            }
            catch (UnauthorizedAccessException Ex)
            {
                ExceptionService.HandleException(Ex, DefaultPolicy);

                ModelState.AddModelError("RoleListMessage", Resources.RolesResource.e_AccessDenied);
            }
            catch (ArgumentException Ex)
            {
                ExceptionService.HandleException(Ex, DefaultPolicy);

                ModelState.AddModelError("RoleStatusMessage", Resources.RolesResource.e_ParameterEmptyOrNull);
            }
            catch (RoleException Ex)
            {
                ExceptionService.HandleException(Ex, DefaultPolicy);

                ModelState.AddModelError("RoleListMessage", Resources.RolesResource.e_RoleDelete);
            }
            catch (DataException Ex)
            {
                ExceptionService.HandleException(Ex, DefaultPolicy);

                // For a DataException, the e_RoleDeleteHasPrivilege text is appended to the
                // generic delete error.
                ModelState.AddModelError("RoleListMessage", Resources.RolesResource.e_RoleDelete + Resources.RolesResource.e_RoleDeleteHasPrivilege);
            }

            // The list is reloaded whatever the outcome, so the RoleList partial reflects the
            // deletion and carries the message.
            RoleList();

            return PartialView("RoleList");
        }

        #endregion

        /// <summary>
        /// Builds ViewData["RoleDetails"] for the role list. Service admins who own at least one
        /// service see only the roles linked to those services, minus the two admin roles, and the
        /// method returns early. Everyone else gets the tenant's global roles filtered by the
        /// caller's rank, followed by the tenant's own roles; this includes a service admin with no
        /// services.
        /// </summary>
        private void RoleList()
        {
            try
            {
                var roles = new List<Role>();

                if (UserIdentity.Roles.Contains("GR$Service_Admin"))//Roles of Administrative Role
                {
                    var services = LicenseProxy.GetServicesByUserId(UserIdentity.UserId);

                    if (services != null && services.Count > 0)
                    {
                        var services_roles = RoleProxy.GetRolesByServiceIds(services.Keys.ToArray());

                        if (services_roles != null && services_roles.Count > 0)
                        {
                            // Dictionary.Remove ignores missing keys, so these calls leave the
                            // dictionary unchanged when neither admin role is linked to the
                            // services.
                            services_roles.Remove("GR$Product_Admin");
                            services_roles.Remove("GR$Service_Admin");
                        }

                        // A null service-role dictionary stores null in ViewData, not an empty
                        // list.
                        roles = services_roles != null ? services_roles.Values.ToList() : null;
                        ViewData["RoleDetails"] = roles;

                        return;
                    }
                }

                var tenantRoleDetails = RoleProxy.GetTenantRoleDetails(TenantId);

                if (tenantRoleDetails != null && tenantRoleDetails.Count > 0)
                {
                    // Tenant roles drop GR$Product_Admin with a case-insensitive match, while the
                    // global-role filters below compare case-sensitively.
                    tenantRoleDetails.RemoveAll(r => r.RoleId.Equals("GR$Product_Admin", StringComparison.OrdinalIgnoreCase));
                }

                roles = RoleProxy.GetGlobalRolesByTenant(TenantId);

                if (roles != null && roles.Count > 0)
                {
                    List<string> currentUserRoles = null;

                    if (UserIdentity.Roles != null && UserIdentity.Roles.Count() > 0)
                    {
                        currentUserRoles = UserIdentity.Roles.ToList();
                    }

                    // Filtering by caller works as follows. Product admins keep all global roles.
                    // Tenant admins who are not product admins lose the GR$Product_Admin entry
                    // (the first match only, through break). Any other user loses both
                    // GR$Product_Admin and GR$Tenant_Admin. For example, globals
                    // [GR$Product_Admin, GR$Tenant_Admin, GR$Editor] become [GR$Tenant_Admin,
                    // GR$Editor] for a tenant admin and [GR$Editor] for a plain user.
                    if (currentUserRoles != null && currentUserRoles.Count > 0 && (currentUserRoles.Contains("GR$Product_Admin") || currentUserRoles.Contains("GR$Tenant_Admin")))
                    {
                        if (currentUserRoles.Contains("GR$Tenant_Admin") && !currentUserRoles.Contains("GR$Product_Admin"))
                        {
                            for (int j = 0; j < roles.Count; j++)
                            {
                                if (roles[j].RoleId.Equals("GR$Product_Admin"))
                                {
                                    roles.RemoveAt(j);
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        for (int i = 0; i < roles.Count; i++)
                        {
                            if (roles[i].RoleId.Equals("GR$Product_Admin"))
                            {
                                roles.RemoveAt(i);
                                // Stepping i back after RemoveAt keeps the element that shifted
                                // into slot i from being skipped on the next iteration.
                                i--;
                            }
                            else if (roles[i].RoleId.Equals("GR$Tenant_Admin"))
                            {
                                roles.RemoveAt(i);
                                i--;
                            }
                        }
                    }
                }

                if (tenantRoleDetails != null && tenantRoleDetails.Count > 0)
                {
                    // Tenant roles are appended after the global roles, so global roles come first
                    // in the list.
                    roles.AddRange(tenantRoleDetails);
                }

                ViewData["RoleDetails"] = roles;
            }
            catch (UnauthorizedAccessException Ex)
            {
                ExceptionService.HandleException(Ex, DefaultPolicy);

                ModelState.AddModelError("RoleListMessage", Resources.RolesResource.e_AccessDenied);
            }
            catch (ArgumentException Ex)
            {
                ExceptionService.HandleException(Ex, DefaultPolicy);

                ModelState.AddModelError("RoleListMessage", Resources.RolesResource.e_ParameterEmptyOrNull);
            }
            catch (RoleException Ex)
            {
                ExceptionService.HandleException(Ex, DefaultPolicy);

                ModelState.AddModelError("RoleListMessage", Resources.RolesResource.e_RoleLoad);
            }
        }

        /// <summary>
        /// Adds ModelState errors and never throws. The name rules apply only to new roles (empty
        /// RoleId): the name is required after trimming and must pass
        /// Util.ValidateIdentifierWithSpace. A description is required for both new and updated
        /// roles, and a whitespace-only value counts as missing. The empty-message error on the
        /// field key marks the input, while the summary key carries the text.
        /// </summary>
        private void ValidateRole(Role role)
        {
            if (string.IsNullOrEmpty(role.RoleId))
            {
                if ((string.IsNullOrEmpty(role.RoleName)) || (string.IsNullOrEmpty(role.RoleName.Trim())))
                {
                    ModelState.AddModelError("RoleName", "");
                    ModelState.AddModelError("RoleStatusMessageSummary", Resources.RolesResource.e_RoleNameMandatory);
                }
                else
                {
                    if (!Util.ValidateIdentifierWithSpace(role.RoleName))
                        ModelState.AddModelError("RoleStatusMessageSummary", Resources.RolesResource.e_RoleName);
                }
            }
            if ((string.IsNullOrEmpty(role.Description)) || (string.IsNullOrEmpty(role.Description.Trim())))
            {
                ModelState.AddModelError("Description", "");
                ModelState.AddModelError("RoleStatusMessageSummary", Resources.RolesResource.e_Description);
            }
        }

        #endregion

        #region Role Privileges

        #region RoleDetailsList

        /// <summary>
        /// <para>Summary: Gets the list of privileges that are mapped with the particular Roleid that belongs to the Tenant Id. </para>
        /// <para>It gets the RoleId from Page</para>
        /// </summary>
        /// <param name="strRoleId">Role Id</param>
        /// <param name="roleName">Role name</param>
        /// <returns>Module(SubScreens) with privileges and their associated dataScope</returns>
        public ActionResult RolePrivilegeList(string strRoleId, string mode, string rolePrivilegeId, string dataScopeId, string roleName)
        {
            // Loads the role's current privileges. When mode is supplied, the page opens with one
            // row in edit mode and its data scope dropdown preselected to dataScopeId.
            SetRolePrivilegeList(strRoleId, roleName);

            if (mode != null)
            {
                ViewData["EditRolePrivilegeId"] = rolePrivilegeId;

                GetDataScopeDetails(dataScopeId);
            }

            return View("RolePrivilegeList");
        }

        #endregion

        #region AddRolePrivilege

        /// <summary>
        /// <para>Summary: Show the Add privileges for the Roles from the list of Department Roles(RoleId,RoleName) that belongs to the Tenant Id </para>
        /// </summary>
        /// <param name="strRoleId">Role Id</param>
        /// <param name="roleName">Role Id</param>
        /// <returns>Add privileges for the Roles</returns>
        public ActionResult AddRolePrivilege(string strRoleId, string roleName)
        {
            // Only the role's existing privileges are loaded here; privileges to add are found
            // later through the search handled by GetPrivilegeDetails and the POST overload.
            SetRolePrivilegeList(strRoleId, roleName);


            return View();
        }

        /// <summary>
        /// <para>Summary   :     Used to add privileges and the associated DataScopes that the Role should be associated so that the above added Role will be allowed to do those activities defined with the particular Role. </para>
        /// </summary>
        /// <returns>Add privileges for the Roles with their DataScopes</returns>
        [AcceptVerbs(HttpVerbs.Post)]
        public object AddRolePrivilege()
        {
            // Flow: read the role from the form, rebuild the searchable privilege list and its
            // blank dropdowns, then turn each ticked privilege and its chosen data scope into a
            // RolePrivilege. Saving happens only when every ticked privilege has a scope and
            // nothing else added a ModelState error. On success the plain success string is
            // returned; otherwise PartialPrivilegeList is re-rendered.
            string roleId = string.Empty;
            try
            {
                string roleName = string.Empty;
                // Role id and name are taken only when both fields are posted; if either is
                // missing, both stay empty.
                if (Request.Form["RoleName"] != null && Request.Form["RoleId"] != null)
                {
                    roleId = Request.Form["RoleId"].ToString();
                    roleName = Request.Form["RoleName"].ToString();
                }

                ViewData["RoleName"] = roleName;
                ViewData["RoleId"] = roleId;

                List<DataScope> lstDataScope = new List<DataScope>();
                lstDataScope = DataAccessProxy.GetAllDataScope();

                string errorMessage;

                // This must run before the loop below, because it sets a blank
                // ViewData["DataScope_{id}"] for each listed privilege that the loop then replaces
                // with the user's selection. Its own errors, such as an empty search string, also
                // leave ModelState invalid and block the save. Its message output is not used
                // here.
                GetPrivilegeAndDataScopeDetails(roleId, out errorMessage);

                List<string> privilegeIds = new List<string>();

                if (Request.Form["privilege"] != null && !string.IsNullOrEmpty(Request.Form["privilege"].ToString()))
                {
                    // The privilege field is posted as comma-joined ids, such as "P1,P2".
                    privilegeIds.AddRange(Request.Form["privilege"].Split(',').ToList());
                    ViewData["ListPrivilege"] = privilegeIds;
                }

                #region Privilege selected and has datascope

                List<RolePrivilege> rolePrivilegeProxy = new List<RolePrivilege>();

                // Suppose privilege is "P1,P2", DataScope_P1 is "D1" and DataScope_P2 is empty. P1
                // is queued with D1, valDataScope_P2 is flagged as mandatory, and nothing is saved
                // because ModelState is now invalid.
                if (privilegeIds != null && privilegeIds.Count > 0)
                {
                    foreach (string privilegeId in privilegeIds)
                    {
                        //get the DataScope dropdown SelectedValue.
                        string dataScope = Request.Form["DataScope_" + privilegeId];

                        //If Privilege has the associated data scope then enter to the list to save data into DataBase.
                        if (!string.IsNullOrEmpty(dataScope))
                        {
                            RolePrivilege rolePrivilege = new RolePrivilege
                            {
                                RoleId = roleId,
                                PrivilegeId = privilegeId,
                                TenantId = TenantId,
                                DataScopeId = dataScope
                            };

                            rolePrivilegeProxy.Add(rolePrivilege);

                            // Keeps the chosen scope selected if the partial is redrawn after a
                            // failure elsewhere.
                            ViewData["DataScope_" + privilegeId] = new SelectList(lstDataScope, "ID", "Name", dataScope);
                        }
                        else
                            ModelState.AddModelError("valDataScope_" + privilegeId, Resources.AccountResource.Mandatory);
                    }
                }
                else
                    ModelState.AddModelError("AddRolePrivilegeStatusMessage", Resources.RolesResource.e_PrivilegeSelect);

                #endregion

                if (ModelState.IsValid)
                {
                    // All queued privileges are sent in one call, each already tagged with the
                    // current TenantId.
                    PrivilegeProxy.AddPrivilegesToRole(TenantId, rolePrivilegeProxy);
                    ModelState.AddModelError("AddRolePrivilegeStatusMessage", Resources.RolesResource.s_PrivilegeAdd);

                    return Resources.RolesResource.s_SuccessMessage;
                }
            }
            catch (UnauthorizedAccessException Ex)
            {
                ExceptionService.HandleException(Ex, DefaultPolicy);

                ModelState.AddModelError("RoleListMessage", Resources.RolesResource.e_AccessDenied);
            }
            catch (ArgumentException Ex)
            {
                ExceptionService.HandleException(Ex, DefaultPolicy);

                ModelState.AddModelError("RolePrivilegeListStatusMessage", Resources.RolesResource.e_ParameterEmptyOrNull);
            }
            catch (DataAccessException Ex)
            {
                ExceptionService.HandleException(Ex, DefaultPolicy);

                ModelState.AddModelError("RolePrivilegeListStatusMessage", Resources.RolesResource.e_PrivilegeAdd);
            }
            catch (PrivilegeException Ex)
            {
                ExceptionService.HandleException(Ex, DefaultPolicy);

                ModelState.AddModelError("RolePrivilegeListStatusMessage", Resources.RolesResource.e_PrivilegeAdd);
            }

            // Rebuilt after any failure so the partial shows the search results and the role's
            // existing privileges again; the returned message is not used.
            string privilegeDetailsMessage;

            GetPrivilegeAndDataScopeDetails(roleId, out privilegeDetailsMessage);

            return PartialView("PartialPrivilegeList");
        }

        #endregion

        #region UpdateRolePrivilege

        /// <summary>
        /// <para>Summary   :     Used to add privilege and the associated DataScope that the privilege should be associated so that the above added privilege will be allowed to do those activities defined with the particular data scope. </para>
        /// </summary>
        /// <param name="rolePrivilegeId">Role Privilege Id</param>
        /// <param name="dataScopeId">Data Scope Id</param>
        /// <param name="roleId">Role Id</param>
        /// <param name="roleName">Role name</param>
        /// <returns>Modules with their DataScopes</returns>
        [AcceptVerbs(HttpVerbs.Post)]
        [ValidateAntiForgeryToken]
        public ActionResult UpdateRolePrivilege(string rolePrivilegeId, string dataScopeId, string roleId, string roleName)
        {
            try
            {
                // A missing data scope adds an error, so the update is skipped but the page still
                // redraws below.
                if (string.IsNullOrEmpty(dataScopeId))
                {
                    ModelState.AddModelError("RolePrivilegeListStatusMessage", Resources.RolesResource.e_DataScope);
                }

                // Keeps the row in edit mode; it is cleared only after a successful update.
                ViewData["EditRolePrivilegeId"] = rolePrivilegeId;

                if (ModelState.IsValid)
                {
                    RolePrivilege rolePrivilege = new RolePrivilege
                    {
                        Id = rolePrivilegeId,
                        DataScopeId = dataScopeId,
                        RoleId = roleId
                    };

                    // Only Id, DataScopeId and RoleId are set on the RolePrivilege. A non-empty
                    // returned id signals success.
                    string id = PrivilegeProxy.UpdateRolePrivilege(rolePrivilege);

                    if (!string.IsNullOrEmpty(id))
                    {
                        ModelState.AddModelError("RolePrivilegeListStatusMessage", Resources.RolesResource.s_DataScopeUpdate);

                        ViewData["EditRolePrivilegeId"] = null;
                    }
                    else
                        ModelState.AddModelError("RolePrivilegeListStatusMessage", Resources.RolesResource.e_DataScopeUpdate);
                }
            }
            catch (ArgumentException Ex)
            {
                ExceptionService.HandleException(Ex, DefaultPolicy);

                ModelState.AddModelError("RolePrivilegeListStatusMessage", Resources.RolesResource.e_ParameterEmptyOrNull);
            }
            catch (UnauthorizedAccessException Ex)
            {
                ExceptionService.HandleException(Ex, DefaultPolicy);

                ModelState.AddModelError("RolePrivilegeListStatusMessage", Resources.RolesResource.e_AccessDenied);
            }
            catch (PrivilegeException Ex)
            {
                ExceptionService.HandleException(Ex, DefaultPolicy);

                ModelState.AddModelError("RolePrivilegeListStatusMessage", Resources.RolesResource.e_DataScopeUpdate);
            }

            // Reloaded after both success and failure, so the list shows the stored data scope,
            // and the dropdown is rebuilt for a row still in edit mode.
            SetRolePrivilegeList(roleId, roleName);

            GetDataScopeDetails(dataScopeId);

            return View("RolePrivilegeList");
        }

        #endregion

        #region DeleteRolePrivilege

        /// <summary>
        /// <para>Summary   :     Used to delete privilege for particular Role. </para>
        /// </summary>
        /// <param name="roleId">Role Id</param>
        /// <param name="rolePrivilegeId">Role Privilege Id</param>
        /// <param name="roleName">Role name</param>
        /// <returns>Modules with their DataScopes</returns>
        [AcceptVerbs(HttpVerbs.Post)]
        [ValidateAntiForgeryToken]
        public ActionResult DeleteRolePrivilege(string roleId, string rolePrivilegeId, string roleName)
        {
            try
            {
                // Deletion uses the RolePrivilege id only; roleId and roleName are used just to
                // redraw the list.
                PrivilegeProxy.DeleteRolePrivilege(rolePrivilegeId);

                ModelState.AddModelError("RolePrivilegeListStatusMessage", Resources.RolesResource.s_PrivilegeDelete);
            }
            catch (ArgumentException Ex)
            {
                ExceptionService.HandleException(Ex, DefaultPolicy);

                ModelState.AddModelError("RolePrivilegeListStatusMessage", Resources.RolesResource.e_ParameterEmptyOrNull);
            }
            catch (UnauthorizedAccessException Ex)
            {
                ExceptionService.HandleException(Ex, DefaultPolicy);

                ModelState.AddModelError("RolePrivilegeListStatusMessage", Resources.RolesResource.e_AccessDenied);
            }
            catch (PrivilegeException Ex)
            {
                ExceptionService.HandleException(Ex, DefaultPolicy);

                ModelState.AddModelError("RolePrivilegeListStatusMessage", Resources.RolesResource.e_PrivilegeDelete);
            }
            catch (DataAccessException Ex)
            {
                ExceptionService.HandleException(Ex, DefaultPolicy);

                ModelState.AddModelError("RolePrivilegeListStatusMessage", Resources.RolesResource.e_PrivilegeDelete);
            }

            SetRolePrivilegeList(roleId, roleName);

            return View("RolePrivilegeList");
        }

        #endregion

        #region GetPrivilegeDetails

        /// <summary>
        /// <para>Summary   :     Used to gets the list of privileges. </para>
        /// </summary>
        /// <returns>List of modules with their associated privileges</returns>
        public object GetPrivilegeDetails()
        {
            // The helper is called with no role id, so the role comes only from the posted RoleId
            // and RoleName. When ModelState is valid, the partial list is returned. Otherwise the
            // raw String from the out parameter is returned: e_PrivilegeSearch for a blank search,
            // and an empty string for the other load errors.
            string String;

            GetPrivilegeAndDataScopeDetails(string.Empty, out String);

            if (ModelState.IsValid)
            {
                return PartialView("PartialPrivilegeList");
            }
            else
                return String;
        }

        #endregion

        /// <summary>
        /// <para>Gets the details of Dimension list  Partialview</para>
        /// </summary>
        private void GetDataScopeDetails(string dataScopeId)
        {
            // Loads every data scope, not only those of one entity, into a SelectList on ID and
            // Name with dataScopeId preselected.
            try
            {
                List<DataScope> lstDataScope = new List<DataScope>();
                lstDataScope = DataAccessProxy.GetAllDataScope();

                ViewData["DataScope"] = new SelectList(lstDataScope, "ID", "Name", dataScopeId);
            }
            catch (DataAccessException Ex)
            {
                ExceptionService.HandleException(Ex, DefaultPolicy);

                ModelState.AddModelError("RolePrivilegeListStatusMessage", Resources.RolesResource.e_DataScopeLoad);
            }
        }

        private void SetRolePrivilegeList(string strRoleId, string roleName)
        {
            try
            {
                // strRoleId must be non-null because it is trimmed. A blank id leaves the
                // privilege list empty while still setting RoleName and RoleId in ViewData.
                string roleId = strRoleId;

                List<RolePrivilege> rolePrivileges = new List<RolePrivilege>();

                if (!string.IsNullOrEmpty(roleId.Trim()))
                {
                    string[] roleIds = new string[] { roleId };

                    // The proxy returns a dictionary of this tenant's role privileges for the
                    // single role; only its values are kept for the view.
                    var _rolePrivilege = PrivilegeProxy.GetPrivilegesForRoles(TenantId, roleIds);

                    if (_rolePrivilege != null && _rolePrivilege.Count > 0)
                        rolePrivileges = _rolePrivilege.Values.ToList();
                }

                ViewData["RolePrivilegeForRole"] = rolePrivileges;
                ViewData["RoleName"] = roleName;
                ViewData["RoleId"] = roleId;
            }
            catch (ArgumentException Ex)
            {
                ExceptionService.HandleException(Ex, DefaultPolicy);

                ModelState.AddModelError("RolePrivilegeListStatusMessage", Resources.RolesResource.e_ParameterEmptyOrNull);
            }
            catch (PrivilegeException Ex)
            {
                ExceptionService.HandleException(Ex, DefaultPolicy);

                ModelState.AddModelError("RolePrivilegeListStatusMessage", Resources.RolesResource.e_RolePrivilegeLoad);
            }
        }

        /// <summary>
        /// Shared by AddRolePrivilege and GetPrivilegeDetails. It resolves the role, runs the
        /// privilege search, removes privileges the role already holds, and adds a blank data scope
        /// dropdown for each remaining privilege under ViewData["DataScope_{privilegeId}"], which
        /// is the same name AddRolePrivilege reads from the form. message is set only when the
        /// posted search string is blank.
        /// </summary>
        private void GetPrivilegeAndDataScopeDetails(string strRoleId, out string message)
        {
            message = string.Empty;

            try
            {
                string roleId = strRoleId;

                string roleName = string.Empty;

                // The posted RoleId and RoleName override strRoleId, but only when both are
                // present.
                if (Request.Form["RoleName"] != null && Request.Form["RoleId"] != null)
                {
                    roleId = Request.Form["RoleId"].ToString();
                    roleName = Request.Form["RoleName"].ToString();
                }

                ViewData["RoleName"] = roleName;
                ViewData["RoleId"] = roleId;

                #region Privileges

                var privileges = new List<Privilege>();

                // Without a posted SearchString no search runs and the new-privilege list stays
                // empty. A blank or whitespace search adds a mandatory error instead of listing
                // everything.
                if (Request.Form["SearchString"] != null)
                {
                    ViewData["SearchString"] = Request.Form["SearchString"].ToString();

                    string searchString = Request.Form["SearchString"].ToString();

                    if (!string.IsNullOrEmpty(searchString.Trim()))
                    {
                        privileges = PrivilegeProxy.GetPrivileges(searchString, TenantId);
                    }
                    else
                    {
                        message = Resources.RolesResource.e_PrivilegeSearch;
                        ModelState.AddModelError("SearchStringMessage", Resources.AccountResource.Mandatory);
                    }
                }

                #endregion

                if (!string.IsNullOrEmpty(roleId))
                {
                    var rolePrivilegeForRole = PrivilegeProxy.GetPrivilegesForRoles(TenantId, new[] { roleId });

                    // A null proxy result becomes an empty list, so the view always receives a
                    // list.
                    var rolePrivilegeForRolelist = rolePrivilegeForRole != null ? rolePrivilegeForRole.Values.ToList() : new List<RolePrivilege>();

                    ViewData["RolePrivilegeForRole"] = rolePrivilegeForRolelist;

                    // Suppose the search returns P1, P2 and P3 and the role already holds P2; then
                    // P1 and P3 remain. Ids are compared after trimming both sides.
                    if (privileges != null && privileges.Count > 0 && rolePrivilegeForRolelist != null && rolePrivilegeForRolelist.Count > 0)
                    {
                        foreach (var privilege in rolePrivilegeForRolelist)
                        {
                            foreach (var priv in privileges)
                            {
                                if (priv.Id.Trim().Equals(privilege.PrivilegeId.Trim()))
                                {
                                    // The break right after Remove leaves the inner foreach before
                                    // it advances, because enumerating a List after it changes
                                    // throws InvalidOperationException. It also means at most one
                                    // match is removed for each held privilege.
                                    privileges.Remove(priv);

                                    break;
                                }
                            }
                        }
                    }
                }

                ViewData["NewPrivileges"] = privileges;

                #region Add Privilege

                List<DataScope> lstDataScope = new List<DataScope>();

                // One shared data scope list backs every dropdown, and each SelectList starts with
                // no selection.
                lstDataScope = DataAccessProxy.GetAllDataScope();

                if (privileges != null && privileges.Count > 0)
                {
                    foreach (var privilege in privileges)
                    {
                        ViewData["DataScope_" + privilege.Id] = new SelectList(lstDataScope, "ID", "Name");
                    }
                }

                #endregion
            }
            catch (ArgumentException Ex)
            {
                ExceptionService.HandleException(Ex, DefaultPolicy);

                ModelState.AddModelError("RolePrivilegeListStatusMessage", Resources.RolesResource.e_ParameterEmptyOrNull);
            }
            catch (PrivilegeException Ex)
            {
                ExceptionService.HandleException(Ex, DefaultPolicy);

                ModelState.AddModelError("RolePrivilegeListStatusMessage", Resources.RolesResource.e_PrivilegeDataScopeLoad);
            }
            catch (DataAccessException Ex)
            {
                ExceptionService.HandleException(Ex, DefaultPolicy);

                ModelState.AddModelError("RolePrivilegeListStatusMessage", Resources.RolesResource.e_PrivilegeDataScopeLoad);
            }
        }

        #endregion

        #region Manage Privilege

        #region Manage Module Feature Privilege

        #region ManagePrivilegeDetails

        /// <summary>
        /// <para>Summary   :     Used to shows the Manage Privilege </para>
        /// </summary>
        /// <returns>ManagePrivilege</returns>
        public ActionResult ManagePrivilege(string roleId, string moduleId)
        {
            // Shares its loading with ManagePrivilegePartialView; only the returned view differs.
            ManagePrivilegeDetails(roleId, moduleId);

            return View();
        }

        /// <summary>
        /// <para>Summary   :     Used to gets the ManagePrivileges PartialView </para>
        /// </summary>
        /// <returns>PartialMangePrivilege</returns>
        public ActionResult ManagePrivilegePartialView(string roleId, string moduleId)
        {
            ManagePrivilegeDetails(roleId, moduleId);

            return PartialView("PartialMangePrivilege");
        }

        /// <summary>
        /// <para>Summary   :     Actually ManagePrivilege Used to load Manage Privilege Deatils </para>
        /// </summary>
        /// <returns>Load Manage Privilege Deatils</returns>
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult ManagePrivilege()
        {
            // Saves the module and entity privilege grid for one role. For each entity in the
            // chosen module, it reads the four standard privileges (View_, Add_, Edit_ and
            // Delete_) and any other entity privileges. A ticked box with a data scope value is
            // added or updated, and anything else is deleted if the role holds it. New rows are
            // saved in one batch, then the grid, the role privileges and the role list are
            // reloaded for PartialMangePrivilege.
            ViewData["EntityPrivileges"] = null;

            string strRoleName = string.Empty;

            string strMessage = string.Empty;

            string strModuleName = string.Empty;

            List<Module> modules = new List<Module>();

            Dictionary<string, Module> userModules = new Dictionary<string, Module>();

            // Modules come from the tenant's license. With no license details, the list holds only
            // the "- All -" entry, whose code "-1" GetModuleFeatures treats as every licensed
            // module.
            TenantLicense tenantLicense = LicenseProxy.GetTenantLicense(TenantId);

            if (tenantLicense != null && tenantLicense.LicenseModuleDetails != null && tenantLicense.LicenseModuleDetails.Count > 0)
                userModules = tenantLicense.LicenseModuleDetails;

            modules = userModules.Values.ToList();

            modules.Insert(0, new Module { ModuleCode = "-1", ModuleName = "- All -" });

            ViewData["Modules"] = modules;

            ViewData["DictEntityMetaData"] = null;

            if (!string.IsNullOrEmpty(Request.Form["RoleName"]))
            {
                // RoleName carries the role id here: it is stored as RoleId on every RolePrivilege
                // built below and passed to the privilege lookups.
                strRoleName = Request.Form["RoleName"].ToString();

                ViewData["SelectedRole"] = strRoleName;

                // ModuleName is read with ToString() and no null check, so it must be posted
                // whenever RoleName is; it holds a module code or "-1".
                strModuleName = Request.Form["ModuleName"].ToString();

                ViewData["SelectedModule"] = strModuleName;

                Dictionary<string, EntityMetaData> dctEntityMetaData = GetModuleFeatures(Request.Form["ModuleName"], userModules);

                List<RolePrivilege> lstRolePrivilege = new List<RolePrivilege>();

                // Besides returning each entity's non-standard privileges, this call fills
                // ViewData with the data scopes and the filtered entity privileges for the grid.
                Dictionary<string, Dictionary<string, EntityPrivilege>> dctEntityPrivilege = LoadDataScopeAndPrivileges(dctEntityMetaData, strRoleName);

                var hasToCopy = false;

                // hasToCopy is true only for a global role, outside the product admin tenant, that
                // has no privilege rows yet under this tenant. The grid is then loaded from the
                // rows stored with a null tenant (see LoadRolePrivileges). With hasToCopy set,
                // rolePrivileges queues new rows under this tenant instead of updating by the
                // posted hf ids. For example, GR$Editor with a count of 0 gives true, and with a
                // count of 3 gives false.
                if (!ProductAdminConstants.IsProductAdminTenant && IsGlobalRole(strRoleName))
                {
                    var roleCount = PrivilegeProxy.GetRolePrivilegeCount(TenantId, new[] { strRoleName });

                    hasToCopy = !(roleCount != null && roleCount.ContainsKey(strRoleName) && roleCount[strRoleName] > 0);
                }

                try
                {
                    if (dctEntityMetaData != null && dctEntityMetaData.Count > 0)
                    {
                        foreach (var EntityMetaData in dctEntityMetaData.Values)
                        {
                            // Form field names follow the privilege ids: View_{entity} holds the
                            // chosen data scope and ViewCheckbox{entity} holds the tick. Any
                            // checkbox value other than exactly "false" counts as ticked. The same
                            // pattern applies to Add, Edit and Delete.
                            string viewFieldTextBoxId = viewEntityPrefix + EntityMetaData.EntityIdentifier.ToString();//Control Id

                            string addFieldTextBoxId = "Add_" + EntityMetaData.EntityIdentifier.ToString();

                            string editFieldTextBoxId = editEntityPrefix + EntityMetaData.EntityIdentifier.ToString();

                            string deleteFieldTextBoxId = "Delete_" + EntityMetaData.EntityIdentifier.ToString();

                            // View Privilege
                            if (!String.IsNullOrEmpty(Request.Form[viewFieldTextBoxId]) && Request.Form["ViewCheckbox" + EntityMetaData.EntityIdentifier].ToString() != "false")
                            {
                                rolePrivileges(strRoleName, viewFieldTextBoxId, lstRolePrivilege, viewFieldTextBoxId, hasToCopy);
                            }
                            else
                            {
                                // An unticked or scope-less privilege is removed.
                                // DeleteFieldPrivilege first checks that the role holds it, so a
                                // box that was never granted costs a lookup but no delete.
                                DeleteFieldPrivilege(strRoleName, viewFieldTextBoxId);
                            }

                            if (!String.IsNullOrEmpty(Request.Form[addFieldTextBoxId]) && Request.Form["AddCheckbox" + EntityMetaData.EntityIdentifier].ToString() != "false")
                            {
                                rolePrivileges(strRoleName, addFieldTextBoxId, lstRolePrivilege, addFieldTextBoxId, hasToCopy);
                            }
                            else
                            {
                                DeleteFieldPrivilege(strRoleName, addFieldTextBoxId);
                            }

                            // Edit Privilege
                            if (!String.IsNullOrEmpty(Request.Form[editFieldTextBoxId]) && Request.Form["EditCheckbox" + EntityMetaData.EntityIdentifier].ToString() != "false")
                            {
                                rolePrivileges(strRoleName, editFieldTextBoxId, lstRolePrivilege, editFieldTextBoxId, hasToCopy);
                            }
                            else
                            {
                                DeleteFieldPrivilege(strRoleName, editFieldTextBoxId);
                            }

                            // Delete Privilege
                            if (!String.IsNullOrEmpty(Request.Form[deleteFieldTextBoxId]) && Request.Form["DeleteCheckbox" + EntityMetaData.EntityIdentifier].ToString() != "false")
                            {
                                rolePrivileges(strRoleName, deleteFieldTextBoxId, lstRolePrivilege, deleteFieldTextBoxId, hasToCopy);
                            }
                            else
                            {
                                DeleteFieldPrivilege(strRoleName, deleteFieldTextBoxId);
                            }

                            //Others Privilege
                            if (dctEntityPrivilege != null && dctEntityPrivilege.Keys.Contains(EntityMetaData.EntityIdentifier))
                            {
                                Dictionary<string, EntityPrivilege> dctEntity = new Dictionary<string, EntityPrivilege>();

                                dctEntity = dctEntityPrivilege[EntityMetaData.EntityIdentifier];

                                foreach (var objEntityPrivilege in dctEntity.Values)
                                {
                                    // Non-standard privileges use the field name
                                    // {PrivilegeId}{EntityIdentifier} for the scope and
                                    // PrivilegeCheckbox{PrivilegeId} for the tick, but are stored
                                    // and deleted under the bare PrivilegeId. For example,
                                    // privilege Approve_Order on entity Order reads the field
                                    // Approve_OrderOrder.
                                    string Id = objEntityPrivilege.PrivilegeId + EntityMetaData.EntityIdentifier;

                                    if (!String.IsNullOrEmpty(Request.Form[Id]) && Request.Form["PrivilegeCheckbox" + objEntityPrivilege.PrivilegeId].ToString() != "false")
                                    {
                                        rolePrivileges(strRoleName, Id, lstRolePrivilege, objEntityPrivilege.PrivilegeId, hasToCopy);
                                    }
                                    else
                                    {
                                        DeleteFieldPrivilege(strRoleName, objEntityPrivilege.PrivilegeId);
                                    }
                                }
                            }
                        }
                    }

                    // Updates and deletes have already happened inside the loop. This branch only
                    // chooses between saving the queued new rows (s_DataSaved) and reporting that
                    // nothing new was added (s_DataUpdated); both messages go in under the
                    // "success" key.
                    if (lstRolePrivilege.Count > 0)
                    {
                        var pTenantId = TenantId;
                        PrivilegeProxy.AddPrivilegesToRole(pTenantId, lstRolePrivilege);

                        strMessage = Resources.RolesResource.s_DataSaved;

                        ModelState.AddModelError("success", strMessage);
                    }
                    else
                    {
                        strMessage = Resources.RolesResource.s_DataUpdated;

                        ModelState.AddModelError("success", strMessage);
                    }
                }
                catch (UnauthorizedAccessException Ex)
                {
                    ExceptionService.HandleException(Ex, DefaultPolicy);
                    strMessage = Resources.RolesResource.e_AccessDenied;

                    ModelState.AddModelError("error", strMessage);
                }
                catch (ArgumentNullException Ex)
                {
                    // ArgumentNullException must be caught before ArgumentException, from which it
                    // derives; both report e_AddPrivilege.
                    ExceptionService.HandleException(Ex, DefaultPolicy);
                    strMessage = Resources.RolesResource.e_AddPrivilege;

                    ModelState.AddModelError("error", strMessage);
                }
                catch (ArgumentException Ex)
                {
                    ExceptionService.HandleException(Ex, DefaultPolicy);

                    strMessage = Resources.RolesResource.e_AddPrivilege;

                    ModelState.AddModelError("error", strMessage);
                }
                catch (DbException Ex)
                {
                    ExceptionService.HandleException(Ex, DefaultPolicy);

                    strMessage = Resources.RolesResource.e_AddPrivilege;

                    ModelState.AddModelError("error", strMessage);
                }

                // Stored privileges are reloaded after saving, so the redrawn grid reflects the
                // new state, including any rows just copied for a global role.
                LoadRolePrivileges(strRoleName);
            }
            else
            {
                ViewData["SelectedRole"] = string.Empty;
                ViewData["SelectedModule"] = string.Empty;

                ModelState.AddModelError("error", Resources.RolesResource.e_RoleNameEmpty);
            }

            LoadRolesForTenant(TenantId);

            return PartialView("PartialMangePrivilege");
        }

        /// <summary>
        /// <para>Summary   :     Used to loads the ManagePrivileges Deatils</para>
        /// </summary>
        ///<param name="roleId">The roleId</param>
        ///<param name="moduleId">The moduleId</param>
        private void ManagePrivilegeDetails(string roleId, string moduleId)
        {
            // The read-only counterpart of the POST ManagePrivilege. It fills the same ViewData
            // from query values instead of the form and writes nothing: modules, selected role and
            // module, entity metadata, data scopes, privileges, role privileges and roles. An
            // empty moduleId is shown as unselected but loaded as "-1", meaning all licensed
            // modules.
            ViewData["EntityPrivileges"] = null;

            List<Module> modules = new List<Module>();

            Dictionary<string, Module> userModules = new Dictionary<string, Module>();

            TenantLicense tenantLicense = LicenseProxy.GetTenantLicense(TenantId);

            if (tenantLicense != null && tenantLicense.LicenseModuleDetails != null && tenantLicense.LicenseModuleDetails.Count > 0)
            {
                userModules = tenantLicense.LicenseModuleDetails;
                modules = userModules.Values.ToList();
            }

            modules.Insert(0, new Module { ModuleCode = "-1", ModuleName = "- All -" });

            ViewData["Modules"] = modules;

            if (!string.IsNullOrEmpty(moduleId))
            {
                ViewData["SelectedModule"] = moduleId;
            }
            else
            {
                ViewData["SelectedModule"] = string.Empty;
            }

            if (!string.IsNullOrEmpty(roleId))
            {
                ViewData["SelectedRole"] = roleId;

                ViewData["DictEntityMetaData"] = null;

                if (string.IsNullOrEmpty(moduleId))
                {
                    moduleId = "-1";
                }

                Dictionary<string, EntityMetaData> dctEntityMetaData = GetModuleFeatures(moduleId, userModules);

                if (dctEntityMetaData != null && dctEntityMetaData.Count > 0)
                {
                    // The return value is not needed here; only the ViewData this call sets is
                    // used.
                    LoadDataScopeAndPrivileges(dctEntityMetaData, roleId);
                }

                LoadRolePrivileges(roleId);
            }
            else
            {
                ViewData["SelectedRole"] = string.Empty;
            }

            LoadRolesForTenant(TenantId);
        }

        #endregion

        #region rolePrivileges

        /// <summary>
        /// <para>Summary   :     Used to save/ rolepprivilages to rolePrivileges Dictnary(rolePrivileges Dictnary).</para>
        /// </summary>
        /// <param name="roleId">The roleId</param>
        /// <param name="permission">The Form details</param>
        /// <param name="lstRolePrivilege">The Rolepprivilages List</param>
        /// <param name="privilegeId">The Privilege Id</param>
        private void rolePrivileges(string roleId, string permission, List<RolePrivilege> lstRolePrivilege, string privilegeId, bool hasToCopy)
        {
            // Builds one RolePrivilege for the grid row named by permission. A posted scope of
            // "-1" is stored as a null DataScopeId. If the hidden field hf{privilegeId} carries an
            // existing row id and no copy is needed, that row is updated at once; otherwise the
            // privilege is queued in lstRolePrivilege for the batch insert. For example,
            // View_Order="D5" with hfView_Order="rp7" and hasToCopy false updates row rp7 to D5.
            RolePrivilege rolePrivilege = new RolePrivilege { RoleId = roleId, TenantId = TenantId };

            string permissionID = Request.Form[permission].ToString();

            if (permissionID == "-1")
            {
                permissionID = null;
            }

            rolePrivilege.PrivilegeId = privilegeId;

            rolePrivilege.DataScopeId = permissionID;

            if (!String.IsNullOrEmpty(Request.Form["hf" + privilegeId]) && !hasToCopy)
            {
                rolePrivilege.Id = Request.Form["hf" + privilegeId].ToString();

                PrivilegeProxy.UpdateRolePrivilege(rolePrivilege);
            }
            else
            {
                lstRolePrivilege.Add(rolePrivilege);
            }
        }

        #endregion

        #region GetModuleFeatures

        /// <summary>
        /// <para>Summary   :     Used to  GetModuleFeatures all  DataScope and EntityPrivileges based user allowed</para>
        /// </summary>
        ///<returns>The Dctionary of Entity MetaData</returns>
        private Dictionary<string, EntityMetaData> GetModuleFeatures(string moduleId, Dictionary<string, Module> modules)
        {
            // Maps a module code to entity metadata: the feature ids of the chosen module, or of
            // all licensed modules for "-1", are passed as entity ids to GetAllEntityMetaData.
            // With "-1", features are merged with Dictionary.Add, which throws ArgumentException
            // if two modules share a feature key. The method returns null when no module has
            // features, and sets ViewData["DictEntityMetaData"] when metadata comes back.
            var moduleIds = modules.Keys.ToArray();

            Dictionary<string, Dictionary<string, Feature>> dctModuleFeatures = null;

            dctModuleFeatures = LicenseProxy.GetFeatureByModuleIds(moduleIds);

            if (dctModuleFeatures != null && dctModuleFeatures.Count > 0)
            {
                var dctFeatures = new Dictionary<string, Feature>();

                if (moduleId != "-1")
                {
                    // A specific moduleId is read through the indexer, so it has to be a key of
                    // the returned feature dictionary.
                    dctFeatures = dctModuleFeatures[moduleId];
                }
                else
                {
                    foreach (var modFeatures in dctModuleFeatures.Values)
                    {
                        foreach (var feature in modFeatures)
                        {
                            dctFeatures.Add(feature.Key, feature.Value);
                        }
                    }
                }

                Dictionary<string, EntityMetaData> dctEntityMetaData = DataManagementProxy.GetAllEntityMetaData(dctFeatures.Keys.ToArray());

                if (dctEntityMetaData != null)
                    ViewData["DictEntityMetaData"] = dctEntityMetaData.Values.ToList();

                return dctEntityMetaData;
            }
            else
                return null;
        }

        #endregion

        #region LoadDataScopeAndPrivileges

        /// <summary>
        /// <para>Summary   :     Used to load all  DataScope and EntityPrivileges based on Role.</para>
        /// </summary>
        ///<param name="dctEntityMetaData">The DctionaryofEntityMetaData</param>
        ///<param name="roleId">The Role Id</param>
        ///<returns>The Dctionary of Entity Privilege</returns>
        private Dictionary<string, Dictionary<string, EntityPrivilege>> LoadDataScopeAndPrivileges(Dictionary<string, EntityMetaData> dctEntityMetaData, string roleId)
        {
            // Loads, for each entity, the data scopes and entity privileges the grid needs,
            // limited to the privileges the current user may assign to roleId. It returns the
            // non-standard privileges per entity from LoadOtherPrivileges. It returns null when
            // there is no metadata or when a load throws an argument exception.
            if (dctEntityMetaData == null || dctEntityMetaData.Count < 1)
                return null;

            string[] entityIds = null;

            entityIds = dctEntityMetaData.Keys.ToArray();

            Dictionary<string, Dictionary<string, EntityPrivilege>> otherEntityPivilege = null;

            try
            {
                var entityDataScopes = new Dictionary<string, Dictionary<string, DataScope>>();

                entityDataScopes = DataAccessProxy.GetAllDataScopeBasedonEntity(entityIds);

                // ViewData["EntityDataScope"] holds, per entity id, the data scopes that entity
                // offers. It is set before the privilege lookups, so it survives a later failure
                // in them.
                ViewData["EntityDataScope"] = entityDataScopes;

                var entityPrivileges = new Dictionary<string, Dictionary<string, EntityPrivilege>>();

                entityPrivileges = EntityPrivilegeProxy.GetAllEntityPrivileges(entityIds);

                var privilegeForCurrentUser = PrivilegeProxy.GetCurrentUsersAssignablePrivilegesForRole(roleId);

                // Filtering applies only when the assignable set is non-empty; an empty or null
                // set leaves every entity privilege in place. Entities with no assignable
                // privilege left are dropped. For example, if Order has View_Order and
                // Approve_Order and the user may assign only View_Order, Order keeps just
                // View_Order.
                if (privilegeForCurrentUser != null && privilegeForCurrentUser.Count > 0)
                {
                    var filteredPrivilegeList = new Dictionary<string, Dictionary<string, EntityPrivilege>>();

                    foreach (var entityDetails in entityPrivileges)
                    {
                        var entityId = entityDetails.Key;

                        var entityPrivilegeForCurrentUserList = new Dictionary<string, EntityPrivilege>();

                        foreach (var entityPrivileg in entityDetails.Value)
                        {
                            if (privilegeForCurrentUser.ContainsKey(entityPrivileg.Key))
                            {
                                entityPrivilegeForCurrentUserList.Add(entityPrivileg.Key, entityPrivileg.Value);
                            }
                        }

                        if (entityPrivilegeForCurrentUserList.Count > 0)
                        {
                            filteredPrivilegeList.Add(entityId, entityPrivilegeForCurrentUserList);
                        }
                    }

                    entityPrivileges = filteredPrivilegeList;
                }

                ViewData["EntityPrivileges"] = entityPrivileges;

                // The other privileges are derived from the already filtered set, so they are
                // limited by the same rule.
                otherEntityPivilege = LoadOtherPrivileges(entityPrivileges);

                if (otherEntityPivilege != null && otherEntityPivilege.Keys.Count > 0)
                {
                    ViewData["OtherEntityPrivilege"] = otherEntityPivilege;
                }
                else
                {
                    ViewData["OtherEntityPrivilege"] = null;
                }
            }
            catch (ArgumentNullException Ex)
            {
                ExceptionService.HandleException(Ex, DefaultPolicy); ModelState.AddModelError("error", Resources.RolesResource.e_FetchRoles);
            }
            catch (ArgumentException Ex)
            {
                ExceptionService.HandleException(Ex, DefaultPolicy); ModelState.AddModelError("error", Resources.RolesResource.e_FetchRoles);
            }
            return otherEntityPivilege;
        }

        #endregion

        #region LoadRolessForTenant

        /// <summary>
        /// <para>Summary: Gets the list of Department Roles(RoleId,RoleName) that belongs to the Tenant Id.</para>
        /// <para>Description: It gets the RoleId from Page, also the list of Department Roles(RoleId,RoleName) is made of Global Roles and Local Tenant Roles.</para>
        /// <para>We used two proxy method to get RoleDetails</para>
        /// <para>From Proxy class it returns the Dictionary values with RoleId and RoleName.</para>
        /// </summary>
        ///<param name="tenantId">The TenantId</param>
        private void LoadRolesForTenant(string tenantId)
        {
            // Fills ViewData["Roles"] with the tenant's own roles followed by the tenant's global
            // roles, behind a "- Select User Role -" entry with an empty id. GR$Product_Admin is
            // removed from the tenant roles with a case-insensitive match. Each fetch has its own
            // try block, so a failure in one still leaves the other's roles and the placeholder.
            List<Role> roles = new List<Role>();

            try
            {
                // The ?? keeps roles non-null, so the AddRange and Insert below run even when the
                // proxy returns nothing.
                roles = RoleProxy.GetTenantRoleDetails(tenantId) ?? new List<Role>();

                if (roles != null)
                {
                    roles.RemoveAll(r => r.RoleId.Equals("GR$Product_Admin", StringComparison.OrdinalIgnoreCase));
                }
            }
            catch (DbException Ex)
            {
                ExceptionService.HandleException(Ex, DefaultPolicy);
                ModelState.AddModelError("error", Resources.RolesResource.e_FetchRoles);
            }
            catch (ArgumentException Ex)
            {
                ExceptionService.HandleException(Ex, DefaultPolicy);
                ModelState.AddModelError("error", Resources.RolesResource.e_FetchRoles);
            }

            List<Role> lstGlobalRole = null;

            try
            {
                // Global roles use the TenantId field rather than the tenantId parameter; every
                // call in this controller passes TenantId, so both are the same.
                lstGlobalRole = RoleProxy.GetGlobalRolesByTenant(TenantId);

                if (lstGlobalRole != null && lstGlobalRole.Count > 0)
                {
                    roles.AddRange(lstGlobalRole);
                }
            }
            catch (DbException Ex)
            {
                ExceptionService.HandleException(Ex, DefaultPolicy);
                ModelState.AddModelError("error", Resources.RolesResource.e_FetchRoles);
            }
            catch (ArgumentException Ex)
            {
                ExceptionService.HandleException(Ex, DefaultPolicy);
                ModelState.AddModelError("error", Resources.RolesResource.e_FetchRoles);
            }

            roles.Insert(0, new Role { RoleId = "", RoleName = "- Select User Role -" });
            ViewData["Roles"] = roles;
        }

        #endregion

        #region DeleteFieldPrivilege

        /// <summary>
        /// <para>Summary: Used to delete  Role Privilage for Role.</para>
        /// </summary>
        ///<param name="roleId">The RoleId</param>
        ///<param name="privilegeId">The PrivilegeId</param>
        private void DeleteFieldPrivilege(string roleId, string privilegeId)
        {
            // Deleting a privilege the role does not hold is avoided by first looking it up with
            // the privilege filter. Errors are reported under the "error" key and not rethrown, so
            // one failed delete does not stop the caller's loop.
            try
            {
                /*Check the privilege exists for the role in the particular tenant*/
                var rolesPrivilege = PrivilegeProxy.GetPrivilegesForRoles(TenantId, new[] { roleId }, privilegeId);

                /*If its exists then delete the role*/
                if (rolesPrivilege != null && rolesPrivilege.Count > 0)
                {
                    PrivilegeProxy.DeletePrivilegesForRole(TenantId, roleId, new[] { privilegeId });
                }
            }
            catch (PrivilegeException Ex)
            {
                ExceptionService.HandleException(Ex, DefaultPolicy);

                ModelState.AddModelError("error", Resources.RolesResource.e_DeletePrivileges);
            }
            catch (LicenseException Ex)
            {
                ExceptionService.HandleException(Ex, DefaultPolicy);

                ModelState.AddModelError("error", Resources.RolesResource.e_DeletePrivileges);
            }
            catch (ArgumentException Ex)
            {
                ExceptionService.HandleException(Ex, DefaultPolicy);

                ModelState.AddModelError("error", Resources.RolesResource.e_DeletePrivileges);
            }
        }

        #endregion

        #region LoadRolePrivileges

        /// <summary>
        /// <para>Summary: Used to  Load  Role Privilages for Role.</para>
        /// </summary>
        /// <param name="roleId">The RoleId</param>
        private void LoadRolePrivileges(string roleId)
        {
            Dictionary<string, RolePrivilege> rolePrivilege = null;

            try
            {
                // Tenant-specific rows are preferred. For a global role with none, the rows stored
                // under a null tenant are shown instead, which is the case ManagePrivilege marks
                // with hasToCopy. ViewData["RolePrivilege"] stays null if the lookup throws.
                var templateTenantId = TenantId;
                
                rolePrivilege = PrivilegeProxy.GetPrivilegesForRoles(templateTenantId, new[] { roleId });

                if (IsGlobalRole(roleId) && (rolePrivilege == null || rolePrivilege.Count == 0))
                    rolePrivilege = PrivilegeProxy.GetPrivilegesForRoles(null, new[] { roleId });
            }
            catch (DbException Ex)
            {
                ExceptionService.HandleException(Ex, DefaultPolicy);

                ModelState.AddModelError("error", Resources.RolesResource.e_FetchPrivileges);
            }
            catch (LicenseException Ex)
            {
                ExceptionService.HandleException(Ex, DefaultPolicy);

                ModelState.AddModelError("error", Resources.RolesResource.e_FetchPrivileges);
            }
            catch (ArgumentException Ex)
            {
                ExceptionService.HandleException(Ex, DefaultPolicy);

                ModelState.AddModelError("error", Resources.RolesResource.e_FetchPrivileges);
            }

            ViewData["RolePrivilege"] = rolePrivilege;
        }

        #endregion
    
        #region Helper

        /// <summary>
        /// A role is global when its id starts with "GR$" in any letter case, except
        /// GR$Service_Admin. For example, "gr$Editor" gives true, "GR$Service_Admin" gives false
        /// and "Editor" gives false. roleId must not be null because StartsWith is called on it.
        /// </summary>
        private static bool IsGlobalRole(string roleId)
        {
            return roleId.StartsWith("GR$", StringComparison.OrdinalIgnoreCase)
                && !roleId.Equals("GR$Service_Admin", StringComparison.OrdinalIgnoreCase);
        }
        
        /// <summary>
        /// <para>Summary   :     Used to get some common Privileges for Entity.</para>
        /// </summary>
        private static Dictionary<string, Dictionary<string, EntityPrivilege>> LoadOtherPrivileges(Dictionary<string, Dictionary<string, EntityPrivilege>> dictEntityPrivilege)
        {
            // Drops each entity's four standard privileges, keyed View_{entity}, Edit_{entity},
            // Delete_{entity} and Add_{entity}, and keeps the rest. For example, Order with
            // View_Order, Add_Order and Approve_Order gives { Order: { Approve_Order } }. Entities
            // left with nothing are omitted, so the result may be empty but is never null; the
            // input must be non-null.
            Dictionary<string, Dictionary<string, EntityPrivilege>> OtherEntityPrivlilege = new Dictionary<string, Dictionary<string, EntityPrivilege>>();

            foreach (string keyEntity in dictEntityPrivilege.Keys)
            {
                Dictionary<string, EntityPrivilege> lstPrivilege = new Dictionary<string, EntityPrivilege>();

                Dictionary<string, EntityPrivilege> lsttemp = new Dictionary<string, EntityPrivilege>();

                lsttemp = dictEntityPrivilege[keyEntity];

                foreach (string keyPrivilege in lsttemp.Keys)
                {
                    if (keyPrivilege == viewEntityPrefix + keyEntity)
                    {
                        continue;
                    }
                    else if (keyPrivilege == editEntityPrefix + keyEntity)
                    {
                        continue;
                    }
                    else if (keyPrivilege == "Delete_" + keyEntity)
                    {
                        continue;
                    }
                    else if (keyPrivilege == "Add_" + keyEntity)
                    {
                        continue;
                    }
                    else
                    {
                        lstPrivilege.Add(keyPrivilege, lsttemp[keyPrivilege]);
                    }
                }

                if (lstPrivilege.Keys.Count > 0)
                {
                    OtherEntityPrivlilege.Add(keyEntity, lstPrivilege);
                }
            }

            return OtherEntityPrivlilege;
        }

        #endregion

        #endregion

        #region ManageDynamicVariable

        /// <summary>
        /// Shows the dynamic variables defined for a data scope together with the values already
        /// saved for one role privilege; each value is then written through SaveDataScopeValue.
        /// </summary>
        public ActionResult DynamicVariableMapping(string rolePrivilegeId, string datascopeId)
        {
            ViewData["RolePrivilegeId"] = rolePrivilegeId;

            ViewData["DynamicVariableList"] = DataAccessProxy.GetDynamicVariables(datascopeId);

            ViewData["DynamicDatascopeValues"] = PrivilegeProxy.GetDynamicDatascopeValues(rolePrivilegeId, datascopeId);


            return View();
        }

        /// <summary>
        /// Adds a dynamic data scope value when no dynamicDatascopeValueId is given, and updates
        /// that record otherwise. The JSON result carries either Success with s_Saved or Error. A
        /// PrivilegeException puts its own message into Error; other exception types are not caught
        /// here.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Post)]
        [ValidateAntiForgeryToken]
        public JsonResult SaveDataScopeValue(string dynamicDatascopeValueId, string dynamicVariableId, string rolePrivilegeId, string value)
        {
            string strMessage = Resources.RolesResource.e_SaveDatascopeValue;

            try
            {
                DynamicDatascopeValue dynamicDatascopeValue = new DynamicDatascopeValue();

                if (!string.IsNullOrEmpty(dynamicDatascopeValueId))
                {
                    dynamicDatascopeValue.DynamicDatascopeValueId = dynamicDatascopeValueId;
                }

                dynamicDatascopeValue.DynamicVariableId = dynamicVariableId;
                dynamicDatascopeValue.RolePrivilegeId = rolePrivilegeId;
                dynamicDatascopeValue.Value = value;

                if (string.IsNullOrEmpty(dynamicDatascopeValueId))
                {
                    PrivilegeProxy.AddDynamicDatascopeValue(dynamicDatascopeValue);
                }
                else
                {
                    PrivilegeProxy.UpdateDynamicDatascopeValue(dynamicDatascopeValue);
                }

                return Json(new { Success = Resources.RolesResource.s_Saved });
            }
            catch (PrivilegeException Ex)
            {
                ExceptionService.HandleException(Ex, DefaultPolicy);

                strMessage = Ex.Message;
            }

            return Json(new { Error = strMessage });
        }
        #endregion

        #endregion

        #region Data Definition

        #region Data



        /// <summary>
        /// <para>Summary   :     Used to  Redirect to Home.</para>
        /// </summary>
        /// <returns> Redirect To Home</returns>
        public ActionResult DefaultData()
        {
            return RedirectToAction("Index", "Home");
        }

        /// <summary>
        /// <para>Summary   :     Used to Get All FieldDataType</para>
        /// </summary>
        ///<param name="selectedValue">Selected Value</param>
        private void PopulateTypeList(string selectedValue)
        {
            //get dropdownlist of Types
            Dictionary<string, FieldDataType> dicFieldDataType = null;
            // Fills ViewData["TypeID"] with field data types on TypeIdentifier and TypeName, with
            // selectedValue preselected. A failed or empty load still yields an empty SelectList,
            // so the view always finds a list under that key.
            try
            {
                dicFieldDataType = DataManagementProxy.GetAllEntityFieldType();
            }
            catch (ArgumentNullException Ex)
            {
                ExceptionService.HandleException(Ex, policyName);
            }
            catch (ArgumentException Ex)
            {
                ExceptionService.HandleException(Ex, policyName);
            }
            catch (DataManagementException Ex)
            {
                ExceptionService.HandleException(Ex, policyName);
            }
            if (dicFieldDataType != null && dicFieldDataType.Count > 0)
                ViewData["TypeID"] = new SelectList(dicFieldDataType.Values.ToList(), "TypeIdentifier", "TypeName", selectedValue);
            else
                ViewData["TypeID"] = new SelectList(new Dictionary<string, FieldDataType>().Values.ToList(), "TypeIdentifier", "TypeName");
        }

        /// <summary>
        /// <para>Summary   :     Used to Get All PickupLists</para>
        /// </summary>
        ///<param name="selectedValue">Selected Value</param>
        private void PopulatePickUpList(string selectedValue)
        {
            //get dropdownlist of pickup lists
            List<PickupList> lstPickupList = null;
            // The placeholder has an empty Id, so choosing it posts no pickup list, and it is
            // inserted after sorting so it stays first. Lists are sorted by Name with
            // string.CompareTo, which is culture-sensitive. A failed load leaves only the
            // placeholder.
            PickupList dropdownPickup = new PickupList();
            dropdownPickup.Id = string.Empty;
            dropdownPickup.Name = "--Select PickUp List--";
            try
            {
                lstPickupList = PickupListProxy.GetPickupLists(TenantId);
                if (lstPickupList != null && lstPickupList.Count > 0)
                {
                    lstPickupList.Sort(
                delegate(PickupList p1, PickupList p2)
                {
                    return p1.Name.CompareTo(p2.Name);
                });
                }
            }
            catch (UnauthorizedAccessException Ex)
            {
                ExceptionService.HandleException(Ex, policyName);
            }
            catch (ArgumentNullException Ex)
            {
                ExceptionService.HandleException(Ex, policyName);
            }
            catch (DataManagementException Ex)
            {
                ExceptionService.HandleException(Ex, policyName);
            }
            if (lstPickupList == null)
                lstPickupList = new List<PickupList>();

            lstPickupList.Insert(0, dropdownPickup);
            ViewData["PickupListId"] = new SelectList(lstPickupList, "Id", "Name", selectedValue);
        }

        /// <summary>
        /// <para>Summary   :     Used to Validate the EntityFieldMetaData</para>
        /// </summary>
        /// <param name="entityFieldMetaData">Entity Field Meta Data</param>
        private void ValidateFields(EntityFieldMetaData entityFieldMetaData)
        {
            // Adds ModelState errors for a missing or whitespace identifier, a missing or
            // whitespace name, and a missing TypeID. For one specific TypeID value, a PickupListId
            // is required as well.
            if (string.IsNullOrEmpty(entityFieldMetaData.EntityFieldIdentifier) ||
                string.IsNullOrEmpty(entityFieldMetaData.EntityFieldIdentifier.Trim()))
                ModelState.AddModelError("EntityFieldIdentifier", "*");

            if (string.IsNullOrEmpty(entityFieldMetaData.Name) ||
                string.IsNullOrEmpty(entityFieldMetaData.Name.Trim()))
                ModelState.AddModelError("Name", "Just");

            if (string.IsNullOrEmpty(entityFieldMetaData.TypeID))
                ModelState.AddModelError("TypeID", "*");

            if (entityFieldMetaData.TypeID == "0419e788-0182-4f85-a91c-5b13fc71de85")
                if (string.IsNullOrEmpty(entityFieldMetaData.PickupListId))
                    ModelState.AddModelError("PickupListId", "*");
        }

        /// <summary>
        /// <para>Summary   :     Used to Get All DataScope For Entity</para>
        /// </summary>
        /// <param name="entityId">The EntityId</param>
        private void GetAllDataScopeForEntity(string entityId)
        {
            // Builds ViewData["DataScope"] as a plain list of the entity's data scopes, with a
            // "-All-" entry of id "-1" first; a posted "-1" is later stored as a null DataScopeId.
            // An entity with no scopes yields only that entry. The same key holds a SelectList in
            // GetDataScopeDetails, so each view must expect the type its own action sets.
            string[] entityIds = new string[] { entityId };

            Dictionary<string, Dictionary<string, DataScope>> dctionaryListofDatascope = new Dictionary<string, Dictionary<string, DataScope>>();

            dctionaryListofDatascope = DataAccessProxy.GetAllDataScopeBasedonEntity(entityIds);

            Dictionary<string, DataScope> dictDataScope = new Dictionary<string, DataScope>();

            if (dctionaryListofDatascope.Keys.Count > 0 && dctionaryListofDatascope.ContainsKey(entityId))
                dictDataScope = dctionaryListofDatascope[entityId];

            List<DataScope> lstDatascope = new List<DataScope>(dictDataScope.Values.ToList());

            lstDatascope.Insert(0, new DataScope { Id = "-1", Name = "-All-" });

            ViewData["DataScope"] = lstDatascope;
        }

        #endregion

        #region ManageField

        /// <summary>
        /// <para>Summary   :     Used to Edit / Save/ Delete </para>
        /// </summary>
        /// <param name="fieldId">The FieldId</param>
        /// <param name="entityId">The EntityId</param>
        /// <returns>Manage Field</returns>
        public ActionResult ManageField(string fieldId, string entityId)
        {
            // An empty fieldId opens an empty EntityFieldMetaData for a new field; otherwise the
            // field is loaded for this entity and TenantId. Load errors go to StatusMessage, and
            // the form still renders with its dropdowns preselected from the loaded field, or
            // unselected.
            ViewData["EntityId"] = entityId;
            ViewData["fieldId"] = fieldId;

            EntityFieldMetaData entityFieldMetaData = null;
            try
            {
                if (!string.IsNullOrEmpty(fieldId))
                    entityFieldMetaData = DataManagementProxy.GetEntityFieldMetaData(entityId, TenantId, fieldId);
            }
            catch (ArgumentNullException Ex)
            {
                ExceptionService.HandleException(Ex, policyName);

                statusMessage = Resources.RolesResource.e_ParameterEmptyOrNull;
            }
            catch (ArgumentException Ex)
            {
                ExceptionService.HandleException(Ex, policyName);

                statusMessage = Resources.RolesResource.e_ParameterEmptyOrNull;
            }
            catch (DataManagementException Ex)
            {
                ExceptionService.HandleException(Ex, policyName);

                statusMessage = Resources.DataResource.e_datamanagement_getting_field_metadata;
            }

            if (!string.IsNullOrEmpty(statusMessage))
                ModelState.AddModelError("StatusMessage", statusMessage);

            if (entityFieldMetaData != null)
            {
                PopulateTypeList(entityFieldMetaData.TypeID);
                PopulatePickUpList(entityFieldMetaData.PickupListId);
                return View(entityFieldMetaData);
            }
            else
            {
                PopulateTypeList(string.Empty);
                PopulatePickUpList(string.Empty);
                return View(new EntityFieldMetaData());
            }
        }

        /// <summary>
        /// <para>Summary   :     Used to Edit / Save/ Delete </para>
        /// </summary>
        /// <param name="formCollection">The Form details</param>
        /// <returns>RedirectToAction FiledList</returns> 
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult ManageField(FormCollection formCollection)
        {
            // Saves a new or existing extended field. Only a new field (empty FieldId) is checked
            // for a unique EntityFieldIdentifier. Success redirects to FieldList for the entity.
            // Any error message is shown under StatusMessage, and the form is redisplayed with its
            // dropdowns rebuilt.
            string entityId = formCollection["EntityId"];
            string fieldId = formCollection["FieldId"];
            string Message = string.Empty;
            bool success = false;
            bool fieldIdentifierUnique = true;
            EntityFieldMetaData entityFieldMetaData = new EntityFieldMetaData();

            try
            {
                UpdateModel(entityFieldMetaData);  //Map the values in the Form
                ValidateFields(entityFieldMetaData);
                if (ModelState.IsValid)
                {
                    if (string.IsNullOrEmpty(fieldId))
                    {
                        // The uniqueness check receives only the identifier, not entityId.
                        fieldIdentifierUnique = DataManagementProxy.IsFieldIdentifierUnique(entityFieldMetaData.EntityFieldIdentifier);

                        if (!fieldIdentifierUnique)
                            Message = Resources.DataResource.e_fieldidentifier_duplicate;
                    }

                    // For an existing field this flag stays true, so the save always runs for
                    // edits that pass validation.
                    if (fieldIdentifierUnique)
                    {
                        success = DataManagementProxy.SaveEntityFieldMetaData(entityId, TenantId, entityFieldMetaData);

                        // A false return without an exception is reported with the e_saved text as
                        // the error.
                        if (!success)
                            Message = Resources.DataResource.e_saved;
                    }
                }
            }
            catch (ArgumentNullException Ex)
            {
                ExceptionService.HandleException(Ex, policyName);
                Message = Resources.DataResource.e_NullParms;
            }
            catch (ArgumentException Ex)
            {
                ExceptionService.HandleException(Ex, policyName);
                Message = Resources.DataResource.e_NullParms;
            }
            catch (FieldNameUniquenessException Ex)
            {
                ExceptionService.HandleException(Ex, policyName);
                Message = Resources.DataResource.e_fieldname_duplicate;
            }
            catch (InvalidFieldTypeException Ex)
            {
                ExceptionService.HandleException(Ex, policyName);
                Message = Resources.DataResource.e_invalide_datatype;
            }
            catch (DataManagementException Ex)
            {
                ExceptionService.HandleException(Ex, policyName);
                Message = Resources.DataResource.e_datamanagement_saving_field_metadata;
            }
            catch (InvalidOperationException Ex)//thrown while saving invalid data
            {
                ExceptionService.HandleException(Ex, policyName);

                //re enter the data
                ValidateFields(entityFieldMetaData);
            }

            if (!string.IsNullOrEmpty(Message))
                ModelState.AddModelError("StatusMessage", Message);

            ViewData["EntityId"] = entityId;
            // Convert.ToString returns an empty string for a missing ViewData entry, so fieldId is
            // stored unless something earlier in the request already set it.
            if (string.IsNullOrEmpty(Convert.ToString(ViewData["fieldId"], CultureInfo.InvariantCulture)))
                ViewData["fieldId"] = fieldId;

            if (entityFieldMetaData != null)
            {
                PopulateTypeList(entityFieldMetaData.TypeID);
                PopulatePickUpList(entityFieldMetaData.PickupListId);
            }
            else
            {
                PopulateTypeList(string.Empty);
                PopulatePickUpList(string.Empty);
            }

            if (success)
            {
                return RedirectToAction("FieldList", new { entityId });
            }
            return View(entityFieldMetaData);
        }

        /// <summary>
        /// <para>Summary   :     Used to Get All EntityMetaData</para>
        /// </summary>
        /// <returns>EntityList View</returns>
        public ActionResult EntityList()
        {
            Dictionary<string, EntityMetaData> dicEntityMetaData = new Dictionary<string, EntityMetaData>();
            try
            {
                // ViewData["EntityMetaData"] is left unset when no entities exist, so the view
                // must handle a missing entry.
                dicEntityMetaData = DataManagementProxy.GetAllEntityMetaData();

                if (dicEntityMetaData != null && dicEntityMetaData.Count > 0)
                    ViewData["EntityMetaData"] = dicEntityMetaData.Values.ToList();
            }
            catch (ArgumentNullException Ex)
            {
                ExceptionService.HandleException(Ex, policyName);

                statusMessage = Resources.DataResource.e_datamanagement_getting_entitylist;
            }
            catch (ArgumentException Ex)
            {
                ExceptionService.HandleException(Ex, policyName);

                statusMessage = Resources.DataResource.e_datamanagement_getting_entitylist;
            }
            catch (DataManagementException Ex)
            {
                ExceptionService.HandleException(Ex, policyName);

                statusMessage = Resources.DataResource.e_datamanagement_getting_entitylist;
            }

            if (!string.IsNullOrEmpty(statusMessage))
                ModelState.AddModelError("StatusMessage", statusMessage);

            return View();
        }

        /// <summary>
        /// <para>Summary   :     Used to Get All Fields of Entity</para>
        /// </summary>
        /// <param name="entityId">The EntityId</param>
        /// <returns>FieldList View</returns>
        public ActionResult FieldList(string entityId)
        {
            Dictionary<string, EntityFieldMetaData> dicEntityFieldMetaData = new Dictionary<string, EntityFieldMetaData>();
            try
            {
                // Extended fields are looked up per tenant, so TenantId is passed; BaseFieldList
                // below loads base fields by entity only.
                dicEntityFieldMetaData = DataManagementProxy.GetExtendedFields(entityId, TenantId);

                if (dicEntityFieldMetaData != null && dicEntityFieldMetaData.Count > 0)
                    ViewData["DicEntityFieldMetaData"] = dicEntityFieldMetaData.Values.ToList();
            }
            catch (ArgumentNullException Ex)
            {
                ExceptionService.HandleException(Ex, policyName);

                statusMessage = Resources.RolesResource.e_ParameterEmptyOrNull;
            }
            catch (ArgumentException Ex)
            {
                ExceptionService.HandleException(Ex, policyName);

                statusMessage = Resources.RolesResource.e_ParameterEmptyOrNull;
            }
            catch (DataManagementException Ex)
            {
                ExceptionService.HandleException(Ex, policyName);

                statusMessage = Resources.DataResource.e_datamanagement_getting_fieldlist;
            }

            if (!string.IsNullOrEmpty(statusMessage))
                ModelState.AddModelError("StatusMessage", statusMessage);

            return View();
        }

        /// <summary>
        /// <para>Summary   :     Used to Get All Base Fields</para>
        /// </summary>
        /// <param name="entityId">The EntityId</param>
        /// <returns>FieldList View</returns>
        public ActionResult BaseFieldList(string entityId)
        {
            Dictionary<string, EntityFieldMetaData> dicEntityFieldMetaData = new Dictionary<string, EntityFieldMetaData>();
            try
            {
                dicEntityFieldMetaData = DataManagementProxy.GetBaseFields(entityId);

                if (dicEntityFieldMetaData != null && dicEntityFieldMetaData.Count > 0)
                    ViewData["DicEntityFieldMetaData"] = dicEntityFieldMetaData.Values.ToList();
            }
            catch (ArgumentNullException Ex)
            {
                ExceptionService.HandleException(Ex, policyName);

                ModelState.AddModelError("StatusMessage", Resources.RolesResource.e_ParameterEmptyOrNull);
            }
            catch (ArgumentException Ex)
            {
                ExceptionService.HandleException(Ex, policyName);

                ModelState.AddModelError("StatusMessage", Resources.RolesResource.e_ParameterEmptyOrNull);
            }
            catch (DataManagementException Ex)
            {
                ExceptionService.HandleException(Ex, policyName);

                statusMessage = Resources.DataResource.e_datamanagement_getting_basefield;
            }

            if (!string.IsNullOrEmpty(statusMessage))
                ModelState.AddModelError("StatusMessage", statusMessage);

            return View();
        }

        /// <summary>
        /// <para>Summary   :    Used to Delete Field.</para>
        /// </summary>
        /// <param name="fieldId">The fieldId </param>
        /// <param name="entityId">The entityId</param>
        /// <returns>Field List</returns>
        [AcceptVerbs(HttpVerbs.Post)]
        [ValidateAntiForgeryToken]
        public ActionResult DeleteEntityField(string fieldId, string entityId)
        {
            try
            {
                // A false result without an exception is reported as e_deleted, and a
                // ForeignKeyException gets its own message.
                bool success = DataManagementProxy.DeleteEntityFieldMetaData(entityId, TenantId, fieldId);

                if (success)
                    statusMessageSuccess = Resources.DataResource.s_deleted_successfully;
                else
                    statusMessage = Resources.DataResource.e_deleted;
            }
            catch (ArgumentNullException Ex)
            {
                ExceptionService.HandleException(Ex, policyName);

                statusMessage = Resources.DataResource.e_deleted;
            }
            catch (ArgumentException Ex)
            {
                ExceptionService.HandleException(Ex, policyName);

                statusMessage = Resources.DataResource.e_deleted;
            }
            catch (ForeignKeyException Ex)
            {
                ExceptionService.HandleException(Ex, policyName);

                statusMessage = Resources.DataResource.e_foreignkey_exception;
            }
            catch (DataManagementException Ex)
            {
                ExceptionService.HandleException(Ex, policyName);

                statusMessage = Resources.DataResource.e_datamanagement_deleting_field_metadata;
            }

            if (!string.IsNullOrEmpty(statusMessage))
                ModelState.AddModelError("StatusMessage", statusMessage);

            if (!string.IsNullOrEmpty(statusMessageSuccess))
                ModelState.AddModelError("StatusMessageSuccess", statusMessageSuccess);

            // FieldList is called only for its effects on ViewData and ModelState. Its view result
            // is discarded, and the FieldList view is named explicitly here.
            FieldList(entityId);

            return View("FieldList");
        }

        /// <summary>
        /// privileges fills fields, role privileges, roles and data scopes; this action renders the
        /// full view, while FieldPrivilegeLoad renders the partial.
        /// </summary>
        public ActionResult FieldPrivilege(string roleId, string moduleid, string entityId)
        {
            privileges(roleId, moduleid, entityId);
            return View();
        }

        /// <summary>
        /// Saves the field-level view and edit privileges for one role on one entity. Missing
        /// ViewField_ and EditField_ privilege definitions are created first. Each field's ticked
        /// privileges with a scope are then collected and saved in one call, while unticked ones
        /// are deleted. Finally the page data is reloaded and PartialFieldPrivilege is rendered.
        /// hfEntityid and hfmoduleId must be posted, since both are read with ToString().
        /// </summary>
        [AcceptVerbs(HttpVerbs.Post)]
        public object FieldPrivilegeDetails()
        {
            string strRoleName = string.Empty;
            // This local statusMessage hides the field of the same name, so load errors set here
            // are not added to ModelState.
            string statusMessage = string.Empty;
            string strEntityid = Request.Form["hfEntityid"].ToString();

            Dictionary<string, EntityFieldMetaData> dicEntityFieldMetaData = new Dictionary<string, EntityFieldMetaData>();
            try
            {
                dicEntityFieldMetaData = DataManagementProxy.GetFields(strEntityid, TenantId);

                if (dicEntityFieldMetaData != null && dicEntityFieldMetaData.Count > 0)
                    ViewData["DicEntityFieldMetaData"] = dicEntityFieldMetaData.Values.ToList();
            }
            catch (ArgumentNullException Ex)
            {
                ExceptionService.HandleException(Ex, policyName);
                statusMessage = Resources.DataResource.e_ParameterEmptyOrNull;
            }
            catch (ArgumentException Ex)
            {
                ExceptionService.HandleException(Ex, policyName);
                statusMessage = Resources.DataResource.e_ParameterEmptyOrNull;
            }
            catch (DataManagementException Ex)
            {
                ExceptionService.HandleException(Ex, policyName);
                statusMessage = Resources.DataResource.e_datamanagement_getting_fieldlist;
            }

            if (!string.IsNullOrEmpty(Request.Form["RoleName"]))
            {
                strRoleName = Request.Form["RoleName"].ToString();
                List<RolePrivilege> lstRolePrivilege = new List<RolePrivilege>();
                // Runs before the grant loop, so the privilege ids referenced by the new
                // RolePrivilege rows already exist as definitions.
                UpdatePrivilege(strEntityid, strRoleName);
                int copyFlag = 0;

                //tick check box
                foreach (EntityFieldMetaData entityFieldMetaData in (IEnumerable<EntityFieldMetaData>)ViewData["DicEntityFieldMetaData"])
                {
                    // The form fields named ViewField_{field} and EditField_{field} hold the data
                    // scope, and ViewCheckbox{field} and EditCheckbox{field} hold the tick. A
                    // scope of "-1", the "-All-" entry, is stored as null.
                    string strViewPrivilege = viewFieldPrefix + entityFieldMetaData.EntityFieldIdentifier.ToString();
                    string strEditPrivilege = editFieldPrefix + entityFieldMetaData.EntityFieldIdentifier.ToString();
                    // copyFlag is reset for each field and set when a privilege is deleted, so
                    // after the loop it reflects only the last field processed.
                    copyFlag = 0;

                    if (!string.IsNullOrEmpty(Request.Form[strViewPrivilege]) && Request.Form["ViewCheckbox" + entityFieldMetaData.EntityFieldIdentifier].ToString() != "false")
                    {
                        RolePrivilege rolePrivilege = new RolePrivilege();

                        rolePrivilege.RoleId = strRoleName;

                        rolePrivilege.TenantId = TenantId;

                        string permissionID = Request.Form[strViewPrivilege].ToString();

                        if (permissionID == "-1")
                            permissionID = null;

                        rolePrivilege.PrivilegeId = strViewPrivilege;

                        rolePrivilege.DataScopeId = permissionID;

                        lstRolePrivilege.Add(rolePrivilege);
                    }
                    else
                    {
                        copyFlag = 1;

                        DeleteFieldPrivilege(strRoleName, strViewPrivilege);
                    }

                    if (!string.IsNullOrEmpty(Request.Form[strEditPrivilege]) && Request.Form["EditCheckbox" + entityFieldMetaData.EntityFieldIdentifier].ToString() != "false")
                    {
                        RolePrivilege rolePrivilege = new RolePrivilege();

                        rolePrivilege.RoleId = strRoleName;

                        rolePrivilege.TenantId = TenantId;

                        string permissionID = Request.Form[strEditPrivilege].ToString();

                        if (permissionID == "-1")
                            permissionID = null;

                        rolePrivilege.PrivilegeId = strEditPrivilege;

                        rolePrivilege.DataScopeId = permissionID;

                        lstRolePrivilege.Add(rolePrivilege);

                    }
                    else
                    {
                        copyFlag = 1;

                        DeleteFieldPrivilege(strRoleName, strEditPrivilege);
                    }
                }

                // Saving runs only when at least one privilege was ticked. With none ticked and a
                // deletion on the last field, s_Update is shown instead; otherwise no message is
                // added.
                if (lstRolePrivilege.Count > 0)
                {
                    try
                    {
                        // Uses SavePrivilegesToRole rather than AddPrivilegesToRole, and a
                        // PrivilegeException is reported as e_PriviligeExist.
                        PrivilegeProxy.SavePrivilegesToRole(TenantId, lstRolePrivilege);

                        ModelState.AddModelError("success", Resources.DataResource.s_datasaved);
                    }
                    catch (DbException Ex)
                    {
                        ExceptionService.HandleException(Ex, policyName);

                        ModelState.AddModelError("Error", Resources.DataResource.e_Addprivilige);
                    }
                    catch (ArgumentException Ex)
                    {
                        ExceptionService.HandleException(Ex, policyName);

                        ModelState.AddModelError("Error", Resources.DataResource.e_Addprivilige);
                    }
                    catch (PrivilegeException Ex)
                    {
                        ExceptionService.HandleException(Ex, policyName);

                        ModelState.AddModelError("Error", Resources.DataResource.e_PriviligeExist);
                    }
                }
                else if (copyFlag == 1)
                    ModelState.AddModelError("success", Resources.DataResource.s_Update);

                string[] roleId = new string[] { strRoleName };

                Dictionary<string, RolePrivilege> rolePrivileges = new Dictionary<string, RolePrivilege>();
                try
                {
                    // Reloaded with no privilege filter, so the grid shows every privilege the
                    // role now holds.
                    rolePrivileges = PrivilegeProxy.GetPrivilegesForRoles(TenantId, roleId, null);
                }
                catch (DbException Ex)
                {
                    ExceptionService.HandleException(Ex, policyName);
                }
                catch (LicenseException Ex)
                {
                    ExceptionService.HandleException(Ex, policyName);
                }
                catch (ArgumentException Ex)
                {
                    ExceptionService.HandleException(Ex, policyName);
                }
                ViewData["RolePrivilege"] = rolePrivileges;
            }
            else
            {
                // Without a role nothing is saved: the errors mark the role picker and show
                // e_SelectRole, while the data scopes and role list below are still loaded.
                ModelState.AddModelError("valRoleName", "*");
                ModelState.AddModelError("Error", Resources.DataResource.e_SelectRole);
            }

            ///Load
            GetAllDataScopeForEntity(strEntityid);

            List<Role> roles = new List<Role>();

            try
            {
                // Roles for the picker are the tenant roles plus every global role from
                // GetGlobalRoleDetails; unlike LoadRolesForTenant, GR$Product_Admin is not
                // removed.
                roles = RoleProxy.GetTenantRoleDetails(TenantId) ?? new List<Role>();
            }
            catch (DbException Ex)
            {
                ExceptionService.HandleException(Ex, policyName);
            }
            catch (ArgumentException Ex)
            {
                ExceptionService.HandleException(Ex, policyName);
            }

            List<Role> lstGlobalRole = new List<Role>();

            try
            {
                lstGlobalRole = RoleProxy.GetGlobalRoleDetails();
            }
            catch (DbException Ex)
            {
                ExceptionService.HandleException(Ex, policyName);
            }
            catch (ArgumentException Ex)
            {
                ExceptionService.HandleException(Ex, policyName);
            }
            roles.AddRange(lstGlobalRole);
            roles.Insert(0, new Role { RoleId = "", RoleName = "- Select User Role -" });
            ViewData["Roles"] = roles;

            ViewData["SelectedRole"] = strRoleName;
            ViewData["strEntityid"] = strEntityid;
            ViewData["moduleId"] = Request.Form["hfmoduleId"].ToString();
            return View("PartialFieldPrivilege");
        }

        /// <summary>
        /// <para>Summary  : Returns a List of Field Ids for a Role Id</para>
        /// </summary>
        /// <param name="roleId">Role Id</param>
        /// <returns>List of field ids</returns>
        private static List<string> GetAllPrivilege(string roleId)
        {
            // Uses UserIdentity.TenantID rather than the TenantId field. Returns null when the
            // role has no privileges, which makes UpdatePrivilege add nothing.
            Dictionary<string, RolePrivilege> rolePrivilege = PrivilegeProxy.GetPrivilegesForRoles(UserIdentity.TenantID, new[] { roleId }, null);

            if (rolePrivilege == null || rolePrivilege.Count < 1)
                return null;
            return rolePrivilege.Values.Select(p => p.PrivilegeId).ToList();
        }

        /// <summary>
        /// <para>Summary  : Add privilege for the fields if the current use has create privilege and the privilege does not exists.
        /// This is required for editing privilege for similar entity or duplicated field identifier</para>
        /// </summary>
        /// <param name="entityId">the entity id</param>
        /// <param name="roleId">the role Id</param>
        private void UpdatePrivilege(string entityId, string roleId = null)
        {
            // Creates ViewField_{field} and EditField_{field} definitions, based on
            // View_{entityId} and Edit_{entityId}, for the fields the role does not yet hold. For
            // example, if the role holds ViewField_Name and the fields are Name and Age, this adds
            // EditField_Name, ViewField_Age and EditField_Age. If the role holds no privileges at
            // all, list is null and nothing is added.
            List<string> list = null;
            list = GetAllPrivilege(roleId);
            List<Privilege> newPrivileges = new List<Privilege>();

            foreach (EntityFieldMetaData entityFieldMetaData in (IEnumerable<EntityFieldMetaData>)ViewData["DicEntityFieldMetaData"])
            {
                string strViewPrivilege = viewFieldPrefix + entityFieldMetaData.EntityFieldIdentifier.ToString();
                string strEditPrivilege = editFieldPrefix + entityFieldMetaData.EntityFieldIdentifier.ToString();

                if (list != null && !list.Contains(strViewPrivilege))
                {
                    Privilege priv = new Privilege { Name = strViewPrivilege, Description = strViewPrivilege, Id = strViewPrivilege, BasePrivilege = viewEntityPrefix + entityId };
                    newPrivileges.Add(priv);
                }

                if (list != null && !list.Contains(strEditPrivilege))
                {
                    Privilege priv = new Privilege { Name = strEditPrivilege, Description = strEditPrivilege, Id = strEditPrivilege, BasePrivilege = editEntityPrefix + entityId };
                    newPrivileges.Add(priv);
                }
            }

            if (newPrivileges.Count > 0) PrivilegeProxy.AddPrivileges(newPrivileges);
        }

        /// <summary>
        /// Loads the same data as FieldPrivilege, returned as the PartialFieldPrivilege partial so
        /// only the grid is reloaded.
        /// </summary>
        public object FieldPrivilegeLoad(string roleId, string moduleid, string entityId)
        {
            privileges(roleId, moduleid, entityId);
            return PartialView("PartialFieldPrivilege");
        }

        /// <summary>
        /// Common loader for FieldPrivilege and FieldPrivilegeLoad; an empty moduleid falls back to
        /// the posted hfmoduleId. It loads the entity's fields, the role's privileges when roleId
        /// is given, the role picker list and the entity's data scopes. Load errors set the
        /// statusMessage field but are not added to ModelState here.
        /// </summary>
        private void privileges(string roleId, string moduleid, string entityId)
        {
            if (string.IsNullOrEmpty(moduleid))
            {
                moduleid = Request.Form["hfmoduleId"].ToString();
            }
            Dictionary<string, EntityFieldMetaData> dicEntityFieldMetaData;
            try
            {
                dicEntityFieldMetaData = DataManagementProxy.GetFields(entityId, TenantId);

                if (dicEntityFieldMetaData != null && dicEntityFieldMetaData.Count > 0)
                    ViewData["DicEntityFieldMetaData"] = dicEntityFieldMetaData.Values.ToList();
            }
            catch (ArgumentNullException Ex)
            {
                ExceptionService.HandleException(Ex, policyName);
                statusMessage = Resources.DataResource.e_ParameterEmptyOrNull;
            }
            catch (ArgumentException Ex)
            {
                ExceptionService.HandleException(Ex, policyName);
                statusMessage = Resources.DataResource.e_ParameterEmptyOrNull;
            }
            catch (DataManagementException Ex)
            {
                ExceptionService.HandleException(Ex, policyName);
                statusMessage = Resources.DataResource.e_datamanagement_getting_fieldlist;
            }

            if (!string.IsNullOrEmpty(roleId))
            {
                string[] roleIdArr = new string[] { roleId };
                Dictionary<string, RolePrivilege> rolePrivilege = new Dictionary<string, RolePrivilege>();
                try
                {
                    rolePrivilege = PrivilegeProxy.GetPrivilegesForRoles(TenantId, roleIdArr, null);
                }
                catch (DbException Ex)
                {
                    ExceptionService.HandleException(Ex, policyName);
                }
                catch (LicenseException Ex)
                {
                    ExceptionService.HandleException(Ex, policyName);
                }
                catch (ArgumentException Ex)
                {
                    ExceptionService.HandleException(Ex, policyName);
                }
                ViewData["RolePrivilege"] = rolePrivilege;
            }

            List<Role> roles = new List<Role>();
            try
            {
                roles = RoleProxy.GetTenantRoleDetails(TenantId) ?? new List<Role>();
            }
            catch (DbException Ex)
            {
                ExceptionService.HandleException(Ex, policyName);
            }
            catch (ArgumentException Ex)
            {
                ExceptionService.HandleException(Ex, policyName);
            }

            List<Role> lstGlobalRole = new List<Role>();
            try
            {
                lstGlobalRole = RoleProxy.GetGlobalRoleDetails();
            }
            catch (DbException Ex)
            {
                ExceptionService.HandleException(Ex, policyName);
            }
            catch (ArgumentException Ex)
            {
                ExceptionService.HandleException(Ex, policyName);
            }
            roles.AddRange(lstGlobalRole);

            roles.Insert(0, new Role { RoleId = "", RoleName = "- Select User Role -" });
            ViewData["Roles"] = roles;

            ViewData["SelectedRole"] = roleId;

            GetAllDataScopeForEntity(entityId);
            ViewData["strEntityid"] = entityId;
            ViewData["moduleId"] = moduleid;
        }


        #endregion

        #endregion
    }
}
