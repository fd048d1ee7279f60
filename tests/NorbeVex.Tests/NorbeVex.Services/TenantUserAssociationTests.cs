/*
 * Takes one user-to-tenant link through its life with the association service from ServiceLocator.
 * The user requests the link and the request is found by its status and in listings keyed by user
 * and by tenant. It is then accepted and counted, and finally deactivated, after which it can no
 * longer be read. A second test checks that the same request made twice is refused.
 */
using System;
using NorbeVex.Library;
using NorbeVex.Model.UserManagement;
using NorbeVex.ServiceContracts.UserManagement;
using NorbeVex.Tests.SqlServer;
using Xunit;

namespace NorbeVex.Tests.Services
{
    /// <summary>Links of users with other tenants through the association service the locator finds, on the SQL Server stand-in.</summary>
    public class TenantUserAssociationTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own tenant and user
        /// ids and finds none of the rows another test wrote.
        /// </summary>
        private readonly string tenantId = Guid.NewGuid().ToString();
        private readonly string userId = Guid.NewGuid().ToString();

        private string Request(ITenantUserAssociationService service)
        {
            // Records a request made by the user with status Requested and returns the new link's
            // id, which the later lookups and updates use.
            return service.LinkOtherTenant(new LinkedTenantUsers { TenantId = tenantId, UserId = userId, RequestStatus = RequestStatus.Requested, RequestedBy = "User", CreatedBy = userId, Comments = "share my data" });
        }

        [Fact]
        public void AUsersRequestToATenantIsLinkedAnsweredAndDeactivated()
        {
            Assert.NotNull(SqlServerStandIn.ConnectionString);
            var service = ServiceLocator.Resolve<ITenantUserAssociationService>();

            string linkId = Request(service);

            Assert.True(service.CheckLinkExists(userId, tenantId, RequestStatus.Requested));
            Assert.Equal("share my data", service.GetAllLinkedTenantUsers(tenantId)[userId].Comments);
            // The tenant's listing is keyed by user id, and the user's listing of linkable tenants
            // is keyed by tenant id.
            Assert.Equal(linkId, service.GetAllLinkableTenantDetails(userId)[tenantId].Id);
            LinkedTenantUsers link = service.GetLinkedTenantUserDetails(linkId);
            link.RequestStatus = RequestStatus.Accepted;
            service.UpdateLinkedTenantsUser(link, tenantId);
            Assert.True(service.CheckLinkExists(userId, tenantId, RequestStatus.Accepted));
            Assert.Equal(1, service.GetLinkedUserCount(tenantId, RequestStatus.Accepted));

            // Passing false deactivates the link: afterwards GetLinkedTenantUserDetails returns
            // null and the tenant counts as linked by no other tenant.
            service.UpdateLinkedTenantsUserStatus(linkId, false);
            Assert.Null(service.GetLinkedTenantUserDetails(linkId));
            Assert.False(service.IsLinkedByOtherTenant(tenantId));
        }

        [Fact]
        public void ASecondRequestOfTheSameLinkIsRefused()
        {
            Assert.NotNull(SqlServerStandIn.ConnectionString);
            var service = ServiceLocator.Resolve<ITenantUserAssociationService>();
            Request(service);

            // The second Request uses the same tenant and user ids as the first.
            Assert.Throws<TenantUserAssociationException>(() => Request(service));
        }
    }
}
