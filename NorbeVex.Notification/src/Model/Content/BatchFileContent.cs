namespace NorbeVex.Notification.Model.Content
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Files of a batch, item i going to destination i of the batch.
    /// </summary>
    [Serializable]
    public class BatchFileContent : NotificationContentBase, IBatchNotificationContent
    {
        public override NotificationContentType ContentType
        {
            get { return NotificationContentType.BatchFile; }
        }

        public List<INotificationContent> NotificationContent { get; set; }

        public INotificationContent CommonNotificationContent { get; set; }
    }
}
