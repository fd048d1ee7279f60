using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using NorbeVex.Library;
using NorbeVex.Notification.Model;
using NorbeVex.Notification.Model.Content;
using NorbeVex.Notification.Model.Dispatch;

namespace NorbeVex.Notification.ServiceProxies
{
    /// <summary>
    /// Sends the current tenant's email notification of a template name to one recipient, its
    /// placeholders given as name/value pairs, as the tenant screen does after a tenant is created.
    /// </summary>
    public static class CommunicationServiceProxy
    {
        /// <summary>
        /// Returns an empty string when the email went out, else why it did not. Attachments and the
        /// body format come from the configured notification.
        /// </summary>
        public static string SendNotificationByTemplateName(string subject, string templateName, string recipient, string secondaryRecipient,
            NameValueCollection placeholders, Dictionary<string, Stream> attachments, bool isHtml, string[] cc, string[] bcc, string trackId)
        {
            NotificationDetails details = NotificationServiceProxy.GetNotificationDetailsByName(templateName, UserIdentity.TenantID);
            var destination = details == null ? null : details.NotificationDestination as EmailDestination;
            var content = details == null ? null : details.NotificationContent as NotificationContentBase;
            if (destination == null || content == null)
            {
                return "No email notification named " + templateName + " is configured.";
            }

            var keys = new Dictionary<string, string>();
            foreach (string key in placeholders.AllKeys)
            {
                keys[key] = placeholders[key];
            }

            content.Placeholder = new NotificationPlaceholder { Keys = keys };
            destination.RecipientAddress = recipient;
            destination.SecondaryRecipientAddress = string.IsNullOrEmpty(secondaryRecipient) ? cc : new[] { secondaryRecipient };
            destination.Bcc = bcc;
            destination.TrackId = trackId;
            try
            {
                NotificationServiceProxy.ProcessAndSendNotification(details.NotificationId, UserIdentity.TenantID, (INotificationContent)content, destination);
            }
            catch (Exception ex)
            {
                return ex.Message;
            }

            return string.Empty;
        }
    }
}
