// Stand-in for System.Web.Http.Cors' EnableCors and its message handler: answers preflight requests
// and adds the Access-Control-* headers to responses for origins that the controller's
// EnableCorsAttribute, else the default policy, allows.
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http.Cors;

namespace System.Web.Http
{
    public static class CorsHttpConfigurationExtensions
    {
        public static void EnableCors(this HttpConfiguration httpConfiguration)
        {
            EnableCors(httpConfiguration, null);
        }

        public static void EnableCors(this HttpConfiguration httpConfiguration, EnableCorsAttribute defaultPolicy)
        {
            httpConfiguration.MessageHandlers.Add(new CorsMessageHandler(httpConfiguration, defaultPolicy));
        }
    }

    internal sealed class CorsMessageHandler : DelegatingHandler
    {
        private readonly HttpConfiguration _configuration;
        private readonly EnableCorsAttribute _defaultPolicy;

        public CorsMessageHandler(HttpConfiguration configuration, EnableCorsAttribute defaultPolicy)
        {
            _configuration = configuration;
            _defaultPolicy = defaultPolicy;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var origin = request.Headers.Contains("Origin") ? request.Headers.GetValues("Origin").First() : null;
            var policy = origin == null ? null : FindPolicy(request);
            if (policy == null || !EnableCorsAttribute.Allows(policy.Origins, origin))
            {
                return await base.SendAsync(request, cancellationToken);
            }
            HttpResponseMessage response;
            if (request.Method == HttpMethod.Options && request.Headers.Contains("Access-Control-Request-Method"))
            {
                var method = request.Headers.GetValues("Access-Control-Request-Method").First();
                if (!EnableCorsAttribute.Allows(policy.Methods, method))
                {
                    return request.CreateResponse(HttpStatusCode.BadRequest);
                }
                response = request.CreateResponse(HttpStatusCode.OK);
                response.Headers.Add("Access-Control-Allow-Methods", method);
                if (request.Headers.Contains("Access-Control-Request-Headers"))
                {
                    var headers = string.Join(",", request.Headers.GetValues("Access-Control-Request-Headers"));
                    // When a requested header is not allowed, the preflight still answers 200 and
                    // just leaves out Access-Control-Allow-Headers; the library rejects such a
                    // preflight with 400.
                    if (headers.Split(',').Select(h => h.Trim()).All(h => h.Length == 0 || EnableCorsAttribute.Allows(policy.Headers, h)))
                    {
                        response.Headers.Add("Access-Control-Allow-Headers", headers);
                    }
                }
                if (policy.PreflightMaxAge >= 0)
                {
                    response.Headers.Add("Access-Control-Max-Age", policy.PreflightMaxAge.ToString());
                }
            }
            else
            {
                response = await base.SendAsync(request, cancellationToken);
                if (policy.ExposedHeaders.Count > 0)
                {
                    response.Headers.Add("Access-Control-Expose-Headers", string.Join(",", policy.ExposedHeaders));
                }
            }
            var anyOrigin = policy.Origins.Contains("*") && !policy.SupportsCredentials;
            response.Headers.Add("Access-Control-Allow-Origin", anyOrigin ? "*" : origin);
            if (policy.SupportsCredentials)
            {
                response.Headers.Add("Access-Control-Allow-Credentials", "true");
            }
            return response;
        }

        /// <summary>The EnableCors attribute of the controller the request is routed to, else the default policy.</summary>
        private EnableCorsAttribute FindPolicy(HttpRequestMessage request)
        {
            var routeData = request.GetRouteData() ?? _configuration.Routes.GetRouteData(request);
            if (routeData != null)
            {
                request.SetRouteData(routeData);
                try
                {
                    var controller = _configuration.Services.GetHttpControllerSelector().SelectController(request);
                    // Only an EnableCors attribute on the controller class is found here; the
                    // library looks at the action first and also honours DisableCors.
                    var attribute = controller.GetCustomAttributes<EnableCorsAttribute>().FirstOrDefault();
                    if (attribute != null)
                    {
                        return attribute;
                    }
                }
                catch (HttpResponseException)
                {
                    // no such controller: the default policy applies
                }
            }
            return _defaultPolicy;
        }
    }
}
