namespace NorbeVex.Notification.NotificationManager.Content
{
    using NorbeVex.Notification.Model.Content;

    /// <summary>
    /// File content manager class provides services to process content details.
    /// </summary>
    public class FileContentManager : INotificationContentManager
    {
        #region Public Methods

        /// <summary>
        /// Initializes the content from template.
        /// </summary>
        /// <param name="notificationId">Notification id.</param>
        /// <param name="tenantId">Tenant id.</param>
        /// <param name="notificationTemplate">Notification template.</param>
        /// <param name="content">Notification content.</param>
        public void InitializeContentFromTemplate(string notificationId, string tenantId, INotificationTemplate notificationTemplate, INotificationContent content)
        {
        }

        /// <summary>
        /// Processes the content.
        /// </summary>
        /// <param name="content">Notification content.</param>
        /// <param name="tenantId">Tenant id.</param>
        public void ProcessContent(INotificationContent content, string tenantId)
        {
        }

        #endregion Public Methods
    }
}
