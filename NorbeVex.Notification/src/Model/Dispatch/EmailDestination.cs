/*
 * The addresses and SMTP server settings of one email; its destination type is always Email.
 */
namespace NorbeVex.Notification.Model.Dispatch
{
    using System;

    /// <summary>
    /// An email's sender, recipients and the SMTP server that sends it.
    /// </summary>
    [Serializable]
    public class EmailDestination : NotificationDestinationBase
    {
        public override NotificationDestinationType NotificationDestinationType
        {
            get { return NotificationDestinationType.Email; }
        }

        public string SenderAddress { get; set; }

        public string RecipientAddress { get; set; }

        /// <summary>
        /// CommunicationServiceProxy fills this with the one secondary recipient when one is given,
        /// else with the cc list it was passed.
        /// </summary>
        public string[] SecondaryRecipientAddress { get; set; }

        public string[] Bcc { get; set; }

        public string SmtpAddress { get; set; }

        public int PortNumber { get; set; }

        public string SmtpUserName { get; set; }

        public string SmtpPassword { get; set; }

        public bool EnableSSL { get; set; }
    }
}
