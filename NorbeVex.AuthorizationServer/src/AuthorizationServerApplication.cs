using System.Web;
using NorbeVex.AuthServer.Core.Ancilliary;
using NorbeVex.Library;

namespace NorbeVex.AuthorizationServer
{
    /// <summary>
    /// The authorization server's start (Global.asax). Its endpoints run in the OWIN pipeline
    /// (Startup, through the OWIN module); the start loads the service locator's container from
    /// the unity section and the login screens from ~/Resources before the first request.
    /// </summary>
    public class AuthorizationServerApplication : HttpApplication
    {
        protected void Application_Start()
        {
            ServiceLocator.Resolve<INorbeVexCacheManager>();
            StaticResourceHelpers.Init();
        }
    }
}
