/*
 * Declares three data views over the employee-task view model. All three point at the same main
 * entity and belong to the EmployeeTaskFeature feature. EmployeeTaskForm is the input form: it
 * shows the project details read-only and has the user pick a task and an employee from drop-down
 * lists, both required. EmployeeTaskGrid lists rows and reads the task name and estimated dates
 * through the nested ProjectTask. EmployeeTaskViewForm repeats the form's columns with every one
 * read-only and adds the task status.
 */
using System.Collections.Generic;

using NorbeVex.Model.DataManagement;
using NorbeVex.Model.ViewManagement;
using NorbeVex.Configuration;

namespace ProjectManagement.Configuration
{
    public class EmployeeTaskForm : CelloDataView<ViewModel.EmployeeTaskView>
    {
        /// <summary>
        /// Each data view here passes its own number to the base constructor. This form uses 1009,
        /// and the grid and view form over the same view model use 1010 and 1012.
        /// </summary>
        public EmployeeTaskForm()
            : base(1009)
        {
            this.DataViewName = "EmployeeTask Form";
            this.Description = "EmployeeTask Form";

            // A throwaway EmployeeTaskView is built only to read its EntityIdentifier. The grid
            // and view form do the same, so all three views share one main entity.
            this.MainEntity = new ViewModel.EmployeeTaskView().EntityIdentifier;

            this.SetFeatures(f =>
            {
                // The compiler does not check the feature name, so it has to be spelled exactly
                // alike in all three views of this file.
                f.Add("EmployeeTaskFeature");
            });


            // NotEditable makes project name, owner and manager display-only. Only the task and
            // employee ids take input. Each is chosen from the drop-down list named by
            // WithViewDataName and is marked Mandatory, so the form needs both.
            this.SetColumns(c =>
            {
                //Project Name
                c.Add(x => x.ProjectName)
                    .WithDisplayName("Project Name")
                    .WithDescription("displays Project name")
                    .NotEditable();

                //Project Owner
                c.Add(x => x.ProjectOwner)
                    .WithDisplayName("Owner Name")
                    .WithDescription("display owner name")
                    .NotEditable();

                //Project Manager
                c.Add(x => x.ProjectManager)
                    .WithDisplayName("Project Manager")
                    .WithDescription("displays Project name")
                    .NotEditable();

                //Task List
                c.Add(x => x.ProjectTaskId)
                    .WithDisplayName("Task")
                    .WithDescription("displays Task List")
                    .WithFieldType(FieldType.DropDownList)
                    .WithViewDataName("ProjectTaskList")
                    .Mandatory();

                //Employee List
                c.Add(x => x.EmployeeId)
                    .WithDisplayName("Employee")
                    .WithDescription("displays Employee List")
                    .WithFieldType(FieldType.DropDownList)
                    .WithViewDataName("EmployeeList")
                    .Mandatory();

                
            });
        }
    }

    /// <summary>
    /// This Class will give for Grid
    /// </summary>
    public class EmployeeTaskGrid : CelloDataView<ViewModel.EmployeeTaskView>
    {
        public EmployeeTaskGrid()
            : base(1010)
        {
            this.DataViewName = "EmployeeTask Grid";
            this.Description = "EmployeeTask Grid";

            this.MainEntity = new ViewModel.EmployeeTaskView().EntityIdentifier;

            this.SetFeatures(f =>
            {
                f.Add("EmployeeTaskFeature");
            });

            // Unlike the two forms, no grid column sets NotEditable or Mandatory, and the task
            // appears by name rather than by ProjectTaskId. The task name and estimated dates are
            // read through the nested ProjectTask. The strings passed to WithProperty and
            // WithFieldIdentifier spell out that same path, so renaming ProjectTask or its members
            // means editing those strings too.
            this.SetColumns(c =>
            {
                //Project Name
                c.Add(x => x.ProjectName)
                    .WithDisplayName("Project Name")
                    .WithDescription("display project name");

                //Project Owner
                c.Add(x => x.ProjectOwner)
                    .WithDisplayName("Project Owner")
                    .WithDescription("display owner name");

                //Project Manager
                c.Add(x => x.ProjectManager)
                    .WithDisplayName("Project Manager")
                    .WithDescription("displays Project name");

                //Task Name
                c.Add(x => x.ProjectTask.TaskName)
                    .WithDisplayName("Task Name")
                    .WithDescription("displays Task name")
                    .WithProperty<string>("ProjectTask.TaskName");

                //Employee Name
                c.Add(x => x.EmployeeName)
                    .WithDisplayName("Employee Name")
                    .WithDescription("displays Employee name");

                //Start Date
                c.Add(x => x.ProjectTask.Estimated_StartDate)
                    .WithDisplayName("Start Date")
                    .WithDescription("Display Project Start Date")
                    .WithFieldIdentifier("ProjectTask.Estimated_StartDate");

                //End Date
                c.Add(x => x.ProjectTask.Estimated_EndDate)
                 .WithDisplayName("End Date")
                 .WithDescription("Project end date")
                 .WithFieldIdentifier("ProjectTask.Estimated_EndDate");
            });
        }
    }

    public class EmployeeTaskViewForm : CelloDataView<ViewModel.EmployeeTaskView>
    {
        public EmployeeTaskViewForm()
            : base(1012)
        {
            this.DataViewName = "EmployeeTask View Form";
            this.Description = "EmployeeTask View Form";

            this.MainEntity = new ViewModel.EmployeeTaskView().EntityIdentifier;

            this.SetFeatures(f =>
            {
                f.Add("EmployeeTaskFeature");
            });


            // The columns and drop-down bindings match EmployeeTaskForm, except that every
            // Mandatory becomes NotEditable, so nothing on this view takes input. TaskStatus is
            // the only added column and sets no field type.
            this.SetColumns(c =>
            {
                //Project Name
                c.Add(x => x.ProjectName)
                    .WithDisplayName("Project Name")
                    .WithDescription("displays Project name")
                    .NotEditable();

                //Project Owner
                c.Add(x => x.ProjectOwner)
                    .WithDisplayName("Owner Name")
                    .WithDescription("display owner name")
                    .NotEditable();

                //Project Manager
                c.Add(x => x.ProjectManager)
                    .WithDisplayName("Project Manager")
                    .WithDescription("displays Project name")
                    .NotEditable();

                //Task List
                c.Add(x => x.ProjectTaskId)
                    .WithDisplayName("Task")
                    .WithDescription("displays Task List")
                    .WithFieldType(FieldType.DropDownList)
                    .WithViewDataName("ProjectTaskList")
                    .NotEditable();

                //Employee List
                c.Add(x => x.EmployeeId)
                    .WithDisplayName("Employee")
                    .WithDescription("displays Employee List")
                    .WithFieldType(FieldType.DropDownList)
                    .WithViewDataName("EmployeeList")
                    .NotEditable();

                //Task Status
                c.Add(x => x.TaskStatus)
                    .WithDisplayName("Task Status")
                    .NotEditable();


            });
        }
    }
}
