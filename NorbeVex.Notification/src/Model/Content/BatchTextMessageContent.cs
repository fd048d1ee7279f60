namespace NorbeVex.Notification.Model.Content
{
    using System;
    using System.Collections.Generic;
    using System.Text;

    /// <summary>
    /// Text contents of a batch, item i going to destination i of the batch.
    /// </summary>
    [Serializable]
    public class BatchTextMessageContent : NotificationContentBase, IBatchNotificationContent
    {
        public override NotificationContentType ContentType
        {
            get { return NotificationContentType.BatchText; }
        }

        public List<INotificationContent> NotificationContent { get; set; }

        public INotificationContent CommonNotificationContent { get; set; }

        public StringBuilder Content { get; set; }
    }
}
