/*
 * Wraps the tenant user association DAL with Guard checks and fills in audit fields and roles. New
 * links take CreatedBy, and updates take UpdatedBy, from UserIdentity when the caller left them
 * null. After a link is added or updated, the given roles are written through IRoleService, but
 * only while the link's status is Approved or Accepted. The tenants a tenant can link with come
 * from ITenantRelationService rather than the DAL. Overloads without a tenant argument use
 * UserIdentity.TenantID, and overloads without roles pass null, so those calls change no roles.
 */
using System.Collections.Generic;
using NorbeVex.DAL.UserManagement;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Model.TenantManagement;
using NorbeVex.Model.UserManagement;
using NorbeVex.ServiceContracts.AccessControlManagement;
using NorbeVex.ServiceContracts.TenantManagement;
using NorbeVex.ServiceContracts.UserManagement;

namespace NorbeVex.Services.UserManagement
{
    /// <summary>
    /// The links between users and the tenants that share them (LinkByOtherTenantUsers), through
    /// the tenant user association DAL: a user asks a tenant, or a tenant's admin asks for a user,
    /// the other side answers; roles given with a link that is approved or accepted are the user's
    /// roles in the linking tenant. A tenant links with its parent and its active children.
    /// </summary>
    public class TenantUserAssociationService : ITenantUserAssociationService
    {
        /// <summary>
        /// The DAL is resolved again on every access, so the service keeps no DAL instance of its
        /// own.
        /// </summary>
        private static ITenantUserAssociationDAL AssociationDAL
        {
            get { return DALImplementationFactory.Resolve<ITenantUserAssociationDAL>(); }
        }

        #region Linkable tenants

        public Dictionary<string, LinkedTenantUsers> GetAllLinkableTenantDetails(string userId)
        {
            Guard.NullOrEmpty("userId", userId);
            return AssociationDAL.GetAllLinkedTenantsDetails(userId);
        }

        public Dictionary<string, LinkedTenantUsers> GetLinkedTenantsDetails(string userId, RequestStatus requestStatus)
        {
            Guard.NullOrEmpty("userId", userId);
            // ToString("F") sends the enum member's name as text, unlike the count methods, which
            // pass the RequestStatus value itself.
            return AssociationDAL.GetLinkedTenantsDetails(userId, requestStatus.ToString("F"));
        }

        public bool CanLinkWithOtherTenants(string tenantId)
        {
            // This is true when the tenant has at least one active immediate child, or a parent
            // that has a tenant code. A root tenant with no children gets false.
            return LinkableTenants(tenantId).Count > 0;
        }

        public Dictionary<string, TenantDetails> GetAllLinkableTenantDetails()
        {
            // The caller's tenant is taken from UserIdentity, so the result depends on who is
            // calling.
            return LinkableTenants(UserIdentity.TenantID);
        }

        #endregion

        #region Linked tenant users

        public LinkedTenantUsers GetLinkedTenantUserDetails(string linkedTenantUserId)
        {
            Guard.NullOrEmpty("linkedTenantUserId", linkedTenantUserId);
            return AssociationDAL.GetLinkedTenantUserDetails(linkedTenantUserId);
        }

        public int GetLinkedUserCount(string tenantId, RequestStatus requestStatus)
        {
            Guard.NullOrEmpty("tenantId", tenantId);
            return AssociationDAL.GetLinkedUserCount(tenantId, requestStatus);
        }

        public Dictionary<string, int> GetLinkedUserCount(string[] tenantIds, RequestStatus requestStatus)
        {
            Guard.NullOrEmptyEnumerable("tenantIds", tenantIds);
            return AssociationDAL.GetLinkedUserCount(tenantIds, requestStatus);
        }

        public void RemoveLinkedTenantUser(string linkedTenantUsersId)
        {
            Guard.NullOrEmpty("linkedTenantUsersId", linkedTenantUsersId);
            AssociationDAL.DeleteLinkedTenantsUser(linkedTenantUsersId);
        }

        /// <summary>
        /// Adds the link; a link of the user with the tenant in the same request status is refused.
        /// </summary>
        public string LinkOtherTenant(LinkedTenantUsers linkedTenantUsers)
        {
            Guard.Null("linkedTenantUsers", linkedTenantUsers);
            Guard.NullOrEmpty("linkedTenantUsers.TenantId", linkedTenantUsers.TenantId);
            Guard.NullOrEmpty("linkedTenantUsers.UserId", linkedTenantUsers.UserId);
            // The duplicate check is keyed on user, tenant and request status together. The same
            // user and tenant under a different status passes and adds a second link.
            if (AssociationDAL.CheckLinkExists(linkedTenantUsers.UserId, linkedTenantUsers.TenantId, linkedTenantUsers.RequestStatus))
            {
                throw new TenantUserAssociationException(string.Format("The user {0} is already linked with the tenant {1} as {2}.", linkedTenantUsers.UserId, linkedTenantUsers.TenantId, linkedTenantUsers.RequestStatus));
            }

            // A CreatedBy already set by the caller is kept. When it is null, the current user is
            // filled in.
            linkedTenantUsers.CreatedBy = linkedTenantUsers.CreatedBy ?? UserIdentity.UserId;
            return AssociationDAL.AddLinkedTenantsUser(linkedTenantUsers);
        }

        public string LinkOtherTenantUser(LinkedTenantUsers linkedTenantUsers, string tenantId)
        {
            Guard.Null("linkedTenantUsers", linkedTenantUsers);
            // A non-empty tenantId replaces the link's tenant. A null or empty one keeps
            // linkedTenantUsers.TenantId as it is.
            linkedTenantUsers.TenantId = string.IsNullOrEmpty(tenantId) ? linkedTenantUsers.TenantId : tenantId;
            return LinkOtherTenant(linkedTenantUsers);
        }

        public string LinkOtherTenantUser(LinkedTenantUsers linkedTenantUsers, string[] assignedRoles, string tenantId)
        {
            // The link is added before roles are assigned, so a refused duplicate throws before
            // any role changes. AssignRoles then reads the TenantId set just above.
            string linkId = LinkOtherTenantUser(linkedTenantUsers, tenantId);
            AssignRoles(linkedTenantUsers, assignedRoles);
            return linkId;
        }

        public void UpdateLinkedTenantsUser(LinkedTenantUsers linkedTenantUsers, string tenantId)
        {
            // Passes null roles, so only the link itself is written.
            UpdateLinkedTenantsUser(linkedTenantUsers, null, tenantId);
        }

        public void UpdateLinkedTenantsUser(LinkedTenantUsers linkedTenantUsers)
        {
            UpdateLinkedTenantsUser(linkedTenantUsers, null, UserIdentity.TenantID);
        }

        /// <summary>
        /// Writes the link's request status (the link keeps its own tenant).
        /// </summary>
        public void UpdateLinkedTenantsUser(LinkedTenantUsers linkedTenantUsers, string[] assignedRoles, string tenantId)
        {
            Guard.Null("linkedTenantUsers", linkedTenantUsers);
            Guard.NullOrEmpty("linkedTenantUsers.Id", linkedTenantUsers.Id);
            // A caller-supplied UpdatedBy wins. When it is null, the current user is used.
            linkedTenantUsers.UpdatedBy = linkedTenantUsers.UpdatedBy ?? UserIdentity.UserId;
            AssociationDAL.UpdateLinkedTenantsUser(linkedTenantUsers);
            // Roles follow the DAL update. The status written in that update decides whether the
            // roles apply, so an update to Approved can carry the roles in the same call.
            AssignRoles(linkedTenantUsers, assignedRoles);
        }

        public void UpdateLinkedTenantsUser(LinkedTenantUsers linkedTenantUsers, string[] assignedRoles)
        {
            UpdateLinkedTenantsUser(linkedTenantUsers, assignedRoles, UserIdentity.TenantID);
        }

        public void UpdateLinkedTenantsUserStatus(string identifier, bool status)
        {
            Guard.NullOrEmpty("identifier", identifier);
            AssociationDAL.DeactivateLinkedTenantsUser(identifier, status);
        }

        public Dictionary<string, LinkedTenantUsers> GetAllLinkedTenantUsers(string tenantId)
        {
            Guard.NullOrEmpty("tenantId", tenantId);
            return AssociationDAL.GetAllLinkedTenantUsers(tenantId);
        }

        public Dictionary<string, LinkedTenantUsers> GetLinkedTenantUsers(string tenantId, RequestStatus requestStatus)
        {
            Guard.NullOrEmpty("tenantId", tenantId);
            // RequestStatus.All returns every link of the tenant. Any other status asks the DAL
            // for that status only.
            return requestStatus == RequestStatus.All
                ? AssociationDAL.GetAllLinkedTenantUsers(tenantId)
                : AssociationDAL.GetLinkedTenantUsers(tenantId, requestStatus);
        }

        public Dictionary<string, Dictionary<string, LinkedTenantUsers>> GetLinkedTenantUsersByStatus(string tenantId, RequestStatus[] requestStatuses)
        {
            Guard.NullOrEmpty("tenantId", tenantId);
            return AssociationDAL.GetLinkedTenantUsersByStatus(tenantId, requestStatuses);
        }

        /// <summary>
        /// Whether the tenant holds active links with users of other tenants.
        /// </summary>
        public bool IsLinkedByOtherTenant(string tenantId)
        {
            // Every entry returned by GetAllLinkedTenantUsers counts, and an empty tenantId fails
            // in that method's Guard check.
            return GetAllLinkedTenantUsers(tenantId).Count > 0;
        }

        public bool CheckLinkExists(string userId, string tenantId, RequestStatus requestStatus)
        {
            Guard.NullOrEmpty("userId", userId);
            Guard.NullOrEmpty("tenantId", tenantId);
            return AssociationDAL.CheckLinkExists(userId, tenantId, requestStatus);
        }

        public void RemoveUserLink(string userId, string tenantId)
        {
            Guard.NullOrEmpty("userId", userId);
            Guard.NullOrEmpty("tenantId", tenantId);
            AssociationDAL.RemoveUserLink(userId, tenantId);
        }

        #endregion

        // The user's roles in the link's tenant become the given ones once the link is approved or accepted.
        private static void AssignRoles(LinkedTenantUsers link, string[] assignedRoles)
        {
            // Null or empty roles do nothing. So does any status other than Approved or Accepted,
            // even when roles are given.
            if (assignedRoles != null && assignedRoles.Length > 0
                && (link.RequestStatus == RequestStatus.Approved || link.RequestStatus == RequestStatus.Accepted))
            {
                // The roles are written for the link's user in the link's tenant, so they replace
                // that user's roles there rather than in the caller's tenant.
                ServiceLocator.Resolve<IRoleService>().UpdateUserRoles(link.UserId, assignedRoles, link.TenantId);
            }
        }

        private static Dictionary<string, TenantDetails> LinkableTenants(string tenantId)
        {
            Guard.NullOrEmpty("tenantId", tenantId);
            var relations = ServiceLocator.Resolve<ITenantRelationService>();
            // A null result from the children call becomes an empty dictionary, so the parent can
            // still be added. For example, two active children plus a parent with a code give
            // three entries.
            Dictionary<string, TenantDetails> tenants = relations.GetAllActiveImmediateChildTenants(tenantId) ?? new Dictionary<string, TenantDetails>();
            TenantDetails parent = relations.GetParentTenant(tenantId);
            // A parent without a tenant code is left out. A parent is stored under its TenantCode,
            // which overwrites a child entry that has the same key.
            if (parent != null && !string.IsNullOrEmpty(parent.TenantCode))
            {
                tenants[parent.TenantCode] = parent;
            }

            return tenants;
        }
    }
}
