/*
 * Builds one BatchFtp request from a batch of file contents and a batch of FTP destinations, and
 * queues it through BatchFtpManager.AddToFtpBatch. Contents and destinations are paired by index
 * into FtpDetails entries. Optional common content and common destination fill the batch-level
 * file and server fields. Batch metadata comes from the content type, the destination type and the
 * audit id. All validation and pairing happen before the single queue call, so any failure throws
 * before anything is queued.
 */
namespace NorbeVex.Notification.NotificationManager.Dispatch
{
    using System;
    using NorbeVex.Notification.BatchService.BatchFtpDetails;
    using NorbeVex.Notification.Model.Content;
    using NorbeVex.Notification.Model.Dispatch;
    using NorbeVex.Notification.Model.Ftp;

    /// <summary>
    /// BatchFtpDispatchManager class provide services to dispatch notification details.
    /// </summary>
    public class BatchFtpDispatchManager : INotificationDispatchManager
    {
        /// <summary>
        /// Dispatches the notification.
        /// </summary>
        /// <param name="notificationContent">Notification Content.</param>
        /// <param name="notificationDestination">Notification destination.</param>
        /// <param name="auditId">Audit id.</param>
        /// <returns>Returns true if success.</returns>
        public bool DispatchNotification(INotificationContent notificationContent, INotificationDestination notificationDestination, string auditId)
        {
            if (notificationContent == null)
            {
                throw new ArgumentException("Notification Content Details are null or empty.", "notificationContent");
            }

            var batchFileContent = notificationContent as BatchFileContent;
            // The content must be a BatchFileContent with at least one item. The check runs before
            // the destination is examined, so content errors are reported first.
            if (batchFileContent == null || batchFileContent.NotificationContent == null || batchFileContent.NotificationContent.Count == 0)
            {
                throw new ArgumentException("Batch file content Details are null or empty.", "notificationContent");
            }

            if (notificationDestination == null)
            {
                throw new ArgumentException("Notification dispatch Details are null or empty.", "notificationDestination");
            }

            var batchFtpDestinationDetails = notificationDestination as BatchFtpDestination;
            // The destination must be a BatchFtpDestination with at least one entry.
            if (batchFtpDestinationDetails == null || batchFtpDestinationDetails.NotificationDestinations == null || batchFtpDestinationDetails.NotificationDestinations.Count == 0)
            {
                throw new ArgumentException("Batch Ftp destination Details are null or empty.", "notificationDestination");
            }

            // Pairing is strictly by position, so the two lists must be the same length. Example:
            // three file contents with two destinations throw here before any entry is built.
            if (!batchFileContent.NotificationContent.Count.Equals(batchFtpDestinationDetails.NotificationDestinations.Count))
            {
                throw new ArgumentException("Content details and destination details are not matching.");
            }

            var batchFtp = new BatchFtp();
            var ftpList = new System.Collections.Generic.List<FtpDetails>();
            for (var i = 0; i < batchFtpDestinationDetails.NotificationDestinations.Count; i++)
            {
                var ftpDestinationDetails = batchFtpDestinationDetails.NotificationDestinations[i] as FtpDestination;
                var fileContent = batchFileContent.NotificationContent[i] as FileContent;
                // Both halves of a pair must have the expected types. One mismatched pair throws
                // NotificationException and abandons the whole batch.
                if (ftpDestinationDetails != null && fileContent != null)
                {
                    var ftpDetails = new FtpDetails();
                    ftpDetails.FilePath = fileContent.FilePath;
                    ftpDetails.FileName = fileContent.FileName;
                    // Per-entry CreatedBy and UpdatedBy fall back to the batch destination's
                    // values when the entry's own value is null or empty.
                    ftpDetails.CreatedBy = string.IsNullOrEmpty(ftpDestinationDetails.CreatedBy) ? notificationDestination.CreatedBy : ftpDestinationDetails.CreatedBy;
                    ftpDetails.UpdatedBy = string.IsNullOrEmpty(ftpDestinationDetails.UpdatedBy) ? notificationDestination.UpdatedBy : ftpDestinationDetails.UpdatedBy;
                    ftpDetails.FtpAddress = ftpDestinationDetails.FtpAddress;
                    ftpDetails.FtpUserName = ftpDestinationDetails.UserName;
                    ftpDetails.FtpPassword = ftpDestinationDetails.Password;
                    ftpDetails.IsSecured = ftpDestinationDetails.IsSecured;
                    ftpList.Add(ftpDetails);
                }
                else
                {
                    throw new NotificationException("Notification Details are not available.");
                }
            }

            // Batch-level server and credential fields are set only when a common destination
            // exists and is an FtpDestination. Otherwise they stay unset.
            if (batchFtpDestinationDetails.CommonNotificationDestination != null)
            {
                var ftpDestinationDetails = batchFtpDestinationDetails.CommonNotificationDestination as FtpDestination;
                if (ftpDestinationDetails != null)
                {
                    batchFtp.FtpAddress = ftpDestinationDetails.FtpAddress;
                    batchFtp.FtpUserName = ftpDestinationDetails.UserName;
                    batchFtp.FtpPassword = ftpDestinationDetails.Password;
                    batchFtp.CreatedBy = notificationDestination.CreatedBy;
                    batchFtp.UpdatedBy = notificationDestination.UpdatedBy;
                    batchFtp.IsSecured = ftpDestinationDetails.IsSecured;
                }
            }

            // Likewise, the batch-level FilePath and FileName are filled only from a common
            // FileContent.
            if (batchFileContent.CommonNotificationContent != null)
            {
                var fileContent = batchFileContent.CommonNotificationContent as FileContent;
                if (fileContent != null)
                {
                    batchFtp.FilePath = fileContent.FilePath;
                    batchFtp.FileName = fileContent.FileName;
                }
            }

            batchFtp.FtpDetails = ftpList.ToArray();
            batchFtp.AuditId = auditId;
            // A fresh NotificationBatch records the content type, destination type and the batch
            // destination's authors.
            batchFtp.NotificationBatch = new Model.NotificationBatch();
            batchFtp.NotificationBatch.ContentType = notificationContent.ContentType;
            batchFtp.NotificationBatch.DestinationType = notificationDestination.NotificationDestinationType;
            batchFtp.NotificationBatch.CreatedBy = notificationDestination.CreatedBy;
            batchFtp.NotificationBatch.UpdatedBy = notificationDestination.UpdatedBy;
            // Combine is copied only when batch details are supplied. Otherwise it keeps its
            // default.
            if (batchFtpDestinationDetails.NotificationBatchDetails != null)
            {
                batchFtp.NotificationBatch.Combine = batchFtpDestinationDetails.NotificationBatchDetails.Combine;
            }

            // True is returned as soon as AddToFtpBatch returns. Only BatchManagerException is
            // wrapped into NotificationException; other exceptions pass through unchanged.
            try
            {
                BatchFtpManager.AddToFtpBatch(batchFtp);
                return true;
            }
            catch (BatchService.BatchManagerException exception)
            {
                throw new NotificationException("Exception while sending batch details.", exception);
            }
        }
    }
}
