namespace NorbeVex.Notification.Model.Ftp
{
    /// <summary>
    /// Files queued together, with the server (and, when combined, the file) they share.
    /// </summary>
    public class BatchFtp
    {
        public FtpDetails[] FtpDetails { get; set; }

        public NotificationBatch NotificationBatch { get; set; }

        public string AuditId { get; set; }

        public string FilePath { get; set; }

        public string FileName { get; set; }

        public string FtpAddress { get; set; }

        public string FtpUserName { get; set; }

        public string FtpPassword { get; set; }

        public bool IsSecured { get; set; }

        public string CreatedBy { get; set; }

        public string UpdatedBy { get; set; }
    }
}
