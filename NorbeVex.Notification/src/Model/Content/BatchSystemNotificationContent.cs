namespace NorbeVex.Notification.Model.Content
{
    using System;
    using System.Collections.Generic;
    using System.Text;

    /// <summary>
    /// System notification contents of a batch, item i going to destination i of the batch.
    /// </summary>
    [Serializable]
    public class BatchSystemNotificationContent : NotificationContentBase, IBatchNotificationContent
    {
        public override NotificationContentType ContentType
        {
            get { return NotificationContentType.BatchSystemNotification; }
        }

        public List<INotificationContent> NotificationContent { get; set; }

        public INotificationContent CommonNotificationContent { get; set; }

        public StringBuilder Content { get; set; }

        public string ProcessedContent { get; set; }
    }
}
