/*
 * Sends a single email built from a TextMessageContent and an EmailDestination, then stores the
 * result. The body is the ProcessedContent produced during content processing. The subject,
 * attachments, recipients and SMTP settings are copied into an EmailDetails.
 * EmailUtil.DispatchEmailDetails returns the details with an updated status. Only after that is
 * the SMTP password encrypted, and the record is saved through the email DAL. The return value
 * reports whether the status after dispatch is Success.
 */
namespace NorbeVex.Notification.NotificationManager.Dispatch
{
    using System.Data.Common;
    using NorbeVex.Library;
    using NorbeVex.Library.DataAccessLayer;
    using NorbeVex.Library.Encryption;
    using NorbeVex.Notification.DAL;
    using NorbeVex.Notification.DispatchService;
    using NorbeVex.Notification.Model.Content;
    using NorbeVex.Notification.Model.Dispatch;
    using NorbeVex.Notification.Model.Email;

    /// <summary>
    /// EmailDispatchManager class provides services to dispatch email notification details.
    /// </summary>
    public class EmailDispatchManager : INotificationDispatchManager
    {
        /// <summary>
        /// Dispatches the notification.
        /// </summary>
        /// <param name="notificationContent">Notification Content.</param>
        /// <param name="notificationDestination">Notification destination.</param>
        /// <param name="auditId">Audit id.</param>
        /// <returns>Returns true if success.</returns>
        /// <exception cref="NorbeVex.Notification.NotificationManager.NotificationException">Exception while sending email details.</exception>
        public bool DispatchNotification(INotificationContent notificationContent, INotificationDestination notificationDestination, string auditId)
        {
            // Both arguments must be non-null and of the email types. ProcessedContent,
            // SenderAddress, RecipientAddress and SmtpAddress must be non-empty. Secondary
            // recipient, Bcc and credentials are not checked.
            Guard.Null("notificationContent", notificationContent);
            Guard.Null("notificationDestination", notificationDestination);
            var emailDestinationDetails = notificationDestination as EmailDestination;
            Guard.Null("emailDestinationDetails", emailDestinationDetails);
            var textMessageContent = notificationContent as TextMessageContent;
            Guard.Null("textMessageContent", textMessageContent);
            Guard.NullOrEmpty("textMessageContent.ProcessedContent", textMessageContent.ProcessedContent);
            Guard.NullOrEmpty("emailDestinationDetails.SenderAddress", emailDestinationDetails.SenderAddress);
            Guard.NullOrEmpty("emailDestinationDetails.RecipientAddress", emailDestinationDetails.RecipientAddress);
            Guard.NullOrEmpty("emailDestinationDetails.SmtpAddress", emailDestinationDetails.SmtpAddress);

            try
            {
                var emailDetails = new EmailDetails();
                emailDetails.Content = textMessageContent.ProcessedContent;
                emailDetails.AttachmentFileFolderPath = textMessageContent.AttachmentFileFolderPath;
                emailDetails.AttachmentFiles = textMessageContent.AttachmentFiles;
                emailDetails.Recipient = emailDestinationDetails.RecipientAddress;
                emailDetails.SecondaryRecipient = emailDestinationDetails.SecondaryRecipientAddress;
                emailDetails.Sender = emailDestinationDetails.SenderAddress;
                emailDetails.SmtpAddress = emailDestinationDetails.SmtpAddress;
                emailDetails.SmtpUserName = emailDestinationDetails.SmtpUserName;
                emailDetails.SmtpPassword = emailDestinationDetails.SmtpPassword;
                emailDetails.Subject = textMessageContent.Subject;
                emailDetails.Bcc = emailDestinationDetails.Bcc;
                emailDetails.PortNumber = emailDestinationDetails.PortNumber;
                // Every record starts as Open. The status returned by the dispatch call decides
                // the result.
                emailDetails.EmailStatus = EmailStatus.Open;
                emailDetails.EnableSSL = emailDestinationDetails.EnableSSL;
                emailDetails.CreatedBy = notificationDestination.CreatedBy;
                emailDetails.UpdatedBy = notificationDestination.UpdatedBy;
                // The DAL is resolved before sending but used only after sending.
                var emailDetailsDal = (IEmailDetailsDAL)DALImplementationFactory.GetDALImplementation(typeof(IEmailDetailsDAL));
                // The returned object replaces the local one, so the stored record reflects what
                // the dispatch call produced.
                emailDetails = EmailUtil.DispatchEmailDetails(emailDetails);
                var passwordEncryption = (IPasswordEncrptionService)ServiceLocator.GetServiceImplementation(typeof(IPasswordEncrptionService));
                // The password is encrypted after dispatch, so the send uses the value taken from
                // the destination, and the stored record holds the encrypted form.
                emailDetails.SmtpPassword = passwordEncryption.EncryptPassword(string.Empty, emailDetails.SmtpPassword);
                emailDetails.Id = emailDetailsDal.AddEmailDetails(emailDetails);
                // Returns false for any status other than Success, even though the record was
                // saved.
                return emailDetails.EmailStatus.Equals(EmailStatus.Success);
            }
            catch (DbException exception)
            {
                throw new NotificationException("Exception while sending email details", exception);
            }
        }
    }
}
