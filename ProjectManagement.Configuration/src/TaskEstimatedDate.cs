/*
 * Defines two small forms over the project-task view model, both under ProjectTaskFeature. One
 * captures a task's estimated start and end dates and the other its actual dates. Both take the
 * main entity from ProjectTaskView, the same one ProjectTaskForm and ProjectTaskGrid use.
 */
using NorbeVex.Configuration;
using NorbeVex.Model.DataManagement;
using NorbeVex.Model.ViewManagement;


namespace ProjectManagement.Configuration
{
    public class TaskEstimatedDateForm : CelloDataView<ViewModel.ProjectTaskView>
    {
        /// <summary>
        /// This form passes 1013 to the base constructor and TaskActualDateForm passes 1014,
        /// keeping both apart from the numbers used by the other views in this namespace.
        /// </summary>
        public TaskEstimatedDateForm()
            : base(1013)
        {
            this.DataViewName = "TaskEstimatedDate Form";
            this.Description = "Task Estimated Date Form";

            this.MainEntity = new ViewModel.ProjectTaskView().EntityIdentifier;

            this.SetFeatures(f =>
            {
                f.Add("ProjectTaskFeature");
            });


            // Both estimated dates are Mandatory, and no other column is shown, so the form
            // consists of these two inputs alone.
            this.SetColumns(c =>
            {
                //Start Date
                c.Add(x => x.Estimated_StartDate)
                    .WithDisplayName("Start Date")
                    .WithDescription("Display Project Start Date")
                    .Mandatory();

                //End Date
                c.Add(x => x.Estimated_EndDate)
                   .WithDisplayName("End Date")
                   .WithDescription("Project end date")
                   .Mandatory();



            });
        }
    }

    public class TaskActualDateForm : CelloDataView<ViewModel.ProjectTaskView>
    {
        public TaskActualDateForm()
            : base(1014)
        {
            this.DataViewName = "TaskActualDate Form";
            this.Description = "Task Actual Date Form";

            this.MainEntity = new ViewModel.ProjectTaskView().EntityIdentifier;

            this.SetFeatures(f =>
            {
                f.Add("ProjectTaskFeature");
            });


            // The task name is shown read-only for context. The actual start and end dates are
            // editable but not Mandatory, so the form accepts either one left empty, unlike the
            // estimated-date form.
            this.SetColumns(c =>
            {
                //Task Name
                c.Add(x => x.TaskName)
                    .WithDisplayName("Task Name")
                    .WithDescription("Display Project Task Name")
                    .NotEditable();

                //Start Date
                c.Add(x => x.Actual_StartDate)
                    .WithDisplayName("Start Date")
                    .WithDescription("Display Project Start Date");


                //End Date
                c.Add(x => x.Actual_EndDate)
                   .WithDisplayName("End Date")
                   .WithDescription("Project end date");



            });
        }
    }
}
