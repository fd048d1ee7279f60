using System;
using System.Collections.Generic;
using System.Data.Common;

using NorbeVex.Library;
using NorbeVex.Library.Encryption;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Notification.DAL;
using NorbeVex.Notification.NotificationManager;
using NorbeVex.Notification.Model.Email;
using NorbeVex.Notification.Model.Ftp;
using NorbeVex.Notification.Model.Content;
using NorbeVex.Notification.Model.Dispatch;
using NorbeVex.Notification.Model;

namespace NorbeVex.Notification.Configuration
{
    /// <summary>
    /// Manages the notification configuration
    /// </summary>
    public static class NotificationConfigurationManager
    {
        /// <summary>
        /// Configure Email Details
        /// </summary>
        /// <param name="notificationDetails">The notification detail.</param>
        /// <param name="emailDetails">The email detail.</param> 
        /// <exception cref="System.ArgumentNullException">
        /// notificationDetails or emailDetails or  emailDetails.Sender or  emailDetails.SmtpAddress 
        /// or emailDetails.SmtpUserName or emailDetails.SmtpPassword  is null.
        /// </exception>
        /// <exception cref="System.ArgumentException">
        /// notificationDetails.NotificationId is null or empty.
        /// </exception>        
        public static void ConfigureEmailDetails(NotificationDetails notificationDetails, EmailDetails emailDetails)
        {
            // All guards run before the try block, so an argument failure surfaces as the guard's
            // own exception and is never wrapped as a NotificationException.
            Guard.Null("notificationDetails", notificationDetails);
            Guard.NullOrEmpty("notificationDetails.NotificationId", notificationDetails.NotificationId, true);
            // NotificationDestination must be present here even though only the email details are
            // passed on to the DAL separately; the destination record is written alongside them.
            Guard.Null("notificationDetails.NotificationDestination", notificationDetails.NotificationDestination, true);
            Guard.Null("emailDetails", emailDetails);
            Guard.NullOrEmpty("emailDetails.Sender", emailDetails.Sender, true);
            Guard.NullOrEmpty("emailDetails.SmtpAddress", emailDetails.SmtpAddress, true);
            Guard.NullOrEmpty("emailDetails.SmtpUserName", emailDetails.SmtpUserName, true);
            Guard.NullOrEmpty("emailDetails.SmtpPassword", emailDetails.SmtpPassword, true);
            try
            {
                // The plain password is replaced on the caller's object before any write, so after
                // this call emailDetails holds the encrypted value and must not be encrypted again
                // if the same instance is saved twice.
                emailDetails.SmtpPassword = (ServiceLocator.GetServiceImplementation(typeof(IPasswordEncrptionService)) as IPasswordEncrptionService).EncryptPassword(string.Empty, emailDetails.SmtpPassword);
                INotificationDetailsDAL notificationDetailsDAL = DALImplementationFactory.GetDALImplementation(typeof(INotificationDetailsDAL)) as INotificationDetailsDAL;
                // The email record is written before the tenant check, so it is added even when
                // the notification details row already exists and is only updated.
                notificationDetailsDAL.AddEmailNotification(notificationDetails, emailDetails);
                // CheckTenantId decides between update and insert: an existing row for this
                // notification id and tenant is updated, otherwise a new details row is added.
                if (notificationDetailsDAL.CheckTenantId(notificationDetails.NotificationId, notificationDetails.TenantId))
                    notificationDetailsDAL.UpdateNotificationDetails(notificationDetails);
                else
                    notificationDetailsDAL.AddNotificationDetails(notificationDetails);
            }
            catch (DbException ex)
            {
                // Only DbException is wrapped; a failure from the encryption service or a null DAL
                // cast escapes unwrapped.
                throw new NotificationManager.NotificationException("Exception while Adding Email Details.", ex);
            }
        }

        /// <summary>
        /// Configure Ftp Details
        /// </summary>
        /// <param name="notificationDetails">The notification detail.</param>
        /// <param name="ftpDetails">The ftp detail.</param>
        /// <exception cref="System.ArgumentNullException">
        /// notificationDetails or ftpDetails or ftpDetails.FtpAddress  or ftpDetails.FtpUserName 
        ///  or  ftpDetails.FtpPassword  is null.
        /// </exception>
        /// <exception cref="System.ArgumentException">
        /// notificationDetails.NotificationId or ftpDetails.FtpAddress or  ftpDetails.FtpUserName or ftpDetails.FtpPassword is null or empty.
        /// </exception>
        public static void ConfigureFtpDetails(NotificationDetails notificationDetails, FtpDetails ftpDetails)
        {
            Guard.Null("notificationDetails", notificationDetails);
            Guard.NullOrEmpty("notificationDetails.NotificationId", notificationDetails.NotificationId, true);
            // Unlike the email path, FTP configuration also requires NotificationContent to be set
            // before anything is written.
            Guard.Null("notificationDetails.NotificationContent", notificationDetails.NotificationContent, true);
            Guard.Null("notificationDetails.NotificationDestination", notificationDetails.NotificationDestination, true);
            Guard.Null("ftpDetails", ftpDetails);
            Guard.NullOrEmpty("ftpDetails.FtpAddress", ftpDetails.FtpAddress, true);
            Guard.NullOrEmpty("ftpDetails.FtpUserName", ftpDetails.FtpUserName, true);
            Guard.NullOrEmpty("ftpDetails.FtpPassword", ftpDetails.FtpPassword, true);
            try
            {
                // The caller's ftpDetails now carries the encrypted password once this line runs,
                // including when a later DAL call throws.
                ftpDetails.FtpPassword = (ServiceLocator.GetServiceImplementation(typeof(IPasswordEncrptionService)) as IPasswordEncrptionService).EncryptPassword(string.Empty, ftpDetails.FtpPassword);
                INotificationDetailsDAL notificationDetailsDAL = DALImplementationFactory.GetDALImplementation(typeof(INotificationDetailsDAL)) as INotificationDetailsDAL;
                // The FTP record is added first, then the details row is updated or inserted by
                // the same tenant rule used for email.
                notificationDetailsDAL.AddFtpNotification(notificationDetails, ftpDetails);
                if (notificationDetailsDAL.CheckTenantId(notificationDetails.NotificationId, notificationDetails.TenantId))
                    notificationDetailsDAL.UpdateNotificationDetails(notificationDetails);
                else
                    notificationDetailsDAL.AddNotificationDetails(notificationDetails);
            }
            catch (DbException ex)
            {
                throw new NotificationManager.NotificationException("Exception while Adding Ftp Details.", ex);
            }
        }

        /// <summary>
        /// Configure System Notification Details
        /// </summary>
        /// <param name="notificationDetails">The notification detail.</param>
        /// <param name="systemNotificationDestination">The notification destination.</param>
        /// <param name="systemNotificationContent">The notification content.</param>
        /// <exception cref="System.ArgumentNullException">
        /// notificationDetails or systemNotificationDestination  or systemNotificationContent
        /// is null.
        /// </exception>
        /// <exception cref="System.ArgumentException">
        /// notificationDetails.NotificationId is null or empty.
        /// </exception>
        public static void ConfigureSystemNotificationDetails(NotificationDetails notificationDetails, SystemNotificationDestination systemNotificationDestination, SystemNotificationContent systemNotificationContent)
        {
            Guard.Null("notificationDetails", notificationDetails);
            Guard.NullOrEmpty("notificationDetails.NotificationId", notificationDetails.NotificationId, true);
            Guard.Null("systemNotificationDestination", systemNotificationDestination);
            Guard.Null("systemNotificationContent", systemNotificationContent);
            try
            {
                INotificationDetailsDAL notificationDetailsDAL = DALImplementationFactory.GetDALImplementation(typeof(INotificationDetailsDAL)) as INotificationDetailsDAL;
                // Both ids must be present to take the update path; if either is null or empty, a
                // new destination and content pair is added instead.
                if (!string.IsNullOrEmpty(systemNotificationDestination.NotificationDestinationId) && !string.IsNullOrEmpty(systemNotificationContent.NotificationContentId))
                {
                    // On update the notification details row is left as it is; only the
                    // destination and content change.
                    notificationDetailsDAL.UpdateSystemNotification(notificationDetails, systemNotificationDestination, systemNotificationContent);
                }
                else
                {
                    notificationDetailsDAL.AddSystemNotification(notificationDetails, systemNotificationDestination, systemNotificationContent);
                    // After a fresh system notification is added, the details row follows the same
                    // update-or-insert rule by notification id and tenant.
                    if (notificationDetailsDAL.CheckTenantId(notificationDetails.NotificationId, notificationDetails.TenantId))
                        notificationDetailsDAL.UpdateNotificationDetails(notificationDetails);
                    else
                        notificationDetailsDAL.AddNotificationDetails(notificationDetails);
                }
            }
            catch (DbException ex)
            {
                throw new NotificationManager.NotificationException("Exception while Adding System Notification Details.", ex);
            }
        }

        /// <summary>
        /// Configure Notification Master Details
        /// </summary>
        /// <param name="notificationDetails">The notification detail.</param>
        /// <returns>returns the notification id.</returns>
        /// <exception cref="System.ArgumentNullException">
        /// notificationDetails.NotificationName is null.
        /// </exception>
        /// <exception cref="System.ArgumentException">
        /// notificationDetails.NotificationName is null or empty.
        /// </exception>
        /// <exception cref="NorbeVex.Notification.NotificationManager.DuplicateNotificationNameException">
        /// Duplicate notification Name
        /// </exception>
        public static string ConfigureNotificationMaster(NotificationDetails notificationDetails)
        {
            Guard.Null("notificationDetails", notificationDetails);
            Guard.NullOrEmpty("notificationDetails.NotificationName", notificationDetails.NotificationName, true);
            try
            {
                INotificationDetailsDAL notificationDetailsDAL = DALImplementationFactory.GetDALImplementation(typeof(INotificationDetailsDAL)) as INotificationDetailsDAL;
                // The id is passed so that the name check can exclude this notification itself; a
                // match for another notification of the same tenant aborts before anything is
                // written.
                if (notificationDetailsDAL.CheckDuplicateNotificationName(notificationDetails.NotificationName, notificationDetails.NotificationId, notificationDetails.TenantId))
                {
                    // This exception is not a DbException, so it reaches the caller as it is
                    // rather than wrapped.
                    throw new NotificationManager.DuplicateNotificationNameException("Duplicate Notification Name.");
                }
                // The master insert is expected to fill NotificationId on the passed object, which
                // the check and return below read.
                notificationDetailsDAL.AddNotificationMaster(notificationDetails);
                // When the master insert leaves NotificationId empty, no details row is added and
                // the empty id is returned.
                if (!string.IsNullOrEmpty(notificationDetails.NotificationId))
                {
                    notificationDetailsDAL.AddNotificationDetails(notificationDetails);
                }
                return notificationDetails.NotificationId;
            }
            catch (DbException ex)
            {
                throw new NotificationManager.NotificationException("Exception while Adding Notification Master Details.", ex);
            }
        }

        /// <summary>
        /// Remove Configuration
        /// </summary>
        /// <param name="notificationDetailsNotificationId">The notification detail's notification id.</param>
        /// <exception cref="System.ArgumentNullException">
        /// notificationDetailsNotificationId is null.
        /// </exception>
        /// <exception cref="System.ArgumentException">
        /// notificationDetailsNotificationId  is null or empty.
        /// </exception>
        public static void RemoveConfiguration(string notificationDetailsNotificationId)
        {
            // Only the id is checked; removal covers whatever the DAL ties to this notification
            // id.
            Guard.NullOrEmpty("NotificationDetailsNotificationId", notificationDetailsNotificationId);
            try
            {
                ((INotificationDetailsDAL)DALImplementationFactory.GetDALImplementation(typeof(INotificationDetailsDAL))).RemoveNotificationConfiguration(notificationDetailsNotificationId);
            }
            catch (DbException ex)
            {
                throw new NotificationManager.NotificationException("Exception while Deleting Notification Details.", ex);
            }
        }
        /// <summary>
        /// Get notification  locale template by locale id
        /// </summary>
        /// <param name="templateId">template id</param>
        /// <param name="localeId">locale id</param>
        /// <returns>returns the localetemplate</returns>
        /// <exception cref="System.ArgumentNullException">
        /// templateId or localeId is null.
        /// </exception>
        /// <exception cref="System.ArgumentException">
        /// templateId or  localeId is null or empty.
        /// </exception>
        public static LocaleTemplate GetLocaleTemplateByLocaleId(string templateId, string localeId)
        {
            Guard.NullOrEmpty("templateId", templateId);
            Guard.NullOrEmpty("localeId", localeId);
            try
            {
                return ((ILocaleTemplateDAL)DALImplementationFactory.GetDALImplementation(typeof(ILocaleTemplateDAL))).GetLocaleTemplateByLocaleId(templateId, localeId);
            }
            catch (DbException ex)
            {
                throw new NotificationManager.NotificationException("Exception while getting locale template  Details.", ex);
            }
        }

        /// <summary>
        /// Get notification locale templates.
        /// </summary>
        /// <param name="templateId">template id</param>
        /// <returns>returns the list of locale template </returns>
        /// <exception cref="System.ArgumentNullException">
        /// templateId is null.
        /// </exception>
        /// <exception cref="System.ArgumentException">
        /// templateId is null or empty .
        /// </exception>
        public static List<LocaleTemplate> GetLocaleTemplates(string templateId)
        {
            Guard.NullOrEmpty("templateId", templateId);
            try
            {
                return ((ILocaleTemplateDAL)DALImplementationFactory.GetDALImplementation(typeof(ILocaleTemplateDAL))).GetLocaleTemplates(templateId);
            }
            catch (DbException ex)
            {
                throw new NotificationManager.NotificationException("Exception while getting locale template Details.", ex);
            }
        }
        /// <summary>
        /// Configure  locale template
        /// </summary>
        /// <param name="localeTemplate">locale template</param>
        /// <exception cref="System.ArgumentNullException">
        /// localeTemplate is null.
        /// </exception>
        /// <exception cref="System.ArgumentException">
        /// localeTemplate.TemplateId is null or empty .
        /// </exception>
        public static void ConfigureLocaleTemplate(LocaleTemplate localeTemplate)
        {
            Guard.Null("localeTemplate", localeTemplate);
            Guard.NullOrEmpty("localeTemplate.TemplateId", localeTemplate.TemplateId, true);
            Guard.NullOrEmpty("localeTemplate.LocaleId", localeTemplate.LocaleId, true);
            // ContentText is turned to a string before the check, so a null ContentText throws
            // from ToString rather than from the guard.
            Guard.NullOrEmpty("localeTemplate.ContentText", localeTemplate.ContentText.ToString(), true);
            try
            {
                ((ILocaleTemplateDAL)DALImplementationFactory.GetDALImplementation(typeof(ILocaleTemplateDAL))).AddLocaleTemplate(localeTemplate);
            }
            catch (DbException ex)
            {
                throw new NotificationManager.NotificationException("Exception while Adding Locale template Details.", ex);
            }
        }
        /// <summary>
        /// Configure  locale template
        /// </summary>
        /// <param name="localeTemplate">locale template</param>
        /// <param name="notificationMasterId">notification master id</param>
        /// <exception cref="System.ArgumentNullException">
        /// localeTemplate is null.
        /// </exception>
        /// <exception cref="System.ArgumentException">
        /// notificationMasterId or localeTemplate.TemplateId is null or empty .
        /// </exception>
        public static void ConfigureLocaleTemplate(string notificationMasterId, LocaleTemplate localeTemplate)
        {
            Guard.NullOrEmpty("notificationMasterId", notificationMasterId);
            Guard.Null("localeTemplate", localeTemplate);
            Guard.NullOrEmpty("localeTemplate.LocaleId", localeTemplate.LocaleId, true);
            // Validation of content happens before the template id is looked up, so a bad template
            // is rejected without a database call.
            Guard.NullOrEmpty("localeTemplate.ContentText", localeTemplate.ContentText.ToString(), true);
            try
            {
                ILocaleTemplateDAL localeTemplateDAL = DALImplementationFactory.GetDALImplementation(typeof(ILocaleTemplateDAL)) as ILocaleTemplateDAL;
                // TemplateId on the caller's object is overwritten with the id stored for this
                // master, whatever it held before.
                localeTemplate.TemplateId = localeTemplateDAL.GetNotificationTemplateId(notificationMasterId);
                // This guard sits inside the try, but its ArgumentException is not a DbException
                // and passes through unwrapped when no template exists for the master id.
                Guard.NullOrEmpty("localeTemplate.TemplateId", localeTemplate.TemplateId, true);
                localeTemplateDAL.AddLocaleTemplate(localeTemplate);
            }
            catch (DbException ex)
            {
                throw new NotificationManager.NotificationException("Exception while Adding Locale template Details.", ex);
            }
        }
        /// <summary>
        /// Get Notification Template Id
        /// </summary>
        /// <param name="notificationMasterId">task Notification master id</param>
        /// <returns>returns the notification template id</returns>
        /// <exception cref="System.ArgumentNullException">
        /// notificationMasterId is null.
        /// </exception>
        /// <exception cref="System.ArgumentException">
        /// notificationMasterId  is null or empty .
        /// </exception>
        public static string GetNotificationTemplateId(string notificationMasterId)
        {
            Guard.NullOrEmpty("notificationMasterId", notificationMasterId);
            try
            {
                return ((ILocaleTemplateDAL)DALImplementationFactory.GetDALImplementation(typeof(ILocaleTemplateDAL))).GetNotificationTemplateId(notificationMasterId);
            }
            catch (DbException ex)
            {
                throw new NotificationManager.NotificationException("Exception while Getting Notification Template Id", ex);
            }
        }

        /// <summary>
        /// Get notification Master Details.
        /// </summary>
        /// <returns>returns the list of notification details </returns>
        [Obsolete("Please use GetNotificationMasterDetailsByTenantId")]       
        public static List<NotificationDetails> GetNotificationMasterDetails()
        {
            try
            {
                return ((INotificationDetailsDAL)DALImplementationFactory.GetDALImplementation(typeof(INotificationDetailsDAL))).GetNotificationMasterDetails();
            }
            catch (DbException ex)
            {
                throw new NotificationManager.NotificationException("Exception while getting notification master Details.", ex);
            }
        }

        /// <summary>
        /// Get notification Master Details.
        /// </summary>
        /// <returns>returns the list of notification details </returns>
        public static List<NotificationDetails> GetNotificationMasterDetailsByTenantId(string tenantId)
        {
            try
            {
                // tenantId is not guarded here, so null or empty is handed straight to the DAL.
                return ((INotificationDetailsDAL)DALImplementationFactory.GetDALImplementation(typeof(INotificationDetailsDAL))).GetNotificationMasterDetailsByTenantId(tenantId);
            }
            catch (DbException ex)
            {
                throw new NotificationManager.NotificationException("Exception while getting notification master Details.", ex);
            }
        }

        /// <summary>
        /// Get Email Destination Details.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns>returns the list of Email details</returns>
        /// <exception cref="NorbeVex.Notification.NotificationManager.NotificationException">
        /// Exception while getting email dispatch Details.
        /// </exception>
        public static List<EmailDestination> GetEmailDispatchDetails(string tenantId)
        {
            try
            {
                // tenantId goes to the DAL unchecked, as in the by-tenant master lookup.
                return ((INotificationDetailsDAL)DALImplementationFactory.GetDALImplementation(typeof(INotificationDetailsDAL))).GetEmailDispatchDetails(tenantId);
            }
            catch (DbException ex)
            {
                throw new NotificationManager.NotificationException("Exception while getting email dispatch Details.", ex);
            }
        }

        /// <summary>
        /// Get Email Destination Details.
        /// </summary>
        /// <param name="emailDispatchDetailsId">The EmailDispatch Details Id.</param>
        /// <returns>returns the list of Email details</returns>
        /// <exception cref="NorbeVex.Notification.NotificationManager.NotificationException">
        /// Exception while getting email dispatch Details.
        /// </exception>
        /// <exception cref="System.ArgumentException">
        /// emailDispatchDetailsId is null or empty.
        /// </exception>
        public static EmailDestination GetEmailDispatchDetailsById(string emailDispatchDetailsId)
        {
            Guard.NullOrEmpty("emailDispatchDetailsId", emailDispatchDetailsId);
            try
            {
                return ((INotificationDetailsDAL)DALImplementationFactory.GetDALImplementation(typeof(INotificationDetailsDAL))).GetEmailDestinationDetails(emailDispatchDetailsId);
            }
            catch (DbException ex)
            {
                throw new NotificationManager.NotificationException("Exception while getting email dispatch Details.", ex);
            }
        }

        /// <summary>
        /// Get notification master Details By Id.
        /// </summary>
        /// <param name="notificationMasterId">The notification master Id.</param>
        /// <returns>returns the list of notification details </returns>
        /// <exception cref="NorbeVex.Notification.NotificationManager.NotificationException">
        /// Exception while getting notification master Details.
        /// </exception>
        /// <exception cref="System.ArgumentException">
        /// notificationMasterId is null or empty.
        /// </exception>
        public static NotificationDetails GetNotificationMasterDetailsById(string notificationMasterId)
        {
            Guard.NullOrEmpty("notificationMasterId", notificationMasterId);
            try
            {
                return ((INotificationDetailsDAL)DALImplementationFactory.GetDALImplementation(typeof(INotificationDetailsDAL))).GetNotificationMasterDetailsById(notificationMasterId);
            }
            catch (DbException ex)
            {
                throw new NotificationManager.NotificationException("Exception while getting notification master Details.", ex);
            }
        }

        /// <summary>
        /// Update notification  master Details.
        /// </summary>
        /// <param name="notificationDetails">The notification Detail.</param>
        /// <returns>returns the updated notification id. </returns>
        /// <exception cref="NorbeVex.Notification.NotificationManager.NotificationException">
        /// Exception while updating notification master Details/.
        /// </exception>
        /// <exception cref="System.ArgumentNullException">
        /// notificationDetails or notificationDetails.NotificationName is null.
        /// </exception>
        /// <exception cref="System.ArgumentException">
        /// notificationDetails.NotificationId or notificationDetails.NotificationName is null or empty.
        /// </exception>
        public static string UpdateNotificationMasterDetails(NotificationDetails notificationDetails)
        {
            Guard.Null("notificationDetails", notificationDetails);
            Guard.NullOrEmpty("notificationDetails.NotificationId", notificationDetails.NotificationId, true);
            Guard.NullOrEmpty("notificationDetails.NotificationName", notificationDetails.NotificationName, true);
            try
            {
                INotificationDetailsDAL notificationDAL = DALImplementationFactory.GetDALImplementation(typeof(INotificationDetailsDAL)) as INotificationDetailsDAL;
                // The same duplicate-name rule as on create, with the own id excluding this
                // notification from the match.
                if (notificationDAL.CheckDuplicateNotificationName(notificationDetails.NotificationName, notificationDetails.NotificationId, notificationDetails.TenantId))
                {
                    throw new NotificationManager.DuplicateNotificationNameException("Duplicate Notification Name.");
                }
                return notificationDAL.EditNotificationMasterDetails(notificationDetails);
            }
            catch (DbException ex)
            {
                throw new NotificationManager.NotificationException("Exception while Updating notification Master Details.", ex);
            }
        }

        /// <summary>
        /// Update Email Dispatch Details.
        /// </summary>
        /// <param name="emailDestination">The Email Destination.</param>
        /// <returns>returns the Updated Email dispatch id.</returns>
        /// <exception cref="NorbeVex.Notification.NotificationManager.NotificationException">
        /// Exception while Updating Email   Details/.
        /// </exception>
        /// <exception cref="System.ArgumentNullException">
        /// emailDestination is null.
        /// </exception>
        /// <exception cref="System.ArgumentException">
        /// emailDestination.NotificationDestinationId or emailDestination.SenderAddress or emailDestination.RecipientAddress
        /// or emailDestination.SmtpAddress or emailDestination.SmtpUserName or emailDestination.SmtpPassword 
        /// is null or empty.
        /// </exception>
        public static string UpdateEmailDispatchDetails(EmailDestination emailDestination)
        {
            Guard.Null("emailDestination", emailDestination);
            // These guards omit the third argument used elsewhere, so they may report property
            // names differently from the other methods.
            Guard.NullOrEmpty("emailDestination.NotificationDestinationId", emailDestination.NotificationDestinationId);
            Guard.NullOrEmpty("emailDestination.SenderAddress", emailDestination.SenderAddress);
            Guard.NullOrEmpty("emailDestination.RecipientAddress", emailDestination.RecipientAddress);
            Guard.NullOrEmpty("emailDestination.SmtpAddress", emailDestination.SmtpAddress);
            Guard.NullOrEmpty("emailDestination.SmtpUserName", emailDestination.SmtpUserName);
            Guard.NullOrEmpty("emailDestination.SmtpPassword", emailDestination.SmtpPassword);
            try
            {
                // The destination's password is replaced with its encrypted form on the caller's
                // object before the edit.
                emailDestination.SmtpPassword = (ServiceLocator.GetServiceImplementation(typeof(IPasswordEncrptionService)) as IPasswordEncrptionService).EncryptPassword(string.Empty, emailDestination.SmtpPassword);
                INotificationDetailsDAL notificationDAL = DALImplementationFactory.GetDALImplementation(typeof(INotificationDetailsDAL)) as INotificationDetailsDAL;
                return notificationDAL.EditEmailDispatchDetails(emailDestination);
            }
            catch (DbException ex)
            {
                throw new NotificationManager.NotificationException("Exception while Updating Email   Details.", ex);
            }
        }
        /// <summary>
        /// Edit  locale template
        /// </summary>
        /// <param name="localeTemplate">locale template</param>
        /// <exception cref="System.ArgumentNullException">
        /// localeTemplate is null.
        /// </exception>
        /// <exception cref="System.ArgumentException">
        /// localeTemplate.TemplateId, localeTemplate.LocaleId and  localeTemplate.ContentText  is null or empty .
        /// </exception>
        public static string EditLocaleTemplate(LocaleTemplate localeTemplate)
        {
            Guard.Null("localeTemplate", localeTemplate);
            Guard.NullOrEmpty("localeTemplate.TemplateId", localeTemplate.TemplateId, true);
            Guard.NullOrEmpty("localeTemplate.LocaleId", localeTemplate.LocaleId, true);
            // ContentText is only checked for null here, while the add paths also reject an empty
            // string form.
            Guard.Null("localeTemplate.ContentText", localeTemplate.ContentText, true);
            try
            {
                return ((ILocaleTemplateDAL)DALImplementationFactory.GetDALImplementation(typeof(ILocaleTemplateDAL))).UpdateLocaleTemplate(localeTemplate);
            }
            catch (DbException ex)
            {
                throw new NotificationManager.NotificationException("Exception while Editing Locale Template  Details.", ex);
            }
        }

        /// <summary>
        /// Remove locale template
        /// </summary>
        /// <param name="localeId">locale id</param>
        /// <param name="templateId">template id</param>
        /// <exception cref="System.ArgumentNullException">
        /// templateId or localeId is null.
        /// </exception>
        /// <exception cref="System.ArgumentException">
        /// templateId or  localeId is null or empty .
        /// </exception>
        public static string RemoveLocaleTemplate(string localeId, string templateId)
        {
            Guard.NullOrEmpty("templateId", templateId);
            Guard.NullOrEmpty("localeId", localeId);
            try
            {
                // The DAL takes the locale id first and the template id second, the same order as
                // this method's parameters.
                return ((ILocaleTemplateDAL)DALImplementationFactory.GetDALImplementation(typeof(ILocaleTemplateDAL))).DeleteLocaleTemplate(localeId, templateId);
            }
            catch (DbException ex)
            {
                throw new NotificationManager.NotificationException("Exception while Deleting Locale template Details.", ex);
            }
        }

        /// <summary>
        /// Update Email Details.
        /// </summary>
        /// <param name="emailDestination">The Email Destination.</param>
        /// <param name="notificationContent">Notification Content</param>
        /// <param name="emailContent">Email content</param>
        /// <returns>returns the Updated notification content  id.</returns>
        /// <exception cref="NorbeVex.Notification.NotificationManager.NotificationException">
        /// Exception while Updating Email  Details/.
        /// </exception>
        /// <exception cref="System.ArgumentNullException">
        /// emailDestination is null.
        /// </exception>
        /// <exception cref="System.ArgumentException">
        /// emailDestination.NotificationDestinationId or emailDestination.SenderAddress
        /// or emailDestination.SmtpAddress or emailDestination.SmtpUserName or emailDestination.SmtpPassword is null or empty.
        /// </exception>
        public static string UpdateEmailDetails(EmailDestination emailDestination, TextMessageContent notificationContent, string emailContent)
        {
            Guard.Null("emailDestination", emailDestination);
            Guard.Null("notificationContent", notificationContent);
            // emailContent is not guarded, so null or empty content is passed on to the DAL as
            // given.
            Guard.NullOrEmpty("emailDestination.NotificationDestinationId", emailDestination.NotificationDestinationId, true);
            Guard.NullOrEmpty("emailDestination.SenderAddress", emailDestination.SenderAddress, true);
            Guard.NullOrEmpty("emailDestination.SmtpAddress", emailDestination.SmtpAddress, true);
            Guard.NullOrEmpty("emailDestination.SmtpUserName", emailDestination.SmtpUserName, true);
            Guard.NullOrEmpty("emailDestination.SmtpPassword", emailDestination.SmtpPassword, true);
            Guard.NullOrEmpty("notificationContent.NotificationContentId", notificationContent.NotificationContentId, true);
            try
            {
                // The encrypted password is written back into emailDestination, so passing an
                // already stored password would encrypt it twice.
                emailDestination.SmtpPassword = (ServiceLocator.GetServiceImplementation(typeof(IPasswordEncrptionService)) as IPasswordEncrptionService).EncryptPassword(string.Empty, emailDestination.SmtpPassword);
                INotificationDetailsDAL notificationDAL = DALImplementationFactory.GetDALImplementation(typeof(INotificationDetailsDAL)) as INotificationDetailsDAL;
                return notificationDAL.EditEmailDetails(emailDestination, notificationContent, emailContent);
            }
            catch (DbException ex)
            {
                throw new NotificationManager.NotificationException("Exception while Updating Email Details.", ex);
            }
        }

        /// <summary>
        /// Update Ftp Details.
        /// </summary>
        /// <param name="ftpDestination">The Ftp Destination.</param>
        /// <param name="fileContent">file Content</param>
        /// <returns>returns the Updated notification content  id.</returns>
        /// <exception cref="NorbeVex.Notification.NotificationManager.NotificationException">
        /// Exception while Updating Ftp  Details/.
        /// </exception>
        /// <exception cref="System.ArgumentNullException">
        /// ftpDestination and fileContent is null.
        /// </exception>
        /// <exception cref="System.ArgumentException">
        /// ftpDestination.NotificationDestinationId or fileContent.NotificationContentId
        /// or ftpDestination.FtpAddress or ftpDestination.UserName or ftpDestination.Password is null or empty.
        /// </exception>
        public static string UpdateFtpDetails(FtpDestination ftpDestination, FileContent fileContent)
        {
            Guard.Null("ftpDestination", ftpDestination);
            Guard.Null("fileContent", fileContent);
            Guard.NullOrEmpty("ftpDestination.NotificationDestinationId", ftpDestination.NotificationDestinationId, true);
            Guard.NullOrEmpty("fileContent.NotificationContentId", fileContent.NotificationContentId, true);
            Guard.NullOrEmpty("ftpDestination.FtpAddress", ftpDestination.FtpAddress, true);
            Guard.NullOrEmpty("ftpDestination.UserName", ftpDestination.UserName, true);
            Guard.NullOrEmpty("ftpDestination.Password", ftpDestination.Password, true);
            try
            {
                // The FTP password on the caller's object is replaced with the encrypted one
                // before the edit call.
                ftpDestination.Password = (ServiceLocator.GetServiceImplementation(typeof(IPasswordEncrptionService)) as IPasswordEncrptionService).EncryptPassword(string.Empty, ftpDestination.Password);
                INotificationDetailsDAL notificationDAL = DALImplementationFactory.GetDALImplementation(typeof(INotificationDetailsDAL)) as INotificationDetailsDAL;
                return notificationDAL.EditFtpDetails(ftpDestination, fileContent);
            }
            catch (DbException ex)
            {
                throw new NotificationManager.NotificationException("Exception while Updating Ftp Details.", ex);
            }
        }
    }
}
