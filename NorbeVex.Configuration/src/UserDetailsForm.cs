using NorbeVex.Model.UserManagement;

namespace NorbeVex.Configuration
{
    /// <summary>
    /// User Details Form Dataview ExtendedConfig class
    /// </summary>
    public class UserDetailsForm : CelloDataView<UserDetails>
    {
        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public UserDetailsForm()
            : base(1)
        {
            // Id 1. The string key defaults to the class name, UserDetailsForm.
            this.DataViewName = "User Details Form"; //Name of the Dataview
            // Set before SetColumns so the column expression is built against the User entity.
            this.MainEntity = "User"; //Unique identifier - Mainentity
            this.Description = "User Details Form"; //Description of the Dataview

            this.SetFeatures(f => //Features which are having access to this dataview
            {
                f.Add("ManageUser");
            });

            //Setting columns of dataview
            this.SetColumns(col =>
            {
                // Email comes from MembershipDetails, while the grid uses User_EmailId.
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
