/*
 * Exposes tenant-to-user link operations as static pass-through calls to
 * ITenantUserAssociationService: listing linkable and linked tenants, counting links, and
 * creating, updating, checking and removing links. Each method resolves the service through
 * ServiceLocator.Resolve<T>() at call time and returns its result untouched, so the class keeps no
 * state and its calls have no required order. Several proxy names differ from the service methods
 * they reach, and one overload fixes the status filter to RequestStatus.All.
 */
using System.Collections.Generic;
using System.Linq;
using NorbeVex.Library;
using NorbeVex.Model.UserManagement;
using NorbeVex.ServiceContracts.UserManagement;
using NorbeVex.Model.TenantManagement;

namespace NorbeVex.ServiceProxies.UserManagement
{
    public static class TenantUserAssociationProxy
    {
        /// <summary>
        /// Returns LinkedTenantUsers values keyed by string, while the parameterless overload near
        /// the end returns TenantDetails values, so the two are not interchangeable despite the
        /// shared name.
        /// </summary>
        public static Dictionary<string, LinkedTenantUsers> GetAllLinkableTenantDetails(string userId)
        {
            // Every method in this class uses the generic Resolve<T>() rather than
            // GetServiceImplementation with a cast, so no explicit cast can fail here.
            return ServiceLocator.Resolve<ITenantUserAssociationService>().GetAllLinkableTenantDetails(userId);
        }

        /// <summary>
        /// To get linked tenant using count
        /// </summary>
        /// <param name="tenantId">Tenant Id</param>
        /// <param name="requestStatus">Request Status</param>
        /// <returns>Count of linked tenants</returns>
        public static int GetLinkedUserCount(string tenantId, RequestStatus requestStatus)
        {
            return ServiceLocator.Resolve<ITenantUserAssociationService>().GetLinkedUserCount(tenantId, requestStatus);
        }

        /// <summary>
        /// To get count for all tenants
        /// </summary>
        /// <param name="tenantIds">Tenant Ids</param>
        /// <param name="requestStatus">Request Status</param>
        /// <returns>Count of tenants</returns>
        public static Dictionary<string, int> GetLinkedUserCount(string[] tenantIds, RequestStatus requestStatus)
        {
            // This is the batch form of the count above: a single service call takes all the ids
            // and returns a string-keyed dictionary of counts, instead of looping over the
            // single-tenant overload.
            return ServiceLocator.Resolve<ITenantUserAssociationService>().GetLinkedUserCount(tenantIds, requestStatus);
        }

        public static Dictionary<string, LinkedTenantUsers> GetLinkedTenantDetails(string userId, RequestStatus requestStatus)
        {
            return ServiceLocator.Resolve<ITenantUserAssociationService>().GetLinkedTenantsDetails(userId, requestStatus);
        }

        /// <summary>
        /// Three overloads reach the service differently. This one calls LinkOtherTenant, and the
        /// other two call LinkOtherTenantUser with a tenant id and, in one case, a role array; each
        /// returns the service's string result unchanged.
        /// </summary>
        public static string LinkOtherTenantsUser(LinkedTenantUsers linkedTenantUsers)
        {
            return ServiceLocator.Resolve<ITenantUserAssociationService>().LinkOtherTenant(linkedTenantUsers);
        }

        public static string LinkOtherTenantsUser(LinkedTenantUsers linkedTenantUsers, string tenantId)
        {
            return ServiceLocator.Resolve<ITenantUserAssociationService>().LinkOtherTenantUser(linkedTenantUsers, tenantId);
        }

        public static string LinkOtherTenantsUser(LinkedTenantUsers linkedTenantUsers, string[] assignableRoles, string tenantId)
        {
            return ServiceLocator.Resolve<ITenantUserAssociationService>().LinkOtherTenantUser(linkedTenantUsers, assignableRoles, tenantId);
        }

        /// <summary>
        /// The four UpdateLinkedTenantsUser overloads map one-to-one onto same-named service
        /// overloads and differ only in whether a tenant id and an assigned-role array are passed.
        /// </summary>
        public static void UpdateLinkedTenantsUser(LinkedTenantUsers linkedTenantUsers, string tenantId)
        {
            ServiceLocator.Resolve<ITenantUserAssociationService>().UpdateLinkedTenantsUser(linkedTenantUsers, tenantId);
        }

        public static void UpdateLinkedTenantsUser(LinkedTenantUsers linkedTenantUsers)
        {
            ServiceLocator.Resolve<ITenantUserAssociationService>().UpdateLinkedTenantsUser(linkedTenantUsers);
        }

        public static void UpdateLinkedTenantsUser(LinkedTenantUsers linkedTenantUsers, string[] assignedRoles)
        {
            ServiceLocator.Resolve<ITenantUserAssociationService>().UpdateLinkedTenantsUser(linkedTenantUsers, assignedRoles);
        }

        public static void UpdateLinkedTenantsUser(LinkedTenantUsers linkedTenantUsers, string[] assignedRoles, string tenantId)
        {
            ServiceLocator.Resolve<ITenantUserAssociationService>().UpdateLinkedTenantsUser(linkedTenantUsers, assignedRoles, tenantId);
        }

        public static void UpdateLinkedTenantsUserStatus(string identifier, bool status)
        {
            // The identifier and flag are forwarded as given; what true and false mean is decided
            // by the service.
            ServiceLocator.Resolve<ITenantUserAssociationService>().UpdateLinkedTenantsUserStatus(identifier, status);
        }

        public static Dictionary<string, LinkedTenantUsers> GetAllLinkedTenantUsers(string tenantId)
        {
            return ServiceLocator.Resolve<ITenantUserAssociationService>().GetAllLinkedTenantUsers(tenantId);
        }

        /// <summary>
        /// To get the requested, accepted and rejected tenant users
        /// </summary>
        /// <param name="tenantId"> Tenant Id</param>
        /// <returns>Dictionary</returns>
        public static Dictionary<string, LinkedTenantUsers> GetLinkedTenantUsers(string tenantId)
        {
            // Fixes the filter to RequestStatus.All, so this overload takes no status; use the
            // array overload below to narrow the result by status.
            return ServiceLocator.Resolve<ITenantUserAssociationService>().GetLinkedTenantUsers(tenantId, RequestStatus.All);
        }

        public static bool CanLinkWithOtherTenants(string tenantId)
        {
            return ServiceLocator.Resolve<ITenantUserAssociationService>().CanLinkWithOtherTenants(tenantId);
        }

        public static LinkedTenantUsers GetLinkedTenantUserDetails(string linkedTenantUserId)
        {
            return ServiceLocator.Resolve<ITenantUserAssociationService>().GetLinkedTenantUserDetails(linkedTenantUserId);
        }

        public static Dictionary<string, Dictionary<string, LinkedTenantUsers>> GetLinkedTenantUsers(string tenantId, RequestStatus[] requestStatuses)
        {
            // Calls GetLinkedTenantUsersByStatus, which returns a two-level string-keyed
            // dictionary of LinkedTenantUsers rather than the flat dictionary of the
            // single-argument overload.
            return ServiceLocator.Resolve<ITenantUserAssociationService>().GetLinkedTenantUsersByStatus(tenantId, requestStatuses);
        }

        public static bool CheckLinkExists(string userId, string tenantId, RequestStatus requestStatus)
        {
            // Unlike IsLinkedByOtherTenant, which takes only a tenant id, this check takes a user,
            // a tenant and a status, so it answers for one specific link.
            return ServiceLocator.Resolve<ITenantUserAssociationService>().CheckLinkExists(userId, tenantId, requestStatus);
        }

        /// <summary>
        /// To check whether the user is linked by other tenants
        /// </summary>
        /// <param name="tenantId">Tenant Id</param>
        /// <returns>True/False</returns>
        public static bool IsLinkedByOtherTenant(string tenantId)
        {
            return ServiceLocator.Resolve<ITenantUserAssociationService>().IsLinkedByOtherTenant(tenantId);
        }

        /// <summary>
        /// To get all linkable tenants details
        /// </summary>
        /// <returns>Dictionary of tenants</returns>
        public static Dictionary<string, TenantDetails> GetAllLinkableTenantDetails()
        {
            // Shares its name with the first method but takes no user id and returns TenantDetails
            // values; overload resolution picks this one only for a call with no arguments.
            return ServiceLocator.Resolve<ITenantUserAssociationService>().GetAllLinkableTenantDetails();
        }

        public static void RemoveUserLink(string userId, string tenantId)
        {
            // Returns nothing, so the caller learns nothing about whether a link was present
            // before removal.
            ServiceLocator.Resolve<ITenantUserAssociationService>().RemoveUserLink(userId, tenantId);
        }
    }
}
