namespace NorbeVex.Notification.Model.Ftp
{
    using System;

    /// <summary>
    /// One file transfer as it is sent and recorded: the file, the server and the status it reached.
    /// </summary>
    public class FtpDetails
    {
        public string Id { get; set; }

        public string BatchId { get; set; }

        public NotificationBatch BatchDetails { get; set; }

        public string FilePath { get; set; }

        public string FileName { get; set; }

        public string FtpAddress { get; set; }

        public string FtpUserName { get; set; }

        public string FtpPassword { get; set; }

        public bool IsSecured { get; set; }

        public FtpStatus FtpStatus { get; set; }

        public string StatusMessage { get; set; }

        public string TrackId { get; set; }

        public DateTime CreatedOn { get; set; }

        public string CreatedBy { get; set; }

        public DateTime? UpdatedOn { get; set; }

        public string UpdatedBy { get; set; }
    }
}
