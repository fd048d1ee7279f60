/*
 * Builds the MVC route table. Requests for aspx pages, static assets, axd and wdgt handlers, chart
 * images and svc endpoints are excluded first. After those come attribute routes, then a fixed
 * data security route, then the conventional default route.
 */
using NorbeVex.Service.App_Start;
using NorbeVex.View;
using ProjectManagementWeb.WebApp;
using System.Web.Mvc;
using System.Web.Routing;

namespace TormeLia
{
    /// <summary>
    /// Class RouteConfig
    /// </summary>
    public class RouteConfig
    {
        /// <summary>
        /// Registers the routes.
        /// </summary>
        /// <param name="routes">The routes.</param>
        public static void RegisterRoutes(RouteCollection routes)
        {
            // Routes are tested in order, so these exclusions must come before any MapRoute. For
            // example, Content/site.css matches the static file pattern and never reaches a
            // controller.
            routes.IgnoreRoute("{*allaspx}", new { allaspx = @".*\.aspx(/.*)?" });
            routes.IgnoreRoute("{*staticfile}", new { staticfile = @".*\.(ico|css|js|gif|jpg|woff|eot|svg|eot|ttf|otf)(/.*)?" });
            routes.IgnoreRoute("{resource}.axd/{*pathInfo}");
            routes.IgnoreRoute("{resource}.wdgt/{*pathInfo}");

            //To ignore routing on ChartBuilder image files
            routes.IgnoreRoute("ChartImg.axd/{*pathInfo}");
            routes.Ignore("{*pathInfo}", new { pathInfo = @"^.*(ChartImg.axd)$" });

            routes.IgnoreRoute("{resource}.svc");

            routes.MapMvcAttributeRoutes();

            // This must come before Default, which would otherwise read
            // AccessControl/DataSecurity/5 as controller AccessControl and action DataSecurity;
            // here it goes to MasterData.MasterDataList with id 5.
            routes.MapRoute("Datascopes", "AccessControl/DataSecurity/{id}",
                    new { controller = "MasterData", action = "MasterDataList", id = UrlParameter.Optional });

            routes.MapRoute("Default", "{controller}/{action}/{id}",
                    new { controller = "Home", action = "Index", id = UrlParameter.Optional });
        }
    }
}
