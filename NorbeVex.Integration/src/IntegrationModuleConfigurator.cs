/*
 * Registers the Integration module with one feature, ManageWebService, displayed as "Manage Web
 * Service". The feature carries four privileges for viewing, adding, editing and deleting
 * endpoints. The fluent calls chain through the builders for features and privileges, and null is
 * passed as the module's second argument.
 */
using NorbeVex.Configuration;

namespace NorbeVex.Integration
{
    public class IntegrationModuleConfigurator : IModuleConfigurator
    {
        public void Configure(ModuleConfig moduleConfiguration)
        {
            moduleConfiguration.Add("Integration", null)
                .WithFeatures(f =>
                {
                    f.Add("ManageWebService")
                        .WithName("Manage Web Service")
                        .WithPrivileges(p =>
                        {
                            p.Add("View_Endpoint")
                            .Add("Add_Endpoint")
                            .Add("Edit_Endpoint")
                            .Add("Delete_Endpoint");
                        });
                });
        }
    }
}
