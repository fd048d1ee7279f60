/*
 * A configured notification of a tenant. CommunicationServiceProxy looks one up by name and
 * tenant, and sends it only when NotificationContent is a NotificationContentBase and
 * NotificationDestination an EmailDestination.
 */
namespace NorbeVex.Notification.Model
{
    using System;
    using NorbeVex.Notification.Model.Content;
    using NorbeVex.Notification.Model.Dispatch;

    /// <summary>
    /// A configured notification: its name, the tenant it belongs to, its content and its destination.
    /// </summary>
    public class NotificationDetails
    {
        public string Id { get; set; }

        /// <summary>
        /// CommunicationServiceProxy sends by this value, not by Id.
        /// </summary>
        public string NotificationId { get; set; }

        public string NotificationName { get; set; }

        public string Description { get; set; }

        public string Category { get; set; }

        public string TenantId { get; set; }

        public INotificationContent NotificationContent { get; set; }

        public INotificationDestination NotificationDestination { get; set; }

        public DateTime CreatedOn { get; set; }

        public string CreatedBy { get; set; }

        public DateTime? UpdatedOn { get; set; }

        public string UpdatedBy { get; set; }

        /// <summary>
        /// No default, unlike the content and destination bases, so it is null until set.
        /// </summary>
        public bool? Status { get; set; }
    }
}
