/*
 * Registers the Databackup module with one feature, ManageDatabackup, which carries two
 * privileges: creating backup requests and viewing or searching them.
 */
using NorbeVex.Configuration;

namespace NorbeVex.DataBackup
{
    public class DataBackupModuleConfigurator : IModuleConfigurator
    {
        public void Configure(ModuleConfig moduleConfiguration)
        {
            moduleConfiguration.Add("Databackup", "Databackup").WithFeatures(f =>
            {
                f.Add("ManageDatabackup").WithName("Manage Databackup")
                    .WithPrivileges(p =>
                    {
                        // Both privileges are added in one fluent chain, and each key is followed
                        // by its own name and description.
                        p.Add("Create_Databackup")
                         .WithName("Create Data backup")
                         .WithDescription("User can create data backup requests")
                         .Add("View_Databackup")
                         .WithName("View Data backup")
                         .WithDescription("User can view, search data backup requests");
                    });
            });
        }
    }
}
