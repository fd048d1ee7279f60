/*
 * Looks up notification templates through the template data-access interface and expands
 * double-brace placeholders in message text. Each lookup asks DALImplementationFactory for the
 * INotificationTemplateDAL implementation on every call and returns whatever the DAL gives back,
 * so nothing is cached here. The ReplacePlaceholders overloads all funnel into the five-argument
 * form, which supplies the placeholder pattern and delegates the work to
 * TemplateHelper.ProcessTemplate.
 */
using NorbeVex.Library;
using DataAccessLayer = NorbeVex.Library.DataAccessLayer;
using NorbeVex.Notification.Model;
using NorbeVex.Template.Helpers;
using System.Collections.Generic;

namespace NorbeVex.Notification.NotificationManager.Content
{
    public static class NotificationTemplateManager
    {
        public static Model.Content.INotificationTemplate GetTemplate(string templateId, Model.NotificationContentType contentType)
        {
            // The factory is keyed by interface type and returns an object, so the explicit cast
            // throws InvalidCastException if the registered implementation does not implement
            // INotificationTemplateDAL.
            DAL.INotificationTemplateDAL notificationDAL = (DAL.INotificationTemplateDAL)DataAccessLayer.DALImplementationFactory.
                                                        GetDALImplementation(typeof(DAL.INotificationTemplateDAL));

            return notificationDAL.GetTemplateDetails(templateId, contentType);
        }

        public static Model.Content.INotificationTemplate GetTemplateByTemplateName(string templateName, string localeId, string tenantId, Model.NotificationContentType contentType)
        {
            DAL.INotificationTemplateDAL notificationDAL = (DAL.INotificationTemplateDAL)DataAccessLayer.DALImplementationFactory.
                                                        GetDALImplementation(typeof(DAL.INotificationTemplateDAL));

            // Unlike the id-based overloads, this lookup is scoped by locale and tenant as well as
            // content type.
            return notificationDAL.GetTemplateByTemplateName(templateName, localeId, tenantId, contentType);
        }

        public static Model.Content.INotificationTemplate GetTemplate(string templateId, string localeId, NotificationContentType contentType)
        {
            DAL.INotificationTemplateDAL notificationDAL = (DAL.INotificationTemplateDAL)DataAccessLayer.DALImplementationFactory.
                                                        GetDALImplementation(typeof(DAL.INotificationTemplateDAL));

            return notificationDAL.GetTemplateDetails(templateId, localeId, contentType);
        }

        public static string ReplacePlaceholders(string notificationMessage, Dictionary<string, string> keys, object[] args)
        {
            // Passes null for the object dictionary; the four-argument overload then passes null
            // for the tenant.
            return ReplacePlaceholders(notificationMessage, keys, null, args);
        }

        public static string ReplacePlaceholders(string notificationMessage, Dictionary<string, string> keys, Dictionary<string, object> objects, object[] args)
        {
            return ReplacePlaceholders(notificationMessage, null, keys, objects, args);
        }

        public static string ReplacePlaceholders(string notificationMessage, string tenantId, Dictionary<string, string> keys, Dictionary<string, object> objects, object[] args)
        {
            // Matches a token wrapped in two pairs of braces whose name contains no brace,
            // capturing the name in the group called field; for example "Dear {{FirstName}}"
            // yields field FirstName, while a brace inside the name prevents a match.
            string strRegExp = @"\{\{(?<field>[^{}]*)\}\}";

            return TemplateHelper.ProcessTemplate(notificationMessage, keys, objects, args, tenantId, strRegExp);
        }

    }
}
