/*
 * Shared members of every notification content; each subclass supplies only ContentType as a fixed
 * value. Template and Placeholder are excluded from XML serialization, so a content read back from
 * XML has both null.
 */
namespace NorbeVex.Notification.Model.Content
{
    using System;
    using System.Xml.Serialization;

    /// <summary>
    /// Members every notification content shares; each content class names its own type.
    /// </summary>
    [Serializable]
    public abstract class NotificationContentBase : INotificationContent
    {
        public string NotificationContentId { get; set; }

        public string LocaleId { get; set; }

        public abstract NotificationContentType ContentType { get; }

        public string TemplateId { get; set; }

        [XmlIgnore]
        public INotificationTemplate Template { get; set; }

        /// <summary>
        /// When null or empty, RuleTemplateHelper returns no template without running any rule.
        /// </summary>
        public string RuleSetCode { get; set; }

        /// <summary>
        /// RuleTemplateHelper hands its ObjectPlaceholders to the rule, or null when this is null;
        /// CommunicationServiceProxy fills only Keys.
        /// </summary>
        [XmlIgnore]
        public NotificationPlaceholder Placeholder { get; set; }

        public string NotificationAuditId { get; set; }

        public DateTime CreatedOn { get; set; }

        public string CreatedBy { get; set; }

        public DateTime? UpdatedOn { get; set; }

        public string UpdatedBy { get; set; }

        /// <summary>A new content is active.</summary>
        public bool? Status { get; set; } = true;
    }
}
