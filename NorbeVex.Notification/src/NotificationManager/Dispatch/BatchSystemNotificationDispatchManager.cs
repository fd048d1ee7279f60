/*
 * Converts a batch of system notification contents and a matching batch of destinations into one
 * SystemNotificationBatch and queues it with
 * BatchSystemNotificationManager.AddToSystemNotificationBatch. Entries are paired by list index.
 * Each pair yields a SystemNotificationDetails carrying the item's ProcessedContent and the
 * destination's MapId and TrackId. An optional common destination and common content set the
 * batch-level MapId and Content. ProcessedContent is read, not computed, so it holds text only if
 * BatchSystemNotificationContentManager.ProcessContent, or something else, filled it earlier. All
 * checks and pairing finish before the single queue call.
 */
namespace NorbeVex.Notification.NotificationManager.Dispatch
{
    using System;
    using NorbeVex.Library;
    using NorbeVex.Notification.BatchService.BatchSystemNotificationDetails;
    using NorbeVex.Notification.Model;
    using NorbeVex.Notification.Model.Content;
    using NorbeVex.Notification.Model.Dispatch;
    using NorbeVex.Notification.Model.SystemNotification;

    /// <summary>
    /// BatchSystemNotificationDispatchManager class provides services to dispatch batch system notification details.
    /// </summary>
    /// <seealso cref="NorbeVex.Notification.NotificationManager.Dispatch.INotificationDispatchManager" />
    public class BatchSystemNotificationDispatchManager : INotificationDispatchManager
    {
        /// <summary>
        /// Dispatches the notification.
        /// </summary>
        /// <param name="notificationContent">Notification Content.</param>
        /// <param name="notificationDestination">Notification destination.</param>
        /// <param name="auditId">Audit id.</param>
        /// <returns>Returns true if success.</returns>
        /// <exception cref="NorbeVex.Notification.NotificationManager.NotificationException">Exception while sending batch details.</exception>
        public bool DispatchNotification(INotificationContent notificationContent, INotificationDestination notificationDestination, string auditId)
        {
            // The null check goes through Guard, while the remaining failures below raise
            // ArgumentException directly.
            Guard.Null("notificationContent", notificationContent);
            var batchSystemNotificationContent = notificationContent as BatchSystemNotificationContent;
            // The content must be a BatchSystemNotificationContent with at least one item; any
            // other content type fails here.
            if (batchSystemNotificationContent == null || batchSystemNotificationContent.NotificationContent == null || batchSystemNotificationContent.NotificationContent.Count == 0)
            {
                throw new ArgumentException("Batch system notification content Details are null or empty.", "notificationContent");
            }

            if (notificationDestination == null)
            {
                throw new ArgumentException("Notification dispatch Details are null or empty.", "notificationDestination");
            }

            var batchSystemNotification = notificationDestination as BatchSystemNotificationDestination;
            // The destination must be a BatchSystemNotificationDestination with a non-empty list.
            if (batchSystemNotification == null || batchSystemNotification.NotificationDestinations == null || batchSystemNotification.NotificationDestinations.Count == 0)
            {
                throw new ArgumentException("Batch system notification destination Details are null or empty.", "notificationDestination");
            }

            // Index-based pairing requires equal counts. For example, four contents and four
            // destinations pass, while four contents and five destinations throw.
            if (!batchSystemNotificationContent.NotificationContent.Count.Equals(batchSystemNotification.NotificationDestinations.Count))
            {
                throw new ArgumentException("Content details and destination details are not matching.");
            }

            var systemNotificationBatch = new SystemNotificationBatch();
            var notificationList = new System.Collections.Generic.List<SystemNotificationDetails>();
            for (var i = 0; i < batchSystemNotification.NotificationDestinations.Count; i++)
            {
                var notificationDestinationDetails = batchSystemNotification.NotificationDestinations[i] as SystemNotificationDestination;
                var systemNotificationContent = batchSystemNotificationContent.NotificationContent[i] as SystemNotificationContent;
                // A pair with either side of the wrong type aborts the whole batch with
                // NotificationException before anything is queued.
                if (notificationDestinationDetails == null || systemNotificationContent == null)
                {
                    throw new NotificationException("Notification Details are not available.");
                }

                var systemNotificationDetails = new SystemNotificationDetails();
                // Each entry's Content is the item's ProcessedContent. No further processing
                // happens here.
                systemNotificationDetails.Content = systemNotificationContent.ProcessedContent;
                // An entry's CreatedBy and UpdatedBy default to the batch destination's values
                // when its own are null or empty.
                systemNotificationDetails.CreatedBy = string.IsNullOrEmpty(notificationDestinationDetails.CreatedBy) ? notificationDestination.CreatedBy : notificationDestinationDetails.CreatedBy;
                systemNotificationDetails.UpdatedBy = string.IsNullOrEmpty(notificationDestinationDetails.UpdatedBy) ? notificationDestination.UpdatedBy : notificationDestinationDetails.UpdatedBy;
                systemNotificationDetails.MapId = notificationDestinationDetails.MapId;
                systemNotificationDetails.TrackId = notificationDestinationDetails.TrackId;
                notificationList.Add(systemNotificationDetails);
            }

            // The batch-level MapId and authors are set only from a common
            // SystemNotificationDestination. Another type, or none, leaves them unset.
            if (batchSystemNotification.CommonNotificationDestination != null)
            {
                var systemNotificationDestination = batchSystemNotification.CommonNotificationDestination as SystemNotificationDestination;
                if (systemNotificationDestination != null)
                {
                    systemNotificationBatch.MapId = systemNotificationDestination.MapId;
                    systemNotificationBatch.CreatedBy = notificationDestination.CreatedBy;
                    systemNotificationBatch.UpdatedBy = notificationDestination.UpdatedBy;
                }
            }

            // The common content is used only when it is a SystemNotificationContent. Any
            // other type leaves the batch Content unset.
            if (batchSystemNotificationContent.CommonNotificationContent != null)
            {
                var commonSystemNotificationContent = batchSystemNotificationContent.CommonNotificationContent as SystemNotificationContent;
                if (commonSystemNotificationContent != null)
                {
                    systemNotificationBatch.Content = commonSystemNotificationContent.ProcessedContent;
                }
            }

            // The paired entries are attached in the same order as the input lists.
            systemNotificationBatch.SystemNotifications = notificationList.ToArray();
            systemNotificationBatch.AuditId = auditId;
            // The batch record carries the content type, the destination type and the batch
            // destination's authors.
            systemNotificationBatch.NotificationBatch = new NotificationBatch();
            systemNotificationBatch.NotificationBatch.ContentType = notificationContent.ContentType;
            systemNotificationBatch.NotificationBatch.DestinationType = notificationDestination.NotificationDestinationType;
            systemNotificationBatch.NotificationBatch.CreatedBy = notificationDestination.CreatedBy;
            systemNotificationBatch.NotificationBatch.UpdatedBy = notificationDestination.UpdatedBy;

            // Success means the item was queued. A BatchManagerException becomes a
            // NotificationException, and other exceptions propagate as they are.
            try
            {
                BatchSystemNotificationManager.AddToSystemNotificationBatch(systemNotificationBatch);
                return true;
            }
            catch (BatchService.BatchManagerException exception)
            {
                throw new NotificationException("Exception while sending batch details.", exception);
            }
        }
    }
}
