namespace NorbeVex.Notification.Model.Dispatch
{
    using System;

    /// <summary>
    /// The FTP (or, when secured, FTPS) server a file is sent to.
    /// </summary>
    [Serializable]
    public class FtpDestination : NotificationDestinationBase
    {
        public override NotificationDestinationType NotificationDestinationType
        {
            get { return this.IsSecured ? NotificationDestinationType.Sftp : NotificationDestinationType.Ftp; }
        }

        public string FtpAddress { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public bool IsSecured { get; set; }
    }
}
