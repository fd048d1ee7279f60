/*
 * Defines an editable form view over Project; its constructor sets the name, main entity, feature
 * and columns through base members. The view is tied to "ProjectFeature", the feature that
 * ProjectModuleConfigurator registers with the Project entity. Columns are added in the order
 * written, and each fluent chain sets one column's display name, description, field type, data
 * source and whether it is mandatory.
 */
using NorbeVex.Configuration;
using NorbeVex.Model.ViewManagement;
using ProjectManagement.Model;

namespace ProjectManagement
{
    public class ProjectForm : CelloDataView<Project>
    {
        public ProjectForm()            
            : base(1003)
        {
            base.DataViewName = "Project Form";
            base.Description = "Project Form";

            // A new Project is built only to read its EntityIdentifier; the view keeps no instance
            // of it.
            base.MainEntity = new Project().EntityIdentifier;

            base.SetFeatures(f =>
            {
                f.Add("ProjectFeature");
            });

            base.SetColumns(c =>
            {

                // Owner, manager and priority are dropdowns that name a view data entry, while
                // Type below names a pickup list id instead.
                c.Add(x => x.ProjectOwner).WithDisplayName("Owner").WithDescription("display project owner").WithFieldType
                    (FieldType.EditableDropdownList).WithViewDataName("ProjectOwner").Mandatory();

                c.Add(x => x.ProjectManager).WithDisplayName("Manager").WithDescription("display project Manager")
                    .WithFieldType(FieldType.EditableDropdownList).WithViewDataName("ProjectManager").Mandatory();
                
                // Every column except Description and Cost ends with Mandatory.
                c.Add(x => x.ProjectName).WithDisplayName("Name").WithDescription("displays Project name").Mandatory();

                c.Add(x => x.ProjectDescription).WithDisplayName("Description").WithDescription("displays Project description")
                    .WithFieldType(FieldType.Multiline);

                c.Add(x => x.Type).WithDisplayName("Type").WithDescription("Displays Project Type")
                    .WithFieldType(FieldType.EditableDropdownList).WithPickupListId("06583c29-9b73-e311-a964-000c29c8e241").Mandatory();

                 c.Add(x => x.Cost).WithDisplayName("Cost").WithDescription("displays Project Cost");

                c.Add(x => x.ProjectPriority).WithDisplayName("Priority").WithDescription("displays Project Priority")
                    .WithFieldType(FieldType.EditableDropdownList).WithViewDataName("ProjectPriorityList").Mandatory();

                c.Add(x => x.StartDate).WithDisplayName("Start Date").WithDescription("Display Project Start Date").Mandatory();

                c.Add(x => x.EndDate).WithDisplayName("End Date").WithDescription("Project end date").Mandatory();

            });
        }
    }
}
