namespace NorbeVex.Notification.Model.Content
{
    using System;
    using System.Text;

    /// <summary>
    /// Text content of a notification (an email's subject, body and attachments).
    /// </summary>
    [Serializable]
    public class TextMessageContent : NotificationContentBase
    {
        public override NotificationContentType ContentType
        {
            get { return NotificationContentType.Text; }
        }

        public StringBuilder Content { get; set; }

        public string ProcessedContent { get; set; }

        public string Subject { get; set; }

        public string[] AttachmentFiles { get; set; }

        public string AttachmentFileFolderPath { get; set; }
    }
}
