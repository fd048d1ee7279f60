namespace NorbeVex.Notification.Model.Content
{
    using System;

    /// <summary>
    /// A file to be sent to an FTP destination.
    /// </summary>
    [Serializable]
    public class FileContent : NotificationContentBase
    {
        public override NotificationContentType ContentType
        {
            get { return NotificationContentType.File; }
        }

        public string FilePath { get; set; }

        public string FileName { get; set; }

        public string FileType { get; set; }
    }
}
