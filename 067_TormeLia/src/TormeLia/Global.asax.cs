using System.Web;
using System.Web.Http;
using System.Web.Mvc;
using System.Web.Routing;
using NorbeVex.Library;
using NorbeVex.Service.App_Start;
using NorbeVex.View;
using ProjectManagementWeb.Areas.ProjectManagementApp;

namespace TormeLia
{
    /// <summary>
    /// The web application's start (Global.asax): areas, Web API, filters, routes, the multi-tenant
    /// view engine (and Razor's, for the ProjectManagementApp area's views) and the service locator's
    /// container from the unity section. The OWIN sign-in (NorbeVexWebClient.Startup) is started by the
    /// OWIN module. The Quartz scheduler starts with the application, with its plug-in from the quartz
    /// section.
    /// </summary>
    public class MvcApplication : HttpApplication
    {
        protected void Application_Start()
        {
            // The ProjectManagementApp area, registered as RegisterAllAreas registers it: that one looks at
            // every type in bin/, and Mono throws on those with WF3 fields (NorbeVex.Rules.Execution).
            var area = new ProjectManagementAppAreaRegistration();
            var areaContext = new AreaRegistrationContext(area.AreaName, RouteTable.Routes);
            areaContext.Namespaces.Add(area.GetType().Namespace + ".*");
            area.RegisterArea(areaContext);
            GlobalConfiguration.Configure(WebApiConfig.Register);
            FilterConfig.RegisterGlobalFilters(GlobalFilters.Filters);
            RouteConfig.RegisterRoutes(RouteTable.Routes);
            ViewEngines.Engines.Clear();
            ViewEngines.Engines.Add(new MultiTenantViewEngine());
            ViewEngines.Engines.Add(new RazorViewEngine());
            ServiceLocator.Resolve<INorbeVexCacheManager>();
            new Quartz.Impl.StdSchedulerFactory().GetScheduler().Start();
        }

        protected void Application_End()
        {
            new Quartz.Impl.StdSchedulerFactory().GetScheduler().Shutdown();
        }
    }
}
