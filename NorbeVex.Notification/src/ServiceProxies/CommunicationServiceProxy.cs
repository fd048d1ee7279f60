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
        /// Returns an empty string when the email went out, else why it did not. The subject given
        /// replaces the configured one; each attachment is saved as a file of its name and sent beside
        /// the configured ones. The mail goes out as HTML whatever isHtml says: the dispatch sends
        /// every body as HTML.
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
            var message = content as TextMessageContent;
            if (message != null && !string.IsNullOrEmpty(subject))
            {
                message.Subject = subject;
            }

            if (message != null && attachments != null && attachments.Count > 0)
            {
                // Absolute paths, which the dispatch takes as given beside the configured folder's files.
                string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
                Directory.CreateDirectory(folder);
                var files = new List<string>(message.AttachmentFiles ?? new string[0]);
                foreach (KeyValuePair<string, Stream> attachment in attachments)
                {
                    string path = Path.Combine(folder, Path.GetFileName(attachment.Key));
                    using (FileStream file = File.Create(path))
                    {
                        attachment.Value.CopyTo(file);
                    }

                    files.Add(path);
                }

                message.AttachmentFiles = files.ToArray();
            }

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
