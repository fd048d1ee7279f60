/*
 * Configures Web API with open CORS, one action-named route, and global filters and message
 * handlers.
 */
using System.Net.Http.Headers;
using System.Web.Http;
using NorbeVex.View.WebApi;
using System.Web.Http.Cors;
using NorbeVex.Service.App_Start;

namespace TormeLia
{
    public static class WebApiConfig
    {
        public static void Register(HttpConfiguration config)
        {
            // Every origin, header and method is allowed, but credentials such as cookies are not.
            var corsPostProcessor = new EnableCorsAttribute(origins: "*", headers: "*", methods: "*");
            corsPostProcessor.SupportsCredentials = false;
            config.EnableCors(corsPostProcessor);

            config.Routes.MapHttpRoute(
                 name: "DefaultApiWithActionName",
                 routeTemplate: "api/{controller}/{action}",
                 defaults: new { controller = "", action = "", namespaces = new string[] { "ProjectManagementWeb.WebApp.api" } }
            );

            config.Filters.Add(new CelloExceptionFilterAttribute());
            config.Filters.Add(new CelloActionFilterAttribute());
            // Message handlers run in the order they are added, so the usage handler sees each
            // request before the authentication handler does.
            config.MessageHandlers.Add(new CelloWebApiUsageHandler());
            config.MessageHandlers.Add(new CelloWebApiAuthenticationHandler());
        }
    }
}
