/*
 * Registers the ProjectManagementApp MVC area so that URLs beginning with ProjectManagementApp are
 * routed to this area's controllers.
 */
namespace ProjectManagementWeb.Areas.ProjectManagementApp
{
    using System.Web.Http;
    using System.Web.Mvc;

    public class ProjectManagementAppAreaRegistration : AreaRegistration 
    {
        public override string AreaName 
        {
            get 
            {
                return "ProjectManagementApp";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context) 
        {
            // Action defaults to Index and id is optional, so ProjectManagementApp/Home resolves
            // to the Home controller's Index action with no id.
            context.MapRoute(
                "ProjectManagementApp_default",
                "ProjectManagementApp/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional }
            );            
        }
    }
}
