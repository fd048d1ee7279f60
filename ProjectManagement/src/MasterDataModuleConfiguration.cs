/*
 * Registers two modules, keyed "Priority" and "Group", by chaining fluent calls on the passed
 * configuration. Each module holds one feature, and that feature holds four privileges: view, add,
 * edit and delete. Each module is built in its own statement, so either region can be moved or
 * removed without touching the other.
 */
using NorbeVex.Configuration;

namespace ProjectManagement
{
    /// <summary>
    /// Module configuration file
    /// </summary>
    public class MasterDataModuleConfiguration : IModuleConfigurator
    {
        /// <summary>
        /// Configures the specified module configuration.
        /// </summary>
        /// <param name="moduleConfiguration">The module configuration.</param>
        public void Configure(ModuleConfig moduleConfiguration)
        {
            #region For Priority

            // Add takes a key first and display text second. WithFeatures then nests the feature
            // inside this module, and WithPrivileges nests the privileges inside that feature.
            moduleConfiguration.Add("Priority", "priority Module").WithFeatures(f =>
                f.Add("PriorityFeature").WithName("Manage Priority").WithPrivileges(p =>
                {
                    #region ForPriority

                    // Each privilege gets a key, a display name and a description; the key strings
                    // follow a Verb_Entity form.
                    p.Add("View_Priority").WithName("View Priority").WithDescription("user can View their Priority  list");

                    p.Add("Add_Priority").WithName("Add Priority").WithDescription("user can add their Priority  list");
                    p.Add("Edit_Priority").WithName("Edit Priority").WithDescription("user can edit their Priority  list");
                    p.Add("Delete_Priority").WithName("Delete Priority").WithDescription("user can delete their Priority  list");
                    #endregion
                })
            );
            #endregion

            #region For Group

            moduleConfiguration.Add("Group", "Group Module").WithFeatures(f =>
               f.Add("GroupFeature").WithName("Manage Group").WithPrivileges(p =>
               {
                   #region ForGroup

                   // These privilege keys end in "TaskGroup", while the module key, the feature
                   // key and the display names all say "Group". The key and the name therefore
                   // differ in form.
                   p.Add("View_TaskGroup").WithName("View Group").WithDescription("user can View their Group  list");

                   p.Add("Add_TaskGroup").WithName("Add Group").WithDescription("user can add their Group  list");
                   p.Add("Edit_TaskGroup").WithName("Edit Group").WithDescription("user can edit their Group  list");
                   p.Add("Delete_TaskGroup").WithName("Delete Group").WithDescription("user can delete their Group list");
                   #endregion
               })


                   );

            #endregion
        }
    }
}
