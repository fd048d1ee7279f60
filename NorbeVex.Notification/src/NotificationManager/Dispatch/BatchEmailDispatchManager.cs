/*
 * Turns a batch email request into one EmailBatch and hands it to
 * BatchEmailManager.AddToEmailBatch. The request is a list of text message contents and a list of
 * email destinations, paired by index. The method checks both lists and their types, then builds
 * one EmailDetails per index pair, filling CreatedBy and UpdatedBy from the batch destination when
 * an item leaves them empty. Batch-level SMTP settings come from the optional common destination.
 * Batch metadata is attached last, and the whole batch is submitted in a single call.
 */
using System;
using System.Collections.Generic;
using NorbeVex.Library;
using NorbeVex.Notification.BatchService;
using NorbeVex.Notification.BatchService.BatchEmailDetails;
using NorbeVex.Notification.Model;
using NorbeVex.Notification.Model.Content;
using NorbeVex.Notification.Model.Dispatch;
using NorbeVex.Notification.Model.Email;

namespace NorbeVex.Notification.NotificationManager.Dispatch
{
    /// <summary>
    /// Batch email manager
    /// </summary>
    public class BatchEmailDispatchManager : INotificationDispatchManager
    {
        /// <summary>
        /// Dispatches the notification.
        /// </summary>
        /// <param name="notificationContent">Content of the notification.</param>
        /// <param name="notificationDestination">The notification destination.</param>
        /// <param name="auditId">The audit id.</param>
        /// <returns></returns>
        public bool DispatchNotification(INotificationContent notificationContent, INotificationDestination notificationDestination, string auditId)
        {
            Guard.Null("notificationContent", notificationContent);

            // A content that is not a BatchTextMessageContent fails here exactly like a null or
            // empty list, so the caller sees one message for both cases.
            BatchTextMessageContent content = notificationContent as BatchTextMessageContent;
            if (content == null || content.NotificationContent == null || content.NotificationContent.Count == 0)
            {
                throw new ArgumentException("Batch text message content Details are null or empty.", "notificationContent");
            }

            if (notificationDestination == null)
            {
                throw new ArgumentException("Notification dispatch Details are null or empty.", "notificationDestination");
            }

            // notificationDestination and emailDestination are the same object; the cast only
            // exposes the batch lists, and later fallbacks read audit fields through either
            // reference.
            BatchEmailDestination emailDestination = notificationDestination as BatchEmailDestination;
            if (emailDestination == null || emailDestination.NotificationDestinations == null || emailDestination.NotificationDestinations.Count == 0)
            {
                throw new ArgumentException("Batch Email destination Details are null or empty.", "notificationDestination");
            }

            // Content i is paired with destination i, so the counts must match; for example 3
            // contents and 2 destinations throws before anything is built.
            if (!content.NotificationContent.Count.Equals(emailDestination.NotificationDestinations.Count))
            {
                throw new ArgumentException("Content details and destination details are not matching.");
            }


            EmailBatch emailBatch = new EmailBatch();

            List<EmailDetails> destinations = new List<EmailDetails>();
            for (int i = 0; i < emailDestination.NotificationDestinations.Count; i++)
            {
                EmailDestination destination = emailDestination.NotificationDestinations[i] as EmailDestination;
                TextMessageContent messageContent = content.NotificationContent[i] as TextMessageContent;
                // One item of the wrong type aborts the whole batch, and nothing has been
                // submitted yet.
                if (destination == null || messageContent == null)
                {
                    throw new NotificationException("Notification Details are not available.");
                }

                EmailDetails emailDetails = new EmailDetails();

                // The processed text is taken, not the raw Content, so placeholder substitution
                // must already have run on each item.
                emailDetails.Content = messageContent.ProcessedContent;

                // Attachments are copied only when the array has at least one file; otherwise both
                // attachment fields keep their defaults.
                if (messageContent.AttachmentFiles != null && messageContent.AttachmentFiles.Length != 0)
                {
                    emailDetails.AttachmentFiles = messageContent.AttachmentFiles;
                    emailDetails.AttachmentFileFolderPath = messageContent.AttachmentFileFolderPath;
                }

                // Per-item value wins, batch value is the fallback: an item with CreatedBy empty
                // and a batch CreatedBy of "u1" gets "u1".
                emailDetails.CreatedBy = string.IsNullOrEmpty(destination.CreatedBy) ? notificationDestination.CreatedBy : destination.CreatedBy;
                emailDetails.UpdatedBy = string.IsNullOrEmpty(destination.UpdatedBy) ? notificationDestination.UpdatedBy : destination.UpdatedBy;
                emailDetails.Sender = destination.SenderAddress;
                emailDetails.Recipient = destination.RecipientAddress;
                emailDetails.SecondaryRecipient = destination.SecondaryRecipientAddress;
                emailDetails.Bcc = destination.Bcc;
                emailDetails.PortNumber = destination.PortNumber;
                emailDetails.SmtpAddress = destination.SmtpAddress;
                emailDetails.SmtpUserName = destination.SmtpUserName;
                emailDetails.SmtpPassword = destination.SmtpPassword;
                emailDetails.Subject = messageContent.Subject;
                emailDetails.TrackId = destination.TrackId;
                emailDetails.EnableSSL = destination.EnableSSL;

                destinations.Add(emailDetails);
            }

            // If the common destination is absent or is not an EmailDestination, the batch-level
            // sender, SMTP settings and CreatedBy/UpdatedBy stay at their defaults, while each
            // EmailDetails still carries its own.
            if (emailDestination.CommonNotificationDestination != null)
            {
                EmailDestination commonDestination = emailDestination.CommonNotificationDestination as EmailDestination;

                if (commonDestination != null)
                {
                    emailBatch.Sender = commonDestination.SenderAddress;
                    emailBatch.PortNumber = commonDestination.PortNumber;
                    emailBatch.SmtpAddress = commonDestination.SmtpAddress;
                    emailBatch.SmtpUserName = commonDestination.SmtpUserName;
                    emailBatch.SmtpPassword = commonDestination.SmtpPassword;
                    emailBatch.EnableSSL = commonDestination.EnableSSL;
                    emailBatch.CreatedBy = notificationDestination.CreatedBy;
                    emailBatch.UpdatedBy = notificationDestination.UpdatedBy;
                }
            }

            emailBatch.Emails = destinations.ToArray();
            emailBatch.AuditId = auditId;

            // NotificationBatch records which content and destination types produced this batch,
            // along with the audit users.
            emailBatch.NotificationBatch = new NotificationBatch();
            emailBatch.NotificationBatch.ContentType = notificationContent.ContentType;
            emailBatch.NotificationBatch.DestinationType = notificationDestination.NotificationDestinationType;
            emailBatch.NotificationBatch.CreatedBy =
                notificationDestination.CreatedBy;
            emailBatch.NotificationBatch.UpdatedBy =
                notificationDestination.UpdatedBy;
            // Only BatchManagerException is wrapped in NotificationException; any other exception
            // passes through unchanged. Every path either returns true or throws, so callers never
            // receive false from this method.
            try
            {
                BatchEmailManager.AddToEmailBatch(emailBatch);
                return true;
            }
            catch (BatchManagerException ex)
            {
                throw new NotificationException("Exception while sending batch details.", ex);
            }
        }
    }
}
