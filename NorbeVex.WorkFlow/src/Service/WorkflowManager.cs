using System.Configuration;

namespace NorbeVex.Services.WorkflowManager
{
    /// <summary>
    /// The workflows the tenant screen starts when a tenant signs up or gets a licence: for a
    /// registration step (AppConstants.TENANTREG_SIGNUP, TENANTREG_LICENSE) the application
    /// settings "step.Workflow" (the workflow's name) and "step.TemplateUserEmail". No workflow
    /// setting: no workflow.
    /// </summary>
    public class WorkflowManager
    {
        public TenantRegConfiguration GetTenantRegConfigurations(string registrationStep)
        {
            string name = ConfigurationManager.AppSettings[registrationStep + ".Workflow"];
            var configuration = new TenantRegConfiguration();
            if (!string.IsNullOrWhiteSpace(name))
            {
                configuration.Workflow = new TenantRegWorkflow
                {
                    TemplateName = name,
                    TemplateUserEmail = ConfigurationManager.AppSettings[registrationStep + ".TemplateUserEmail"] ?? string.Empty
                };
            }

            return configuration;
        }
    }

    public class TenantRegConfiguration
    {
        public TenantRegWorkflow? Workflow { get; set; }
    }

    public struct TenantRegWorkflow
    {
        public string TemplateName { get; set; }

        public string TemplateUserEmail { get; set; }
    }
}
