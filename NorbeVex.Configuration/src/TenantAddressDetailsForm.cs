using NorbeVex.Model.TenantManagement;

namespace NorbeVex.Configuration
{
    /// <summary>
    /// Tenant Address Details Form Dataview ExtendedConfig class
    /// </summary>
    public class TenantAddressDetailsForm : CelloDataView<Address>
    {
        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public TenantAddressDetailsForm()
            : base(6)
        {
            // The constructor's base(6) sets the integer view id; the string key defaults to the
            // class name, TenantAddressDetailsForm. Setting the name also updates
            // MetaData.DataViewName.
            this.DataViewName = "Tenant Address Details Form";//Name of Dataview
            this.Description = "Tenant Address Details Form";//Description of Dataview

            // Only callers with the ManageTenant feature can use this view.
            this.SetFeatures(f =>//Features which are having access to this dataview
            {
                f.Add("ManageTenant");
            });

            //Setting columns of dataview
            this.SetColumns(col =>
            {
                // Column keys follow the Entity_Field pattern. An explicit display name keeps the
                // metadata default from being filled in.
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
