/*
 * Lists three request modes; View is first, so default(RequestMode) is View.
 */
namespace NorbeVex.Services.UserManagement
{
    public enum RequestMode
    {
        View,

        Edit,

        Insert
    }
}
