/*
 * Records a single system notification instead of sending it anywhere. Content and destination are
 * validated and merged into a SystemNotificationDetails marked Success, and the destination's
 * TrackId is set to its MapId. The details are then stored through the system notification DAL.
 * The method returns true once the insert yields a non-empty Id.
 */
namespace NorbeVex.Notification.NotificationManager.Dispatch
{
    using System.Data.Common;
    using NorbeVex.Library;
    using NorbeVex.Library.DataAccessLayer;
    using NorbeVex.Notification.DAL;
    using NorbeVex.Notification.Model.Content;
    using NorbeVex.Notification.Model.Dispatch;
    using NorbeVex.Notification.Model.SystemNotification;

    /// <summary>
    /// SystemNotificationDispatchManager class provides services to dispatch system notification details.
    /// </summary>
    public class SystemNotificationDispatchManager : INotificationDispatchManager
    {
        /// <summary>
        /// Dispatches the notification.
        /// </summary>
        /// <param name="notificationContent">Notification content.</param>
        /// <param name="notificationDestination">Notification destination.</param>
        /// <param name="auditId">Audit id.</param>
        /// <returns>Returns true if success.</returns>
        /// <exception cref="NorbeVex.Notification.NotificationManager.NotificationException">Exception while sending email details.</exception>
        public bool DispatchNotification(INotificationContent notificationContent, INotificationDestination notificationDestination, string auditId)
        {
            // The destination must be a SystemNotificationDestination and the content a
            // SystemNotificationContent. Its ProcessedContent must be non-empty, so content
            // processing has to run before this call.
            Guard.Null("notificationContent", notificationContent);
            Guard.Null("notificationDestination", notificationDestination);
            var systemNotificationDestinationDetails = notificationDestination as SystemNotificationDestination;
            Guard.Null("systemNotificationDestinationDetails", systemNotificationDestinationDetails);
            var systemNotificationContent = notificationContent as SystemNotificationContent;
            Guard.Null("SystemNotification", systemNotificationContent);
            Guard.NullOrEmpty("systemNotificationContent.ProcessedContent", systemNotificationContent.ProcessedContent);

            try
            {
                SystemNotificationDetails systemNotificationDetails = new SystemNotificationDetails();
                systemNotificationDetails.Content = systemNotificationContent.ProcessedContent;
                systemNotificationDetails.MapId = systemNotificationDestinationDetails.MapId;
                systemNotificationDetails.CreatedBy = notificationDestination.CreatedBy;
                systemNotificationDetails.UpdatedBy = notificationDestination.UpdatedBy;
                // Status is set to Success before the insert, because storing the record is the
                // only dispatch step.
                systemNotificationDetails.SystemNotificationStatus = SystemNotificationStatus.Success;
                // This writes to the caller's destination object, which then carries the MapId as
                // its TrackId after the call.
                notificationDestination.TrackId = systemNotificationDestinationDetails.MapId;

                var systemNotificationDetailsDal = (ISystemNotificationDAL)DALImplementationFactory.GetDALImplementation(typeof(ISystemNotificationDAL));
                systemNotificationDetails.Id = systemNotificationDetailsDal.AddSystemNotificationDetails(systemNotificationDetails);
                // An empty Id throws NotificationException inside the try block. Since that is not
                // a DbException, it is not rewrapped.
                if (string.IsNullOrEmpty(systemNotificationDetails.Id))
                {
                    throw new NotificationException("Exception while adding System Notification details.");
                }

                return true;
            }
            catch (DbException exception)
            {
                throw new NotificationException("Exception while sending email details", exception);
            }
        }
    }
}
