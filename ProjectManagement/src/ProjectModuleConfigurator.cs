/*
 * Registers the project modules in a single fluent statement on the passed configuration.
 * "ProjectModule" gets one usage and three features, for Project, ProjectTask and EmployeeTask,
 * and each feature ties one entity type to its own privileges. The chain then calls Add on the
 * result of the last WithFeatures to register "ProjectDashboard", whose one feature holds a single
 * view privilege. The regions split this one statement, so moving or deleting a region's text
 * without its leading dot or closing parentheses breaks the chain.
 */
using NorbeVex.Configuration;
using ProjectManagement.Model;

namespace ProjectManagement
{
    public class ProjectModuleConfigurator : IModuleConfigurator
    {       

        /// <summary>
        /// Configures the specified module configuration.
        /// </summary>
        /// <param name="moduleConfiguration">The module configuration.</param>
        public void Configure(ModuleConfig moduleConfiguration)
        {
            #region ForProject

            // The usage uses "BLOCKUSAGE" as both its type name and its type code. WithUsages and
            // the three WithFeatures calls are chained one after another on the result of this
            // Add, and each feature passes its own lambdas for entities and privileges.
            moduleConfiguration.Add("ProjectModule", "Project Module").WithUsages(u=>u.Add("ProjectUsage").WithName("Project Usage").WithTypeName("BLOCKUSAGE").WithTypeCode("BLOCKUSAGE"))
                 .WithFeatures(f => f.Add("ProjectFeature")
                                    .WithName("Project Feature")
                                    .WithEntities(e => e.Add<Project>())
                                    .WithPrivileges(p =>
                                    {
                                        // The Project and ProjectTask features both have search,
                                        // view, add, edit and delete keys in the Verb_Entity form.
                                        p.Add("Search_Project").WithName("Search Project").WithDescription("user can search their Project  list");
                                        p.Add("View_Project").WithName("View Project").WithDescription("user can View their Project  list");

                                        // Approval_Project is added alongside those five, giving
                                        // this feature six privileges.
                                        p.Add("Approval_Project").WithName("Approval Project").WithDescription("user can approve their Project  list");

                                        p.Add("Add_Project").WithName("Add Project").WithDescription("user can add their Project  list");
                                        p.Add("Edit_Project").WithName("Edit Project").WithDescription("user can edit their Project  list");
                                        p.Add("Delete_Project").WithName("Delete Project").WithDescription("user can delete their Project  list");
                                    }))
            #endregion

            #region For Project Task

                .WithFeatures(f => f.Add("ProjectTaskFeature")
                                    .WithName("ProjectTask Feature")
                                    .WithEntities(e => e.Add<ProjectTask>())
                                    .WithPrivileges(p =>
                                    {
                                        p.Add("Search_ProjectTask").WithName("Search ProjectTask").WithDescription("user can search their ProjectTask  list");
                                        p.Add("View_ProjectTask").WithName("View ProjectTask ").WithDescription("user can View their ProjectTask  list");                                       
                                        p.Add("Add_ProjectTask").WithName("Add ProjectTask").WithDescription("user can add their ProjectTask  list");
                                        p.Add("Edit_ProjectTask").WithName("Edit ProjectTask").WithDescription("user can edit their ProjectTask  list");
                                        p.Add("Delete_ProjectTask").WithName("Delete ProjectTask").WithDescription("user can delete their ProjectTask  list");
                                    }))
                .WithFeatures(f => f.Add("EmployeeTaskFeature")
                                    .WithName("EmployeeTask Feature")
                                    .WithEntities(e => e.Add<EmployeeTask>())
                                    .WithPrivileges(p =>
                                    {
                                        p.Add("Search_EmployeeTask").WithName("Search EmployeeTask").WithDescription("user can search their EmployeeTask  list");
                                        p.Add("View_EmployeeTask").WithName("View EmployeeTask").WithDescription("user can View their EmployeeTask  list");

                                        // From here, four keys (Assign_Task, Update_TaskStatus,
                                        // Complete_Task and Reject_Task) drop the Verb_Entity form
                                        // the other keys follow. They cannot be derived from the
                                        // entity name.
                                        p.Add("Assign_Task").WithName("Assign Task").WithDescription("user can add their EmployeeTask  list");
                                        p.Add("Update_TaskStatus").WithName("Update TaskStatus").WithDescription("user can update their EmployeeTask  list");
                                        p.Add("Delete_EmployeeTask").WithName("Delete EmployeeTask").WithDescription("user can delete their EmployeeTask  list");

                                        // Complete and Reject are described as employee actions,
                                        // whereas the other privileges in the three features above
                                        // describe what a user can do.
                                        p.Add("Complete_Task").WithName("Complete Task").WithDescription("Employee can complete their task list");
                                        p.Add("Reject_Task").WithName("Reject Task").WithDescription("Employee can reject their task list");
                                    }))
                                    

            #endregion

            #region Project Dashboard

                .Add("ProjectDashboard", "Project Dashboard Module").WithFeatures(f =>
                f.Add("ManageProjectDashboard").WithName("Manage Project Dashboard").WithPrivileges(p =>
                    p.Add("View_ProjectDashboard").WithName("View Project Dashboard").WithDescription("View Project Dashboard")
                )
            );

            #endregion   
        }
    }
}
