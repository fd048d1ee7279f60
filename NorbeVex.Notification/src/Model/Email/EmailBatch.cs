/*
 * Plain data with no logic: the batch record and audit id travel with the emails, as do the SMTP
 * port, credentials and SSL flag.
 */
namespace NorbeVex.Notification.Model.Email
{
    /// <summary>
    /// Emails queued together, with the sender and SMTP server they share.
    /// </summary>
    public class EmailBatch
    {
        public EmailDetails[] Emails { get; set; }

        public NotificationBatch NotificationBatch { get; set; }

        public string AuditId { get; set; }

        public string Sender { get; set; }

        public string SmtpAddress { get; set; }

        /// <summary>
        /// Reads 0 until set, as an int property has no other default.
        /// </summary>
        public int PortNumber { get; set; }

        public string SmtpUserName { get; set; }

        public string SmtpPassword { get; set; }

        public bool EnableSSL { get; set; }

        public string CreatedBy { get; set; }

        public string UpdatedBy { get; set; }
    }
}
