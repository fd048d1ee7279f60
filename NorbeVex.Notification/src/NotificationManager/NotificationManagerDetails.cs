/*
 * Static entry points that send single or batch notifications and look up stored notification
 * definitions. Each send path first resolves the caller's notification id to a details id, using
 * the tenant-specific lookup when tenantId is non-empty. It then writes a pre-notification audit
 * record, because the returned audit id is handed to NotificationDispatchManager and to the
 * post-notification log. Content is prepared from a template or rule set when one is configured,
 * processed by NotificationContentManager, then dispatched. The Process variants take content from
 * the stored notification details instead of from the caller, and batch variants expand that one
 * stored content into one copy per placeholder. Objects passed in are mutated in place (UpdatedBy,
 * common destination, common content).
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using NorbeVex.Library;
using NorbeVex.Notification.Model;
using NorbeVex.Notification.Model.Content;
using NorbeVex.Notification.Model.Dispatch;
using NorbeVex.Notification.NotificationManager.Content;
using NorbeVex.Notification.NotificationManager.Dispatch;

namespace NorbeVex.Notification.NotificationManager
{
    /// <summary>
    /// Provides the functions to send notifications and to fetch notification details.
    /// </summary>
    public static class NotificationManagerDetails
    {
        #region Send Notification

        /// <summary>
        /// Sends the notification.
        /// </summary>
        /// <param name="notificationId">The notification id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="notificationContent">Content of the notification.</param>
        /// <param name="notificationDestination">The notification destination.</param>
        public static void SendNotification(string notificationId, string tenantId, INotificationContent notificationContent, INotificationDestination notificationDestination)
        {
            // notificationId must be non-empty, but tenantId is not guarded: null or empty simply
            // selects the tenant-less lookup below.
            Guard.NullOrEmpty("notificationId", notificationId);
            Guard.Null("notificationContent", notificationContent);
            Guard.Null("notificationDestination", notificationDestination);

            // A fresh details manager is created on every call; no instance is shared between
            // methods.
            INotificationDetailsManager detailsManager = new DefaultNotificationDetailsManager();

            string notificationDetailsId = string.Empty;
            if (string.IsNullOrEmpty(tenantId))
            {
                notificationDetailsId = detailsManager.GetNotificationIdFromNotificationMaster(notificationId);
            }
            else
            {
                notificationDetailsId = detailsManager.GetNotificationIdFromNotificationMaster(notificationId, tenantId);
            }

            // An unknown id throws before any audit record is written.
            if (string.IsNullOrEmpty(notificationDetailsId))
            {
                throw new NotificationException("Notification Details not available for this Identifier.");
            }

            // Writes into the caller's destination object so the audit and dispatch that follow
            // see an UpdatedBy; CreatedBy "u1" with UpdatedBy null becomes "u1", and if both are
            // empty nothing changes.
            if (string.IsNullOrEmpty(notificationDestination.UpdatedBy) && !string.IsNullOrEmpty(notificationDestination.CreatedBy))
            {
                notificationDestination.UpdatedBy = notificationDestination.CreatedBy;
            }

            // A batch count of 1 leaves BatchCount unset, since FillNotificationAuditDetails
            // stores it only when above 1.
            NotificationAudit notificationAudit = FillNotificationAuditDetails(notificationDetailsId, notificationContent.ContentType, notificationDestination.NotificationDestinationType, 1, notificationDestination.CreatedBy, tenantId);
            // The audit must be logged before dispatch because the returned id is passed to the
            // dispatcher and to LogPostNotification.
            notificationAudit.Id = NotificationAuditManager.LogPreNotification(notificationAudit);

            if (string.IsNullOrEmpty(notificationAudit.Id))
            {
                throw new NotificationException("Audit details not inserted successfully.");
            }

            // The caller's content is dispatched as given; no template preparation or
            // ProcessContent step runs on this path.
            bool result = NotificationDispatchManager.DispatchNotification(notificationContent, notificationDestination, notificationAudit.Id);

            // The outcome is logged before HandleNotificationResult throws, so a failed dispatch
            // still gets its Failure status recorded.
            NotificationStatus notificationStatus = result ? NotificationStatus.Success : NotificationStatus.Failure;
            NotificationAuditManager.LogPostNotification(notificationAudit.Id, notificationContent, notificationDestination, notificationStatus);

            HandleNotificationResult(result);
        }

        /// <summary>
        /// Converts a false dispatch result into a NotificationException; true returns silently.
        /// </summary>
        private static void HandleNotificationResult(bool result)
        {
            if (!result)
            {
                throw new NotificationException("Notification Dispatch failed. For more details, please refer the Notification Audit Failure Table");
            }
        }

        /// <summary>
        /// Processes the and sends the notification.
        /// </summary>
        /// <param name="notificationId">The notification id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="placeholders">The placeholders.</param>
        /// <param name="notificationDestination">The notification destination.</param>
        public static void ProcessAndSendNotification(string notificationId, string tenantId, NotificationPlaceholder placeholders, INotificationDestination notificationDestination)
        {
            // Passes an empty locale id to the shared single-notification path.
            ProcessSendNotification(notificationId, tenantId, string.Empty, placeholders, notificationDestination);
        }

        /// <summary>
        /// Processes the and sends the notification.
        /// </summary>
        /// <param name="notificationId">The notification id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="localeId">The locale id.</param>
        /// <param name="placeholders">The placeholders.</param>
        /// <param name="notificationDestination">The notification destination.</param>
        public static void ProcessAndSendNotification(string notificationId, string tenantId, string localeId, NotificationPlaceholder placeholders, INotificationDestination notificationDestination)
        {
            // Same shared path as the overload above, with the caller's locale forwarded for
            // template preparation.
            ProcessSendNotification(notificationId, tenantId, localeId, placeholders, notificationDestination);
        }

        /// <summary>
        /// Processes the and sends the batch notification.
        /// </summary>
        /// <param name="notificationId">The notification id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="placeholders">The placeholders.</param>
        /// <param name="notificationDestination">The notification destination.</param>
        public static void ProcessAndSendBatchNotification(string notificationId, string tenantId, List<NotificationPlaceholder> placeholders, IBatchNotificationDestination notificationDestination)
        {
            // Passes an empty locale id to the shared batch path.
            ProcessSendBatchNotification(notificationId, tenantId, string.Empty, placeholders, notificationDestination);
        }

        /// <summary>
        /// Processes the and sends the batch notification.
        /// </summary>
        /// <param name="notificationId">The notification id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="localeId">The locale id.</param>
        /// <param name="placeholders">The placeholders.</param>
        /// <param name="notificationDestination">The notification destination.</param>
        public static void ProcessAndSendBatchNotification(string notificationId, string tenantId, string localeId, List<NotificationPlaceholder> placeholders, IBatchNotificationDestination notificationDestination)
        {
            // Same shared batch path, with the caller's locale copied onto the stored content
            // before expansion.
            ProcessSendBatchNotification(notificationId, tenantId, localeId, placeholders, notificationDestination);
        }

        /// <summary>
        /// Processes the and sends notification.
        /// </summary>
        /// <param name="notificationId">The notification id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="notificationContent">Content of the notification.</param>
        /// <param name="notificationDestination">The notification destination.</param>
        public static void ProcessAndSendNotification(string notificationId, string tenantId, INotificationContent notificationContent, INotificationDestination notificationDestination)
        {
            // Follows SendNotification step for step, except that ProcessContent runs on the
            // caller's content before dispatch.
            Guard.NullOrEmpty("notificationId", notificationId);
            Guard.Null("notificationContent", notificationContent);
            Guard.Null("notificationDestination", notificationDestination);

            INotificationDetailsManager detailsManager = new DefaultNotificationDetailsManager();

            string notificationDetailsId = string.Empty;
            if (string.IsNullOrEmpty(tenantId))
            {
                notificationDetailsId = detailsManager.GetNotificationIdFromNotificationMaster(notificationId);
            }
            else
            {
                notificationDetailsId = detailsManager.GetNotificationIdFromNotificationMaster(notificationId, tenantId);
            }

            if (string.IsNullOrEmpty(notificationDetailsId))
            {
                throw new NotificationException("Notification Details not available for this Identifier.");
            }

            if (string.IsNullOrEmpty(notificationDestination.UpdatedBy) && !string.IsNullOrEmpty(notificationDestination.CreatedBy))
            {
                notificationDestination.UpdatedBy = notificationDestination.CreatedBy;
            }

            NotificationAudit notificationAudit = FillNotificationAuditDetails(notificationDetailsId, notificationContent.ContentType, notificationDestination.NotificationDestinationType, 1, notificationDestination.CreatedBy, tenantId);
            notificationAudit.Id = NotificationAuditManager.LogPreNotification(notificationAudit);

            if (string.IsNullOrEmpty(notificationAudit.Id))
            {
                // Unlike SendNotification, a missing audit id throws here with no message.
                throw new NotificationException();
            }

            // Processing runs after the audit is written and before dispatch, with the tenant id
            // passed through for tenant-specific processing.
            NotificationContentManager.ProcessContent(notificationContent, tenantId);

            bool result = NotificationDispatchManager.DispatchNotification(notificationContent, notificationDestination, notificationAudit.Id);

            NotificationStatus notificationStatus = result ? NotificationStatus.Success : NotificationStatus.Failure;
            NotificationAuditManager.LogPostNotification(notificationAudit.Id, notificationContent, notificationDestination, notificationStatus);

            HandleNotificationResult(result);
        }

        /// <summary>
        /// Processes the and sends batch notification.
        /// </summary>
        /// <param name="notificationId">The notification id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="content">The content.</param>
        /// <param name="notificationDestination">The notification destination.</param>
        public static void ProcessAndSendBatchNotification(string notificationId, string tenantId, IBatchNotificationContent content, IBatchNotificationDestination notificationDestination)
        {
            // Both lists are checked for null and emptiness before their counts are compared
            // below.
            Guard.NullOrEmpty("notificationId", notificationId);
            Guard.Null("content", content);
            Guard.NullOrEmptyEnumerable("content", content.NotificationContent, true);
            Guard.Null("notificationDestination", notificationDestination);
            Guard.NullOrEmptyEnumerable("notificationDestination.NotificationDestinations", notificationDestination.NotificationDestinations, true);

            // Counts must match because items are paired by index downstream; 3 contents and 2
            // destinations yields "Content - 3 : Destination - 2".
            if (!notificationDestination.NotificationDestinations.Count.Equals(content.NotificationContent.Count))
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Notification Destination and Content details are not matching. Content - {0} : Destination - {1}", content.NotificationContent.Count, notificationDestination.NotificationDestinations.Count));
            }
            Guard.Null("notificationDestination.NotificationBatchDetails", notificationDestination.NotificationBatchDetails, true);

            INotificationDetailsManager detailsManager = new DefaultNotificationDetailsManager();

            string notificationDetailsId = string.Empty;
            if (string.IsNullOrEmpty(tenantId))
            {
                notificationDetailsId = detailsManager.GetNotificationIdFromNotificationMaster(notificationId);
            }
            else
            {
                notificationDetailsId = detailsManager.GetNotificationIdFromNotificationMaster(notificationId, tenantId);
            }

            if (string.IsNullOrEmpty(notificationDetailsId))
            {
                throw new NotificationException("Notification Details not available for this Identifier.");
            }

            // The stored definition supplies fallback common destination and content; it may be
            // null, which the checks below allow for.
            NotificationDetails notificationDetails = string.IsNullOrEmpty(tenantId) ? detailsManager.GetNotificationDetails(notificationDetailsId) : detailsManager.GetNotificationDetails(notificationDetailsId, tenantId);

            // A common destination supplied by the caller wins; the stored one is used only when
            // the caller left it null.
            if (notificationDestination.CommonNotificationDestination == null && notificationDetails != null && notificationDetails.NotificationDestination != null)
            {
                notificationDestination.CommonNotificationDestination = GetCommonNotificationDetails(notificationDetails);
            }

            // If the caller gave no common content, the stored content is used, or the value stays
            // null when no stored content exists.
            if (content.CommonNotificationContent == null)
            {
                content.CommonNotificationContent = (notificationDetails != null && notificationDetails.NotificationContent != null) ? notificationDetails.NotificationContent : null;
            }

            // After both fallbacks, common destination and common content are mandatory.
            if (notificationDestination.CommonNotificationDestination == null)
            {
                throw new ArgumentException("Common Notification Destination details are not available.");
            }
            if (content.CommonNotificationContent == null)
            {
                throw new ArgumentException("Common Notification Content details are not available.");
            }

            if (string.IsNullOrEmpty(notificationDestination.UpdatedBy) && !string.IsNullOrEmpty(notificationDestination.CreatedBy))
            {
                notificationDestination.UpdatedBy = notificationDestination.CreatedBy;
            }

            // The audit's batch count is the number of content items, so 5 items record BatchCount
            // 5.
            NotificationAudit notificationAudit = FillNotificationAuditDetails(notificationDetailsId, content.ContentType, notificationDestination.NotificationDestinationType, content.NotificationContent.Count, notificationDestination.CreatedBy, tenantId);
            notificationAudit.Id = NotificationAuditManager.LogPreNotification(notificationAudit);

            if (string.IsNullOrEmpty(notificationAudit.Id))
            {
                throw new NotificationException();
            }

            // The flow ends at dispatch: no post-notification log is written and
            // HandleNotificationResult is not called, so the dispatcher's returned flag does not
            // raise here.
            NotificationContentManager.ProcessContent(content, tenantId);
            NotificationDispatchManager.DispatchNotification(content, notificationDestination, notificationAudit.Id);
        }

        #endregion

        #region Get Notification Details

        /// <summary>
        /// Gets the notification details.
        /// </summary>
        /// <param name="notificationId">The notification id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        public static NotificationDetails GetNotificationDetails(string notificationId, string tenantId)
        {
            // Lookup counterpart of the send paths: an unknown id returns null instead of
            // throwing, and notificationId is not guarded.
            INotificationDetailsManager detailsManager = new DefaultNotificationDetailsManager();

            string notificationDetailsId = string.Empty;
            if (string.IsNullOrEmpty(tenantId))
            {
                notificationDetailsId = detailsManager.GetNotificationIdFromNotificationMaster(notificationId);
            }
            else
            {
                notificationDetailsId = detailsManager.GetNotificationIdFromNotificationMaster(notificationId, tenantId);
            }

            if (string.IsNullOrEmpty(notificationDetailsId))
            {
                return null;
            }

            // The tenant-specific details call is used only when a tenant id is present.
            if (!string.IsNullOrEmpty(tenantId))
            {
                return detailsManager.GetNotificationDetails(notificationDetailsId, tenantId);
            }

            return detailsManager.GetNotificationDetails(notificationDetailsId);
        }

        /// <summary>
        /// Gets the notification details.
        /// </summary>
        /// <param name="notificationId">The notification id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="localeId">The locale id.</param>
        /// <returns></returns>
        public static NotificationDetails GetNotificationDetails(string notificationId, string tenantId, string localeId)
        {
            INotificationDetailsManager detailsManager = new DefaultNotificationDetailsManager();

            string notificationDetailsId = string.Empty;
            if (string.IsNullOrEmpty(tenantId))
            {
                notificationDetailsId = detailsManager.GetNotificationIdFromNotificationMaster(notificationId);
            }
            else
            {
                notificationDetailsId = detailsManager.GetNotificationIdFromNotificationMaster(notificationId, tenantId);
            }

            if (string.IsNullOrEmpty(notificationDetailsId))
            {
                return null;
            }

            if (!string.IsNullOrEmpty(tenantId))
            {
                // The locale id is forwarded only on the tenant path; without a tenant the
                // locale-free overload is used.
                return detailsManager.GetNotificationDetails(notificationDetailsId, tenantId, localeId);
            }

            return detailsManager.GetNotificationDetails(notificationDetailsId);
        }

        /// <summary>
        /// Gets the notification details by name.
        /// </summary>
        /// <param name="notificationName">Name of the notification.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        public static NotificationDetails GetNotificationDetailsByName(string notificationName, string tenantId)
        {
            // Same flow as GetNotificationDetails, except the details id is resolved from the
            // notification name rather than the master id.
            INotificationDetailsManager detailsManager = new DefaultNotificationDetailsManager();

            string notificationDetailsId = string.Empty;
            if (string.IsNullOrEmpty(tenantId))
            {
                notificationDetailsId = detailsManager.GetNotificationIdByNotificationName(notificationName);
            }
            else
            {
                notificationDetailsId = detailsManager.GetNotificationIdByNotificationName(notificationName, tenantId);
            }

            if (string.IsNullOrEmpty(notificationDetailsId))
            {
                return null;
            }

            if (!string.IsNullOrEmpty(tenantId))
            {
                return detailsManager.GetNotificationDetails(notificationDetailsId, tenantId);
            }

            return detailsManager.GetNotificationDetails(notificationDetailsId);
        }

        /// <summary>
        /// Gets the notification details by name.
        /// </summary>
        /// <param name="notificationName">Name of the notification.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="localeId">The locale id.</param>
        /// <returns></returns>
        public static NotificationDetails GetNotificationDetailsByName(string notificationName, string tenantId, string localeId)
        {
            INotificationDetailsManager detailsManager = new DefaultNotificationDetailsManager();

            string notificationDetailsId = string.Empty;
            if (string.IsNullOrEmpty(tenantId))
            {
                notificationDetailsId = detailsManager.GetNotificationIdByNotificationName(notificationName);
            }
            else
            {
                notificationDetailsId = detailsManager.GetNotificationIdByNotificationName(notificationName, tenantId);
            }

            if (string.IsNullOrEmpty(notificationDetailsId))
            {
                return null;
            }

            if (!string.IsNullOrEmpty(tenantId))
            {
                // As with the id-based overload, the locale is honoured only when a tenant id is
                // present.
                return detailsManager.GetNotificationDetails(notificationDetailsId, tenantId, localeId);
            }

            return detailsManager.GetNotificationDetails(notificationDetailsId);
        }

        #endregion

        /// <summary>
        /// Builds an unsaved audit row with status Open; the caller persists it through
        /// LogPreNotification.
        /// </summary>
        private static NotificationAudit FillNotificationAuditDetails(string notificationId, NotificationContentType contentType, NotificationDestinationType destinationType, int batchCount, string userId, string tenantId)
        {
            NotificationAudit notificationAudit = new NotificationAudit();
            notificationAudit.NotificationId = notificationId;
            notificationAudit.NotificationContentType = contentType;
            notificationAudit.NotificationDestinationType = destinationType;
            notificationAudit.NotificationStatus = NotificationStatus.Open;
            notificationAudit.TenantId = tenantId;

            // Single sends pass 1, so BatchCount keeps its default; only real batches record a
            // count.
            if (batchCount > 1)
            {
                notificationAudit.BatchCount = batchCount;
            }

            // If the user id is empty the system user id is given.
            notificationAudit.CreatedBy = string.IsNullOrEmpty(userId) ? "3398F837-B988-4708-999D-D3DFE11875B3" : userId;

            return notificationAudit;
        }

        /// <summary>
        /// Expands one stored content into a batch holding one copy per placeholder, in placeholder
        /// order. Copy i therefore lines up with placeholder i and, through the caller's count
        /// check, with destination i.
        /// </summary>
        private static INotificationContent FillNotificationContentDetails(INotificationContent notificationContent, List<NotificationPlaceholder> placeHolders)
        {
            IBatchNotificationContent notificationContents = null;

            NotificationContentType contentType = notificationContent.ContentType;
            // Only Text, SystemNotification and File are expanded; any other content type returns null.
            if (contentType.Equals(NotificationContentType.Text))
            {
                notificationContents = new BatchTextMessageContent();
                notificationContents.NotificationContent = new List<INotificationContent>();

                // If the stored content is not really a TextMessageContent, an empty batch is
                // returned with no items and no template.
                TextMessageContent textMessageContent = notificationContent as TextMessageContent;
                if (textMessageContent != null)
                {
                    foreach (NotificationPlaceholder placeHolder in placeHolders)
                    {
                        TextMessageContent textMessage = new TextMessageContent();
                        textMessage.Content = textMessageContent.Content;
                        textMessage.Subject = textMessageContent.Subject;
                        textMessage.AttachmentFileFolderPath = textMessageContent.AttachmentFileFolderPath;
                        textMessage.AttachmentFiles = textMessageContent.AttachmentFiles;
                        textMessage.Placeholder = placeHolder;
                        textMessage.RuleSetCode = textMessageContent.RuleSetCode;
                        textMessage.LocaleId = textMessageContent.LocaleId;

                        notificationContents.NotificationContent.Add(textMessage);
                    }

                    // The template is set once on the batch rather than on each copy.
                    notificationContents.Template = textMessageContent.Template;
                }
            }
            else if (contentType.Equals(NotificationContentType.SystemNotification))
            {
                notificationContents = new BatchSystemNotificationContent();
                notificationContents.NotificationContent = new List<INotificationContent>();

                // Builds system notification copies the same way, but without subject or
                // attachments.
                SystemNotificationContent systemNotificationContent = notificationContent as SystemNotificationContent;

                if (systemNotificationContent != null)
                {
                    foreach (NotificationPlaceholder placeHolder in placeHolders)
                    {
                        SystemNotificationContent systemNotification = new SystemNotificationContent();
                        systemNotification.Content = systemNotificationContent.Content;
                        systemNotification.Placeholder = placeHolder;
                        systemNotification.RuleSetCode = systemNotificationContent.RuleSetCode;
                        systemNotification.LocaleId = systemNotificationContent.LocaleId;
                        notificationContents.NotificationContent.Add(systemNotification);
                    }

                    notificationContents.Template = systemNotificationContent.Template;
                }
            }
            else if (contentType.Equals(NotificationContentType.File))
            {
                // File copies carry path, name and type; no template is set for this content type.
                notificationContents = new BatchFileContent();
                notificationContents.NotificationContent = new List<INotificationContent>();

                FileContent fileContent = notificationContent as FileContent;

                if (fileContent != null)
                {
                    foreach (NotificationPlaceholder placeHolder in placeHolders)
                    {
                        FileContent file = new FileContent();
                        file.FilePath = fileContent.FilePath;
                        file.FileName = fileContent.FileName;
                        file.FileType = fileContent.FileType;
                        file.Placeholder = placeHolder;
                        file.LocaleId = fileContent.LocaleId;
                        notificationContents.NotificationContent.Add(file);
                    }
                }
            }

            // Null for content types other than the three expanded above.
            return notificationContents;
        }

        /// <summary>
        /// Single-send path driven by the stored definition: content always comes from the stored
        /// details, and the destination comes from them only when the caller passes none.
        /// </summary>
        private static void ProcessSendNotification(string notificationId, string tenantId, string localeId, NotificationPlaceholder placeholders, INotificationDestination notificationDestination)
        {
            Guard.NullOrEmpty("notificationId", notificationId);

            INotificationDetailsManager detailsManager = new DefaultNotificationDetailsManager();

            string notificationDetailsId = string.Empty;
            if (string.IsNullOrEmpty(tenantId))
            {
                notificationDetailsId = detailsManager.GetNotificationIdFromNotificationMaster(notificationId);
            }
            else
            {
                notificationDetailsId = detailsManager.GetNotificationIdFromNotificationMaster(notificationId, tenantId);
            }

            if (string.IsNullOrEmpty(notificationDetailsId))
            {
                throw new NotificationException("Notification Details not available for this Identifier.");
            }

            NotificationDetails notificationDetails = string.IsNullOrEmpty(tenantId) ? detailsManager.GetNotificationDetails(notificationDetailsId) : detailsManager.GetNotificationDetails(notificationDetailsId, tenantId);

            // Content is required before any audit is written, because its content type feeds the
            // audit record.
            if (notificationDetails == null || notificationDetails.NotificationContent == null)
            {
                throw new NotificationException("Notification Content Details are null.");
            }

            // When no destination is supplied, the stored destination is used, and its UpdatedBy
            // is overwritten with CreatedBy on that stored object.
            if (notificationDestination == null)
            {
                if (notificationDetails.NotificationDestination == null)
                {
                    throw new NotificationException("Notification Destination Details are null or empty.");
                }

                notificationDestination = notificationDetails.NotificationDestination;
                notificationDestination.UpdatedBy = notificationDestination.CreatedBy;
            }

            if (string.IsNullOrEmpty(notificationDestination.UpdatedBy) && !string.IsNullOrEmpty(notificationDestination.CreatedBy))
            {
                notificationDestination.UpdatedBy = notificationDestination.CreatedBy;
            }

            // The content type comes from the stored content, since the caller supplies none on
            // this path.
            NotificationAudit notificationAudit = FillNotificationAuditDetails(notificationDetailsId, notificationDetails.NotificationContent.ContentType, notificationDestination.NotificationDestinationType, 1, notificationDestination.CreatedBy, tenantId);
            notificationAudit.Id = NotificationAuditManager.LogPreNotification(notificationAudit);

            if (string.IsNullOrEmpty(notificationAudit.Id))
            {
                throw new NotificationException("Audit details not inserted successfully.");
            }

            // Placeholders are attached to the stored content so later template and processing
            // steps can substitute them.
            notificationDetails.NotificationContent.Placeholder = placeholders;

            // Template preparation runs when there is a template id or a rule set code; with
            // Template null and RuleSetCode "R1" it still runs, passing a null template id. The
            // locale is set only in this branch.
            if ((notificationDetails.NotificationContent.Template != null && !string.IsNullOrEmpty(notificationDetails.NotificationContent.Template.TemplateId)) || !string.IsNullOrEmpty(notificationDetails.NotificationContent.RuleSetCode))
            {
                notificationDetails.NotificationContent.LocaleId = localeId;
                NotificationContentManager.PrepareContentFromTemplate(notificationDetailsId, notificationDetails.NotificationContent.Template != null ? notificationDetails.NotificationContent.Template.TemplateId : null, tenantId, notificationDetails.NotificationContent);
            }

            // Processing always runs, after any template preparation, so it works on the prepared
            // content.
            NotificationContentManager.ProcessContent(notificationDetails.NotificationContent, tenantId);

            bool result = NotificationDispatchManager.DispatchNotification(notificationDetails.NotificationContent, notificationDestination, notificationAudit.Id);

            NotificationStatus notificationStatus = result ? NotificationStatus.Success : NotificationStatus.Failure;
            NotificationAuditManager.LogPostNotification(notificationAudit.Id, notificationDetails.NotificationContent, notificationDestination, notificationStatus);
            HandleNotificationResult(result);
        }

        /// <summary>
        /// Batch path driven by the stored definition: one stored content is expanded per
        /// placeholder and sent to the caller's destinations.
        /// </summary>
        private static void ProcessSendBatchNotification(string notificationId, string tenantId, string localeId, List<NotificationPlaceholder> placeholders, IBatchNotificationDestination notificationDestination)
        {
            Guard.NullOrEmpty("notificationId", notificationId);
            Guard.Null("notificationDestination", notificationDestination);
            Guard.NullOrEmptyEnumerable("notificationDestination.NotificationDestinations", notificationDestination.NotificationDestinations, true);

            // One placeholder per destination is required, so 3 destinations need exactly 3
            // placeholders; a null list also fails here.
            if (placeholders == null || !placeholders.Count.Equals(notificationDestination.NotificationDestinations.Count))
            {
                throw new ArgumentNullException("placeholders", "Place holders are not matched with destination count.");
            }

            INotificationDetailsManager detailsManager = new DefaultNotificationDetailsManager();

            string notificationDetailsId = string.Empty;
            if (string.IsNullOrEmpty(tenantId))
            {
                notificationDetailsId = detailsManager.GetNotificationIdFromNotificationMaster(notificationId);
            }
            else
            {
                notificationDetailsId = detailsManager.GetNotificationIdFromNotificationMaster(notificationId, tenantId);
            }
            if (string.IsNullOrEmpty(notificationDetailsId))
            {
                throw new NotificationException("Notification Details not available for this Identifier.");
            }

            NotificationDetails notificationDetails = string.IsNullOrEmpty(tenantId) ?
                detailsManager.GetNotificationDetails(notificationDetailsId) :
                detailsManager.GetNotificationDetails(notificationDetailsId, tenantId);

            if (notificationDetails == null || notificationDetails.NotificationContent == null)
            {
                throw new NotificationException("Notification Details content details are null.");
            }
            if (string.IsNullOrEmpty(notificationDestination.UpdatedBy) && !string.IsNullOrEmpty(notificationDestination.CreatedBy))
            {
                notificationDestination.UpdatedBy = notificationDestination.CreatedBy;
            }

            // For this path the audit's batch count is the number of destinations.
            NotificationAudit notificationAudit = FillNotificationAuditDetails(notificationDetailsId, notificationDetails.NotificationContent.ContentType,
                notificationDestination.NotificationDestinationType, notificationDestination.NotificationDestinations.Count, notificationDestination.CreatedBy, tenantId);
            notificationAudit.Id = NotificationAuditManager.LogPreNotification(notificationAudit);

            if (string.IsNullOrEmpty(notificationAudit.Id))
            {
                throw new NotificationException("Audit details not inserted successfully.");
            }

            // The locale is set on the single stored content before expansion, so each copy
            // inherits it through the LocaleId copy.
            notificationDetails.NotificationContent.LocaleId = localeId;
            // The stored single content is replaced by its batch expansion, and every step after
            // this works on the batch object.
            notificationDetails.NotificationContent = FillNotificationContentDetails(notificationDetails.NotificationContent, placeholders);

            // The common destination is filled from the stored definition only when the caller
            // left it null.
            if (notificationDestination.CommonNotificationDestination == null && notificationDetails.NotificationDestination != null)
            {
                notificationDestination.CommonNotificationDestination = GetCommonNotificationDetails(notificationDetails);
            }

            // The template check reads the batch object, which carries the template copied during
            // expansion.
            if ((notificationDetails.NotificationContent.Template != null && !string.IsNullOrEmpty(notificationDetails.NotificationContent.Template.TemplateId)) || !string.IsNullOrEmpty(notificationDetails.NotificationContent.RuleSetCode))
            {
                NotificationContentManager.PrepareContentFromTemplate(notificationDetailsId, notificationDetails.NotificationContent.Template != null ? notificationDetails.NotificationContent.Template.TemplateId : null, tenantId, notificationDetails.NotificationContent);
            }

            NotificationContentManager.ProcessContent(notificationDetails.NotificationContent, tenantId);

            // As in the public batch overload, no post-notification log or result check follows
            // the dispatch.
            NotificationDispatchManager.DispatchNotification(notificationDetails.NotificationContent, notificationDestination, notificationAudit.Id);
        }

        /// <summary>
        /// Reads the common destination out of a stored batch destination by its declared type. FTP
        /// and SFTP share BatchFtpDestination; any other type returns null. Each cast throws if the
        /// runtime type disagrees with NotificationDestinationType.
        /// </summary>
        private static INotificationDestination GetCommonNotificationDetails(NotificationDetails notificationDetails)
        {
            NotificationDestinationType destinationType = notificationDetails.NotificationDestination.NotificationDestinationType;
            switch (destinationType)
            {
                case NotificationDestinationType.BatchEmail:
                    return (((BatchEmailDestination)notificationDetails.NotificationDestination).CommonNotificationDestination);

                case NotificationDestinationType.BatchFtp:
                case NotificationDestinationType.BatchSftp:
                    return (((BatchFtpDestination)notificationDetails.NotificationDestination).CommonNotificationDestination);

                case NotificationDestinationType.BatchSystemNotification:
                    return (((BatchSystemNotificationDestination)notificationDetails.NotificationDestination).CommonNotificationDestination);

                default:
                    return null;
            }
        }
    }
}
