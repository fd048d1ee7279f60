namespace NorbeVex.Notification.Model.Content
{
    using System;
    using System.Text;

    /// <summary>
    /// Content of a system notification, stored for the application to show.
    /// </summary>
    [Serializable]
    public class SystemNotificationContent : NotificationContentBase
    {
        public override NotificationContentType ContentType
        {
            get { return NotificationContentType.SystemNotification; }
        }

        public StringBuilder Content { get; set; }

        public string ProcessedContent { get; set; }
    }
}
