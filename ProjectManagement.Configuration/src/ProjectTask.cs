/*
 * Declares an input form and a grid over the project-task view model. Both belong to the
 * ProjectTaskFeature feature and take their main entity from a fresh ProjectTaskView. The form
 * shows project name, owner and manager read-only and lets the user enter a required task name and
 * an optional multi-line description. The grid shows those same five fields plus priority and
 * estimated start and end dates, and marks nothing read-only or required.
 */
using NorbeVex.Model.DataManagement;
using NorbeVex.Model.ViewManagement;
using NorbeVex.Configuration;

namespace ProjectManagement.Configuration
{
    public class ProjectTaskForm : CelloDataView<ViewModel.ProjectTaskView>
    {
        public ProjectTaskForm()
            : base(1007)
        {
            // The form passes 1007 to the base constructor and the grid passes 1008; no other view
            // in this namespace uses either number.
            this.DataViewName = "ProjectTask Form";
            this.Description = "ProjectTask Form";

            // The grid and the date forms in this namespace also build a ProjectTaskView just to
            // read its EntityIdentifier, so all of them share one main entity.
            this.MainEntity = new ViewModel.ProjectTaskView().EntityIdentifier;

            this.SetFeatures(f =>
            {
                f.Add("ProjectTaskFeature");
            });


            // Only TaskName is Mandatory. TaskDescription may be left blank and is edited as
            // multi-line text through FieldType.MultiLineText.
            this.SetColumns(c =>
            {
                //Project Name
                c.Add(x => x.ProjectName)
                    .WithDisplayName("Project Name")
                    .WithDescription("displays Project name")
                    .NotEditable();

                //Project Owner
                c.Add(x => x.ProjectOwnerName)
                    .WithDisplayName("Owner Name")
                    .WithDescription("display owner name")
                    .NotEditable();

                //Project Manager
                c.Add(x => x.ProjectManagerName)
                    .WithDisplayName("Manager Name")
                    .WithDescription("display project manager name")
                    .NotEditable();

                //Task Name
                c.Add(x => x.TaskName)
                    .WithDisplayName("Task")
                    .WithDescription("displays Task Name")
                    .Mandatory();

                //Task Description
                c.Add(x => x.TaskDescription)
                    .WithDisplayName("Description")
                    .WithDescription("displays Task Description")
                    .WithFieldType(FieldType.MultiLineText);
            });
        }
    }

    /// <summary>
    /// This Class will give for Grid
    /// </summary>
    public class ProjectTaskGrid : CelloDataView<ViewModel.ProjectTaskView>
    {
        public ProjectTaskGrid()
            : base(1008)
        {
            this.DataViewName = "ProjectTask Grid";
            this.Description = "ProjectTask Grid";

            this.MainEntity = new ViewModel.ProjectTaskView().EntityIdentifier;

            this.SetFeatures(f =>
            {
                f.Add("ProjectTaskFeature");
            });

            // Priority and the estimated dates appear in the grid but not in ProjectTaskForm. The
            // estimated dates are entered through TaskEstimatedDateForm, which uses the same view
            // model.
            this.SetColumns(c =>
            {
                //Project Name
                c.Add(x => x.ProjectName)
                   .WithDisplayName("Project Name")
                   .WithDescription("display project name");

                //Project Owner
                c.Add(x => x.ProjectOwnerName)
                    .WithDisplayName("Project Owner")
                    .WithDescription("display owner name");

                //Project Manager
                c.Add(x => x.ProjectManagerName)
                    .WithDisplayName("Manager Name")
                    .WithDescription("display project manager name");

                //Task Name
                c.Add(x => x.TaskName)
                    .WithDisplayName("Name")
                    .WithDescription("displays Project name");

                //Task Description
                c.Add(x => x.TaskDescription)
                   .WithDisplayName("Description")
                   .WithDescription("displays Project description");

                //Task Priority
                c.Add(x => x.TaskPriority)
                   .WithDisplayName("Priority")
                   .WithDescription("displays Task Priority");

                //Task Estimated Start date
                c.Add(x => x.Estimated_StartDate)
                   .WithDisplayName("Estimated Start Date")
                   .WithDescription("Display Project Start Date");

                //Task Estimated End date
                c.Add(x => x.Estimated_EndDate)
                   .WithDisplayName("Estimated End Date")
                   .WithDescription("Project end date");
            });
        }
    }
}
