/*
 * Registers entities with the passed configuration in one call that takes Project as its type
 * argument.
 */
using NorbeVex.Configuration;
using ProjectManagement.Model;

namespace ProjectManagement
{
    public class ProjectEntityConfigurator : IEntityConfigurator
    {
        public void Configure(EntityConfig entityConfiguration)
        {
            entityConfiguration.AddFromAssemblyOf<Project>();
        }
    }
}
