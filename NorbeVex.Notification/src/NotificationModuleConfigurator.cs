/*
 * Adds to the module configuration one Notification entry holding a single ManageNotification
 * feature, which carries four privileges for adding, editing, deleting and viewing notifications.
 */
using NorbeVex.Configuration;

namespace NorbeVex.Notification
{
    public class NotificationModuleConfigurator : IModuleConfigurator
    {
        public void Configure(ModuleConfig moduleConfiguration)
        {
            // The feature and its privileges are declared in one fluent chain; the identifiers
            // passed to Add, like Add_Notification, differ from the spaced display names and
            // descriptions given beside them.
            moduleConfiguration.Add("Notification", "Notification").WithFeatures(
                f =>
                f.Add("ManageNotification").WithName("Manage Notification").WithPrivileges(

                    p =>
                    p.Add("Add_Notification").WithName("Add Notification")
                        .WithDescription("Add Notification")
                        .Add("Edit_Notification").WithName("Edit Notification")
                        .WithDescription("Edit Notification")
                        .Add("Delete_Notification").WithName("Delete Notification")
                        .WithDescription("Delete Notification")
                        .Add("View_Notification").WithName("View Notification")
                        .WithDescription("View Notification")));
        }
    }
}
