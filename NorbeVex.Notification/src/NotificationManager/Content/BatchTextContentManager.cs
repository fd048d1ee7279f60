/*
 * Prepares and then resolves the text of every text message in a batch, working on the items in
 * place. InitializeContentFromTemplate gives each TextMessageContent item starting text, choosing
 * a tenant rule-set template for items that have none and the batch template otherwise.
 * ProcessContent fills each item's ProcessedContent through a fallback chain: the item's text, the
 * batch's shared text, a rule template, then the item's own Template. When the item has
 * placeholders, it substitutes them in both the body and the subject. Content that is not a
 * BatchTextMessageContent, or has no items, raises NotificationException in both methods.
 */
namespace NorbeVex.Notification.NotificationManager.Content
{
    using NorbeVex.Notification.Helpers;
    using NorbeVex.Notification.Model.Content;
    
    /// <summary>
    /// Batch text content manager class provides services to process content details.
    /// </summary>
    public class BatchTextContentManager : INotificationContentManager
    {
        #region Public Methods

        /// <summary>
        /// Initializes the content from template.
        /// </summary>
        /// <param name="notificationId">Notification Id.</param>
        /// <param name="tenantId">Tenant Id.</param>
        /// <param name="notificationTemplate">Notification template.</param>
        /// <param name="content">Notification content.</param>
        /// <exception cref="NotificationException">Batch notification details are not available.</exception>
        public void InitializeContentFromTemplate(string notificationId, string tenantId, INotificationTemplate notificationTemplate, INotificationContent content)
        {
            // The template is checked before the batch itself, so a missing template is reported
            // first, even for a malformed batch. Its text must render as a non-empty string,
            // because every item can end up with it.
            if (notificationTemplate == null || notificationTemplate.TemplateContentText == null || string.IsNullOrEmpty(notificationTemplate.TemplateContentText.ToString()))
            {
                throw new NotificationException("Template details are not available.");
            }

            var batchTextMessageContent = content as BatchTextMessageContent;
            // A null content, a different content type, a null item list or an empty item list all
            // throw the same exception.
            if (batchTextMessageContent == null || batchTextMessageContent.NotificationContent == null || batchTextMessageContent.NotificationContent.Count == 0)
            {
                throw new NotificationException("Batch notification details are not available.");
            }

            foreach (var notificationContent in batchTextMessageContent.NotificationContent)
            {
                var textMessageContent = notificationContent as TextMessageContent;
                // List entries that are not TextMessageContent are ignored rather than treated as
                // errors.
                if (textMessageContent != null)
                {
                    INotificationTemplate rulebasedNotificationTemplate = null;
                    // Only items whose Content is null or renders empty trigger the per-tenant
                    // rule lookup. The rest keep a null rule template.
                    if (textMessageContent.Content == null || string.IsNullOrEmpty(textMessageContent.Content.ToString()))
                    {
                        rulebasedNotificationTemplate = RuleTemplateHelper.GetRuleSetTemplate(tenantId, textMessageContent);
                    }

                    // An item takes the rule template's text when that text is non-empty, and the
                    // batch template's text in every other case. This includes items that already
                    // had text, since they skipped the lookup above.
                    textMessageContent.Content = rulebasedNotificationTemplate != null && rulebasedNotificationTemplate.TemplateContentText != null && !string.IsNullOrEmpty(rulebasedNotificationTemplate.TemplateContentText.ToString()) ? rulebasedNotificationTemplate.TemplateContentText : notificationTemplate.TemplateContentText;
                }
            }
        }

        /// <summary>
        /// Processes the content.
        /// </summary>
        /// <param name="content">Notification content.</param>
        /// <param name="tenantId">Tenant Id.</param>
        /// <exception cref="NotificationException">Batch notification details are not available.</exception>
        public void ProcessContent(INotificationContent content, string tenantId)
        {
            var batchTextMessageContent = content as BatchTextMessageContent;
            // ProcessContent applies the same batch guard as InitializeContentFromTemplate and
            // does not check any template up front.
            if (batchTextMessageContent == null || batchTextMessageContent.NotificationContent == null || batchTextMessageContent.NotificationContent.Count == 0)
            {
                throw new NotificationException("Batch notification details are not available.");
            }

            foreach (var notificationContent in batchTextMessageContent.NotificationContent)
            {
                var textMessageContent = notificationContent as TextMessageContent;
                if (textMessageContent != null)
                {
                    // The batch's shared Content is tried first and is kept when it renders
                    // non-empty. Otherwise the rule template and then the item's Template are
                    // tried.
                    if (textMessageContent.Content == null || string.IsNullOrEmpty(textMessageContent.Content.ToString()))
                    {
                        textMessageContent.Content = batchTextMessageContent.Content;
                        if (textMessageContent.Content == null || string.IsNullOrEmpty(textMessageContent.Content.ToString()))
                        {
                            INotificationTemplate ruleNotificationTemplate = RuleTemplateHelper.GetRuleSetTemplate(tenantId, textMessageContent);
                            // A rule template with non-empty text replaces the item's Template.
                            // Otherwise the existing Template stays and becomes the last
                            // candidate.
                            textMessageContent.Template = ruleNotificationTemplate != null && ruleNotificationTemplate.TemplateContentText != null && !string.IsNullOrEmpty(ruleNotificationTemplate.TemplateContentText.ToString()) ? ruleNotificationTemplate : textMessageContent.Template;
                            if (textMessageContent.Template == null || textMessageContent.Template.TemplateContentText == null || string.IsNullOrEmpty(textMessageContent.Template.TemplateContentText.ToString()))
                            {
                                // With no usable text from any source, the item is left without a
                                // newly computed ProcessedContent, and processing moves to the
                                // next item.
                                continue;
                            }

                            textMessageContent.Content = textMessageContent.Template.TemplateContentText;
                        }
                    }

                    // Placeholders are applied only when a Placeholder object is present. The same
                    // keys and values drive both the body and the subject.
                    if (textMessageContent.Placeholder != null)
                    {
                        textMessageContent.ProcessedContent = NotificationTemplateManager.ReplacePlaceholders(textMessageContent.Content.ToString(), tenantId, textMessageContent.Placeholder.Keys, textMessageContent.Placeholder.ObjectValues, textMessageContent.Placeholder.ObjectPlaceholders);
                        // The subject is rewritten only if it is non-empty. Without placeholders,
                        // the subject is never touched.
                        if (!string.IsNullOrEmpty(textMessageContent.Subject))
                        {
                            textMessageContent.Subject = NotificationTemplateManager.ReplacePlaceholders(textMessageContent.Subject, tenantId, textMessageContent.Placeholder.Keys, textMessageContent.Placeholder.ObjectValues, textMessageContent.Placeholder.ObjectPlaceholders);
                        }
                    }
                    else
                    {
                        // Without placeholders, the resolved content string is copied as is.
                        textMessageContent.ProcessedContent = textMessageContent.Content.ToString();
                    }
                }
            }
        }

        #endregion Public Methods
    }
}
