/*
 * Lets users and tenant administrators manage links that share a user across tenants. A user can
 * ask another tenant for access, an admin can link another tenant's user with roles, and either
 * side can deny or cancel a link. Each action calls the association proxy, records an outcome in
 * ModelState under TenantSuccessMessage or TenantErrorMessage, then refills ViewData through one
 * of two private loaders before rendering. LinkedTenantsList loads the current user's tenant links
 * for the user-side views, while RequstedUsersList loads the current tenant's links for the
 * admin-side views. Before an existing link is changed, IsCurrentUserOrTenantLink checks that it
 * belongs to the current tenant or user.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Web.Mvc;
using NorbeVex;
using NorbeVex.Library;
using NorbeVex.Model.UserManagement;
using NorbeVex.ServiceContracts.UserManagement;
using NorbeVex.ServiceProxies.SettingsManagement;
using NorbeVex.ServiceProxies.UserManagement;
using NorbeVex.View;
using Resources;

namespace TormeLia.Controllers
{
    /// <summary>
    /// Handles tenant association functionality.
    /// </summary>
    public class TenantUserAssociationController : CelloController
    {
        /// <summary>
        /// Returns the view with parent tenantlist and response view.
        /// </summary>
        /// <returns></returns>
        public ActionResult LinkedByOtherTenantsList()
        {

            // Sharing is allowed only when the current tenant's settings carry a ShareUsers
            // attribute that parses as true. Missing settings, a null attribute map or an empty
            // one all end in the no-sharing message with sharedUsers set to false.
            var tenantSettings = TenantSettingsProxy.GetTenantSettings(UserIdentity.TenantID);

            if (tenantSettings == null || tenantSettings.Setting == null || tenantSettings.Setting.Attributes == null ||
                tenantSettings.Setting.Attributes.Count < 1)
            {
                ViewData["sharedUsers"] = false;
                ModelState.AddModelError("TenantErrorMessage", TenantUserAssociationResource.m_nousersharing);
                return View();
            }

            // bool.Parse accepts only true or false text, ignoring case and surrounding
            // whitespace, and throws on any other value.
            if (tenantSettings.Setting.Attributes.ContainsKey("ShareUsers") &&
                bool.Parse(tenantSettings.Setting.Attributes["ShareUsers"]))
            {
                // The lists are loaded only when sharing is on, so otherwise the view gets no
                // LinkedTenants or request lists in ViewData.
                LinkedTenantsList();
                ViewData["sharedUsers"] = true;
            }
            else
            {
                ViewData["sharedUsers"] = false;
                ModelState.AddModelError("TenantErrorMessage", TenantUserAssociationResource.m_nousersharing);
            }
            return View();

        }

        /// <summary>
        /// Returns the view with link tenant user list.
        /// </summary>
        /// <returns></returns>
        public ActionResult OtherTenantUsersList()
        {
            // Fills RequstByUser and RequstByAdmin for the current tenant before rendering.
            RequstedUsersList();
            return View();
        }
        /// <summary>
        /// Requesting the Parent Tenant to share the user data.
        /// </summary>
        /// <param name="comments">The comments.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="status">The status.</param>
        /// <param name="linkedId">The linked id.</param>
        /// <returns>The view for current user.</returns>
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult RequestTenant(string comments, string tenantId, string status, string linkedId)
        {
            // A user-initiated request targets another tenant for the current user, starts as
            // Requested and is tagged User, which the loaders use to keep it out of the admin-made
            // bucket.
            var linkedTenantUser = new LinkedTenantUsers();
            linkedTenantUser.TenantId = tenantId;
            linkedTenantUser.UserId = UserIdentity.UserId;
            linkedTenantUser.CreatedBy = UserIdentity.UserId;
            linkedTenantUser.RequestStatus = RequestStatus.Requested;
            linkedTenantUser.Comments = comments;
            linkedTenantUser.RequestedBy = "User";


            try
            {
                // Resending after a cancellation first deactivates the old link, but only when
                // status matches Cancelled exactly (case-sensitive) and the stored link belongs to
                // the current tenant or user. Otherwise the old link is left as it is and a new
                // one is still created.
                if (status == RequestStatus.Cancelled.ToString() && !string.IsNullOrEmpty(linkedId)
                    && IsCurrentUserOrTenantLink(TenantUserAssociationProxy.GetLinkedTenantUserDetails(linkedId)))
                {
                    TenantUserAssociationProxy.UpdateLinkedTenantsUserStatus(linkedId, false);
                }
                // Any exception from the status update or from this call lands in the catch, so a
                // failed deactivation also skips creating the new link.
                TenantUserAssociationProxy.LinkOtherTenantsUser(linkedTenantUser);
                ModelState.AddModelError("TenantSuccessMessage", TenantUserAssociationResource.s_RequestSent);
            }
            catch (Exception)
            {
                ModelState.AddModelError("TenantErrorMessage", TenantUserAssociationResource.e_RequestSend);
            }
            // Runs after both success and failure so the list view always has fresh data beside
            // the message.
            LinkedTenantsList();
            return View("LinkedByOtherTenantsList");
        }

        /// <summary>
        /// Requesting the linked tenant user to share data.
        /// </summary>
        /// <param name="comments">The comments.</param>
        /// <param name="userId">The user id.</param>
        /// <param name="status">The status.</param>
        /// <param name="linkedId">The linked id.</param>
        /// <param name="roles">The roles.</param>
        /// <returns>The view for current user.</returns>
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult RequestUser(string comments, string userId, string status, string linkedId, string[] roles)
        {
            // An admin link pulls another tenant's user into the current tenant and is approved at
            // once, unlike the Requested status of a user's own request.
            var linkedTenantUser = new LinkedTenantUsers
            {
                TenantId = UserIdentity.TenantID,
                UserId = userId,
                CreatedBy = UserIdentity.UserId,
                RequestStatus = RequestStatus.Approved,
                Comments = comments,
                RequestedBy = "Admin"
            };

            try
            {
                // Here the Cancelled check ignores case and uses the F (name) format, so
                // "cancelled" also qualifies.
                if (status.Equals(RequestStatus.Cancelled.ToString("F"), StringComparison.OrdinalIgnoreCase) && !string.IsNullOrEmpty(linkedId)
                    && IsCurrentUserOrTenantLink(TenantUserAssociationProxy.GetLinkedTenantUserDetails(linkedId)))
                {
                    TenantUserAssociationProxy.UpdateLinkedTenantsUserStatus(linkedId, false);
                }
                // The roles and the current tenant id go to the proxy together with the new link.
                TenantUserAssociationProxy.LinkOtherTenantsUser(linkedTenantUser, roles, UserIdentity.TenantID);
                RequstedUsersList();
                return View("OtherTenantUsersList");
            }
            catch (Exception)
            {
                ModelState.AddModelError("TenantErrorMessage", TenantUserAssociationResource.e_RequestSend);
                RequstedUsersList();
                return View("OtherTenantUsersList");
            }
        }

        /// <summary>
        /// Request the details of parent tenant by child tenant.
        /// </summary>
        /// <param name="linkedTenantUsersId">The linked tenant users id.</param>
        /// <param name="status">The status.</param>
        /// <param name="userId">The user id.</param>
        /// <param name="requestedBy">The requested by.</param>
        /// <param name="roles">The roles.</param>
        /// <returns>The view with tenant details.</returns>
        public ActionResult RespondRequest(string linkedTenantUsersId, string status, string userId, string requestedBy, string[] roles)
        {
            // An empty link id stops before any lookup and shows the admin partial with an error
            // under the empty key.
            if (string.IsNullOrEmpty(linkedTenantUsersId))
            {
                ModelState.AddModelError(string.Empty, "Invalid Link Id");
                RequstedUsersList();
                return PartialView("OtherTenantUsers");
            }

            var tenatDetails = TenantUserAssociationProxy.GetLinkedTenantUserDetails(linkedTenantUsersId);

            // The link must exist, name a tenant and belong to the current tenant or user, so a
            // caller cannot change an unrelated link by passing its id.
            if (tenatDetails == null || string.IsNullOrEmpty(tenatDetails.TenantId) || !IsCurrentUserOrTenantLink(tenatDetails))
            {
                ModelState.AddModelError(string.Empty, "Invalid Association");
                RequstedUsersList();
                return PartialView("OtherTenantUsers");
            }
            tenatDetails.RequestedBy = requestedBy;
            tenatDetails.UpdatedBy = UserIdentity.UserId;

            // Only Denied or Cancelled, in any case, change the status. Any other value, such as
            // Approved, returns the list without updating anything.
            if (status.Equals(RequestStatus.Denied.ToString(), StringComparison.OrdinalIgnoreCase))
                tenatDetails.RequestStatus = RequestStatus.Denied;
            else if (status.Equals(RequestStatus.Cancelled.ToString(), StringComparison.OrdinalIgnoreCase))
                tenatDetails.RequestStatus = RequestStatus.Cancelled;
            else
            {
                RequstedUsersList();
                return PartialView("OtherTenantUsers");
            }

            try
            {
                // LicenseLimitException shows its own message, while association and other
                // failures share the formatted e_Response text with the status filled in.
                TenantUserAssociationProxy.UpdateLinkedTenantsUser(tenatDetails, roles, UserIdentity.TenantID);
                ModelState.AddModelError("TenantSuccessMessage", string.Format(CultureInfo.CurrentCulture, TenantUserAssociationResource.s_successfull, status));
            }
            catch (TenantUserAssociationException)
            {
                ModelState.AddModelError("TenantErrorMessage", string.Format(CultureInfo.CurrentCulture, TenantUserAssociationResource.e_Response, status));
            }
            catch (LicenseLimitException lex)
            {
                ModelState.AddModelError("TenantErrorMessage", lex.Message);
            }
            catch (Exception)
            {
                ModelState.AddModelError("TenantErrorMessage", string.Format(CultureInfo.CurrentCulture, TenantUserAssociationResource.e_Response, status));
            }

            // The view depends on who responded. When userId is the current user, the user-side
            // RequestByTenant view is shown with the linked tenants. Any other user id means an
            // admin acted, so the tenant's requested-users partial is refreshed instead.
            if (!userId.Equals(UserIdentity.UserId, StringComparison.OrdinalIgnoreCase))
            {
                RequstedUsersList();
                return PartialView("OtherTenantUsers");
            }

            LinkedTenantsList();
            return View("RequestByTenant");
        }

        /// <summary>
        /// Comparison ignores case, and a null link never matches.
        /// </summary>
        private bool IsCurrentUserOrTenantLink(LinkedTenantUsers link)
        {
            return link != null
                && (string.Equals(link.TenantId, UserIdentity.TenantID, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(link.UserId, UserIdentity.UserId, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Fills LinkedTenants, RequstByUser and RequstByAdmin from the tenants linkable by the
        /// current user, keyed by tenant id.
        /// </summary>
        private void LinkedTenantsList()
        {
            var userId = UserIdentity.UserId;
            try
            {
                var linkedTenants = TenantUserAssociationProxy.GetAllLinkableTenantDetails(userId);

                // The current tenant is dropped only when no session tenant is set, while the
                // logged-in user's home tenant is dropped in either case. For example, with
                // TenantID T1, LoggedInUserTenantId T2 and no session tenant, both T1 and T2 leave
                // the list.
                if (linkedTenants.ContainsKey(UserIdentity.TenantID) && string.IsNullOrEmpty(UserIdentity.SessionTenantID))
                {
                    linkedTenants.Remove(UserIdentity.TenantID);
                }

                if (linkedTenants.ContainsKey(UserIdentity.LoggedInUserTenantId))
                {
                    linkedTenants.Remove(UserIdentity.LoggedInUserTenantId);
                }

                var byUser = new Dictionary<string, LinkedTenantUsers>();
                var byAdmin = new Dictionary<string, LinkedTenantUsers>();

                foreach (var item in linkedTenants)
                {
                    // Links tagged Admin go into byUser and all others into byAdmin, so
                    // RequstByAdmin ends up holding admin-made links and RequstByUser the rest.
                    if (item.Value.RequestedBy == "Admin")
                        byUser.Add(item.Key, item.Value);
                    else
                        byAdmin.Add(item.Key, item.Value);
                }

                // LinkedTenants and RequstByUser receive the same non-admin links.
                ViewData["LinkedTenants"] = byAdmin.Values.ToList();
                ViewData["RequstByUser"] = byAdmin.Values.ToList();
                ViewData["RequstByAdmin"] = byUser.Values.ToList();
            }
            catch (Exception)
            {

                // Any failure returns silently with these ViewData keys left unset, so the views
                // get no lists in that case.
                return;
            }

        }

        /// <summary>
        /// Does the same Admin split as LinkedTenantsList, but over all links held by the current
        /// tenant, with no tenant filtering and no LinkedTenants entry.
        /// </summary>
        private void RequstedUsersList()
        {
            var tenantId = UserIdentity.TenantID;
            try
            {
                var linkedTenantUsers = TenantUserAssociationProxy.GetAllLinkedTenantUsers(tenantId);

                var byUser = new Dictionary<string, LinkedTenantUsers>();
                var byAdmin = new Dictionary<string, LinkedTenantUsers>();

                foreach (var item in linkedTenantUsers)
                {
                    if (item.Value.RequestedBy == "Admin")
                        byUser.Add(item.Key, item.Value);
                    else
                        byAdmin.Add(item.Key, item.Value);
                }

                ViewData["RequstByUser"] = byAdmin.Values.ToList();
                ViewData["RequstByAdmin"] = byUser.Values.ToList();
            }
            catch (Exception)
            {
                // Errors are swallowed, leaving both keys unset.
                return;
            }

        }

    }
}
