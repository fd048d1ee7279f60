/*
 * Serves the MVC screens and AJAX endpoints for managing a tenant's roles and the privileges
 * granted to them. All reads and writes go through RoleProxy, PrivilegeProxy, LicenseProxy,
 * DataAccessProxy and TenantRelationProxy. Most role actions re-render the role list through the
 * shared RoleList helper, which fills ViewData["RoleDetails"]. Privileges are handled in two ways:
 * form-based list, add, edit and delete screens built by SetRolePrivilegeList and
 * GetPrivilegeAndDataScopeDetails, and a module/feature picker started from ManagePrivilege, where
 * "-1" means all modules or all features. Actions default to the tenant in the TenantId field, log
 * caught exceptions under one policy name, and report outcomes as ModelState entries, TempData or
 * JSON payloads.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.Mvc;
using System.Web.UI.WebControls;
using NorbeVex.Model.AccessControlManagement;
using NorbeVex.View;
using NorbeVex.ServiceProxies.AccessControlManagement;
using NorbeVex.Library;
using NorbeVex.ServiceContracts.AccessControlManagement;
using NorbeVex.ServiceContracts.LicenseManagement;
using NorbeVex.Model;
using NorbeVex.Model.TenantManagement;
using System.Web.Security;
using System.Data;
using System.Xml.Linq;
using System.Globalization;
using NorbeVex.ServiceProxies.TenantManagement;
using NorbeVex.Model.LicenseManagement;
using NorbeVex.ServiceProxies.LicenseManagement;
using System.Security;
using System.Data.Common;

#endregion

namespace TormeLia.Controllers
{
    /// <summary>
    /// Roles controller
    /// </summary>
    [HandleError]
    public class RolesController : CelloController
    {
        /// <summary>
        /// Exception-handling policy name passed to every ExceptionService.HandleException call in
        /// this controller, so all caught failures here are logged the same way before a
        /// user-facing message is chosen.
        /// </summary>
        private const string _defaultPolicy = "GlobalExceptionLogger";

        /// <summary>
        /// Tenant resolved by TenantContext from the Role entity identifier when the controller
        /// instance is built. Actions use it as the default tenant for proxy calls, and RoleUpdate
        /// stamps it onto non-global roles.
        /// </summary>
        private string TenantId = TenantContext.GetTenantId(new Role().EntityIdentifier);

        #region Role Actions

        /// <summary>
        /// To avail Role Details
        /// </summary>
        /// <returns></returns>
        public ActionResult RoleDetails()
        {
            // Fills ViewData["RoleDetails"] and moves any TempData Success or Error message into
            // ModelState before the view renders.
            this.RoleList();
            TenantDetails parentTenant = TenantRelationProxy.GetParentTenant(this.TenantId);
            // The copy-from-parent option is offered only when the tenant has a parent; a null
            // parent sets the flag to false.
            this.ViewData["CanCopyFromParent"] = parentTenant != null;
            // AJAX refreshes get only the RoleList partial, so the surrounding page is not
            // rendered again; normal navigation gets the full RoleDetailsList view.
            if (Request.IsAjaxRequest())
            {
                return PartialView("RoleList");
            }
            else
            {
                return View("RoleDetailsList");
            }
        }

        /// <summary>
        /// Renders the Default role view.
        /// </summary>
        /// <returns></returns>
        public ActionResult RoleDetailsList()
        {
            // Same preparation as RoleDetails, but always renders the full view. It is the
            // redirect target of CopyAllRolesFromParent, so the TempData message set there is
            // shown here.
            this.RoleList();
            TenantDetails parentTenant = TenantRelationProxy.GetParentTenant(this.TenantId);
            this.ViewData["CanCopyFromParent"] = parentTenant != null;
            return View();
        }
        /// <summary>
        /// Copy the Role From Parent Tenant
        /// </summary>
        /// <returns></returns>
        public ActionResult CopyAllRolesFromParent()
        {
            try
            {
                // Copies roles together with their privileges from the parent tenant. The returned
                // count is the single argument given to the s_CopySuccess format string.
                int copyCount = RoleProxy.CopyAllRolesAndPrivilegesFromParent(this.TenantId);
                // TempData carries the message because the action ends with a redirect, and
                // ModelState would not survive into the second request.
                TempData["Success"] = string.Format(CultureInfo.InvariantCulture, Resources.RolesResource.s_CopySuccess, copyCount);
            }
            catch (System.UnauthorizedAccessException ae)
            {
                ExceptionService.HandleException(ae, _defaultPolicy);
                TempData["Error"] = Resources.ConfigurationResource.e_AccessDenied;
            }
            catch (RoleException ex)
            {
                ExceptionService.HandleException(ex, _defaultPolicy);
                TempData["Error"] = Resources.ConfigurationResource.e_PickupListValuesCopy;
            }
            // Redirecting back to the list means refreshing the resulting page reloads the list
            // instead of running the copy again.
            return RedirectToAction("RoleDetailsList");
        }
        /// <summary>
        /// Launch the Add Role screen
        /// </summary>
        /// <returns></returns>
        public ActionResult AddRoleDetails()
        {
            // A blank Role binds the add form with empty fields, and the service list feeds the
            // service choices shown with it.
            Role role = new Role();
            this.ViewData["ServiceList"] = GetServiceList();
            return PartialView("AddRole", role);
        }

        /// <summary>
        /// Returns the services a role may be attached to: every service for GR$Product_Admin
        /// members, otherwise only those linked to the current user id. A null dictionary from the
        /// proxy yields null rather than an empty list, so views must handle null.
        /// </summary>
        private static IList<NorbeVex.Model.LicenseManagement.Service> GetServiceList()
        {
            Dictionary<string, NorbeVex.Model.LicenseManagement.Service> serviceList;
            if (UserIdentity.IsInRole("GR$Product_Admin"))
            {
                serviceList =
NorbeVex.ServiceProxies.LicenseManagement.LicenseProxy.GetAllServices();
            }
            else
            {
                serviceList =
NorbeVex.ServiceProxies.LicenseManagement.LicenseProxy.GetServicesByUserId
(UserIdentity.UserId);
            }
            return (serviceList != null) ? serviceList.Values.ToList() : null;
        }

        /// <summary>
        /// Adds the role.
        /// </summary>
        /// <param name="formCollection">The form collection.</param>
        /// <returns></returns>
        [AcceptVerbs(HttpVerbs.Post)]
        public object AddRoleDetails(FormCollection formCollection)
        {
            // Starts from a blank Role that UpdateModel fills from the posted form, so the same
            // instance goes back to the view on failure with what the user typed.
            Role role = new Role();
            try
            {
                UpdateModel(role);
                // Validation only records ModelState errors and does not throw, so the IsValid
                // check below is what stops the save.
                this.ValidateRole(role);

                // Several checked roleService inputs arrive as one comma-joined string, e.g.
                // "s1,s2" splits into two service ids. If the field is absent, the array is null.
                var subscribedServices = Request.Form["roleService"] != null ?
Request.Form["roleService"].Split(',').ToArray() : null;
                // GR$Service_Admin members may create only global roles tied to at least one
                // service. An empty IsGlobalRole field, a null array or zero services each add the
                // summary error and block the save.
                if (UserIdentity.Roles.Contains("GR$Service_Admin"))
                {
                    if (string.IsNullOrEmpty(formCollection["IsGlobalRole"])
|| subscribedServices == null || subscribedServices.Count() == 0)
                    {
                        this.ModelState.AddModelError("RoleStatusMessageSummary",
Resources.RolesResource.e_ServiceMandatory);
                    }
                }

                if (ModelState.IsValid)
                {
                    string roleId = string.Empty;

                    // An absent or empty IsGlobalRole field creates a tenant role under the
                    // current tenant. Any value creates a global role with a null tenant and the
                    // selected services.
                    if (string.IsNullOrEmpty(formCollection["IsGlobalRole"]))
                    {
                        roleId = RoleProxy.AddRole(this.TenantId,
role.RoleName, role.Description);
                    }
                    else
                    {
                        roleId = RoleProxy.AddRole(null,
role.RoleName, role.Description, subscribedServices);
                    }

                    // A null or empty id from the proxy counts as a failed create, and the
                    // re-rendered partial then shows e_RoleCreate.
                    if (!string.IsNullOrEmpty(roleId))
                    {
                        this.ModelState.AddModelError("RoleStatusMessage",
Resources.RolesResource.s_RoleCreate);
                        // The plain text "Success" goes to the calling script; the AddRole partial
                        // is returned only when the role was not created.
                        return Content("Success");
                    }
                    else
                    {
                        this.ModelState.AddModelError("RoleStatusMessage",
Resources.RolesResource.e_RoleCreate);
                    }
                }
            }
            catch (UnauthorizedAccessException ae)
            {
                ExceptionService.HandleException(ae, _defaultPolicy);
                this.ModelState.AddModelError("RoleListMessage",
Resources.RolesResource.e_AccessDenied);
            }
            catch (ArgumentException ex)
            {
                ExceptionService.HandleException(ex, _defaultPolicy);
                this.ModelState.AddModelError("RoleStatusMessage",
Resources.RolesResource.e_ParameterEmptyOrNull);
            }
            catch (RoleException ex)
            {
                ExceptionService.HandleException(ex, _defaultPolicy);
                this.ModelState.AddModelError("RoleStatusMessage",
Resources.RolesResource.e_RoleCreate);
            }
            catch (DataException de)
            {
                // Any DataException raised during creation is reported with the
                // duplicate-role-name wording.
                ExceptionService.HandleException(de, _defaultPolicy);
                this.ModelState.AddModelError("RoleStatusMessage",
Resources.RolesResource.e_DuplicateRoleName);
            }
            // The service list is rebuilt because ViewData from the GET request that first showed
            // the form is not available in this POST.
            this.ViewData["ServiceList"] = GetServiceList();
            return PartialView("AddRole", role);

        }

        /// <summary>
        /// Launch the RoleUpdate screen
        /// </summary>
        /// <param name="roleId"></param>
        /// <returns></returns>
        public ActionResult RoleUpdate(string roleId)
        {
            // Initialised so the EditRole partial still has a model if an exception is caught
            // before the lookup assigns one.
            Role role = new Role();
            try
            {
                role = RoleProxy.GetRoleDetailsByRoleId(roleId);

                // A missing role yields HTTP 404 instead of an empty edit form.
                if (role == null)
                    return HttpNotFound("Role not found!");

                ViewData["ServiceList"] = GetServiceList();

                // Only the keys of the role's service dictionary are passed on, giving the ids the
                // view can mark as already chosen. The value is null when the proxy returns no
                // dictionary.
                var roleServices =
LicenseProxy.GetServicesByRoleId(roleId);
                ViewData["RoleServices"] = roleServices != null ?
roleServices.Keys.ToArray() : null;

            }
            catch (ArgumentException ex)
            {
                ExceptionService.HandleException(ex, _defaultPolicy);
                this.ModelState.AddModelError("RoleStatusMessage",
Resources.RolesResource.e_ParameterEmptyOrNull);
            }
            catch (UnauthorizedAccessException ae)
            {
                ExceptionService.HandleException(ae, _defaultPolicy);
                this.ModelState.AddModelError("RoleListMessage",
Resources.RolesResource.e_AccessDenied);
            }
            catch (RoleException ex)
            {
                ExceptionService.HandleException(ex, _defaultPolicy);
                this.ModelState.AddModelError("RoleStatusMessage",
Resources.RolesResource.e_RoleLoad);
            }
            return PartialView("EditRole", role);
        }

        /// <summary>
        /// Update the role details
        /// </summary>
        /// <returns></returns>
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult RoleUpdate()
        {
            Role role = new Role();

            try
            {
                // UpdateModel binds the posted fields, including RoleId, onto the new instance,
                // and ValidateRole then records any name or description errors.
                UpdateModel(role);
                this.ValidateRole(role);
                if (ModelState.IsValid)
                {
                    string moduleId = string.Empty;

                    // Ids starting with GR$ in any letter case are global and keep the TenantId
                    // that binding gave them. Every other role is bound to the current tenant
                    // before saving, e.g. "GR$X" is left alone while "R1" gets this.TenantId.
                    if (!role.RoleId.StartsWith("GR$",
StringComparison.OrdinalIgnoreCase))
                    {
                        role.TenantId = this.TenantId;
                    }

                    // A non-empty return value means the update succeeded; the second argument is
                    // passed as an empty string.
                    moduleId = RoleProxy.UpdateRole(role, string.Empty);
                    if (!string.IsNullOrEmpty(moduleId))
                    {
                        this.ModelState.AddModelError("RoleStatusMessage",
Resources.RolesResource.s_RoleUpdate);
                        return Content("Success");
                    }
                    else
                    {
                        this.ModelState.AddModelError("RoleStatusMessage",
Resources.RolesResource.e_RoleUpdate);
                    }
                }
            }
            catch (UnauthorizedAccessException ae)
            {
                ExceptionService.HandleException(ae, _defaultPolicy);
                this.ModelState.AddModelError("RoleStatusMessage",
Resources.RolesResource.e_AccessDenied);
            }
            catch (ArgumentException ex)
            {
                ExceptionService.HandleException(ex, _defaultPolicy);
                this.ModelState.AddModelError("RoleStatusMessage",
Resources.RolesResource.e_ParameterEmptyOrNull);
            }
            catch (RoleException ex)
            {
                ExceptionService.HandleException(ex, _defaultPolicy);
                this.ModelState.AddModelError("RoleStatusMessage",
Resources.RolesResource.e_RoleUpdate);
            }
            catch (DataException de)
            {
                ExceptionService.HandleException(de, _defaultPolicy);
                this.ModelState.AddModelError("RoleStatusMessage",
Resources.RolesResource.e_DuplicateRoleName);
            }
            this.ViewData["ServiceList"] = GetServiceList();
            return PartialView("EditRole", role);
        }


        /// <summary>
        /// Disable the role
        /// </summary>
        /// <param name="roleId"></param>
        /// <returns></returns>
        public ActionResult DeactivateRole(string roleId)
        {
            try
            {
                string tenantId = this.TenantId;

                // IsGlobalRole is case-sensitive and excludes GR$Service_Admin. So "GR$X" is
                // deleted with an empty tenant id, while "GR$Service_Admin" and "R1" are deleted
                // under the current tenant.
                if (!RolesController.IsGlobalRole(roleId))
                {
                    RoleProxy.DeleteRole(tenantId, roleId);
                }
                else
                {
                    RoleProxy.DeleteRole(string.Empty, roleId);
                }
                this.ModelState.AddModelError("RoleListMessage",
Resources.RolesResource.s_RoleDelete);
            }
            catch (UnauthorizedAccessException ae)
            {
                ExceptionService.HandleException(ae, _defaultPolicy);
                this.ModelState.AddModelError("RoleListMessage",
Resources.RolesResource.e_AccessDenied);
            }
            catch (ArgumentException ex)
            {
                ExceptionService.HandleException(ex, _defaultPolicy);
                this.ModelState.AddModelError("RoleStatusMessage",
Resources.RolesResource.e_ParameterEmptyOrNull);
            }
            catch (RoleException ex)
            {
                ExceptionService.HandleException(ex, _defaultPolicy);
                this.ModelState.AddModelError("RoleListMessage",
Resources.RolesResource.e_RoleDelete);
            }
            catch (DataException de)
            {
                // For a DataException, e_RoleDeleteHasPrivilege is appended to the delete error
                // message, separated by a space.
                ExceptionService.HandleException(de, _defaultPolicy);
                this.ModelState.AddModelError("RoleListMessage",
Resources.RolesResource.e_RoleDelete + " " +
Resources.RolesResource.e_RoleDeleteHasPrivilege);
            }
            // The list is reloaded after both success and failure, so the partial shows the
            // current roles together with the message.
            RoleList();
            return PartialView("RoleList");
        }

        /// <summary>
        /// Enable the disabled role
        /// </summary>
        /// <param name="roleId"></param>
        /// <returns></returns>
        public ActionResult ActivateRole(string roleId)
        {
            try
            {
                // Activation loads the role, sets Status to true and saves the whole object back
                // through UpdateRole, so other fields keep their stored values.
                Role role = RoleProxy.GetRoleDetailsByRoleId(roleId);
                if (role != null)
                {
                    role.Status = true;
                    RoleProxy.UpdateRole(role, string.Empty);
                    this.ModelState.AddModelError("RoleListMessage",
Resources.RolesResource.s_RoleActivate);
                }
                else
                    return HttpNotFound("Role not found!");
            }
            catch (UnauthorizedAccessException ae)
            {
                ExceptionService.HandleException(ae, _defaultPolicy);
                this.ModelState.AddModelError("RoleListMessage",
Resources.RolesResource.e_AccessDenied);
            }
            catch (ArgumentException ex)
            {
                ExceptionService.HandleException(ex, _defaultPolicy);
                this.ModelState.AddModelError("RoleStatusMessage",
Resources.RolesResource.e_ParameterEmptyOrNull);
            }
            catch (RoleException ex)
            {
                ExceptionService.HandleException(ex, _defaultPolicy);
                this.ModelState.AddModelError("RoleListMessage",
Resources.RolesResource.e_RoleActivate);
            }
            catch (DataException de)
            {
                ExceptionService.HandleException(de, _defaultPolicy);
                this.ModelState.AddModelError("RoleListMessage",
Resources.RolesResource.e_RoleActivate + " " +
Resources.RolesResource.e_RoleDeleteHasPrivilege);
            }
            RoleList();
            return PartialView("RoleList");
        }
        /// <summary>
        /// Get the list of Role Details
        /// </summary>
        private void RoleList()
        {
            // Reading TempData marks the copy result from CopyAllRolesFromParent for removal, so
            // the message appears once. Success goes under RoleListMessage and errors go under
            // RoleStatusMessage.
            if (TempData["Success"] != null)
            {
                this.ModelState.AddModelError("RoleListMessage",
TempData["Success"].ToString());
            }
            if (TempData["Error"] != null)
            {
                this.ModelState.AddModelError("RoleStatusMessage",
TempData["Error"].ToString());
            }
            try
            {
                List<Role> roleDetails = null;
                // Service administrators see only roles tied to services they hold. If they hold
                // no services, they fall through to the tenant listing below.
                if (UserIdentity.IsInRole("GR$Service_Admin"))
                {
                    var services = LicenseProxy.GetServicesByUserId(UserIdentity.UserId);

                    if (services != null && services.Count > 0)
                    {
                        var sadminRoles =
RoleProxy.GetRolesByServiceIds(services.Keys.ToArray());
                        if (sadminRoles != null && sadminRoles.Count > 0)
                        {
                            // The two administrator roles are removed by dictionary key, so
                            // neither appears in a service administrator's list.
                            sadminRoles.Remove("GR$Product_Admin");
                            sadminRoles.Remove("GR$Service_Admin");
                            roleDetails = sadminRoles.Values.ToList();
                        }
                        // A role linked to several services can appear more than once; grouping by
                        // RoleId and taking the first entry keeps one per id. The return skips the
                        // tenant listing.
                        this.ViewData["RoleDetails"] = roleDetails.GroupBy(x => x.RoleId).Select(x => x.First()).ToList();
                        return;
                    }
                }

                // Tenant path: global roles visible to the tenant come first, then the tenant's
                // own roles are appended, but only when the global list is non-empty.
                roleDetails = RoleProxy.GetGlobalRolesByTenant(this.TenantId);

                if (roleDetails != null && roleDetails.Count > 0)
                {
                    // Only GR$Product_Admin members see GR$Service_Admin, and GR$Product_Admin is
                    // removed from the tenant role list before it is appended.
                    if (!UserIdentity.IsInRole("GR$Product_Admin"))
                        roleDetails.RemoveAll(r =>
r.RoleId.Equals("GR$Service_Admin", StringComparison.Ordinal));

                    List<Role> tenantroleDetails =
RoleProxy.GetAllTenantRoleDetails(this.TenantId);

                    if (tenantroleDetails != null && tenantroleDetails.Count > 0)
                    {
                        tenantroleDetails.RemoveAll(r =>
r.RoleId.Equals("GR$Product_Admin", StringComparison.Ordinal));
                        roleDetails.AddRange(tenantroleDetails);
                    }
                }

                // Deduplication keeps the first entry per RoleId, so a global entry wins over a
                // tenant entry with the same id. For example, global [A, B] plus tenant [B, C]
                // gives A, B, C, with B taken from the global list.
                this.ViewData["RoleDetails"] =
roleDetails.GroupBy(x => x.RoleId).Select(x =>
x.First()).ToList();
            }
            catch (UnauthorizedAccessException ae)
            {
                ExceptionService.HandleException(ae, _defaultPolicy);
                this.ModelState.AddModelError("RoleListMessage",
Resources.RolesResource.e_AccessDenied);
            }
            catch (ArgumentException ex)
            {
                ExceptionService.HandleException(ex, _defaultPolicy);
                this.ModelState.AddModelError("RoleListMessage",
Resources.RolesResource.e_ParameterEmptyOrNull);
            }
            catch (RoleException ex)
            {
                ExceptionService.HandleException(ex, _defaultPolicy);
                this.ModelState.AddModelError("RoleListMessage",
Resources.RolesResource.e_RoleLoad);
            }
            #endregion
        }


        #region Validation

        /// <summary>
        /// Validates the given input and throws exception if any of the passed inputs are invalid.
        /// </summary>
        /// <param name="role">role to add.</param>
        private void ValidateRole(Role role)
        {
            // Errors with empty text on the RoleName and Description keys only flag those fields
            // in the view. The readable messages all go to the shared RoleStatusMessageSummary
            // key.
            if (string.IsNullOrWhiteSpace(role.RoleName))
            {
                this.ModelState.AddModelError("RoleName", "");
                this.ModelState.AddModelError("RoleStatusMessageSummary",
Resources.RolesResource.e_RoleNameMandatory);
            }
            else
            {
                // The name format is checked only when a name exists, so a blank name reports one
                // message, not two.
                if (!Util.ValidateIdentifierWithSpace(role.RoleName))
                    this.ModelState.AddModelError("RoleStatusMessageSummary",
Resources.RolesResource.e_RoleName);
            }

            if (string.IsNullOrWhiteSpace(role.Description))
            {
                this.ModelState.AddModelError("Description", "");
                this.ModelState.AddModelError("RoleStatusMessageSummary",
Resources.RolesResource.e_Description);
            }
        }
        #endregion
        #region Role Privilege

        /// <summary>
        /// Shows the Role Privilege list, for edit clicks the control will be directed to module detail update page.
        /// </summary>
        /// <param name="strRoleId">To receive RoleID.</param>
        /// <param name="mode">To receive Mode.</param>
        /// <param name="rolePrivilegeId">To receive RolePrivilegeID.</param>
        /// <param name="dataScopeId">To receive Data Scope ID.</param>
        /// <param name="roleName">To receive Role Name.</param>
        /// <returns>ActionResult.</returns>
        public ActionResult RolePrivilegeList(string strRoleId, string mode, string rolePrivilegeId, string dataScopeId, string roleName)
        {
            // Loads the role's current privilege assignments and echoes roleId and roleName for
            // the view.
            this.SetRolePrivilegeList(strRoleId, roleName);

            // Any non-null mode puts one row into edit: rolePrivilegeId marks the row, and the
            // data scope drop-down is preselected with dataScopeId.
            if (mode != null)
            {
                this.ViewData["EditRolePrivilegeId"] = rolePrivilegeId;
                this.GetDataScopeDetails(dataScopeId);
            }

            return View("RolePrivilegeList");
        }

        #region AddPrivilege

        /// <summary>
        /// Get the list of Privileges, which are not available for the Role
        /// </summary>
        /// <param name="strRoleId">To receive RoleID.</param>
        /// <param name="roleName">To receive Role Name.</param>
        /// <returns>ActionResult.</returns>
        public ActionResult AddRolePrivilege(string strRoleId, string roleName)
        {
            // Shows the same assignment data as RolePrivilegeList, without an edit row.
            this.SetRolePrivilegeList(strRoleId, roleName);
            return View();
        }

        /// <summary>
        /// Add the Privilege for Role
        /// </summary>
        /// <returns></returns>
        [AcceptVerbs(HttpVerbs.Post)]
        public object AddRolePrivilege()
        {
            // The role id comes from the posted RoleId field.
            string strRoleId = Request.Form["RoleId"];

            try
            {
                List<string> submittedPrivileges = new List<string>();

                // Checked privilege boxes arrive comma-joined, e.g. "p1,p2" becomes two ids. The
                // list is kept in ViewData so the checks survive a re-render.
                if (Request.Form["privilege"] != null && !string.IsNullOrEmpty(Request.Form["privilege"].ToString()))
                {
                    submittedPrivileges.AddRange(Request.Form["privilege"].Split(',').ToList());
                    this.ViewData["ListPrivilege"] = submittedPrivileges;
                }

                List<RolePrivilege> rolePrivileges = new List<RolePrivilege>();

                if (submittedPrivileges != null && submittedPrivileges.Count > 0)
                {
                    // All data scopes are fetched once and reused for every rebuilt drop-down in
                    // the loop.
                    List<DataScope> dataScopes = DataAccessProxy.GetAllDataScope();

                    foreach (string privilegeId in submittedPrivileges)
                    {
                        // Each privilege needs its own DataScope_<id> field. With privilege
                        // "p1,p2", DataScope_p1="d1" and an empty DataScope_p2, p1 is queued but
                        // p2 gets a "*" error under valDataScope_p2.
                        string selectedDatascope = Request.Form["DataScope_" + privilegeId];

                        if (!string.IsNullOrEmpty(selectedDatascope))
                        {
                            RolePrivilege rolePrivilege = new RolePrivilege();
                            rolePrivilege.RoleId = strRoleId;
                            rolePrivilege.PrivilegeId = privilegeId;
                            rolePrivilege.TenantId = this.TenantId;
                            rolePrivilege.DataScopeId = selectedDatascope;
                            rolePrivileges.Add(rolePrivilege);
                            // The drop-down is rebuilt with the posted value selected, so the
                            // user's choice is kept if the form is shown again.
                            this.ViewData["DataScope_" + privilegeId] = new SelectList(dataScopes, "ID", "Name", selectedDatascope);
                        }
                        else
                            this.ModelState.AddModelError("valDataScope_" + privilegeId, "*");

                    }
                }
                else
                {
                    // Submitting with no privilege checked adds e_PrivilegeSelect, which also
                    // makes ModelState invalid.
                    this.ModelState.AddModelError("AddRolePrivilegeStatusMessage", Resources.RolesResource.e_PrivilegeSelect);
                }
                // Saving is all-or-nothing: one missing data scope makes ModelState invalid, and
                // none of the queued assignments are written.
                if (ModelState.IsValid)
                {
                    PrivilegeProxy.AddPrivilegesToRole(this.TenantId, rolePrivileges);
                    this.ModelState.AddModelError("AddRolePrivilegeStatusMessage", Resources.RolesResource.s_PrivilegeAdd);
                    // MVC wraps a non-ActionResult return value in a content result, so on success
                    // the client receives the success text itself instead of markup.
                    return Resources.RolesResource.s_SuccessMessage;
                }
            }
            catch (UnauthorizedAccessException ae)
            {
                ExceptionService.HandleException(ae, _defaultPolicy);
                this.ModelState.AddModelError("RoleListMessage", Resources.RolesResource.e_AccessDenied);
            }
            catch (ArgumentException ex)
            {
                ExceptionService.HandleException(ex, _defaultPolicy);
                this.ModelState.AddModelError("RolePrivilegeListStatusMessage", Resources.RolesResource.e_ParameterEmptyOrNull);
            }
            catch (DataAccessException dde)
            {
                ExceptionService.HandleException(dde, _defaultPolicy);
                this.ModelState.AddModelError("RolePrivilegeListStatusMessage", Resources.RolesResource.e_PrivilegeAdd);
            }
            catch (PrivilegeException pe)
            {
                ExceptionService.HandleException(pe, _defaultPolicy);
                this.ModelState.AddModelError("RolePrivilegeListStatusMessage", Resources.RolesResource.e_PrivilegeAdd);
            }
            // On failure the partial is rebuilt. GetPrivilegeAndDataScopeDetails takes RoleId and
            // RoleName from the posted form, overriding strRoleId when both fields are present.
            GetPrivilegeAndDataScopeDetails(strRoleId);
            return PartialView("PartialPrivilegeList");

        }
        #endregion

        #region EditPrivilege


        /// <summary>
        /// Update Privilege Date Scope
        /// </summary>
        /// <param name="rolePrivilegeId">To receive RolePrivilegeID.</param>
        /// <param name="dataScopeId">To receive Data Scope ID.</param>
        /// <param name="roleId">To receive RoleId.</param>
        /// <param name="roleName">To receive Role Name.</param>
        /// <returns>ActionResult.</returns>
        public ActionResult UpdateRolePrivilege(string rolePrivilegeId, string dataScopeId, string roleId, string roleName)
        {
            try
            {
                // A missing data scope is the only input check here; it makes ModelState invalid,
                // so no update is attempted.
                if (string.IsNullOrEmpty(dataScopeId))
                {
                    this.ModelState.AddModelError("RolePrivilegeListStatusMessage", Resources.RolesResource.e_DataScope);
                }

                // Keeping the edit row id leaves that row in edit mode on failure; it is cleared
                // to null once the update reports success.
                this.ViewData["EditRolePrivilegeId"] = rolePrivilegeId;

                if (ModelState.IsValid)
                {
                    // Only Id, DataScopeId and RoleId are set on the RolePrivilege sent. A null or
                    // empty reply is treated as failure.
                    string rolePrivilegeMessage = PrivilegeProxy.UpdateRolePrivilege(new RolePrivilege() { Id = rolePrivilegeId, DataScopeId = dataScopeId, RoleId = roleId });
                    if (!string.IsNullOrEmpty(rolePrivilegeMessage))
                    {
                        this.ModelState.AddModelError("RolePrivilegeListStatusMessage", Resources.RolesResource.s_DataScopeUpdate);
                        this.ViewData["EditRolePrivilegeId"] = null;
                    }
                    else
                    {
                        this.ModelState.AddModelError("RolePrivilegeListStatusMessage", Resources.RolesResource.e_DataScopeUpdate);
                    }
                }
            }
            catch (ArgumentException ex)
            {
                ExceptionService.HandleException(ex, _defaultPolicy);
                this.ModelState.AddModelError("RolePrivilegeListStatusMessage", Resources.RolesResource.e_ParameterEmptyOrNull);
            }
            catch (UnauthorizedAccessException ae)
            {
                ExceptionService.HandleException(ae, _defaultPolicy);
                this.ModelState.AddModelError("RolePrivilegeListStatusMessage", Resources.RolesResource.e_AccessDenied);
            }
            catch (PrivilegeException pe)
            {
                ExceptionService.HandleException(pe, _defaultPolicy);
                this.ModelState.AddModelError("RolePrivilegeListStatusMessage", Resources.RolesResource.e_DataScopeUpdate);
            }
            // Success and failure both re-render the full list with fresh assignments and a data
            // scope list preselected with the submitted value.
            SetRolePrivilegeList(roleId, roleName);
            GetDataScopeDetails(dataScopeId);
            return View("RolePrivilegeList");
        }

        #endregion

        #region DeletePrivilege

        /// <summary>
        /// Delete Privilege from Role
        /// </summary>
        /// <param name="roleName">To receive Role Name.</param>
        /// <param name="roleId">To receive RoleId.</param>
        /// <param name="rolePrivilegeId">To receive RolePrivilegeID.</param>
        /// <returns>ActionresultWhere in the control is to be navigated.</returns>
        public ActionResult DeleteRolePrivilege(string roleId, string rolePrivilegeId, string roleName)
        {
            try
            {
                // Deletes by the assignment id alone; roleId and roleName are used only to rebuild
                // the list afterwards.
                PrivilegeProxy.DeleteRolePrivilege(rolePrivilegeId);
                this.ModelState.AddModelError("RolePrivilegeListStatusMessage", Resources.RolesResource.s_PrivilegeDelete);
            }
            catch (ArgumentException ex)
            {
                ExceptionService.HandleException(ex, _defaultPolicy);
                this.ModelState.AddModelError("RolePrivilegeListStatusMessage", Resources.RolesResource.e_ParameterEmptyOrNull);
            }
            catch (UnauthorizedAccessException ae)
            {
                ExceptionService.HandleException(ae, _defaultPolicy);
                this.ModelState.AddModelError("RolePrivilegeListStatusMessage", Resources.RolesResource.e_AccessDenied);
            }
            catch (PrivilegeException pe)
            {
                ExceptionService.HandleException(pe, _defaultPolicy);
                this.ModelState.AddModelError("RolePrivilegeListStatusMessage", Resources.RolesResource.e_PrivilegeDelete);
            }
            catch (DataAccessException dde)
            {
                ExceptionService.HandleException(dde, _defaultPolicy);
                this.ModelState.AddModelError("RolePrivilegeListStatusMessage", Resources.RolesResource.e_PrivilegeDelete);
            }
            SetRolePrivilegeList(roleId, roleName);
            return View("RolePrivilegeList");
        }

        /// <summary>
        /// Get the privilege details for role
        /// </summary>
        /// <returns></returns>
        public object GetPrivilegeDetails()
        {
            // An empty role id means the role comes only from the posted RoleId and RoleName
            // fields; without them no assigned privileges are loaded.
            GetPrivilegeAndDataScopeDetails(string.Empty);
            return this.PartialView("PartialPrivilegeList");
        }
        #endregion

        /// <summary>
        /// Get the list of Data Scope
        /// </summary>
        private void GetDataScopeDetails(string dataScopeId)
        {
            try
            {
                // Builds the data scope drop-down with dataScopeId preselected. If the proxy
                // returns null, ViewData["DataScope"] is left unset.
                List<DataScope> dataScopeDetails = DataAccessProxy.GetAllDataScope();
                if (dataScopeDetails != null)
                    this.ViewData["DataScope"] = new SelectList(dataScopeDetails, "ID", "Name", dataScopeId);
            }
            catch (DataAccessException dde)
            {
                ExceptionService.HandleException(dde, _defaultPolicy);
                this.ModelState.AddModelError("RolePrivilegeListStatusMessage", Resources.RolesResource.e_DataScopeLoad);
            }
        }
        /// <summary>
        /// Get the RolePrivilege details for Role
        /// </summary>
        /// <param name="roleId">To receive RoleId.</param>
        /// <param name="roleName">To receive Role Name.</param>
        private void SetRolePrivilegeList(string roleId, string roleName)
        {
            // Echoed before the lookup so the view has them even when loading the assignments
            // fails.
            this.ViewData["RoleName"] = roleName;
            this.ViewData["RoleId"] = roleId;
            try
            {
                List<RolePrivilege> rolePrivilegeForRole = null;

                // Without a role id, or when the role has no assignments, RolePrivilegeForRole is
                // set to null.
                if (!string.IsNullOrEmpty(roleId))
                {
                    var rolePrivileges = PrivilegeProxy.GetPrivilegesForRoles(this.TenantId, new[] { roleId });

                    if (rolePrivileges != null && rolePrivileges.Count > 0)
                    {
                        rolePrivilegeForRole = rolePrivileges.Values.ToList();
                    }
                }
                this.ViewData["RolePrivilegeForRole"] = rolePrivilegeForRole;
            }
            catch (ArgumentException ex)
            {
                ExceptionService.HandleException(ex, _defaultPolicy);
                this.ModelState.AddModelError("RolePrivilegeListStatusMessage", Resources.RolesResource.e_ParameterEmptyOrNull);

            }
            catch (PrivilegeException pge)
            {
                ExceptionService.HandleException(pge, _defaultPolicy);
                this.ModelState.AddModelError("RolePrivilegeListStatusMessage", Resources.RolesResource.e_RolePrivilegeLoad);
            }
        }

        /// <summary>
        /// Get the module details and its privilege.
        /// </summary>
        /// <param name="roleId">To receive RoleId.</param>
        private void GetPrivilegeAndDataScopeDetails(string roleId)
        {
            try
            {
                string roleName = string.Empty;
                // Posted RoleId and RoleName replace the argument only when both fields are
                // present; otherwise the role name stays empty.
                if (Request.Form["RoleName"] != null && Request.Form["RoleId"] != null)
                {
                    roleId = Request.Form["RoleId"].ToString();
                    roleName = Request.Form["RoleName"].ToString();
                }

                this.ViewData["RoleName"] = roleName;
                this.ViewData["RoleId"] = roleId;
                List<Privilege> privileges = null;

                // Candidate privileges are searched only when a non-blank SearchString is posted,
                // and the trimmed text is echoed back. Without a search, NewPrivileges stays null.
                if (!string.IsNullOrWhiteSpace(Request.Form["SearchString"]))
                {
                    string searchString = Request.Form["SearchString"].ToString().Trim();
                    this.ViewData["SearchString"] = searchString;
                    privileges = PrivilegeProxy.GetPrivileges(searchString, this.TenantId);
                }
                if (!string.IsNullOrEmpty(roleId))
                {
                    var rolePrivileges = PrivilegeProxy.GetPrivilegesForRoles(this.TenantId, new[] { roleId });
                    if (rolePrivileges != null && rolePrivileges.Count > 0)
                    {
                        List<RolePrivilege> rolePrivilegeForRole =
rolePrivileges.Values.ToList();
                        this.ViewData["RolePrivilegeForRole"] =
rolePrivilegeForRole;
                        // Privileges the role already holds are removed from the search results.
                        // For example, results p1, p2, p3 with p2 assigned leave p1 and p3 as
                        // NewPrivileges.
                        if (privileges != null && privileges.Count > 0)
                        {
                            foreach (RolePrivilege rolePrivilege in
rolePrivilegeForRole)
                            {

                                foreach (Privilege privilege in
privileges)
                                {
                                    if (privilege.Id.Equals(rolePrivilege.PrivilegeId))
                                    {
                                        privileges.Remove(privilege);
                                        // Breaking right after Remove stops the inner foreach
                                        // before it advances over the changed list, which List<T>
                                        // enumeration would reject with an
                                        // InvalidOperationException. It also removes at most one
                                        // match per assignment.
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                this.ViewData["NewPrivileges"] = privileges;

                // Each remaining candidate gets its own DataScope_<id> drop-down with nothing
                // preselected, matching the field names AddRolePrivilege reads on post.
                List<DataScope> dataScopes = DataAccessProxy.GetAllDataScope();

                if (dataScopes != null)
                {
                    if (privileges != null && privileges.Count > 0)
                    {
                        foreach (Privilege privilege in
privileges)
                        {
                            this.ViewData["DataScope_" + privilege.Id] = new
SelectList(dataScopes, "ID", "Name");
                        }
                    }
                }
            }
            catch (ArgumentException ex)
            {
                ExceptionService.HandleException(ex, _defaultPolicy);
                this.ModelState.AddModelError("RolePrivilegeListStatusMessage", Resources.RolesResource.e_ParameterEmptyOrNull);

            }
            catch (PrivilegeException pge)
            {
                ExceptionService.HandleException(pge, _defaultPolicy);
                this.ModelState.AddModelError("RolePrivilegeListStatusMessage", Resources.RolesResource.e_PrivilegeDataScopeLoad);
            }
            catch (DataAccessException dde)
            {
                ExceptionService.HandleException(dde, _defaultPolicy);
                this.ModelState.AddModelError("RolePrivilegeListStatusMessage", Resources.RolesResource.e_PrivilegeDataScopeLoad);
            }
        }
            #endregion

        #region New License model functionalities.
        /// <summary>
        /// Get privileges for selected module and role.
        /// </summary>
        /// <param name="roleId">To receive RoleId.</param>
        /// <param name="moduleId">To receive ModuleId.</param>
        /// <param name="featureId">To receive FeatureId.</param>
        /// <param name="tenantId">To receive Tenant Id.</param>
        /// <returns></returns>
        public ActionResult GetAssignablePrivilegesForModule(string roleId, string moduleId, string featureId, string tenantId)
        {
            // Missing role, module or feature ids are collected as errors under one key, while a
            // missing tenantId falls back to the current tenant.
            if (string.IsNullOrEmpty(roleId))
            {
                this.ModelState.AddModelError("Error", Resources.RolesResource.e_RoleIdMandatory);
            }
            if (string.IsNullOrEmpty(moduleId))
            {
                this.ModelState.AddModelError("Error", Resources.RolesResource.e_ModuleIdMandatory);
            }
            if (string.IsNullOrEmpty(featureId))
            {
                this.ModelState.AddModelError("Error", Resources.RolesResource.e_FeatureIdMandatory);
            }
            if (string.IsNullOrEmpty(tenantId))
            {
                tenantId = this.TenantId;
            }
            // If any error was recorded, the proxies are skipped and the partial renders with only
            // the messages, leaving PrivilegeList unset.
            if (this.ModelState.IsValid)
            {
                try
                {
                    var rolePrivileges = PrivilegeProxy.GetPrivilegesForRoles(tenantId, new[] { roleId });
                    // Returns a dictionary keyed by privilege id for the chosen feature, the
                    // chosen module or, through "-1", all licensed modules.
                    var moduleFeaturePrivileges = GetPrivilegesByModuleFeature(tenantId, moduleId, featureId);

                    if (rolePrivileges != null && rolePrivileges.Count > 0
&& moduleFeaturePrivileges != null && moduleFeaturePrivileges.Count > 0)
                    {
                        // Removes what the role already holds, matched by privilege id, so only
                        // unassigned privileges remain.
                        foreach (var rolePrivilege in rolePrivileges)
                        {
                            moduleFeaturePrivileges.Remove(rolePrivilege.Value.PrivilegeId);
                        }
                    }

                    // Remaining privileges are limited to those the tenant license covers; with no
                    // license or no license privilege details, this filter is skipped. Example:
                    // module privileges p1, p2, p3, role holds p2, license covers p1 and p2, so
                    // the result is p1 only.
                    var licenseData = LicenseProxy.GetTenantLicense(tenantId);
                    if (licenseData != null && licenseData.LicensePrivilegeDetails !=
null)
                    {
                        var availablePrivileges = licenseData.LicensePrivilegeDetails.Keys.ToList();
                        moduleFeaturePrivileges =
moduleFeaturePrivileges.Where(x =>
availablePrivileges.Contains(x.Key)).ToDictionary(x => x.Key, y => y.Value);
                    }
                    this.ViewData["PrivilegeList"] = moduleFeaturePrivileges;
                }
                catch (ArgumentNullException ee)
                {
                    ExceptionService.HandleException(ee, _defaultPolicy);
                    this.ModelState.AddModelError("Error",
Resources.RolesResource.e_ParameterEmptyOrNull);
                }
                catch (ArgumentException ea)
                {
                    ExceptionService.HandleException(ea, _defaultPolicy);
                    this.ModelState.AddModelError("Error",
Resources.RolesResource.e_ParameterEmptyOrNull);
                }
                catch (UnauthorizedAccessException ae)
                {
                    ExceptionService.HandleException(ae, _defaultPolicy);
                    this.ModelState.AddModelError("Error",
Resources.RolesResource.e_AccessDenied);
                }
                catch (PrivilegeException pe)
                {
                    ExceptionService.HandleException(pe, _defaultPolicy);
                    this.ModelState.AddModelError("Error",
Resources.RolesResource.e_FetchPrivilege);
                }
                catch (LicenseException le)
                {
                    ExceptionService.HandleException(le, _defaultPolicy);
                    this.ModelState.AddModelError("Error",
Resources.RolesResource.e_FetchTenantLicense);
                }
            }
            return PartialView("PrivilegeList");
        }

        /// <summary>
        /// Get assigned privileges for selected module and role.
        /// </summary>
        /// <param name="roleId">To receive RoleId.</param>
        /// <param name="moduleId">To receive ModuleId.</param>
        /// <param name="featureId">To receive FeatureId.</param>
        /// <param name="tenantId">To receive Tenant Id.</param>
        /// <returns></returns>
        public ActionResult GetAssignedPrivilegesForModule(string roleId, string moduleId, string featureId, string tenantId)
        {
            if (string.IsNullOrEmpty(roleId))
            {
                this.ModelState.AddModelError("Error", Resources.RolesResource.e_RoleIdMandatory);
            }
            if (string.IsNullOrEmpty(moduleId))
            {
                this.ModelState.AddModelError("Error", Resources.RolesResource.e_ModuleIdMandatory);
            }
            if (string.IsNullOrEmpty(featureId))
            {
                this.ModelState.AddModelError("Error", Resources.RolesResource.e_FeatureIdMandatory);
            }
            if (string.IsNullOrEmpty(tenantId))
            {
                tenantId = this.TenantId;
            }
            if (this.ModelState.IsValid)
            {
                try
                {
                    var rolePrivileges = PrivilegeProxy.GetPrivilegesForRoles(tenantId, new[] { roleId });
                    Dictionary<string, Privilege> privileges = null;
                    var moduleFeaturePrivileges = GetPrivilegesByModuleFeature(tenantId, moduleId, featureId);

                    // Assigned privileges are the role's assignments that also appear in the
                    // module or feature privileges. For example, a role holding p2 and p4 against
                    // module p1, p2, p3 gives p2, whose full details are then fetched. This method
                    // applies no license filter.
                    if (rolePrivileges != null && rolePrivileges.Count > 0
&& moduleFeaturePrivileges != null && moduleFeaturePrivileges.Count > 0)
                    {
                        List<string> rolePrivilegeIdList = new List<string>();
                        foreach (var rolePrivilege in rolePrivileges)
                        {
                            if
(moduleFeaturePrivileges.ContainsKey(rolePrivilege.Value.PrivilegeId))
                            {
                                rolePrivilegeIdList.Add(rolePrivilege.Value.PrivilegeId);
                            }
                        }
                        if (rolePrivilegeIdList.Count > 0)
                            privileges = PrivilegeProxy.GetPrivileges(rolePrivilegeIdList.ToArray());
                    }
                    // Null when the role has no assignments, nothing matches, or the module lookup
                    // is empty.
                    this.ViewData["PrivilegeList"] = privileges;
                }
                catch (ArgumentNullException ee)
                {
                    ExceptionService.HandleException(ee, _defaultPolicy);
                    this.ModelState.AddModelError("Error",
Resources.RolesResource.e_ParameterEmptyOrNull);
                }
                catch (ArgumentException ea)
                {
                    ExceptionService.HandleException(ea, _defaultPolicy);
                    this.ModelState.AddModelError("Error",
Resources.RolesResource.e_ParameterEmptyOrNull);
                }
                catch (UnauthorizedAccessException ae)
                {
                    ExceptionService.HandleException(ae, _defaultPolicy);
                    this.ModelState.AddModelError("Error",
Resources.RolesResource.e_AccessDenied);
                }
                catch (PrivilegeException pe)
                {
                    ExceptionService.HandleException(pe, _defaultPolicy);
                    this.ModelState.AddModelError("Error",
Resources.RolesResource.e_FetchPrivilege);
                }
            }
            return PartialView("PrivilegeList");
        }

        /// <summary>
        /// Add privileges to role.
        /// </summary>
        /// <param name="roleId">To receive RoleId.</param>
        /// <param name="privilegeIds">To receive PrivilegeIds.</param>
        /// <param name="tenantId">To receive Tenant Id.</param>
        /// <returns></returns>
        public JsonResult AddPrivilegesToRole(string roleId, string[] privilegeIds, string tenantId)
        {
            // Only AJAX requests are served; any other request gets the e_InvalidRequest error
            // payload.
            if (Request.IsAjaxRequest())
            {
                // The role id is checked before the privilege ids, and each failure returns at
                // once with its own message.
                if (string.IsNullOrEmpty(roleId))
                {
                    return Json(new AjaxError { Error = Resources.RolesResource.e_RoleIdMandatory });
                }
                else if (privilegeIds == null || privilegeIds.Length == 0)
                {
                    return Json(new AjaxError { Error = Resources.RolesResource.e_PrivilegeIdMandatory });
                }

                if (string.IsNullOrEmpty(tenantId))
                {
                    tenantId = this.TenantId;
                }
                // This default message is returned if ModelState is already invalid from binding,
                // in which case nothing is attempted.
                string errorMessage = Resources.RolesResource.e_AddPrivilegeToRole;

                if (this.ModelState.IsValid)
                {
                    try
                    {
                        List<RolePrivilege> rolePrivileges = new List<RolePrivilege>();

                        foreach (string privilegeId in privilegeIds)
                        {
                            // Each id becomes an active assignment stamped with the current user
                            // and the server's local time.
                            rolePrivileges.Add(new RolePrivilege
                            {
                                RoleId = roleId,
                                TenantId = tenantId,
                                PrivilegeId = privilegeId,
                                CreatedBy = UserIdentity.UserId,
                                CreatedOn = DateTime.Now,
                                Status = true
                            });
                        }

                        PrivilegeProxy.AddPrivilegesToRole(tenantId, rolePrivileges);
                        // The success text is formatted with privilegeIds.Length, e.g. three
                        // submitted ids give 3.
                        return Json(new AjaxResult<string>(string.Format(CultureInfo.InvariantCulture, Resources.RolesResource.s_AddPrivilege, privilegeIds.Length)));
                    }
                    catch (ArgumentNullException ee)
                    {
                        ExceptionService.HandleException(ee, _defaultPolicy);
                        // For caught failures, the exception's own message is returned to the
                        // client in place of the default.
                        errorMessage = ee.Message;
                    }
                    catch (ArgumentException ea)
                    {
                        ExceptionService.HandleException(ea, _defaultPolicy);
                        errorMessage = ea.Message;
                    }
                    catch (UnauthorizedAccessException ae)
                    {
                        ExceptionService.HandleException(ae, _defaultPolicy);
                        errorMessage = ae.Message;
                    }
                    catch (PrivilegeException pe)
                    {
                        ExceptionService.HandleException(pe, _defaultPolicy);
                        errorMessage = pe.Message;
                    }
                }

                return Json(new AjaxError { Error = errorMessage });
            }

            return Json(new AjaxError { Error = Resources.RolesResource.e_InvalidRequest });
        }

        /// <summary>
        /// Delete assigned privileges for role.
        /// </summary>
        /// <param name="roleId">To receive RoleId.</param>
        /// <param name="privilegeIds">To receive PrivilegeIds.</param>
        /// <param name="tenantId">To receive Tenant Id.</param>
        /// <returns></returns>
        public JsonResult DeletePrivilegesFromRole(string roleId, string[] privilegeIds, string tenantId)
        {
            if (Request.IsAjaxRequest())
            {
                if (string.IsNullOrEmpty(roleId))
                {
                    return Json(new AjaxError { Error = Resources.RolesResource.e_RoleIdMandatory });
                }
                else if (privilegeIds == null || privilegeIds.Length == 0)
                {
                    return Json(new AjaxError { Error = Resources.RolesResource.e_PrivilegeIdMandatory });
                }

                if (string.IsNullOrEmpty(tenantId))
                {
                    tenantId = this.TenantId;
                }
                string errorMessage = Resources.RolesResource.e_DeletePrivilege;

                if (this.ModelState.IsValid)
                {
                    try
                    {
                        // All ids go to the proxy in one call. Only a PrivilegeException passes
                        // its own message to the client; other caught failures return the generic
                        // e_DeletePrivilege.
                        PrivilegeProxy.DeletePrivilegesForRole(tenantId, roleId, privilegeIds);
                        return Json(new AjaxResult<string>(string.Format(CultureInfo.InvariantCulture, Resources.RolesResource.s_DeletePrivilege, privilegeIds.Length)));
                    }
                    catch (ArgumentNullException ee)
                    {
                        ExceptionService.HandleException(ee, _defaultPolicy);
                        errorMessage = Resources.RolesResource.e_DeletePrivilege;
                    }
                    catch (ArgumentException ea)
                    {
                        ExceptionService.HandleException(ea, _defaultPolicy);
                        errorMessage = Resources.RolesResource.e_DeletePrivilege;
                    }
                    catch (UnauthorizedAccessException ae)
                    {
                        ExceptionService.HandleException(ae, _defaultPolicy);
                        errorMessage = Resources.RolesResource.e_DeletePrivilege;
                    }
                    catch (PrivilegeException pe)
                    {
                        ExceptionService.HandleException(pe, _defaultPolicy);
                        errorMessage = pe.Message;
                    }
                }
                return Json(new AjaxError { Error = errorMessage });
            }
            return Json(new AjaxError { Error = Resources.RolesResource.e_InvalidRequest });
        }

        /// <summary>
        /// Get privileges assigned and assignable for a role
        /// </summary>
        /// <param name="roleId">RoleId</param>
        /// <returns>Page viw</returns>
        public ActionResult ManagePrivilege(string roleId)
        {
            if (string.IsNullOrEmpty(roleId))
            {
                // An empty id gives HTTP 404 before any proxy call.
                return HttpNotFound("Invalid role identifier");
            }
            try
            {
                Role role = RoleProxy.GetRoleDetailsByRoleId(roleId);

                // A role object without an id is treated the same as no role.
                if (role == null || string.IsNullOrEmpty(role.RoleId))
                {
                    return HttpNotFound("Role not found!");
                }

                List<SelectListItem> lstModule = new List<SelectListItem>();
                Dictionary<string, NorbeVex.Model.LicenseManagement.Service> services = LicenseProxy.GetServicesByRoleId(roleId);

                // The "-1" entry stands for all modules; GetFeaturesByModule and
                // GetPrivilegesByModuleFeature expand that value.
                lstModule.Add(new SelectListItem { Value = "-1", Text = "- All -" });

                // Roles tied to services list the modules of those services; otherwise the modules
                // from the tenant license are offered.
                if (services != null && services.Count > 0)
                {
                    Dictionary<string, Dictionary<string, Module>> modules =
LicenseProxy.GetModuleByServiceIds(services.Keys.ToArray());

                    // A module shared by several services is listed once, by ModuleCode, in the
                    // order first met.
                    List<string> moduleIdFilterDuplicateContainer = new List<string>();

                    if (modules != null && modules.Count > 0)
                    {
                        foreach (Dictionary<string, Module> serviceModules in modules.Values)
                        {
                            serviceModules.Values.ToList().ForEach(module =>
                            {
                                if (!moduleIdFilterDuplicateContainer.Contains(module.ModuleCode))
                                {
                                    moduleIdFilterDuplicateContainer.Add(module.ModuleCode);
                                    lstModule.Add(new SelectListItem { Text = module.ModuleName, Value = module.ModuleCode });
                                }
                            });
                        }
                    }
                }
                else
                {
                    var tenantLicense = LicenseProxy.GetTenantLicense(this.TenantId);
                    if (tenantLicense != null && tenantLicense.LicenseModuleDetails != null && tenantLicense.LicenseModuleDetails.Count > 0)
                    {
                        // License modules are sorted by their key, which is also used as the
                        // option value.
                        lstModule.AddRange(tenantLicense.LicenseModuleDetails.Select(m => new SelectListItem { Text = m.Value.ModuleName, Value = m.Key }).OrderBy((t => t.Value)));
                    }
                }
                this.ViewData["RoleName"] = role.RoleName;
                this.ViewData["RoleId"] = role.RoleId;
                this.ViewData["Modules"] = lstModule;
            }
            catch (UnauthorizedAccessException ae)
            {
                ExceptionService.HandleException(ae, _defaultPolicy);
                // Access failures are logged and rethrown, so they leave the action instead of
                // rendering the page; a bare throw keeps the original stack trace.
                throw;
            }
            catch (RoleException re)
            {
                this.ModelState.AddModelError("Error", re.Message);
                ExceptionService.HandleException(re, _defaultPolicy);
            }
            catch (LicenseException le)
            {
                this.ModelState.AddModelError("Error", le.Message);
                ExceptionService.HandleException(le, _defaultPolicy);
            }
            catch (Exception ex)
            {
                // Any other exception puts its message into the view, after the more specific
                // handlers above have had their chance.
                this.ModelState.AddModelError("Error", ex.Message);
                ExceptionService.HandleException(ex, _defaultPolicy);
            }
            return View();
        }

        /// <summary>
        /// Gets the features by module.
        /// </summary>
        /// <param name="roleId">The role id.</param>
        /// <param name="moduleId">The module id.</param>
        /// <returns></returns>
        public JsonResult GetFeaturesByModule(string roleId, string moduleId)
        {
            // Errors come back as JSON payloads. None of these Json calls pass
            // JsonRequestBehavior.AllowGet, so MVC refuses to return them to GET requests.
            if (string.IsNullOrEmpty(roleId))
            {
                return Json(new AjaxError { Error = Resources.RolesResource.e_RoleIdMandatory });
            }
            if (string.IsNullOrEmpty(moduleId))
            {
                return Json(new AjaxError { Error = Resources.RolesResource.e_ModuleIdMandatory });
            }

            try
            {
                var tenantLicense = LicenseProxy.GetTenantLicense(this.TenantId);
                if (tenantLicense != null && tenantLicense.LicenseFeatureDetails != null)
                {
                    string[] moduleIdArray = { moduleId };

                    // "-1" widens the request to every module key in the tenant license.
                    if (moduleId == "-1")
                    {
                        moduleIdArray = tenantLicense.LicenseModuleDetails.Keys.ToArray();
                    }

                    // Only features whose codes appear in the tenant license are returned.
                    var licenseFeatures = tenantLicense.LicenseFeatureDetails.Keys.ToList();

                    Dictionary<string, Dictionary<string, Feature>> features =
LicenseProxy.GetFeatureByModuleIds(moduleIdArray);

                    if (features != null && features.Count > 0)
                    {
                        var mFeatures = new List<Feature>();
                        // Looping over moduleIdArray keeps features in the order of the requested
                        // modules and skips modules for which the proxy returned nothing.
                        foreach (var featureModuleId in moduleIdArray)
                        {
                            if (features.ContainsKey(featureModuleId) && features[featureModuleId] != null)
                            {
                                mFeatures.AddRange(features[featureModuleId].Values.Where(x => licenseFeatures.Contains(x.FeatureCode)));
                            }
                        }
                        // Each feature becomes a KeyValue of its name and code, e.g. name N and
                        // code F map to (N, F).
                        return
Json(mFeatures.Select(item => new KeyValue<string, string>(item.FeatureName, item.FeatureCode)));

                    }
                }
            }
            catch (ArgumentNullException ae)
            {
                ExceptionService.HandleException(ae, _defaultPolicy);
            }
            catch (ArgumentException ae)
            {
                ExceptionService.HandleException(ae, _defaultPolicy);
            }
            catch (UnauthorizedAccessException ae)
            {
                ExceptionService.HandleException(ae, _defaultPolicy);
            }
            catch (LicenseException le)
            {
                ExceptionService.HandleException(le, _defaultPolicy);
            }
            // Reached after any caught failure, and also when the license or its feature details
            // are missing or no features come back.
            return Json(new AjaxError { Error = Resources.RolesResource.e_FetchFeature });
        }

        /// <summary>
        /// Gets the privileges by module feature.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="moduleId">The module id.</param>
        /// <param name="featureId">The feature id.</param>
        /// <returns></returns>
        private static Dictionary<string, Privilege>
GetPrivilegesByModuleFeature(string tenantId, string moduleId, string featureId)
        {
            // A specific feature takes priority over the module. Module "-1" together with feature
            // "-1" means every module code in the tenant license; feature "-1" with module "m1"
            // queries m1 only.
            Dictionary<string, Privilege> privileges = null;

            #region Retrieving assignable privileges based on Module and Feature
            if (featureId != "-1")
            {
                privileges =
PrivilegeProxy.GetPrivilegesbyFeatureIds(new[] { featureId });
            }
            else
            {
                string[] moduleIdArray = null;
                if (moduleId != "-1")
                {
                    moduleIdArray = new[] { moduleId };
                }
                else
                {
                    var tenantLicense = LicenseProxy.GetTenantLicense(tenantId);
                    if (tenantLicense != null && tenantLicense.LicenseModuleDetails != null)
                    {
                        moduleIdArray = tenantLicense.LicenseModuleDetails.Values.Select(m => m.ModuleCode).ToArray();
                    }
                }
                // With no license module data the array stays null and the method returns null,
                // which callers treat as having no privileges.
                if (moduleIdArray != null)
                {
                    privileges =
PrivilegeProxy.GetPrivilegesbyModuleIds(moduleIdArray);
                }
            }
            #endregion

            return privileges;
        }
        #endregion

        #region Tenant role implementation

        /// <summary>
        /// Get all roles for a given tenant
        /// </summary>
        /// <param name="tenantId">Id of a tenant.</param>
        /// <returns>All the Roles for the specific tenant.</returns>
        public List<Role> GetRolesForTenant(string tenantId)
        {
            // Tenant roles and global roles are loaded in separate try blocks, so a failure in one
            // still returns the other's results.
            List<Role> allRoles = new List<Role>();
            try
            {
                // Tenant roles come from the tenantId argument. A null result leaves allRoles null
                // until the global step creates a list.
                allRoles = RoleProxy.GetTenantRoleDetails(tenantId);
                if (allRoles != null)
                {
                    //Removing product admin role
                    allRoles.RemoveAll(r =>
r.RoleId.Equals("GR$Product_Admin", StringComparison.Ordinal));
                }
            }
            catch (ArgumentNullException ae)
            {
                ExceptionService.HandleException(ae, _defaultPolicy);
            }
            catch (ArgumentException ae)
            {
                ExceptionService.HandleException(ae, _defaultPolicy);
            }
            catch (UnauthorizedAccessException ae)
            {
                ExceptionService.HandleException(ae, _defaultPolicy);
            }
            catch (RoleException re)
            {
                ExceptionService.HandleException(re, _defaultPolicy);
            }
            List<Role> allTenantRoles = null;
            try
            {
                // Global roles are looked up with this.TenantId and appended after the tenant
                // roles without deduplication.
                allTenantRoles =
RoleProxy.GetGlobalRolesByTenant(this.TenantId);
                if (allTenantRoles != null && allTenantRoles.Count > 0)
                {
                    if (allRoles == null)
                        allRoles = new List<Role>();
                    allRoles.AddRange(allTenantRoles);
                }
            }
            catch (ArgumentNullException ae)
            {
                ExceptionService.HandleException(ae, _defaultPolicy);
            }
            catch (ArgumentException ae)
            {
                ExceptionService.HandleException(ae, _defaultPolicy);
            }
            catch (UnauthorizedAccessException ae)
            {
                ExceptionService.HandleException(ae, _defaultPolicy);
            }
            catch (RoleException re)
            {
                ExceptionService.HandleException(re, _defaultPolicy);
            }

            // Returns null when the tenant lookup returned null and no global roles were found.
            return allRoles;
        }

        /// <summary>
        /// Return all the active Roles of a tenant.
        /// </summary>
        /// <returns>All Active Roles</returns>
        public JsonResult GetActiveTenantRoles()
        {
            // A null or empty result becomes a HandledError payload carrying e_NoRolesAvailable;
            // AllowGet lets both kinds of response reach GET requests.
            var roles = GetRolesForTenant(TenantId);

            if (roles == null || roles.Count < 1)
                return Json(new HandledError<string>
(Resources.RolesResource.e_NoRolesAvailable), JsonRequestBehavior.AllowGet);
            return Json(roles, JsonRequestBehavior.AllowGet);
        }
        #endregion
        /// <summary>
        /// True for ids starting with "GR$" (case-sensitive), except GR$Service_Admin, which is
        /// handled as a tenant role. So "GR$X" is global, while "gr$X" and "GR$Service_Admin" are
        /// not. A null id throws NullReferenceException.
        /// </summary>
        private static bool IsGlobalRole(string roleId)
        {
            return roleId.StartsWith("GR$", StringComparison.Ordinal) &&
!roleId.Equals("GR$Service_Admin", StringComparison.Ordinal);
        }
    }
}
