/*
 * Registers data views with the passed configuration in one call, which takes ProjectGrid as its
 * view type argument and Project as its entity type argument.
 */
using NorbeVex.Configuration;
using ProjectManagement.Model;

namespace ProjectManagement
{
    public class ProjectDataViewConfigurator : IDataViewConfigurator
    {
        /// <summary>
        /// DataViewConfiguration method
        /// </summary>
        /// <param name="dataViewConfiguration"></param>
        public void Configure(DataViewConfigExpression dataViewConfiguration)
        {
            dataViewConfiguration.AddFromAssemblyOf<ProjectGrid, Project>();
        }
    }
}
