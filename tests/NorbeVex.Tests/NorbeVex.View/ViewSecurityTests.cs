/*
 * Tests the MVC permission filter, the Web API authentication handler with its action and
 * exception filters, the licence refusal during authentication, the Ajax pager, the Unity
 * resolver's scopes and date range validation. Each test calls the code directly with hand-built
 * contexts, requests and principals. Tests that change Thread.CurrentPrincipal save it and restore
 * it in a finally block, and some tests register service instances through ServiceLocator. CallApi
 * is the shared path for the handler tests: an inner Api handler records the principal it sees, so
 * a null principal means authentication never passed the request on. The xUnit collection keeps
 * this class from running in parallel with other tests that share the configured services.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;
using System.Web.Mvc;
using NorbeVex.Library;
using NorbeVex.Model.UserManagement;
using NorbeVex.ServiceContracts.AccessControlManagement;
using NorbeVex.ServiceContracts.LicenseManagement;
using NorbeVex.ServiceContracts.SettingsManagement;
using NorbeVex.ServiceContracts.UserManagement;
using NorbeVex.Tests.ServiceProxies;
using NorbeVex.View;
using NorbeVex.View.WebApi;
using Xunit;

namespace NorbeVex.Tests.View
{
    /// <summary>The permission filter, the Web API authentication handler and filters, and the licence check of the claims module, through their own code.</summary>
    [Collection("Configured services")]
    public class ViewSecurityTests
    {
        /// <summary>
        /// Builds a principal for tenant T1 and user U1, named ann, with the GR$Admin role and
        /// exactly the privilege names given; the last two constructor arguments are null.
        /// </summary>
        private static IPrincipal UserWith(params string[] privileges)
        {
            return new SignalRPrincipal(new SignalRIdentity("T1", "U1", "ann"), new[] { "GR$Admin" }, privileges, null, null);
        }

        [Fact]
        public void PermissionFilterRefusesAUserWithoutThePrivilege()
        {
            // The rule "P:Edit_Tenant" names the privilege the filter demands of the current
            // principal.
            var filter = new RequiresPermissionActionFilterAttribute { AuthorizationRule = "P:Edit_Tenant" };
            // The filter reads Thread.CurrentPrincipal, so the test swaps it and puts the original
            // back in finally for the rest of the collection.
            var saved = Thread.CurrentPrincipal;
            try
            {
                // With Edit_Tenant present the call must simply return; the check is that no
                // exception escapes.
                Thread.CurrentPrincipal = UserWith("View_Tenant", "Edit_Tenant");
                filter.OnActionExecuting(new ActionExecutingContext());

                Thread.CurrentPrincipal = UserWith("View_Tenant");
                // Without the privilege the filter throws AccessViolationException rather than
                // setting a result on the context.
                Assert.Throws<AccessViolationException>(() => filter.OnActionExecuting(new ActionExecutingContext()));
            }
            finally
            {
                Thread.CurrentPrincipal = saved;
            }
        }

        /// <summary>The handler in front of an API that answers 200 and notes the principal it ran under.</summary>
        private static HttpResponseMessage CallApi(AuthenticationHeaderValue authorization, out IPrincipal principal)
        {
            // seen stays null unless the request reaches the inner handler.
            IPrincipal seen = null;
            // The authentication handler wraps Api, so Api runs only for requests that
            // authentication lets through.
            var handler = new CelloWebApiAuthenticationHandler { InnerHandler = new Api(() => seen = Thread.CurrentPrincipal) };
            var request = new HttpRequestMessage(HttpMethod.Get, "http://localhost/api/tenants");
            request.Properties["MS_HttpContext"] = null;
            request.Headers.Authorization = authorization;
            // The handler may replace Thread.CurrentPrincipal, so the original is restored in
            // finally whatever the outcome.
            var saved = Thread.CurrentPrincipal;
            try
            {
                // HttpMessageInvoker drives the handler chain with no server; .Result waits for
                // the whole chain, so seen is final before it is read.
                var response = new HttpMessageInvoker(handler).SendAsync(request, CancellationToken.None).Result;
                principal = seen;
                return response;
            }
            finally
            {
                Thread.CurrentPrincipal = saved;
            }
        }

        /// <summary>
        /// Innermost handler: it runs the callback and then answers 200 OK with no content.
        /// </summary>
        private sealed class Api : HttpMessageHandler
        {
            private readonly Action _onCall;

            public Api(Action onCall)
            {
                _onCall = onCall;
            }

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                _onCall();
                return Task.FromResult(new HttpResponseMessage(HttpStatusCode.OK));
            }
        }

        private static AuthenticationHeaderValue Basic(string credentials)
        {
            // Encodes the credentials as ISO-8859-1 bytes in Base64, the Basic scheme's form; for
            // example "T1/bob:key" carries tenant T1, user bob and key "key" as the assertions
            // below read them.
            return new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.GetEncoding("iso-8859-1").GetBytes(credentials)));
        }

        [Fact]
        public void WebApiBasicAuthenticationAcceptsAValidApiKeyAndRefusesABadOne()
        {
            // The recorded user service answers each named call from Results and logs its calls
            // with their arguments in Calls.
            var users = new RecordingService<IUserDetailsService>();
            users.Results["GetUserDetailsByName"] = new UserDetails
            {
                User = new User { UserId = "U1" },
                MembershipDetails = new MembershipDetails { UserName = "bob", TenantCode = "T1" }
            };
            // The role, privilege and settings services are not kept in variables; the test needs
            // only the answers they are given.
            new RecordingService<IRoleService>().Results["GetUserRolesForTenant"] = new[] { "GR$Admin" };
            new RecordingService<IPrivilegeService>().Results["GetPrivilegeNames"] = new System.Collections.Generic.List<string> { "View_Tenant" };
            new RecordingService<ITenantSettingsService>();

            IPrincipal principal;
            // ValidateWCFUser answering false makes the supplied key fail.
            users.Results["ValidateWCFUser"] = false;
            var response = CallApi(Basic("T1/bob:wrong-key"), out principal);
            Assert.Equal(HttpStatusCode.Unauthorized, response.StatusCode);
            // A refusal carries exactly one WWW-Authenticate challenge, for the Basic scheme.
            Assert.Equal("Basic", Assert.Single(response.Headers.WwwAuthenticate).Scheme);
            Assert.Null(principal);
            // The first call received user name, key and tenant in that order, split from
            // "T1/bob:wrong-key" at the slash and the colon.
            Assert.Equal(new object[] { "bob", "wrong-key", "T1" }, users.Calls[0].Args);

            // A missing header and credentials without a colon such as "bob" get 401, while text
            // that is not Base64 gets 400.
            Assert.Equal(HttpStatusCode.Unauthorized, CallApi(null, out principal).StatusCode);
            Assert.Equal(HttpStatusCode.Unauthorized, CallApi(Basic("bob"), out principal).StatusCode);
            Assert.Equal(HttpStatusCode.BadRequest, CallApi(new AuthenticationHeaderValue("Basic", "not base64!"), out principal).StatusCode);

            users.Results["ValidateWCFUser"] = true;
            response = CallApi(Basic("T1/bob:key"), out principal);
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            // Once the key is accepted, the API runs under a CelloPrincipal whose privileges are
            // those GetPrivilegeNames returned.
            var cello = Assert.IsType<CelloPrincipal>(principal);
            Assert.Equal("bob", cello.Identity.Name);
            Assert.Equal(new[] { "View_Tenant" }, cello.Privileges);
        }

        [Fact]
        public void WebApiFiltersAnswerInvalidInputAndErrorsWithABadRequest()
        {
            // A context whose model state holds one error, for the Name field.
            var actionContext = new HttpActionContext();
            actionContext.ModelState.AddModelError("Name", "Name is required");
            new CelloActionFilterAttribute().OnActionExecuting(actionContext);
            Assert.Equal(HttpStatusCode.BadRequest, actionContext.Response.StatusCode);
            // The filter answers 400 with a JSON body: Type "Validation" and Details mapping each
            // field to its message.
            Assert.Equal("{\"Type\":\"Validation\",\"Details\":{\"Name\":\"Name is required\"}}", actionContext.Response.Content.ReadAsStringAsync().Result);

            // A context carrying an exception, as after a failing action.
            var executed = new HttpActionExecutedContext(new HttpActionContext(), new InvalidOperationException("Tenant is locked"));
            new CelloExceptionFilterAttribute().OnException(executed);
            Assert.Equal(HttpStatusCode.BadRequest, executed.Response.StatusCode);
            // The exception filter also answers 400, with Type set to the exception's short type
            // name and Details to its message.
            Assert.Equal("{\"Type\":\"InvalidOperationException\",\"Details\":\"Tenant is locked\"}", executed.Response.Content.ReadAsStringAsync().Result);
        }

        /// <summary>A user service whose validation refuses as the services do for a tenant without a licence.</summary>
        private sealed class UnlicensedUserService : RealProxy
        {
            /// <summary>
            /// Construction registers the transparent proxy as IUserDetailsService under the
            /// interface's name, so the handler resolves this object; the registration stays after
            /// the test.
            /// </summary>
            public UnlicensedUserService() : base(typeof(IUserDetailsService))
            {
                ServiceLocator.RegisterInstance(typeof(IUserDetailsService), GetTransparentProxy(), typeof(IUserDetailsService).Name);
            }

            public override IMessage Invoke(IMessage msg)
            {
                // Every call on the proxy, whatever its method, ends in a LicenseException.
                return new ReturnMessage(new LicenseException("The tenant T1 has no valid licence."), (IMethodCallMessage)msg);
            }
        }

        [Fact]
        public void WebApiAuthenticationForbidsATenantWithoutLicence()
        {
            // Created only for the registration its constructor makes.
            new UnlicensedUserService();

            IPrincipal principal;
            var response = CallApi(Basic("T1/bob:key"), out principal);

            // A licence failure is answered 403, not 401, with the message prefixed by
            // "Authentication failed.", and the API is never reached.
            Assert.Equal(HttpStatusCode.Forbidden, response.StatusCode);
            Assert.Equal("Authentication failed. The tenant T1 has no valid licence.", response.Content.ReadAsStringAsync().Result);
            Assert.Null(principal);
        }

        [Fact]
        public void PagerNearTheEndOfTwelvePagesStillListsPageOne()
        {
            var routes = new System.Web.Routing.RouteCollection();
            // One route, "{controller}/{action}", which the pager uses to build its page links.
            routes.MapRoute("Default", "{controller}/{action}");
            var route = new System.Web.Routing.RouteData(routes[0], new MvcRouteHandler());
            route.Values["controller"] = "Tenant";
            route.Values["action"] = "Index";
            var http = new HttpContextWrapper(new HttpContext(new HttpRequest("", "http://localhost/Tenant/Index", ""), new HttpResponse(System.IO.TextWriter.Null)));
            // The new HttpContext hands the configuration to System.Web; the test's own is put back.
            NorbeVex.Tests.DataBackup.ExeConfiguration.Restore();
            var context = new ControllerContext(http, route, new PagedController());
            // Values are read from the route data, so the pager sees controller Tenant and action
            // Index.
            context.Controller.ValueProvider = new RouteDataValueProvider(context);
            var output = new System.IO.StringWriter();
            // The pager writes its HTML to the ViewContext's writer, captured here in output.
            var viewContext = new ViewContext(context, new WebFormView(context, "~/Index.aspx"), new ViewDataDictionary(), new TempDataDictionary(), output);

            // 120 rows at 10 a page make 12 pages; page 8 is near their end.
            new AjaxHelper(viewContext, new ViewPage(), routes).Pager(new System.Web.Mvc.Ajax.AjaxOptions(), 10, 8, 120);

            // A link with text 1 must appear even though page 8 of 12 is current.
            Assert.Contains(">1</a></li>", output.ToString());
        }

        /// <summary>
        /// An empty controller, needed only to complete the ControllerContext.
        /// </summary>
        private sealed class PagedController : Controller
        {
        }

        [Fact]
        public void AnEndedRequestScopeLeavesTheFallbackResolverInService()
        {
            // Only the fallback container knows IFormatProvider, registered as InvariantCulture;
            // the outer resolver's own container is empty.
            var fallbackContainer = new Microsoft.Practices.Unity.UnityContainer().RegisterInstance(typeof(IFormatProvider), null, System.Globalization.CultureInfo.InvariantCulture, null);
            // The outer resolver falls back to a resolver over that container, which in turn falls
            // back to Web API's default resolver.
            var resolver = new UnityResolver(new Microsoft.Practices.Unity.UnityContainer(), new UnityResolver(fallbackContainer, new System.Web.Http.HttpConfiguration().DependencyResolver));

            // A request scope is opened and ended at once.
            resolver.BeginScope().Dispose();

            // Ending the scope must leave the chain working: the lookup still falls through to the
            // fallback and returns the same InvariantCulture instance.
            Assert.Same(System.Globalization.CultureInfo.InvariantCulture, resolver.GetService(typeof(IFormatProvider)));
        }

        [Fact]
        public void AnExtendedDateOutsideItsConfiguredRangeIsRefused()
        {
            // year(y) formats 1 June of year y with the configured date format in the current
            // culture.
            string format = NorbeVex.Library.Helpers.DateTimeHelper.GetDateFormat();
            Func<int, string> year = y => new DateTime(y, 6, 1).ToString(format, System.Globalization.CultureInfo.CurrentCulture);
            // The range "<" upper ",>" lower means before 2020 and after 2010, each written in
            // that same format.
            string range = "<" + year(2020) + ",>" + year(2010);
            DateTime date;

            // 2015 lies inside the range and is accepted; 2030 is past the upper bound and
            // refused.
            Assert.True(FieldValidators.ValidateDate(year(2015), range, out date));
            Assert.False(FieldValidators.ValidateDate(year(2030), range, out date));
        }
    }
}
