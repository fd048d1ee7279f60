/*
 * Fills in and then resolves the text of every system notification in a batch, changing each item
 * in place. InitializeContentFromTemplate gives each SystemNotificationContent item its starting
 * text. For items without text it prefers a rule-set template from RuleTemplateHelper, and
 * otherwise it uses the batch template. ProcessContent later turns each item's Content into
 * ProcessedContent, falling back to the batch's shared Content and then to templates, and
 * substitutes placeholders when the item carries them. Both methods reject content that is not a
 * BatchSystemNotificationContent with at least one item. Items of any other type in the list are
 * passed over untouched.
 */
namespace NorbeVex.Notification.NotificationManager.Content
{
    using NorbeVex.Notification.Helpers;
    using NorbeVex.Notification.Model.Content;

    /// <summary>
    /// Batch system notification content manager class provides services to process content details.
    /// </summary>
    public class BatchSystemNotificationContentManager : INotificationContentManager
    {
        /// <summary>
        /// Initializes the content from template.
        /// </summary>
        /// <param name="notificationId">Notification id.</param>
        /// <param name="tenantId">Tenant id.</param>
        /// <param name="notificationTemplate">Notification template.</param>
        /// <param name="content">Notification content.</param>
        /// <exception cref="NotificationException">Template details are not available.</exception>
        public void InitializeContentFromTemplate(string notificationId, string tenantId, INotificationTemplate notificationTemplate, INotificationContent content)
        {
            // The batch template must have non-empty text even when every item already has its own
            // text, because that text is the fallback assigned at the end of the loop. A null
            // template, null text, or text whose ToString() is empty all throw here.
            if (notificationTemplate == null || notificationTemplate.TemplateContentText == null || string.IsNullOrEmpty(notificationTemplate.TemplateContentText.ToString()))
            {
                throw new NotificationException("Template details are not available.");
            }

            var batchSystemNotificationContent = content as BatchSystemNotificationContent;
            // A different content type makes the cast yield null, so it throws here just like a
            // missing or empty item list.
            if (batchSystemNotificationContent == null || batchSystemNotificationContent.NotificationContent == null || batchSystemNotificationContent.NotificationContent.Count == 0)
            {
                throw new NotificationException("Batch notification details are not available.");
            }

            foreach (var notificationContent in batchSystemNotificationContent.NotificationContent)
            {
                var systemNotificationContent = notificationContent as SystemNotificationContent;
                // Items that are not SystemNotificationContent are skipped without error.
                if (systemNotificationContent != null)
                {
                    INotificationTemplate rulebasedNotificationTemplate = null;
                    // The rule-set lookup runs only for items whose Content is null or renders as
                    // an empty string.
                    if (systemNotificationContent.Content == null || string.IsNullOrEmpty(systemNotificationContent.Content.ToString()))
                    {
                        rulebasedNotificationTemplate = RuleTemplateHelper.GetRuleSetTemplate(tenantId, systemNotificationContent);
                    }

                    // Rule template text is used only when it is non-empty; in every other case
                    // the item gets the batch template text. Example: an empty item whose rule
                    // template reads "A" gets "A". An empty item with no rule template gets the
                    // batch text. An item already holding "Hi" skips the lookup, so it is also set
                    // to the batch text.
                    systemNotificationContent.Content = rulebasedNotificationTemplate != null && rulebasedNotificationTemplate.TemplateContentText != null && !string.IsNullOrEmpty(rulebasedNotificationTemplate.TemplateContentText.ToString()) ? rulebasedNotificationTemplate.TemplateContentText : notificationTemplate.TemplateContentText;
                }
            }
        }

        /// <summary>
        /// Processes the content.
        /// </summary>
        /// <param name="content">Notification content.</param>
        /// <param name="tenantId">Tenant id.</param>
        /// <exception cref="NotificationException">Batch notification details are not available.</exception>
        public void ProcessContent(INotificationContent content, string tenantId)
        {
            var batchSystemNotificationContent = content as BatchSystemNotificationContent;
            // Same guard as in InitializeContentFromTemplate: the content must be a
            // BatchSystemNotificationContent with at least one item.
            if (batchSystemNotificationContent == null || batchSystemNotificationContent.NotificationContent == null || batchSystemNotificationContent.NotificationContent.Count == 0)
            {
                throw new NotificationException("Batch notification details are not available.");
            }

            foreach (var notificationContent in batchSystemNotificationContent.NotificationContent)
            {
                var systemNotificationContent = notificationContent as SystemNotificationContent;
                if (systemNotificationContent != null)
                {
                    // Content is resolved in this order: the item's own Content, then the batch's
                    // shared Content, then a rule-set template, then the Template the item already
                    // carries.
                    if (systemNotificationContent.Content == null || string.IsNullOrEmpty(systemNotificationContent.Content.ToString()))
                    {
                        systemNotificationContent.Content = batchSystemNotificationContent.Content;
                        if (systemNotificationContent.Content == null || string.IsNullOrEmpty(systemNotificationContent.Content.ToString()))
                        {
                            INotificationTemplate ruleNotificationTemplate = RuleTemplateHelper.GetRuleSetTemplate(tenantId, systemNotificationContent);
                            // The item's Template is replaced only by a rule template whose text
                            // is non-empty. Otherwise the Template it already had is kept and
                            // checked next.
                            systemNotificationContent.Template = ruleNotificationTemplate != null && ruleNotificationTemplate.TemplateContentText != null && !string.IsNullOrEmpty(ruleNotificationTemplate.TemplateContentText.ToString()) ? ruleNotificationTemplate : systemNotificationContent.Template;
                            if (systemNotificationContent.Template == null || systemNotificationContent.Template.TemplateContentText == null || string.IsNullOrEmpty(systemNotificationContent.Template.TemplateContentText.ToString()))
                            {
                                // When no source yields text, the item is skipped. Its
                                // ProcessedContent keeps whatever value it had, and the loop
                                // continues with the next item.
                                continue;
                            }

                            systemNotificationContent.Content = systemNotificationContent.Template.TemplateContentText;
                        }
                    }

                    // ReplacePlaceholders is called only when the item has a Placeholder, passing
                    // its keys, object values and object placeholders along with the tenant.
                    if (systemNotificationContent.Placeholder != null)
                    {
                        systemNotificationContent.ProcessedContent = NotificationTemplateManager.ReplacePlaceholders(systemNotificationContent.Content.ToString(), tenantId, systemNotificationContent.Placeholder.Keys, systemNotificationContent.Placeholder.ObjectValues, systemNotificationContent.Placeholder.ObjectPlaceholders);
                    }
                    else
                    {
                        // Without placeholders, ProcessedContent is simply the resolved content as
                        // a string.
                        systemNotificationContent.ProcessedContent = systemNotificationContent.Content.ToString();
                    }
                }
            }
        }
    }
}
