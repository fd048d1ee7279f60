/*
 * Shared members of every notification template; the shown subclasses add nothing, so file and
 * text templates differ only by their class.
 */
namespace NorbeVex.Notification.Model.Content
{
    using System;
    using System.Text;

    /// <summary>
    /// Members every notification template shares.
    /// </summary>
    public abstract class NotificationTemplateBase : INotificationTemplate
    {
        public string TemplateId { get; set; }

        public string TemplateName { get; set; }

        public string Description { get; set; }

        public string Category { get; set; }

        public StringBuilder TemplateContentText { get; set; }

        public DateTime CreatedOn { get; set; }

        public string CreatedBy { get; set; }

        public DateTime? UpdatedOn { get; set; }

        public string UpdatedBy { get; set; }

        /// <summary>
        /// Unlike the content and destination bases, this has no default, so a new template's
        /// status stays null until set.
        /// </summary>
        public bool? Status { get; set; }
    }
}
