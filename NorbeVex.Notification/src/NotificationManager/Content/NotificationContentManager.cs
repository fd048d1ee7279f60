namespace NorbeVex.Notification.NotificationManager.Content
{
    using NorbeVex.Notification.Helpers;
    using NorbeVex.Notification.Model.Content;

    /// <summary>
    /// NotificationContentManager class provides services to process notification content details.
    /// </summary>
    public static class NotificationContentManager
    {
        /// <summary>
        /// Processes the notification content.
        /// </summary>
        /// <param name="content">Notification content.</param>
        /// <param name="tenantId">Tenant id.</param>
        public static void ProcessContent(INotificationContent content, string tenantId)
        {
            // An unsupported content type, such as Report, makes the factory return null, which
            // throws here.
            INotificationContentManager contentManager = NotificationContentManagerFactory.GetContentManager(content.ContentType);
            contentManager.ProcessContent(content, tenantId);
        }

        /// <summary>
        /// Prepares the content from template.
        /// </summary>
        /// <param name="notificationId">Notification id.</param>
        /// <param name="templateId">Template Id.</param>
        /// <param name="tenantId">TenantId.</param>
        /// <param name="content">Notification content.</param>
        public static void PrepareContentFromTemplate(string notificationId, string templateId, string tenantId, INotificationContent content)
        {
            INotificationContentManager contentManager = NotificationContentManagerFactory.GetContentManager(content.ContentType);
            INotificationTemplate notificationTemplate = null;
            // A rule-based template takes precedence. The stored template is fetched only when no
            // rule matches.
            notificationTemplate = RuleTemplateHelper.GetRuleSetTemplate(tenantId, content);
            if (notificationTemplate == null)
            {
                // With no locale, the template is looked up by id and type alone. Otherwise the
                // locale-specific lookup is used.
                if (string.IsNullOrEmpty(content.LocaleId))
                {
                    notificationTemplate = NotificationTemplateManager.GetTemplate(templateId, content.ContentType);
                }
                else
                {
                    notificationTemplate = NotificationTemplateManager.GetTemplate(templateId, content.LocaleId, content.ContentType);
                }
            }

            // The template may still be null here. Each manager decides how to handle that: the
            // batch managers throw, while the file manager ignores it.
            contentManager.InitializeContentFromTemplate(notificationId, tenantId, notificationTemplate, content);
        }
    }
}
