/*
 * Four compile-time privilege name strings, for adding, editing, deleting and viewing
 * notifications.
 */
namespace NorbeVex.Notification.Model
{
    /// <summary>
    /// Defines the Notification Privilege Constants.
    /// </summary>
    public static class NotificationPrivilegeConstants
    {
        /// <summary>
        /// Const values are copied into calling assemblies, so callers need rebuilding after any
        /// value changes.
        /// </summary>
        public const string AddNotification = "Add_Notification";
        public const string EditNotification = "Edit_Notification";
        public const string DeleteNotification = "Delete_Notification";
        public const string ViewNotification = "View_Notification";
    }
}
