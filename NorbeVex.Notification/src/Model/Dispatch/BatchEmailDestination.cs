namespace NorbeVex.Notification.Model.Dispatch
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Destinations of a batch, destination i receiving content i of the batch.
    /// </summary>
    [Serializable]
    public class BatchEmailDestination : NotificationDestinationBase, IBatchNotificationDestination
    {
        public override NotificationDestinationType NotificationDestinationType
        {
            get { return NotificationDestinationType.BatchEmail; }
        }

        public List<INotificationDestination> NotificationDestinations { get; set; }

        public NotificationBatch NotificationBatchDetails { get; set; }

        public INotificationDestination CommonNotificationDestination { get; set; }
    }
}
