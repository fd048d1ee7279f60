namespace NorbeVex.Notification.Model.Content
{
    using System;
    using System.Xml.Serialization;

    /// <summary>
    /// This interface defines the properties of notification content.
    /// </summary>
    public interface INotificationContent
    {
        /// <summary>
        /// Gets or sets the notification content id.
        /// </summary>
        /// <value>The notification content id.</value>
        string NotificationContentId { get; set; }

        /// <summary>
        /// Gets or sets the locale id.
        /// </summary>
        /// <value>The locale id.</value>
        string LocaleId { get; set; }

        /// <summary>
        /// Gets the content type.
        /// </summary>
        /// <value>The content type.</value>
        NotificationContentType ContentType { get; }

        /// <summary>
        /// Gets or sets the notification template id.
        /// </summary>
        /// <value>The notification template id.</value>
        string TemplateId { get; set; }

        /// <summary>
        /// Gets or sets the template.
        /// </summary>
        /// <value>The template.</value>
        [XmlIgnore]
        INotificationTemplate Template { get; set; }

        /// <summary>
        /// Gets or sets the rule set code.
        /// </summary>
        /// <value>The rule set code.</value>
        string RuleSetCode { get; set; }

        /// <summary>
        /// Gets or sets the placeholders.
        /// </summary>
        /// <value>The placeholders.</value>
        [XmlIgnore]
        NotificationPlaceholder Placeholder { get; set; }

        /// <summary>
        /// Gets or sets the notification audit id.
        /// </summary>
        /// <value>The notification audit id.</value>
        string NotificationAuditId { get; set; }

        /// <summary>
        /// Gets or sets the created on.
        /// </summary>
        /// <value>The created on.</value>
        DateTime CreatedOn { get; set; }

        /// <summary>
        /// Gets or sets the created by.
        /// </summary>
        /// <value>The created by.</value>
        string CreatedBy { get; set; }

        /// <summary>
        /// Gets or sets the updated on.
        /// </summary>
        /// <value>The updated on.</value>
        Nullable<DateTime> UpdatedOn { get; set; }

        /// <summary>
        /// Gets or sets the updated by.
        /// </summary>
        /// <value>The updated by.</value>
        string UpdatedBy { get; set; }

        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        /// <value>The status.</value>
        Nullable<bool> Status { get; set; }
    }
}
