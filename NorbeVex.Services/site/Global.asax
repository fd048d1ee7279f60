<%@ Application Language="C#" %>
<%@ Import Namespace="NorbeVex.Configuration" %>
<script runat="server">
    // The services application's start: the configuration its services read, as TormeLia's start makes it for
    // the parts whose services this application hosts or serves metadata of (module, entity and data view
    // metadata, entity rules, the metering post-processor, the DALs' CRUD event handler, the EF data security
    // interceptor).
    void Application_Start()
    {
        CelloConfigurator.RegisterModule<DBCelloModuleConfigurator>();
        CelloConfigurator.RegisterEntity<DBCelloEntityConfigurator>();
        CelloConfigurator.RegisterDataView<DBCelloDataViewConfigurator>();
        CelloConfigurator.RegisterModule<XmlModuleConfigurator>();
        CelloConfigurator.RegisterEntity<XmlEntityConfigurator>();
        CelloConfigurator.RegisterDataView<XmlDataViewConfigurator>();
        CelloConfigurator.RegisterModule<NorbeVex.Integration.IntegrationModuleConfigurator>();
        CelloConfigurator.RegisterModule<NorbeVex.Notification.NotificationModuleConfigurator>();
        CelloConfigurator.RegisterModule<ProjectManagement.ProjectModuleConfigurator>();
        CelloConfigurator.RegisterModule<ProjectManagement.MasterDataModuleConfiguration>();
        CelloConfigurator.RegisterEntity<ProjectManagement.ProjectEntityConfigurator>();
        CelloConfigurator.RegisterDataView<ProjectManagement.ProjectDataViewConfigurator>();
        CelloConfigurator.RegisterDataView<ProjectManagement.Configuration.ProjectViewModelDataViewConfigurator>();
        CelloConfigurator.Configure();
        NorbeVex.Rules.Execution.RuleConfiguration.Register<CelloRuleConfiguration>();
        NorbeVex.Rules.Execution.RuleConfiguration.Register<ProjectManagement.ProjectRuleConfiguration>();
        MeteringPreAndPostProcessConfiguration.AddPostProcess<NorbeVex.Billing.Services.GenerateAdjustmentInvoiceMeteringPostProcessor>();
        DalExtensionsConfiguration.Register<NorbeVex.Services.DataEventHandlers.CURDEventRasieEventHandler>();
        System.Data.Entity.Infrastructure.Interception.DbInterception.Add(new NorbeVex.Services.EntityFrameWork.Interceptors.DataSecurityInterceptor());
    }
</script>
