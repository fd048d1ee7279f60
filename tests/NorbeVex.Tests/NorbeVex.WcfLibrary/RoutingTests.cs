/*
 * Tests that registering a tenant's service makes the tenant filter table match that tenant's
 * messages and point the router's endpoint at the registered address, and that unregistering stops
 * the match. A message with an empty tenant id, or with no UserContext header at all, matches
 * nothing. Handlers on the static Routing and Unregistered events collect strings into local
 * lists, which the assertions then search. The first test's order matters: register, then match,
 * then unregister, then match again.
 */
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using NorbeVex.Library;
using NorbeVex.WcfLibrary;
using Xunit;

namespace NorbeVex.Tests.WcfLibrary
{
    /// <summary>
    /// A tenant's service registered through the registration service, then a message of that
    /// tenant routed by the router's tenant filter table to the registered address.
    /// </summary>
    public class RoutingTests
    {
        private const string Action = "http://norbevex/IOrderService/GetOrder";

        /// <summary>
        /// Builds a SOAP 1.2 WS-Addressing message carrying a UserContext header with the given
        /// tenant id, in the namespace of the UserContext type.
        /// </summary>
        private static Message OrderMessage(string tenantId)
        {
            var message = Message.CreateMessage(MessageVersion.Soap12WSAddressing10, Action);
            message.Headers.Add(MessageHeader.CreateHeader("UserContext", typeof(UserContext).Namespace, new UserContext { TenantID = tenantId }));
            return message;
        }

        /// <summary>
        /// A single router endpoint on the registration contract at a default address; a successful
        /// match rewrites this endpoint, as the first test checks.
        /// </summary>
        private static List<ServiceEndpoint> RouterEndpoints()
        {
            return new List<ServiceEndpoint>
            {
                new ServiceEndpoint(ContractDescription.GetContract(typeof(IRegistrationService)), new BasicHttpBinding(), new EndpointAddress("http://127.0.0.1:8000/default"))
            };
        }

        [Fact]
        public void RegisteredTenantServiceReceivesItsTenantsMessagesUntilUnregistered()
        {
            IMessageFilterTable<IEnumerable<ServiceEndpoint>> table = new TenantMessageFilterTableDictionary<IEnumerable<ServiceEndpoint>>();
            var endpoints = RouterEndpoints();
            table.Add(new TenantFilter(), endpoints);
            var routed = new List<string>();
            // Routing is static, so this handler receives events from every table instance and not
            // just this one.
            TenantMessageFilterTableDictionary<IEnumerable<ServiceEndpoint>>.Routing += (s, e) => routed.Add(e.TenantId + " " + e.ServiceName + " " + e.EndpointAddress);
            var registered = new List<string>();
            RegistrationService.Unregistered += (s, e) => registered.Add("-" + e.EndpointAddress);

            var service = new RegistrationService();
            // The service is registered under "T-ROUTE" while the messages carry "t-route", so the
            // match at 51 shows that tenant ids compare without regard to case.
            service.Register("T-ROUTE", "http://norbevex/IOrderService", "http://127.0.0.1:8001/orders");

            IEnumerable<ServiceEndpoint> value;
            Assert.True(table.GetMatchingValue(OrderMessage("t-route"), out value));
            Assert.Same(endpoints, value);
            // The table hands back the same list it was given, with its first endpoint changed in
            // place: the address is now the registered one and the identity is a certificate whose
            // subject is CN=norbevex-router.
            Assert.Equal("http://127.0.0.1:8001/orders", endpoints[0].Address.Uri.AbsoluteUri);
            Assert.Equal("CN=norbevex-router", ((System.Security.Cryptography.X509Certificates.X509Certificate2)((X509CertificateEndpointIdentity)endpoints[0].Address.Identity).Certificates[0]).Subject);
            Assert.Contains("T-ROUTE http://norbevex/IOrderService http://127.0.0.1:8001/orders", routed);

            // After removal, Unregistered reports the removed address, the table stops matching
            // and the out value is null.
            service.Unregister("T-ROUTE", "http://norbevex/IOrderService");
            Assert.Contains("-http://127.0.0.1:8001/orders", registered);
            Assert.False(table.GetMatchingValue(OrderMessage("t-route"), out value));
            Assert.Null(value);
            // A second removal of the same tenant and service finds nothing and returns an empty
            // string.
            Assert.Equal("", ServiceRegistrationList.Unregister("T-ROUTE", "http://norbevex/IOrderService"));
        }

        [Fact]
        public void MessageWithoutTenantMatchesNoFilter()
        {
            var table = new TenantMessageFilterTableDictionary<IEnumerable<ServiceEndpoint>>();
            table.Add(new TenantFilter(), RouterEndpoints());

            IEnumerable<ServiceEndpoint> value;
            // A filter is registered, yet an empty tenant id fails to match, and so does a message
            // with no UserContext header (73).
            Assert.False(table.GetMatchingValue(OrderMessage(""), out value));
            Assert.Null(value);
            Assert.False(table.GetMatchingValue(Message.CreateMessage(MessageVersion.Soap12WSAddressing10, Action), out value));
        }
    }
}
