/*
 * One email's full record: its message, addresses, the SMTP server and credentials it goes
 * through, and the outcome. EmailUtil passes it to the dispatch service and returns what that
 * gives back, with EmailStatus and StatusMessage showing how far it got.
 */
namespace NorbeVex.Notification.Model.Email
{
    using System;

    /// <summary>
    /// One email as it is sent and recorded: its message, addresses, SMTP server and the status it reached.
    /// </summary>
    public class EmailDetails
    {
        public string Id { get; set; }

        public string BatchId { get; set; }

        public NotificationBatch BatchDetails { get; set; }

        public string Sender { get; set; }

        public string Recipient { get; set; }

        public string[] SecondaryRecipient { get; set; }

        public string[] Bcc { get; set; }

        public string Subject { get; set; }

        public string Content { get; set; }

        /// <summary>
        /// Entries may be names in AttachmentFileFolderPath or absolute paths, as
        /// CommunicationServiceProxy adds.
        /// </summary>
        public string[] AttachmentFiles { get; set; }

        public string AttachmentFileFolderPath { get; set; }

        public string SmtpAddress { get; set; }

        /// <summary>
        /// A plain int, so it is zero unless set.
        /// </summary>
        public int PortNumber { get; set; }

        public string SmtpUserName { get; set; }

        public string SmtpPassword { get; set; }

        public bool EnableSSL { get; set; }

        public EmailStatus EmailStatus { get; set; }

        public string StatusMessage { get; set; }

        public string TrackId { get; set; }

        public DateTime CreatedOn { get; set; }

        public string CreatedBy { get; set; }

        public DateTime? UpdatedOn { get; set; }

        public string UpdatedBy { get; set; }
    }
}
