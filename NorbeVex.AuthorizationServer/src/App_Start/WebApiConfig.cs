using System.Web.Http;

namespace NorbeVex.AuthorizationServer.App_Start
{
    /// <summary>
    /// The Web API configuration the authorization server's OWIN pipeline runs with.
    /// </summary>
    public static class WebApiConfig
    {
        public static HttpConfiguration Configure(HttpConfiguration config)
        {
            config.MapHttpAttributeRoutes();
            config.Routes.MapHttpRoute("DefaultApi", "api/{controller}/{id}", new { id = RouteParameter.Optional });
            config.EnsureInitialized();
            return config;
        }
    }
}
