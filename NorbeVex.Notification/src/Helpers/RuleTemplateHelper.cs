namespace NorbeVex.Notification.Helpers
{
    using NorbeVex.Notification.Model.Content;
    using NorbeVex.Notification.NotificationManager.Content;
    using NorbeVex.Template.Helpers;

    /// <summary>
    /// Chooses a content's template by its rule set: the rule's result names the tenant's template.
    /// </summary>
    public static class RuleTemplateHelper
    {
        /// <summary>
        /// Runs the content's rule set on its placeholder objects and returns the template the
        /// result names, in the content's locale; null when the content has no rule set or the rule
        /// names no template.
        /// </summary>
        public static INotificationTemplate GetRuleSetTemplate(string tenantId, INotificationContent content)
        {
            if (content == null || string.IsNullOrEmpty(content.RuleSetCode))
            {
                return null;
            }

            string templateName = RuleHelper.Rule(content.RuleSetCode, tenantId, null, content.Placeholder != null ? content.Placeholder.ObjectPlaceholders : null);
            if (string.IsNullOrEmpty(templateName))
            {
                return null;
            }

            return NotificationTemplateManager.GetTemplateByTemplateName(templateName, content.LocaleId, tenantId, content.ContentType);
        }
    }
}
