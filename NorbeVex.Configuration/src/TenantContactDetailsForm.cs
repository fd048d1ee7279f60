using NorbeVex.Model.TenantManagement;

namespace NorbeVex.Configuration
{
    /// <summary>
    /// Tenant Contact Details Form Dataview ExtendedConfig class
    /// </summary>
    public class TenantContactDetailsForm : CelloDataView<ContactDetails>
    {
        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public TenantContactDetailsForm()
            : base(4)
        {
            // Integer id 4 comes from the base call; the configuration key is the class name.
            this.DataViewName = "Tenant Contact Details Form"; //Name of the Dataview
            this.Description = "Tenant Contact Details Form"; //Description of the Dataview

            // Access is limited to the ManageTenant feature.
            this.SetFeatures(f =>//Features which are having access to this dataview
            {
                f.Add("ManageTenant");
            });

            //Setting columns of dataview
            this.SetColumns(col =>
            {
                // Setting display names here prevents them from being replaced by entity field
                // names during SetColumns.
                col.Add("Contact_FirstName")
                    .WithDisplayName("First Name")
                .Add("Contact_LastName")
                    .WithDisplayName("Last Name")
                .Add("Contact_Phone")
                    .WithDisplayName("Phone")
                .Add("Contact_Fax")
                    .WithDisplayName("Fax")
                .Add("Contact_Email")
                    .WithDisplayName("Email");
            });
        }
        #endregion
    }
}
