/*
 * Records an audit trail for notification dispatches and reads it back. A caller first calls
 * LogPreNotification to get an audit identifier, then dispatches, then passes that identifier and
 * the outcome to LogPostNotification. On success it writes content and dispatch rows, and on
 * failure it stores XML copies of both, all inside one ReadCommitted transaction. The two search
 * methods load audit rows, bulk-load their content and destination rows, merge them back and
 * decrypt stored passwords. Each public method gets its data layer from DALImplementationFactory,
 * and the password service comes from ServiceLocator.
 */
using NorbeVex.Notification.DAL;
using NorbeVex.Notification.Model;
using NorbeVex.Notification.Model.Content;
using NorbeVex.Notification.Model.Dispatch;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Library.Encryption;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Transactions;
using System.Globalization;

namespace NorbeVex.Notification.NotificationManager
{
    /// <summary>
    /// Static and holds no fields, so calls share no state here; every public method resolves its
    /// own data-layer instance and passes it down to the private helpers.
    /// </summary>
    public static class NotificationAuditManager
    {
        /// <summary>
        /// Writes the audit row before dispatch and returns the identifier the data layer produces;
        /// that string is the notificationAuditId that LogPostNotification later requires to be
        /// non-empty.
        /// </summary>
        public static string LogPreNotification(NotificationAudit notificationAudit)
        {
            // Null is rejected before the data layer is resolved, so no database work happens for
            // a missing audit.
            if (notificationAudit == null)
            {
                throw new ArgumentNullException("notificationAudit", "Notification Audit Details are null.");
            }

            try
            {
                // Resolved per call through the factory cast; a factory result that does not
                // implement the interface fails here with an InvalidCastException, which the catch
                // below does not wrap.
                var notificationAuditDetailsDal = (INotificationAuditDetailsDAL)DALImplementationFactory.GetDALImplementation(typeof(INotificationAuditDetailsDAL));

                return notificationAuditDetailsDal.LogPreNotification(notificationAudit);
            }
            catch (DbException dbEx)
            {
                // Only DbException is translated into NotificationException, with the notification
                // id placed in the message for tracing; any other exception type propagates as
                // thrown.
                throw new NotificationException(string.Format(CultureInfo.InvariantCulture, "Exception while adding notification audit details before notification dispatch." +
                                                              "Notification Id : {0}", notificationAudit.NotificationId), dbEx);
            }
        }

        /// <summary>
        /// Records the dispatch outcome against an existing audit row. Success writes content and
        /// dispatch records, Failure stores serialized copies, and any other status only updates
        /// the audit status.
        /// </summary>
        public static void LogPostNotification(string notificationAuditId, INotificationContent notificationContent, INotificationDestination notificationDestination, NotificationStatus notificationStatus)
        {
            // All three arguments are checked before any state is changed, so a bad call leaves
            // both model objects untouched.
            if (String.IsNullOrEmpty(notificationAuditId))
            {
                throw new ArgumentNullException("notificationAuditId", "Notification Audit Identifier is null or empty.");
            }

            if (notificationContent == null)
            {
                throw new ArgumentNullException("notificationContent", "Notification Content Details are null.");
            }

            if (notificationDestination == null)
            {
                throw new ArgumentNullException("notificationDestination", "Notification Destination Details are null.");
            }

            try
            {
                // Copies the destination's audit users onto the content, so every row written
                // below carries the same CreatedBy and UpdatedBy; the status update at the next
                // step reads content.UpdatedBy, so this copy must come first.
                notificationContent.CreatedBy = notificationDestination.CreatedBy;
                notificationContent.UpdatedBy = notificationDestination.UpdatedBy;

                var notificationAuditDetailsDal = (INotificationAuditDetailsDAL)DALImplementationFactory.GetDALImplementation(typeof(INotificationAuditDetailsDAL));

                // ReadCommitted is set explicitly; without options a new TransactionScope defaults
                // to Serializable.
                var transactionOption = new TransactionOptions
                {
                    IsolationLevel = System.Transactions.IsolationLevel.ReadCommitted
                };

                // Required joins an ambient transaction if the caller has one, otherwise it starts
                // a new one. Either way, the status update and every insert below commit or roll
                // back together.
                using (var transactionScope = new TransactionScope(TransactionScopeOption.Required, transactionOption))
                {
                    // The status change is written before any content rows, so a later failure
                    // rolls it back with them and the audit keeps its previous status.
                    notificationAuditDetailsDal.UpdateNotificationAuditDetailsStatus(notificationAuditId, notificationStatus, notificationContent.UpdatedBy);

                    // Only Success and Failure have branches; any other status value falls through
                    // with just the status update.
                    if (notificationStatus.Equals(NotificationStatus.Success))
                    {
                        // Both records are linked to the audit row before they are inserted, so
                        // the generic insert below can store the reference.
                        notificationContent.NotificationAuditId = notificationAuditId;
                        notificationDestination.NotificationAuditId = notificationAuditId;

                        // Content and destination get the same freshly generated GUID. The search
                        // methods depend on this, because they look up content by destination id;
                        // for example, an id "A" set here is later found under key "A" in both
                        // lookup dictionaries.
                        notificationContent.NotificationContentId = notificationDestination.NotificationDestinationId = Guid.NewGuid().ToString();
                        // Writes the shared content/dispatch record first; the switch below then
                        // adds the rows specific to the content type.
                        notificationAuditDetailsDal.AddNotificationContentAndDispatch(notificationContent, notificationDestination);

                        // The branch is picked by content type alone, and each helper casts the
                        // destination to a fixed class: Text expects an EmailDestination, File an
                        // FtpDestination, SystemNotification a SystemNotificationDestination. An
                        // unmatched type writes nothing more and raises no error.
                        switch (notificationContent.ContentType)
                        {
                            case NotificationContentType.Text:
                                AddTextMessageContentAndDispatch(notificationContent, notificationDestination, notificationAuditDetailsDal);
                                break;
                            case NotificationContentType.File:
                                AddFileContentAndDispatch(notificationContent, notificationDestination, notificationAuditDetailsDal);
                                break;
                            case NotificationContentType.SystemNotification:
                                AddSystemNotificationContentAndDispatch(notificationContent, notificationDestination, notificationAuditDetailsDal);
                                break;
                        }
                    }
                    else if (notificationStatus.Equals(NotificationStatus.Failure))
                    {
                        // The track id comes from the destination itself. If the data layer
                        // returns an empty id, the helper throws, which also rolls back the status
                        // update above.
                        AddNotificationFailureDetails(notificationAuditId, notificationContent, notificationDestination, notificationDestination.TrackId, notificationAuditDetailsDal);
                    }

                    // Complete is reached only after every write succeeded; any exception skips
                    // it, and disposing the scope then rolls back.
                    transactionScope.Complete();
                }
            }
            catch (DbException dbEx)
            {
                // Only DbException is wrapped. NotificationException thrown by the helpers, and
                // cast errors, pass through unchanged after the rollback.
                throw new NotificationException("Exception while adding notification audit details after notification dispatch.", dbEx);
            }
        }

        /// <summary>
        /// Gets the notification audit details.
        /// </summary>
        /// <param name="notificationAuditSearchCondition">The notification audit search condition.</param>
        /// <returns></returns>
        [Obsolete]
        public static List<NotificationAudit> GetNotificationAuditDetails(NotificationAuditSearchCondition notificationAuditSearchCondition)
        {
            // A null condition is replaced with a default one. Defaults set below are written into
            // the caller's own object, so a passed condition comes back with its sort fields
            // filled in.
            if (notificationAuditSearchCondition == null)
            {
                notificationAuditSearchCondition = new NotificationAuditSearchCondition();
            }

            if (string.IsNullOrEmpty(notificationAuditSearchCondition.SortString))
            {
                // The default sort orders by last update, newest first, because the expression
                // defaults to DESC.
                notificationAuditSearchCondition.SortString = "NotificationAudit_UpdatedOn";
            }

            if (string.IsNullOrEmpty(notificationAuditSearchCondition.SortExpression))
            {
                notificationAuditSearchCondition.SortExpression = "DESC";
            }

            List<NotificationAudit> notificationList = null;

            try
            {
                var notificationAuditDetailsDal = (NorbeVex.Notification.DAL.INotificationAuditDetailsDAL)DALImplementationFactory.GetDALImplementation(typeof(NorbeVex.Notification.DAL.INotificationAuditDetailsDAL));

                // The data layer returns a dictionary; only its values are used, so the list order
                // follows that dictionary's enumeration.
                var notificationAuditDictionary = notificationAuditDetailsDal.GetNotificationAuditDetails(notificationAuditSearchCondition);

                if (notificationAuditDictionary != null)
                {
                    notificationList = notificationAuditDictionary.Values.ToList();
                }

                var destinationDictionary = new Dictionary<string, NotificationAudit>();
                var notificationContentIds = new List<string>();
                var notificationDestinationIds = new List<string>();

                // Returns null when the data layer returned null, and an empty list when it
                // returned no rows. In both cases TotalCount is not updated.
                if (notificationList == null || notificationList.Count == 0)
                {
                    return notificationList;
                }

                foreach (NotificationAudit notificationAudit in notificationList)
                {
                    // Audits without a destination id take no part in the merge. A repeated
                    // destination id makes Dictionary.Add throw an ArgumentException, which the
                    // DbException catch does not wrap.
                    if (notificationAudit.NotificationDestination != null &&
                        !string.IsNullOrEmpty(notificationAudit.NotificationDestination.NotificationDestinationId))
                    {
                        destinationDictionary.Add(notificationAudit.NotificationDestination.NotificationDestinationId, notificationAudit);

                        // The content id is read from NotificationContent without a null check, so
                        // each audit that passes the condition above must carry content.
                        notificationContentIds.Add(notificationAudit.NotificationContent.NotificationContentId);
                        notificationDestinationIds.Add(notificationAudit.NotificationDestination.NotificationDestinationId);
                    }
                }

                // One batched call per table instead of one query per audit; both results come
                // back keyed by id.
                var notificationContentDictionary = notificationAuditDetailsDal.GetNotificationContentDetails(notificationContentIds.ToArray());
                var notificationDestinationDictionary = notificationAuditDetailsDal.GetNotificationDestinationDetails(notificationDestinationIds.ToArray());

                var passwordEncrptionService = (IPasswordEncrptionService)ServiceLocator.GetServiceImplementation(typeof(IPasswordEncrptionService));

                // Merging happens only when both lookups return rows. Otherwise notificationList
                // stays the list from the data layer, including any audits skipped above.
                if (notificationContentDictionary != null && notificationContentDictionary.Count > 0 &&
                    notificationDestinationDictionary != null && notificationDestinationDictionary.Count > 0)
                {
                    foreach (string notificationId in destinationDictionary.Keys)
                    {
                        if (notificationContentDictionary.ContainsKey(notificationId))
                        {
                            // Indexed by destination id even for content; this works because
                            // LogPostNotification gives content and destination the same id.
                            destinationDictionary[notificationId].NotificationContent = notificationContentDictionary[notificationId];
                        }

                        if (notificationDestinationDictionary.ContainsKey(notificationId))
                        {
                            destinationDictionary[notificationId].NotificationDestination = GetNotificationDestinationWithDecryptedPassword(
                                                                                                passwordEncrptionService, notificationDestinationDictionary[notificationId]);
                        }
                    }

                    // After the merge the result holds only the audits that had a destination id;
                    // for example, 5 rows where 1 lacks a destination id come back as 4.
                    notificationList = destinationDictionary.Values.ToList();
                }

                // Every entry with Failure status has its destination passed through
                // GetNotificationDestinationWithDecryptedPassword here, whether or not the merge
                // above already replaced it. The helper reads NotificationDestinationType, so the
                // destination must not be null.
                foreach (NotificationAudit notificationAudit in notificationList)
                {
                    if (notificationAudit.NotificationStatus.Equals(NotificationStatus.Failure))
                    {
                        notificationAudit.NotificationDestination = GetNotificationDestinationWithDecryptedPassword(
                                                                            passwordEncrptionService, notificationAudit.NotificationDestination);
                    }
                }

                // The count is a separate query run only on request. Because this method returns a
                // bare list, the count is written back onto the caller's condition object.
                if (notificationAuditSearchCondition.SetTotalCount)
                {
                    notificationAuditSearchCondition.TotalCount = notificationAuditDetailsDal.GetNotificationAuditDetailsCount(notificationAuditSearchCondition);
                }
            }
            catch (DbException dbEx)
            {
                throw new NotificationException("Exception while fetching notification audit details.", dbEx);
            }

            return notificationList;
        }

        /// <summary>
        /// Searches the notification audit details.
        /// </summary>
        /// <param name="notificationAuditSearchCondition">The notification audit search condition.</param>
        /// <returns>Notification audit search result.</returns>
        public static NotificationAuditSearchResult SearchNotificationAuditDetails(NotificationAuditSearchCondition notificationAuditSearchCondition)
        {
            // Same flow as GetNotificationAuditDetails, but the list and count go into a
            // NotificationAuditSearchResult instead of into the condition. Sort defaults are still
            // written into the caller's condition.
            if (notificationAuditSearchCondition == null)
            {
                notificationAuditSearchCondition = new NotificationAuditSearchCondition();
            }

            if (string.IsNullOrEmpty(notificationAuditSearchCondition.SortString))
            {
                notificationAuditSearchCondition.SortString = "NotificationAudit_UpdatedOn";
            }

            if (string.IsNullOrEmpty(notificationAuditSearchCondition.SortExpression))
            {
                notificationAuditSearchCondition.SortExpression = "DESC";
            }

            //Get Notifications
            List<NotificationAudit> notificationList = null;

            //Result Data
            var notificationAuditSearchResult = new NotificationAuditSearchResult();
            // The result object is created before the try, so the early return below hands back an
            // empty result rather than null.
            try
            {
                var notificationAuditDetailsDal = (INotificationAuditDetailsDAL)DALImplementationFactory.GetDALImplementation(typeof(INotificationAuditDetailsDAL));

                var notificationAuditDictionary = notificationAuditDetailsDal.GetNotificationAuditDetails(notificationAuditSearchCondition);

                if (notificationAuditDictionary != null)
                {
                    notificationList = notificationAuditDictionary.Values.ToList();
                }

                var notificationAuditCache = new Dictionary<string, NotificationAudit>();
                var notificationContentIds = new List<string>();
                var notificationDestinationIds = new List<string>();

                if (notificationList == null || notificationList.Count == 0)
                {
                    // Returned before the count query runs, so with no rows TotalCount stays at
                    // its default even when SetTotalCount is set, and Result is left unassigned.
                    return notificationAuditSearchResult;
                }

                foreach (NotificationAudit notificationAudit in notificationList)
                {
                    if (notificationAudit.NotificationDestination != null &&
                        !string.IsNullOrEmpty(notificationAudit.NotificationDestination.NotificationDestinationId))
                    {
                        // Keyed by destination id; a duplicate id throws from Add and is not
                        // translated into NotificationException.
                        notificationAuditCache.Add(notificationAudit.NotificationDestination.NotificationDestinationId, notificationAudit);

                        notificationContentIds.Add(notificationAudit.NotificationContent.NotificationContentId);
                        notificationDestinationIds.Add(notificationAudit.NotificationDestination.NotificationDestinationId);
                    }
                }

                // Content and destination rows are fetched in one batch each, using the ids
                // gathered in the loop above.
                var notificationContentDictionary = notificationAuditDetailsDal.GetNotificationContentDetails(notificationContentIds.ToArray());
                var notificationDestinationDictionary = notificationAuditDetailsDal.GetNotificationDestinationDetails(notificationDestinationIds.ToArray());

                var passwordEncrptionService = (IPasswordEncrptionService)ServiceLocator.GetServiceImplementation(typeof(IPasswordEncrptionService));

                // Both lookups must return rows for the merge to run; if either is empty the
                // unmerged list from the first query is returned.
                if (notificationContentDictionary != null && notificationContentDictionary.Count > 0 &&
                    notificationDestinationDictionary != null && notificationDestinationDictionary.Count > 0)
                {
                    foreach (string notificationId in notificationAuditCache.Keys)
                    {
                        if (notificationContentDictionary.ContainsKey(notificationId))
                        {
                            // The content lookup is indexed with the destination id, which relies
                            // on content and destination sharing one id.
                            notificationAuditCache[notificationId].NotificationContent = notificationContentDictionary[notificationId];
                        }

                        if (notificationDestinationDictionary.ContainsKey(notificationId))
                        {
                            notificationAuditCache[notificationId].NotificationDestination = GetNotificationDestinationWithDecryptedPassword(
                                                                                                     passwordEncrptionService,
                                                                                                     notificationDestinationDictionary[notificationId]);
                        }
                    }

                    // Audits skipped for lacking a destination id are dropped from the result at
                    // this point.
                    notificationList = notificationAuditCache.Values.ToList();
                }

                foreach (NotificationAudit notificationAudit in notificationList)
                {
                    // Failure entries go through the decrypt helper again here, whether or not the
                    // merge above replaced their destination.
                    if (notificationAudit.NotificationStatus.Equals(NotificationStatus.Failure))
                    {
                        notificationAudit.NotificationDestination = GetNotificationDestinationWithDecryptedPassword(
                                                                            passwordEncrptionService, notificationAudit.NotificationDestination);
                    }
                }

                if (notificationAuditSearchCondition.SetTotalCount)
                {
                    // Runs only on request and is stored on the result; the condition object keeps
                    // its own TotalCount.
                    notificationAuditSearchResult.TotalCount = notificationAuditDetailsDal.GetNotificationAuditDetailsCount(notificationAuditSearchCondition);
                }

                notificationAuditSearchResult.Result = notificationList;
            }
            catch (DbException dbEx)
            {
                throw new NotificationException("Exception while fetching notification audit details.", dbEx);
            }

            return notificationAuditSearchResult;
        }

        /// <summary>
        /// Writes a content-only row by picking the writer from the content type; an unmatched type
        /// writes nothing.
        /// </summary>
        private static void AddNotificationContentDetails(INotificationContent notificationContent, INotificationAuditDetailsDAL notificationAuditDetailsDal)
        {
            //Adding Notification Contents.
            switch (notificationContent.ContentType)
            {
                case NotificationContentType.Text:
                    AddTextMessageContent(notificationContent, notificationAuditDetailsDal);
                    break;
                case NotificationContentType.File:
                    AddFileContent(notificationContent, notificationAuditDetailsDal);
                    break;
                case NotificationContentType.SystemNotification:
                    AddSystemNotificationContent(notificationContent, notificationAuditDetailsDal);
                    break;
            }
        }

        /// <summary>
        /// Inserts a file-content row and requires a non-empty id back from the data layer,
        /// throwing NotificationException otherwise.
        /// </summary>
        private static void AddFileContent(INotificationContent notificationContent, INotificationAuditDetailsDAL notificationAuditDetailsDal)
        {
            var fileContent = notificationContent as FileContent;
            if (fileContent == null)
            {
                throw new NotificationException("File content is null.");
            }

            // fileContent is the same instance as notificationContent after the cast, so these
            // three assignments leave the values as they were.
            fileContent.NotificationContentId = notificationContent.NotificationContentId;
            fileContent.CreatedBy = notificationContent.CreatedBy;
            fileContent.UpdatedBy = notificationContent.UpdatedBy;

            // The id returned by the data layer replaces the one on the object, so the caller sees
            // the stored id after this returns.
            fileContent.NotificationContentId = notificationAuditDetailsDal.AddFileContent(fileContent);

            if (string.IsNullOrEmpty(fileContent.NotificationContentId))
            {
                throw new NotificationException("File Notification Content details not added successfully.");
            }
        }

        /// <summary>
        /// Used for the File branch of LogPostNotification. It requires the destination to be an
        /// FtpDestination and stores content and FTP dispatch in one data-layer call.
        /// </summary>
        private static void AddFileContentAndDispatch(INotificationContent notificationContent, INotificationDestination notificationDestination, INotificationAuditDetailsDAL notificationAuditDetailsDal)
        {
            var fileContent = notificationContent as FileContent;
            if (fileContent == null)
            {
                throw new NotificationException("File content is null.");
            }

            fileContent.NotificationContentId = notificationContent.NotificationContentId;
            fileContent.CreatedBy = notificationContent.CreatedBy;
            fileContent.UpdatedBy = notificationContent.UpdatedBy;

            var ftpDestination = notificationDestination as FtpDestination;
            if (ftpDestination == null)
            {
                throw new NotificationException("Ftp Destination Details are null.");
            }

            ftpDestination.NotificationDestinationId = notificationDestination.NotificationDestinationId;
            ftpDestination.CreatedBy = notificationDestination.CreatedBy;
            ftpDestination.UpdatedBy = notificationDestination.UpdatedBy;

            // The plain password is kept so that it can be put back after the write; only the
            // persisted copy is encrypted.
            var originalFtpPassword = ftpDestination.Password;
            var passwordEncrptionService = (IPasswordEncrptionService)ServiceLocator.GetServiceImplementation(typeof(IPasswordEncrptionService));

            //encrypt Password.
            ftpDestination.Password = passwordEncrptionService.EncryptPassword(string.Empty, ftpDestination.Password);

            // Runs while Password holds the encrypted value. If this call throws, the reset below
            // is skipped and the object keeps the encrypted value.
            notificationAuditDetailsDal.AddFileContentAndDispatch(fileContent, ftpDestination);

            //Reset the Password.
            ftpDestination.Password = originalFtpPassword;
        }

        /// <summary>
        /// Inserts a text-content row; an empty id from the data layer becomes a
        /// NotificationException.
        /// </summary>
        private static void AddTextMessageContent(INotificationContent notificationContent, INotificationAuditDetailsDAL notificationAuditDetailsDal)
        {
            var textMessageContent = notificationContent as TextMessageContent;
            if (textMessageContent == null)
            {
                throw new NotificationException("Text Message Content is null.");
            }

            textMessageContent.NotificationContentId = notificationContent.NotificationContentId;
            textMessageContent.CreatedBy = notificationContent.CreatedBy;
            textMessageContent.UpdatedBy = notificationContent.UpdatedBy;

            textMessageContent.NotificationContentId = notificationAuditDetailsDal.AddTextMessageContent(textMessageContent);

            if (string.IsNullOrEmpty(textMessageContent.NotificationContentId))
            {
                throw new NotificationException("Text message content not added successfully.");
            }
        }

        /// <summary>
        /// Used for the Text branch of LogPostNotification. It pairs text content with an
        /// EmailDestination and encrypts the SMTP password only for the write.
        /// </summary>
        private static void AddTextMessageContentAndDispatch(INotificationContent notificationContent, INotificationDestination notificationDestination, INotificationAuditDetailsDAL notificationAuditDetailsDal)
        {
            var textMessageContent = notificationContent as TextMessageContent;
            // Guard.Null is applied to the cast result; a content object of another class yields
            // null from the as cast.
            Guard.Null("textMessageContent", textMessageContent, false);
            textMessageContent.NotificationContentId = notificationContent.NotificationContentId;
            textMessageContent.CreatedBy = notificationContent.CreatedBy;
            textMessageContent.UpdatedBy = notificationContent.UpdatedBy;

            var emailDestination = notificationDestination as EmailDestination;
            Guard.Null("emailDestination", emailDestination, false);
            emailDestination.NotificationDestinationId = notificationDestination.NotificationDestinationId;
            emailDestination.CreatedBy = notificationDestination.CreatedBy;
            emailDestination.UpdatedBy = notificationDestination.UpdatedBy;
            // The plain SMTP password is kept so the caller's object holds it again after the
            // write.
            var originalSmtpPassword = emailDestination.SmtpPassword;
            var passwordEncrptionService = (IPasswordEncrptionService)ServiceLocator.GetServiceImplementation(typeof(IPasswordEncrptionService));

            //encrypt Password.
            emailDestination.SmtpPassword = passwordEncrptionService.EncryptPassword(string.Empty, emailDestination.SmtpPassword);

            // Dispatch
            textMessageContent.NotificationContentId = notificationAuditDetailsDal.AddTextMessageContentAndDispatch(textMessageContent, emailDestination);

            //Reset the Password.
            emailDestination.SmtpPassword = originalSmtpPassword;
        }

        /// <summary>
        /// Used for the SystemNotification branch of LogPostNotification. It handles no password,
        /// so no encrypt or restore step is needed.
        /// </summary>
        private static void AddSystemNotificationContentAndDispatch(INotificationContent notificationContent, INotificationDestination notificationDestination, INotificationAuditDetailsDAL notificationAuditDetailsDal)
        {
            var systemNotificationContent = notificationContent as SystemNotificationContent;
            Guard.Null("systemNotificationContent", systemNotificationContent, false);

            systemNotificationContent.NotificationContentId = notificationContent.NotificationContentId;
            systemNotificationContent.CreatedBy = notificationContent.CreatedBy;
            systemNotificationContent.UpdatedBy = notificationContent.UpdatedBy;

            var systemNotificationDestination = notificationDestination as SystemNotificationDestination;
            Guard.Null("systemNotificationDestination", systemNotificationDestination, false);

            systemNotificationDestination.NotificationDestinationId = notificationDestination.NotificationDestinationId;
            systemNotificationDestination.CreatedBy = notificationDestination.CreatedBy;
            systemNotificationDestination.UpdatedBy = notificationDestination.UpdatedBy;

            //Dispatch System Notification
            notificationAuditDetailsDal.AddSystemNotificationContentAndDispatch(systemNotificationContent, systemNotificationDestination);
        }

        /// <summary>
        /// Inserts a system-notification content row and throws if the data layer returns an empty
        /// id.
        /// </summary>
        private static void AddSystemNotificationContent(INotificationContent notificationContent, INotificationAuditDetailsDAL notificationAuditDetailsDal)
        {
            var systemNotificationContent = notificationContent as SystemNotificationContent;
            if (systemNotificationContent == null)
            {
                throw new NotificationException("System notification Content is null.");
            }

            systemNotificationContent.NotificationContentId = notificationContent.NotificationContentId;
            systemNotificationContent.CreatedBy = notificationContent.CreatedBy;
            systemNotificationContent.UpdatedBy = notificationContent.UpdatedBy;

            systemNotificationContent.NotificationContentId = notificationAuditDetailsDal.AddSystemNotificationContent(systemNotificationContent);

            if (string.IsNullOrEmpty(systemNotificationContent.NotificationContentId))
            {
                throw new NotificationException("System notification Content not added successfully.");
            }
        }

        /// <summary>
        /// Writes a dispatch row by picking the writer from the destination type. Only Email, Ftp
        /// and SystemNotification have cases, so an Sftp destination writes nothing here.
        /// </summary>
        private static void AddNotificationDestinationDetails(INotificationDestination notificationDestination, INotificationAuditDetailsDAL notificationAuditDetailsDal)
        {
            switch (notificationDestination.NotificationDestinationType)
            {
                case NotificationDestinationType.Email:
                    AddEmailNotificationDispatchDetails(notificationDestination, notificationAuditDetailsDal);
                    break;
                case NotificationDestinationType.Ftp:
                    AddFtpNotificationDispatchDetails(notificationDestination, notificationAuditDetailsDal);
                    break;
                case NotificationDestinationType.SystemNotification:
                    AddSystemNotificationDispatchDetails(notificationDestination, notificationAuditDetailsDal);
                    break;
            }
        }

        /// <summary>
        /// Inserts the system-notification dispatch row; the returned id replaces the destination
        /// id and must be non-empty.
        /// </summary>
        private static void AddSystemNotificationDispatchDetails(INotificationDestination notificationDestination, INotificationAuditDetailsDAL notificationAuditDetailsDal)
        {
            var systemNotificationDestination = notificationDestination as SystemNotificationDestination;
            if (systemNotificationDestination == null)
            {
                throw new NotificationException("System Notification Destination Details are null.");
            }

            systemNotificationDestination.NotificationDestinationId = notificationDestination.NotificationDestinationId;
            systemNotificationDestination.CreatedBy = notificationDestination.CreatedBy;
            systemNotificationDestination.UpdatedBy = notificationDestination.UpdatedBy;

            systemNotificationDestination.NotificationDestinationId = notificationAuditDetailsDal.AddSystemNotificationDispatch(systemNotificationDestination);
            if (string.IsNullOrEmpty(systemNotificationDestination.NotificationDestinationId))
            {
                throw new NotificationException("System Notification Dispatch Details not inserted successfully.");
            }
        }

        /// <summary>
        /// Inserts an FTP dispatch row with the password encrypted for the write, then puts the
        /// plain password back on the caller's object.
        /// </summary>
        private static void AddFtpNotificationDispatchDetails(INotificationDestination notificationDestination, INotificationAuditDetailsDAL notificationAuditDetailsDal)
        {
            var ftpDestination = notificationDestination as FtpDestination;
            if (ftpDestination == null)
            {
                throw new NotificationException("Ftp Destination Details are null.");
            }

            ftpDestination.NotificationDestinationId = notificationDestination.NotificationDestinationId;
            ftpDestination.CreatedBy = notificationDestination.CreatedBy;
            ftpDestination.UpdatedBy = notificationDestination.UpdatedBy;

            var originalFtpPassword = ftpDestination.Password;
            var passwordEncrptionService = (IPasswordEncrptionService)ServiceLocator.GetServiceImplementation(typeof(IPasswordEncrptionService));

            //encrypt Password.
            ftpDestination.Password = passwordEncrptionService.EncryptPassword(string.Empty, ftpDestination.Password);

            // The password is restored before the empty-id check below, so when that check throws,
            // the object already holds the plain value again.
            ftpDestination.NotificationDestinationId = notificationAuditDetailsDal.AddFtpNotificationDispatch(ftpDestination);

            //Reset the Password.
            ftpDestination.Password = originalFtpPassword;

            if (string.IsNullOrEmpty(ftpDestination.NotificationDestinationId))
            {
                throw new NotificationException("Ftp Notification Dispatch Details not inserted successfully.");
            }
        }

        /// <summary>
        /// Same pattern as the FTP writer, but for the SMTP password of an EmailDestination.
        /// </summary>
        private static void AddEmailNotificationDispatchDetails(INotificationDestination notificationDestination, INotificationAuditDetailsDAL notificationAuditDetailsDal)
        {
            var emailDestination = notificationDestination as EmailDestination;
            if (emailDestination == null)
            {
                throw new NotificationException("Email Destination Details are null.");
            }

            emailDestination.NotificationDestinationId = notificationDestination.NotificationDestinationId;
            emailDestination.CreatedBy = notificationDestination.CreatedBy;
            emailDestination.UpdatedBy = notificationDestination.UpdatedBy;

            var originalSmtpPassword = emailDestination.SmtpPassword;
            var passwordEncrptionService = (IPasswordEncrptionService)ServiceLocator.GetServiceImplementation(typeof(IPasswordEncrptionService));

            //encrypt Password.
            emailDestination.SmtpPassword = passwordEncrptionService.EncryptPassword(string.Empty, emailDestination.SmtpPassword);

            // The returned id replaces the destination id. The password reset after it comes
            // before the empty-id check, so a throw still leaves the plain value in place.
            emailDestination.NotificationDestinationId = notificationAuditDetailsDal.AddEmailNotificationDispatch(emailDestination);

            //Reset the Password.
            emailDestination.SmtpPassword = originalSmtpPassword;

            if (string.IsNullOrEmpty(emailDestination.NotificationDestinationId))
            {
                throw new NotificationException("Email Notification Dispatch Details not inserted successfully.");
            }
        }

        /// <summary>
        /// Stores XML copies of content and destination against the audit row; the stored
        /// destination XML carries an encrypted password.
        /// </summary>
        private static void AddNotificationFailureDetails(string notificationAuditId, INotificationContent notificationContent,
                                                         INotificationDestination notificationDestination, string trackId, INotificationAuditDetailsDAL notificationAuditDetailsDal)
        {
            var serializedNotificationDestination = GetSerializedNotificationDestination(notificationDestination);
            var serializedNotificationContent = GetSerializedNotificationContent(notificationContent);

            // An empty id from the data layer is treated as failure. Inside LogPostNotification,
            // that throw rolls back the status update as well.
            if (string.IsNullOrEmpty(notificationAuditDetailsDal.AddNotificationFailureDetails(notificationAuditId, serializedNotificationContent,
                                                                                serializedNotificationDestination, notificationDestination.UpdatedBy, trackId)))
            {
                throw new NotificationException("Exception while adding notification failure details.");
            }
        }

        /// <summary>
        /// Returns an XML string of the destination with its password encrypted in the XML, while
        /// the caller's object keeps its plain password. An unmatched type returns an empty string.
        /// </summary>
        private static string GetSerializedNotificationDestination(INotificationDestination notificationDestination)
        {
            var serializedNotificationDestination = string.Empty;

            if (notificationDestination.NotificationDestinationType.Equals(NotificationDestinationType.Email))
            {
                var emailDestination = notificationDestination as EmailDestination;

                // The plain value is kept and put back after serializing, so only the XML holds
                // the encrypted password.
                var originalSmtpPassword = emailDestination.SmtpPassword;
                var passwordEncrptionService = (IPasswordEncrptionService)ServiceLocator.GetServiceImplementation(typeof(IPasswordEncrptionService));

                //encrypt Password.
                emailDestination.SmtpPassword = passwordEncrptionService.EncryptPassword(string.Empty, emailDestination.SmtpPassword);

                if (emailDestination != null)
                {
                    serializedNotificationDestination = CelloXmlSerializer.SerializeUsingXmlSerializer(emailDestination);
                }

                emailDestination.SmtpPassword = originalSmtpPassword;
            }
            else if (notificationDestination.NotificationDestinationType.Equals(NotificationDestinationType.Ftp) ||
                     notificationDestination.NotificationDestinationType.Equals(NotificationDestinationType.Sftp))
            {
                var ftpDestination = notificationDestination as FtpDestination;

                var originalFtpPassword = ftpDestination.Password;
                var passwordEncrptionService = (IPasswordEncrptionService)ServiceLocator.GetServiceImplementation(typeof(IPasswordEncrptionService));

                //encrypt Password.
                ftpDestination.Password = passwordEncrptionService.EncryptPassword(string.Empty, ftpDestination.Password);

                if (ftpDestination != null)
                {
                    // Serialized while Password holds the encrypted value; the next step restores
                    // the plain one.
                    serializedNotificationDestination = CelloXmlSerializer.SerializeUsingXmlSerializer(ftpDestination);
                }

                //Reset the Password.
                ftpDestination.Password = originalFtpPassword;
            }
            else if (notificationDestination.NotificationDestinationType.Equals(NotificationDestinationType.SystemNotification))
            {
                // System-notification destinations carry no password, so they are serialized as
                // they are.
                var systemNotificationDestination = notificationDestination as SystemNotificationDestination;
                if (systemNotificationDestination != null)
                {
                    serializedNotificationDestination = CelloXmlSerializer.SerializeUsingXmlSerializer(systemNotificationDestination);
                }
            }

            return serializedNotificationDestination;
        }

        /// <summary>
        /// Serializes the content by its concrete class. A type flag with no match, or an object
        /// whose class differs from its flag, yields an empty string.
        /// </summary>
        private static string GetSerializedNotificationContent(INotificationContent notificationContent)
        {
            var serializedNotificationContent = string.Empty;

            if (notificationContent.ContentType.Equals(NotificationContentType.Text))
            {
                var textMessageContent = notificationContent as TextMessageContent;

                if (textMessageContent != null)
                {
                    serializedNotificationContent = CelloXmlSerializer.SerializeUsingXmlSerializer(textMessageContent);
                }
            }
            else if (notificationContent.ContentType.Equals(NotificationContentType.File))
            {
                var fileContent = notificationContent as FileContent;

                if (fileContent != null)
                {
                    serializedNotificationContent = CelloXmlSerializer.SerializeUsingXmlSerializer(fileContent);
                }
            }
            else if (notificationContent.ContentType.Equals(NotificationContentType.SystemNotification))
            {
                var systemNotificationContent = notificationContent as SystemNotificationContent;

                if (systemNotificationContent != null)
                {
                    serializedNotificationContent = CelloXmlSerializer.SerializeUsingXmlSerializer(systemNotificationContent);
                }
            }

            return serializedNotificationContent;
        }

        /// <summary>
        /// Only Email, Ftp and Sftp destinations are decrypted. Every other type is returned unchanged.
        /// The instance passed in is changed in place and returned, not copied.
        /// </summary>
        private static INotificationDestination GetNotificationDestinationWithDecryptedPassword(IPasswordEncrptionService passwordEncrptionService, INotificationDestination notificationDestination)
        {
            // The type flag alone selects the cast. A destination whose flag does not match its
            // class throws an InvalidCastException from the explicit casts below, instead of
            // yielding null.
            var notificationDestinationType = notificationDestination.NotificationDestinationType;

            switch (notificationDestinationType)
            {
                case NotificationDestinationType.Email:
                    var emailDestination = (EmailDestination)notificationDestination;

                    // Overwrites the stored value with the decrypted one on the same object, so
                    // decrypting an object twice would feed plain text back into DecryptPassword.
                    emailDestination.SmtpPassword = passwordEncrptionService.DecryptPassword(string.Empty, emailDestination.SmtpPassword);

                    return emailDestination;
                case NotificationDestinationType.Ftp:
                case NotificationDestinationType.Sftp:
                    var ftpDestination = (FtpDestination)notificationDestination;

                    // Ftp and Sftp share this branch, so both are read as FtpDestination and get
                    // their Password decrypted in place.
                    ftpDestination.Password = passwordEncrptionService.DecryptPassword(string.Empty, ftpDestination.Password);

                    return ftpDestination;
            }

            return notificationDestination;
        }
    }
}
