/*
 * Fills in and renders the body of system notifications. InitializeContentFromTemplate copies a
 * template's text into the content. ProcessContent then, if no body is set yet, tries a tenant
 * rule-set template from RuleTemplateHelper and otherwise falls back to the template already on
 * the content. It finally writes ProcessedContent, expanding placeholders through
 * NotificationTemplateManager when a Placeholder is attached.
 */
using NorbeVex.Notification.Model.Content;
using NorbeVex.Notification.Helpers;

namespace NorbeVex.Notification.NotificationManager.Content
{
    public class SystemNotificationContentManager : INotificationContentManager
    {
        #region INotificationContentManager Members

        public void InitializeContentFromTemplate(string notificationId, string tenantId, INotificationTemplate notificationTemplate, INotificationContent content)
        {
            SystemNotificationContent systemnotificationcontent =
                content as SystemNotificationContent;

            // Content of any other type, or a missing template, leaves the content unchanged.
            if (systemnotificationcontent != null && notificationTemplate != null)
            {
                systemnotificationcontent.Content = notificationTemplate.TemplateContentText;
            }
        }

        public void ProcessContent(INotificationContent content, string tenantId)
        {
            SystemNotificationContent systemnotificationcontent = content as SystemNotificationContent;

            // An absent or empty body triggers the template lookup; a body that is already filled
            // is kept as is.
            if (systemnotificationcontent == null ||
                systemnotificationcontent.Content == null || string.IsNullOrEmpty(systemnotificationcontent.Content.ToString()))
            {
                INotificationTemplate template = RuleTemplateHelper.GetRuleSetTemplate(tenantId, systemnotificationcontent);

                // The rule-set template replaces the existing one only when its text is non-empty;
                // otherwise the template already on the content stays.
                systemnotificationcontent.Template = (template != null && template.TemplateContentText != null && !string.IsNullOrEmpty(template.TemplateContentText.ToString())) ? template : systemnotificationcontent.Template;

                if (systemnotificationcontent.Template != null && systemnotificationcontent.Template.TemplateContentText != null)
                {
                    systemnotificationcontent.Content = systemnotificationcontent.Template.TemplateContentText;
                }
            }

            // If neither template produced a body, ProcessedContent is left untouched.
            if (systemnotificationcontent.Content == null)
                return;

            if (systemnotificationcontent.Placeholder != null)
            {
                // Placeholder supplies the string keys, the object values and the object array
                // passed as args, in that order.
                systemnotificationcontent.ProcessedContent =

                    NotificationTemplateManager.ReplacePlaceholders(systemnotificationcontent.Content.ToString(), tenantId
                    , content.Placeholder.Keys, content.Placeholder.ObjectValues, content.Placeholder.ObjectPlaceholders);
            }
            else
            {
                // Without placeholders the body's string form is copied unchanged.
                systemnotificationcontent.ProcessedContent = systemnotificationcontent.Content.ToString();
            }
        }

        #endregion
    }
}
