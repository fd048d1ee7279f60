using System.Data.Entity.Infrastructure.Interception;
using System.Security.Claims;
using System.Web;
using System.Web.Helpers;
using System.Web.Http;
using System.Web.Mvc;
using System.Web.Routing;
using NorbeVex.Billing.Services;
using NorbeVex.Configuration;
using NorbeVex.Integration;
using NorbeVex.Library;
using NorbeVex.Model.DataManagement;
using NorbeVex.Notification;
using NorbeVex.Rules.Execution;
using NorbeVex.Services.DataEventHandlers;
using NorbeVex.Services.EntityFrameWork.Interceptors;
using NorbeVex.Service.App_Start;
using NorbeVex.View;
using ProjectManagement;
using ProjectManagement.Configuration;
using ProjectManagementWeb.Areas.ProjectManagementApp;

namespace TormeLia
{
    /// <summary>
    /// The web application's start (Global.asax): areas, Web API, filters, routes, the multi-tenant
    /// view engine (and Razor's, for the ProjectManagementApp area's views), the service locator's container
    /// from the unity section, and the product's configuration (modules, entities and data views, rules,
    /// metering post-processors, DAL event handlers, the EF data security interceptor, the extended entity
    /// row binder). The OWIN sign-in (NorbeVexWebClient.Startup) is started by the OWIN module. The Quartz
    /// scheduler starts with the application, with its plug-in from the quartz section.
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
            // The sign-in identity carries the user's name identifier, but not the identity provider
            // claim that anti-forgery tokens ask for besides it by default.
            AntiForgeryConfig.UniqueClaimTypeIdentifier = ClaimTypes.NameIdentifier;
            RouteConfig.RegisterRoutes(RouteTable.Routes);
            ViewEngines.Engines.Clear();
            ViewEngines.Engines.Add(new MultiTenantViewEngine());
            ViewEngines.Engines.Add(new RazorViewEngine());
            ServiceLocator.Resolve<INorbeVexCacheManager>();
            ModelBinders.Binders.Add(typeof(ExtendedEntityRow), new ExtendedEntityRowBinder());
            Configure();
            new Quartz.Impl.StdSchedulerFactory().GetScheduler().Start();
        }

        /// <summary>
        /// The configuration the services read: module, entity and data view metadata from the database, the
        /// XML files and the parts TormeLia runs (as the billing scheduler configures it), entity rules, the
        /// metering post-processors, the DAL event handlers and the EF interceptor.
        /// </summary>
        private static void Configure()
        {
            CelloConfigurator.RegisterModule<DBCelloModuleConfigurator>();
            CelloConfigurator.RegisterEntity<DBCelloEntityConfigurator>();
            CelloConfigurator.RegisterDataView<DBCelloDataViewConfigurator>();
            CelloConfigurator.RegisterModule<XmlModuleConfigurator>();
            CelloConfigurator.RegisterEntity<XmlEntityConfigurator>();
            CelloConfigurator.RegisterDataView<XmlDataViewConfigurator>();
            CelloConfigurator.RegisterModule<IntegrationModuleConfigurator>();
            CelloConfigurator.RegisterModule<NotificationModuleConfigurator>();
            CelloConfigurator.RegisterModule<ProjectModuleConfigurator>();
            CelloConfigurator.RegisterModule<MasterDataModuleConfiguration>();
            CelloConfigurator.RegisterEntity<ProjectEntityConfigurator>();
            CelloConfigurator.RegisterDataView<ProjectDataViewConfigurator>();
            CelloConfigurator.RegisterDataView<ProjectViewModelDataViewConfigurator>();
            CelloConfigurator.Configure();
            RuleConfiguration.Register<CelloRuleConfiguration>();
            RuleConfiguration.Register<ProjectRuleConfiguration>();
            MeteringPreAndPostProcessConfiguration.AddPostProcess<GenerateAdjustmentInvoiceMeteringPostProcessor>();
            DalExtensionsConfiguration.Register<CURDEventRasieEventHandler>();
            DbInterception.Add(new DataSecurityInterceptor());
        }

        protected void Application_End()
        {
            new Quartz.Impl.StdSchedulerFactory().GetScheduler().Shutdown();
        }
    }
}
