using System;
using NorbeVex.Model.TenantManagement;

namespace NorbeVex.Configuration
{
    /// <summary>
    /// Tenant Details Form Dataview ExtendedConfig class
    /// </summary>
    public class TenantDetailsForm : CelloDataView<Tenant>
    {
        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public TenantDetailsForm()
            : base(3)
        {
            // Id 3. This form and TenantDetailsGrid both target the TenantDetails main entity.
            this.DataViewName = "Tenant Details Form";//Name of Dataview
            // This overrides the main entity read from the Tenant type's EntityIdentifier
            // attribute. It must be set before SetColumns, which captures MainEntity when it first
            // creates Columns.
            this.MainEntity = "TenantDetails";//Unique identifier - Mainentity
            this.Description = "Tenant Details Form";//Description of the Dataview

            this.SetFeatures(f => //Features which are having access to this dataview
            {
                f.Add("ManageTenant");
            });

            //Setting columns of dataview
            this.SetColumns(col =>
            {
                // Unlike the grid, the form shows all six columns and hides none.
                col.Add("Tenant_CodeString")
                    .WithDisplayName("Company Code")
                .Add("Tenant_Name")
                    .WithDisplayName("Name")
                .Add("Tenant_Description")
                    .WithDisplayName("Description")
                .Add("Tenant_Website")
                    .WithDisplayName("Website")
                .Add("Tenant_URL")
                    .WithDisplayName("URL")
                .Add("Tenant_Types")
                    .WithDisplayName("Tenant Type");
            });
        }
        #endregion
    }
}
