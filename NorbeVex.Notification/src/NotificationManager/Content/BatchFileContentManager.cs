/*
 * Implements a notification content manager whose template initialization and content processing
 * both return at once, leaving every argument unchanged.
 */
using NorbeVex.Model.TenantManagement;
using NorbeVex.Notification.Model.Content;
using NorbeVex.ServiceContracts.AccessControlManagement;
using NorbeVex.ServiceContracts.TenantManagement;

namespace NorbeVex.Notification.NotificationManager.Content
{
    public class BatchFileContentManager : INotificationContentManager
    {
        /// <summary>
        /// Ignores all arguments, so content keeps whatever values the caller set before this call.
        /// </summary>
        public void InitializeContentFromTemplate(string notificationId, string tenantId, NorbeVex.Notification.Model.Content.INotificationTemplate notificationTemplate, INotificationContent content)
        {

        }
        /// <summary>
        /// Returns immediately for any input, null included, since neither argument is read.
        /// </summary>
        public void ProcessContent(NorbeVex.Notification.Model.Content.INotificationContent content, string tenantId)
        {

        }
    }
}
