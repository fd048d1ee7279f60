/*
 * Registers data views by calling AddFromAssemblyOf with ProjectTaskGrid and ProjectTaskView as
 * its type arguments.
 */
using NorbeVex.Model.ViewManagement;
using NorbeVex.Configuration;

namespace ProjectManagement.Configuration
{
    public class ProjectViewModelDataViewConfigurator : IDataViewConfigurator
    {
        public void Configure(DataViewConfigExpression dataViewConfiguration)
        {
            dataViewConfiguration.AddFromAssemblyOf<ProjectTaskGrid, ViewModel.ProjectTaskView>();
        }
    }
}
