/*
 * Checks that an endpoint added through the endpoint manager from the service locator keeps its
 * REST request settings and is found by name only within its own tenant. The thread's principal is
 * set first, with the Add_Endpoint and View_Endpoint privileges, then the endpoint is added, read
 * back by name and looked up again under an unrelated tenant.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using NorbeVex.Integration;
using NorbeVex.Integration.ServiceContracts;
using NorbeVex.Library;
using NorbeVex.Tests.SqlServer;
using Xunit;

namespace NorbeVex.Tests.Integration
{
    /// <summary>A tenant's service endpoints through the endpoint manager, on the SQL Server stand-in.</summary>
    public class ServiceEndpointTests
    {
        [Fact]
        public void ARestEndpointIsStoredWithItsRequestAndFoundByName()
        {
            // Fails at once with a plain assertion when no connection string is configured, rather
            // than deeper inside the manager.
            Assert.NotNull(SqlServerStandIn.ConnectionString);
            // A new tenant id on each run keeps this endpoint apart from any "Rates" endpoint that
            // earlier runs left behind.
            string tenantId = Guid.NewGuid().ToString();
            Thread.CurrentPrincipal = new SignalRPrincipal(new SignalRIdentity(tenantId, "user-1", "anna"), new string[0], new[] { "Add_Endpoint", "View_Endpoint" }, null, new Dictionary<string, string>());
            var manager = ServiceLocator.Resolve<ICelloServiceEndpointManager>();
            string id = manager.AddServiceEndpoint(new CelloServiceEndpoint
            {
                Name = "Rates",
                TenantId = tenantId,
                EndpointAddress = "http://127.0.0.1:9/rates",
                CreatedBy = "user-1",
                RestMetadata = new RestMetadata { RequestTimeout = 30, HeaderParameters = new Dictionary<string, string> { { "Accept", "text/xml" } } }
            });

            CelloServiceEndpoint endpoint = manager.GetServiceEndpointByName("Rates", tenantId);
            Assert.Equal(id, endpoint.Id);
            Assert.Equal(30, endpoint.RestMetadata.RequestTimeout);
            Assert.Equal("text/xml", endpoint.RestMetadata.HeaderParameters["Accept"]);
            // The same name under a new, unknown tenant must come back null, so the lookup is
            // scoped by tenant and not by name alone.
            Assert.Null(manager.GetServiceEndpointByName("Rates", Guid.NewGuid().ToString()));
        }
    }
}
