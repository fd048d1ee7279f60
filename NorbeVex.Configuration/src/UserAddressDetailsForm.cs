using NorbeVex.Model.TenantManagement;

namespace NorbeVex.Configuration
{
    /// <summary>
    /// User Address Details Form Dataview ExtendedConfig class
    /// </summary>
    public class UserAddressDetailsForm : CelloDataView<Address>
    {
        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public UserAddressDetailsForm()
            : base(2)
        {
            // Id 2. The columns are the same as TenantAddressDetailsForm, but access requires
            // ManageUser.
            this.DataViewName = "User Address Details Form";//Name of the Dataview
            this.Description = "User Address Details Form";//Description of the Dataview

            this.SetFeatures(f =>//Features which are having access to this dataview
            {
                // Only the ManageUser feature grants access to this view.
                f.Add("ManageUser");
            });

            //Setting columns of dataview
            this.SetColumns(col =>
            {
                col.Add("Address_Address1")
                    .WithDisplayName("Address1")
                .Add("Address_City")
                    .WithDisplayName("City")
                .Add("Address_State")
                    .WithDisplayName("State")
                .Add("Address_Country")
                    .WithDisplayName("Country")
                .Add("Address_PostalCode")
                    .WithDisplayName("Zipcode");
            });
        }
        #endregion
    }
}
