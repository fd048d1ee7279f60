/*
 * Defines a form view over Project under "ProjectFeature" in which every column except Comments is
 * marked NotEditable. It adds ProjectStatus and Comments, which the other two views lack, and
 * leaves out Cost and Priority. Owner, manager and Type keep the same view data names and pickup
 * list id as ProjectForm.
 */
using NorbeVex.Configuration;
using NorbeVex.Model.ViewManagement;
using ProjectManagement.Model;

namespace ProjectManagement
{
    public class UnApprovedProjectForm : CelloDataView<Project>
    {
        public UnApprovedProjectForm()            
            : base(1005)
        {
            base.DataViewName = "UnApproved Project Form ";
            base.Description = "UnApproved Project Form";

            // As in the other views, a new Project is created only to supply EntityIdentifier.
            base.MainEntity = new Project().EntityIdentifier;

            base.SetFeatures(f =>
            {
                f.Add("ProjectFeature");
            });

            base.SetColumns(c =>
            {

                // No column here is Mandatory. NotEditable ends each chain instead, including the
                // dropdowns that still name their view data.
                c.Add(x => x.ProjectOwner).WithDisplayName("Owner").WithDescription("display project owner").WithFieldType
                    (FieldType.EditableDropdownList).WithViewDataName("ProjectOwner").NotEditable();

                c.Add(x => x.ProjectManager).WithDisplayName("Manager").WithDescription("display project Manager")
                    .WithFieldType(FieldType.EditableDropdownList).WithViewDataName("ProjectManager").NotEditable();
                
                c.Add(x => x.ProjectName).WithDisplayName("Name").WithDescription("displays Project name").NotEditable();

                c.Add(x => x.Type).WithDisplayName("Type").WithDescription("Displays Project Type")
                    .WithFieldType(FieldType.EditableDropdownList).WithPickupListId("06583c29-9b73-e311-a964-000c29c8e241").NotEditable();

                 c.Add(x => x.ProjectDescription).WithDisplayName("Description").WithDescription("displays Project description")
                    .NotEditable();           

                c.Add(x => x.StartDate).WithDisplayName("Start Date").WithDescription("Display Project Start Date").NotEditable();

                c.Add(x => x.EndDate).WithDisplayName("End Date").WithDescription("Project end date").NotEditable();

                c.Add(x => x.ProjectStatus).WithDisplayName("Project Status").WithDescription("Project end date").NotEditable();

                // Comments is the only column without NotEditable. It uses a multiline field,
                // making it the one input this view leaves open.
                c.Add(x => x.Comments).WithDisplayName("Comments").WithDescription("Project end date").WithFieldType(FieldType.Multiline);

            });
        }
    }
}
