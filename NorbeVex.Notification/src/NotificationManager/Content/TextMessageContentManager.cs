/*
 * Fills in and renders text-message notifications, following the same steps as the system content
 * manager but also expanding the subject. InitializeContentFromTemplate copies a template's text
 * into the content. ProcessContent fills an empty body from a tenant rule-set template, or else
 * from the template already attached, then writes ProcessedContent. When a Placeholder is present,
 * both the body and a non-empty subject are run through
 * NotificationTemplateManager.ReplacePlaceholders with the same values.
 */
using NorbeVex.Notification.Model.Content;
using NorbeVex.Notification.Helpers;

namespace NorbeVex.Notification.NotificationManager.Content
{
    public class TextMessageContentManager : INotificationContentManager
    {
        #region INotificationContentManager Members

        public void InitializeContentFromTemplate(string notificationId, string tenantId, INotificationTemplate notificationTemplate, INotificationContent content)
        {
            TextMessageContent textmessagecontent =
                content as TextMessageContent;

            // Any other content type, or a missing template, leaves the content as it was.
            if (textmessagecontent != null && notificationTemplate != null)
            {
                textmessagecontent.Content = notificationTemplate.TemplateContentText;
            }
        }

        public void ProcessContent(INotificationContent content, string tenantId)
        {
            TextMessageContent textmessagecontent = content as TextMessageContent;

            if (textmessagecontent == null ||
                textmessagecontent.Content == null || string.IsNullOrEmpty(textmessagecontent.Content.ToString()))
            {
                INotificationTemplate template = RuleTemplateHelper.GetRuleSetTemplate(tenantId, textmessagecontent);

                // A rule-set template with empty text does not displace the template already set
                // on the content.
                textmessagecontent.Template = (template != null && template.TemplateContentText != null && !string.IsNullOrEmpty(template.TemplateContentText.ToString())) ? template : textmessagecontent.Template;

                if (textmessagecontent.Template != null && textmessagecontent.Template.TemplateContentText != null)
                {
                    textmessagecontent.Content = textmessagecontent.Template.TemplateContentText;
                }
            }

            // No body from either source means nothing is rendered and the subject is not
            // expanded.
            if (textmessagecontent.Content == null)
                return;

            if (textmessagecontent.Placeholder != null)
            {
                textmessagecontent.ProcessedContent =

                    NotificationTemplateManager.ReplacePlaceholders(textmessagecontent.Content.ToString(), tenantId, content.Placeholder.Keys, content.Placeholder.ObjectValues, content.Placeholder.ObjectPlaceholders);

                // The subject is overwritten in place with its expanded form, whereas the raw body
                // stays in Content and only ProcessedContent receives the result.
                if (!string.IsNullOrEmpty(textmessagecontent.Subject))
                    textmessagecontent.Subject =
                    NotificationTemplateManager.ReplacePlaceholders(textmessagecontent.Subject, tenantId, content.Placeholder.Keys, content.Placeholder.ObjectValues, content.Placeholder.ObjectPlaceholders);

            }
            else
            {
                // With no Placeholder the subject is left exactly as given.
                textmessagecontent.ProcessedContent = textmessagecontent.Content.ToString();
            }
        }

        #endregion
    }
}
