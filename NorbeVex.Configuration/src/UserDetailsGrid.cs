/*
 * Declares the user grid data view with numeric ID 7 on UserDetails, open to the ManageUser and
 * ManageAllUser features, with ten columns and none hidden.
 */
using NorbeVex.Model.UserManagement;

namespace NorbeVex.Configuration
{
    /// <summary>
    /// User GridView Confifuration
    /// </summary>
    public class UserDetailsGrid : CelloDataView<UserDetails>
    {

        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public UserDetailsGrid()
            : base(7)
        {
            // Assigned before SetColumns so the column expression is created with this name and
            // main entity.
            this.DataViewName = "User Details Grid";//Name of the dataview
            // Replaces the main entity taken from the UserDetails type's attribute; DataViewID
            // remains the class name UserDetailsGrid.
            this.MainEntity = "User";//Unique identifier - Mainentity
            this.Description = "User Details Grid";//Description of the dataview

            this.SetFeatures(f =>//Features which are having access to this dataview
            {
                // Both feature codes go into one list, which replaces any earlier feature list.
                f.Add("ManageUser")
                .Add("ManageAllUser");
            });

            //Setting columns of dataview
            this.SetColumns(col =>
            {
                // Every column sets a display name, so the key fallback in SetColumns is never
                // used here; other blank settings such as maximum length still come from entity
                // metadata.
                col.Add("User_Select")
                    .WithDisplayName("Select")
                .Add("User_FirstName")
                    .WithDisplayName("First Name")
                .Add("User_LastName")
                    .WithDisplayName("Last Name")
                .Add("User_UserName")
                    .WithDisplayName("User Name")
                .Add("User_EmailId")
                    .WithDisplayName("Email")
                .Add("User_Description")
                    .WithDisplayName("Description")
                .Add("User_City")
                    .WithDisplayName("City")
                .Add("User_State")
                    .WithDisplayName("State")
                .Add("User_IsLocked")
                    .WithDisplayName("Locked")
                .Add("User_PasswordStatus")
                    .WithDisplayName("Password Status");
            });
        }
        #endregion
    }
}
