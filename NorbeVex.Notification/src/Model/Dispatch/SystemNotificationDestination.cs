namespace NorbeVex.Notification.Model.Dispatch
{
    using System;

    /// <summary>
    /// The map (user, role or other receiver id) a system notification is stored for.
    /// </summary>
    [Serializable]
    public class SystemNotificationDestination : NotificationDestinationBase
    {
        public override NotificationDestinationType NotificationDestinationType
        {
            get { return NotificationDestinationType.SystemNotification; }
        }

        public string MapId { get; set; }
    }
}
