using NorbeVex.Model.UserManagement;

namespace NorbeVex.Configuration
{
    /// <summary>
    /// Tenant Admin User Details Form Dataview ExtendedConfig class
    /// </summary>
    public class TenantUserDetailsForm : CelloDataView<UserDetails>
    {
        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public TenantUserDetailsForm()
            : base(5)
        {
            // Id 5. This shares its column set with UserDetailsForm but is gated by ManageTenant
            // instead of ManageUser.
            this.DataViewName = "Tenant Admin User Details Form"; //Name of Dataview
            // Must be assigned before SetColumns, because Columns captures MainEntity only once,
            // when it is first created.
            this.MainEntity = "User"; //Unique identifier - Mainentity
            this.Description = "Tenant Admin User Details Form"; //Description of Dataview

            this.SetFeatures(f => //Features which are having access to this dataview
            {
                f.Add("ManageTenant");
            });

            //Setting columns of dataview
            this.SetColumns(col =>
            {
                // The email column is read from MembershipDetails, not from User.
                col.Add("User_FirstName").WithDisplayName("First Name")
                .Add("User_LastName").WithDisplayName("Last Name")
                .Add("User_UserName").WithDisplayName("User Name")
                .Add("MembershipDetails_EmailId").WithDisplayName("Email")
                .Add("User_Description").WithDisplayName("Description");
            });
        }
        #endregion
    }
}
