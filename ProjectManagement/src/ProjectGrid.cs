/*
 * Defines a grid view over Project, registered under the same feature and main entity as
 * ProjectForm. Unlike the form, no column here is marked mandatory. Only Type sets a field type,
 * and it reuses the form's pickup list id. Priority comes before Cost here, the reverse of the
 * form's order.
 */
using NorbeVex.Configuration;
using NorbeVex.Model.ViewManagement;
using ProjectManagement.Model;

namespace ProjectManagement
{
    public class ProjectGrid : CelloDataView<Project>
    {
        public ProjectGrid()
            : base(1004)
        {
            base.DataViewName = "Project Grid";
            base.Description = "Project Grid";

            // As in the form, a throwaway Project is created only to read its EntityIdentifier.
            base.MainEntity = new Project().EntityIdentifier;

            base.SetFeatures(f =>
            {
                f.Add("ProjectFeature");
            });

            base.SetColumns(c =>
             {

                c.Add(x => x.ProjectOwner).WithDisplayName("Owner").WithDescription("display project owner");

                c.Add(x=>x.ProjectManager).WithDisplayName("Manager").WithDescription("display project Manager");

                c.Add(x => x.ProjectName).WithDisplayName("Name").WithDescription("displays Project name");

                c.Add(x => x.ProjectDescription).WithDisplayName("Description").WithDescription("displays Project description");

                c.Add(x => x.Type).WithDisplayName("Type").WithDescription("Displays Project Type")
                    .WithFieldType(FieldType.EditableDropdownList).WithPickupListId("06583c29-9b73-e311-a964-000c29c8e241");

                // Here Priority is a plain column with no field type or view data name, unlike the
                // dropdown in the form.
                c.Add(x => x.ProjectPriority).WithDisplayName("Priority").WithDescription("displays Project Priority");

                 c.Add(x => x.Cost).WithDisplayName("Cost").WithDescription("displays Project Cost");

               c.Add(x => x.StartDate).WithDisplayName("Start Date").WithDescription("Display Project Start Date");               

                c.Add(x => x.EndDate).WithDisplayName("End Date").WithDescription("Project end date");

            });
        }
    }
}
