/*
 * Declares the tenant grid data view with numeric ID 8 on the Tenant entity, open to the
 * ManageTenant feature, and its twelve columns, six of them hidden.
 */
using NorbeVex.Model.TenantManagement;

namespace NorbeVex.Configuration
{
    /// <summary>
    /// Tenant GridView Confifuration
    /// </summary>
    public class TenantDetailsGrid : CelloDataView<Tenant>
    {
        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public TenantDetailsGrid()
            : base(8)
        {
            // Set before SetColumns because the column expression is built from the ID, name and
            // main entity as they stand at the first SetColumns call.
            this.DataViewName = "Tenant Details Grid"; //Name of the Dataview
            // Overrides the main entity read from the Tenant type's attribute; DataViewID stays
            // the class name TenantDetailsGrid because only the numeric ID was passed.
            this.MainEntity = "TenantDetails"; //Unique identifier - Mainentity
            this.Description = "Tenant Details Grid"; //Description of the Dataview

            this.SetFeatures(f => //Features which are having access to this dataview
            {
                // The feature list holds this single code, replacing any earlier list.
                f.Add("ManageTenant");
            });

            //Setting columns of dataview
            this.SetColumns(col =>
            {
                // Each Hide and WithDisplayName applies to the column added just before it, so
                // Description, Address, State, City, Product Admin and Status are hidden. Display
                // names given here take precedence over the entity metadata names SetColumns would
                // fill in.
                col.Add("Tenant_CodeString")
                    .WithDisplayName("Company Code")
                .Add("Tenant_Name")
                    .WithDisplayName("Name")
                .Add("Tenant_Description")
                    .WithDisplayName("Description")
                    .Hide()
                .Add("Tenant_Website")
                    .WithDisplayName("Website")
                .Add("Tenant_URL")
                    .WithDisplayName("URL")
                .Add("Tenant_Address")
                    .WithDisplayName("Address")
                    .Hide()
                .Add("Tenant_Contact")
                    .WithDisplayName("Contact Name")
                .Add("Tenant_Country")
                    .WithDisplayName("Country")
                .Add("Tenant_State")
                    .WithDisplayName("State")
                    .Hide()
                .Add("Tenant_City")
                    .WithDisplayName("City")
                    .Hide()
                .Add("Tenant_IsProductAdmin")
                    .WithDisplayName("Product Admin")
                    .Hide()
                .Add("Tenant_Status")
                    .WithDisplayName("Status")
                    .Hide();
            });
        }
        #endregion
    }
}
