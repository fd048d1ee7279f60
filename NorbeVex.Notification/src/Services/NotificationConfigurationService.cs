using System.Collections.Generic;
using NorbeVex.Notification.Configuration;
using NorbeVex.Notification.Model;
using NorbeVex.Notification.Model.Content;
using NorbeVex.Notification.Model.Dispatch;
using NorbeVex.Notification.Model.Email;
using NorbeVex.Notification.Model.Ftp;
using NorbeVex.Notification.ServiceContracts;
using System;

namespace NorbeVex.Notification.Services
{
    /// <summary>
    /// Service for notification configuration
    /// </summary>
    public class NotificationConfigurationService : INotificationConfigurationService
    {
        #region INotificationConfigurationService Members

        /// <summary>
        /// Configures the given email details as notification for the given notification details
        /// </summary>
        /// <param name="notificationDetails">Notification Master</param>
        /// <param name="emailDetails">Email Details</param>
        public void ConfigureEmailDetails(NotificationDetails notificationDetails, EmailDetails emailDetails)
        {
            // Every method of this service passes straight to NotificationConfigurationManager,
            // which owns validation and persistence.
            NotificationConfigurationManager.ConfigureEmailDetails(notificationDetails, emailDetails);
        }

        /// <summary>
        /// Function will Update Email Details to Notification Tbl
        /// </summary>
        /// <param name="emailDestination">Email Destination Details</param>
        /// <returns>Returns Email Id </returns>
        public string UpdateEmailDispatchDetails(EmailDestination emailDestination)
        {
            // The returned id identifies the updated e-mail destination record.
            return NotificationConfigurationManager.UpdateEmailDispatchDetails(emailDestination);
        }

        /// <summary>
        /// Function will Update Email Contents to Notification Tbl
        /// </summary>
        /// <param name="emailDestination">Email Destination Details</param>
        /// <param name="notificationContent">Notification Content Details</param>
        /// <param name="emailContent">Email Content</param>
        /// <returns>Returns Notification Master Id</returns>
        public string UpdateEmailDetails(EmailDestination emailDestination, TextMessageContent notificationContent, string emailContent)
        {
            // The returned value is the notification master id, not the e-mail id.
            return NotificationConfigurationManager.UpdateEmailDetails(emailDestination, notificationContent, emailContent);
        }

        /// <summary>
        /// Configures the given FTP details as notification for the given notification details
        /// </summary>
        /// <param name="notificationDetails">Notification Master</param>
        /// <param name="ftpDetails">FTP Details</param>
        public void ConfigureFtpDetails(NotificationDetails notificationDetails, FtpDetails ftpDetails)
        {
            // The FTP destination is stored against the given notification master.
            NotificationConfigurationManager.ConfigureFtpDetails(notificationDetails, ftpDetails);
        }

        /// <summary>
        /// Function will Update Ftp Details in Notification Dispatch Tbl
        /// </summary>
        /// <param name="ftpDestination">Ftp Destination Details</param>
        /// <returns>Return FTP Details Id</returns>
        public string UpdateFtpDetails(FtpDestination ftpDestination, FileContent fileContent)
        {
            // Destination and file content are updated together in one call.
            return NotificationConfigurationManager.UpdateFtpDetails(ftpDestination, fileContent);
        }

        /// <summary>
        /// Configures the given system notification details as notification for the given notification details
        /// </summary>
        /// <param name="notificationDetails">Notification Master</param>
        /// <param name="systemNotificationDestination">System Notification Details</param>
        public void ConfigureSystemNotificationDetails(NotificationDetails notificationDetails, SystemNotificationDestination systemNotificationDestination, SystemNotificationContent systemNotificationContent)
        {
            // Destination and content for in-app notifications are stored together against the
            // notification master.
            NotificationConfigurationManager.ConfigureSystemNotificationDetails(notificationDetails, systemNotificationDestination, systemNotificationContent);
        }

        /// <summary>
        /// Configures the given notification with destination and content.
        /// </summary>
        /// <param name="notificationDetails">Notification Master</param>
        /// <returns>Returns Notification Master Id</returns>
        public string ConfigureNotificationMaster(NotificationDetails notificationDetails)
        {
            // Use the returned master id when configuring destinations and templates afterwards.
            return NotificationConfigurationManager.ConfigureNotificationMaster(notificationDetails);
        }

        /// <summary>
        /// Function will remove the Existing Notification Details from Notification Master,Dispatch Tables. 
        /// </summary>
        /// <param name="NotificationDetailsNotificationId">Notification Master Id</param>
        public void RemoveConfiguration(string NotificationDetailsNotificationId)
        {
            // Removes the master record together with its dispatch records.
            NotificationConfigurationManager.RemoveConfiguration(NotificationDetailsNotificationId);
        }

        /// <summary>
        /// Returns the Notification Master Details
        /// </summary>
        /// <returns>Returns all Notification Master Details</returns>
        [Obsolete("Please use GetNotification MasterDetails By TenantId")]
        public List<NotificationDetails> GetNotificationMasterDetails()
        {
            // Returns the records of every tenant; the tenant filtered variant is preferred.
            return NotificationConfigurationManager.GetNotificationMasterDetails();
        }

        /// <summary>
        /// Returns the Notification Master Details By TenantId
        /// </summary>
        /// <returns>Returns all Notification Master Details</returns>
        public List<NotificationDetails> GetNotificationMasterDetailsByTenantId(string tenantId)
        {
            // Only the records of the given tenant are returned.
            return NotificationConfigurationManager.GetNotificationMasterDetailsByTenantId(tenantId);
        }

        /// <summary>
        /// Returns the Notification Master Details for the given notification master id.
        /// </summary>
        /// <param name="notificationMasterId">Notification Master Id</param>
        /// <returns>Returns Notification Master Details</returns>
        public NotificationDetails GetNotificationMasterDetailsById(string notificationMasterId)
        {
            // Lookup is by master id alone, with no tenant filter.
            return NotificationConfigurationManager.GetNotificationMasterDetailsById(notificationMasterId);
        }

        /// <summary>
        /// Updates the Notification master details
        /// </summary>
        /// <param name="notificationDetails">Notification Details</param>
        /// <returns>Notification master id</returns>
        public string UpdateNotificationMasterDetails(NotificationDetails notificationDetails)
        {
            // Returns the master id of the updated record.
            return NotificationConfigurationManager.UpdateNotificationMasterDetails(notificationDetails);
        }

        /// <summary>
        /// Returns the Email Dispatch Details
        /// </summary>
        /// <returns>Returns all Email Dispatch Details</returns>
        [Obsolete("Please use get notification details method.")]
        public List<EmailDestination> GetEmailDispatchDetails(string tenantId)
        {
            // Kept only for older callers; the attribute points to the notification details
            // methods.
            return NotificationConfigurationManager.GetEmailDispatchDetails(tenantId);
        }

        /// <summary>
        /// Returns the Email Dispatch Details by id
        /// </summary>
        /// <param name="emailDispatchDetailsId">Email Dispatch Details Id</param>
        /// <returns>Returns Email Dispatch Details</returns>
        [Obsolete("Please use get notification details method.")]
        public EmailDestination GetEmailDispatchDetailsById(string emailDispatchDetailsId)
        {
            // Lookup by dispatch id alone, with no tenant filter.
            return NotificationConfigurationManager.GetEmailDispatchDetailsById(emailDispatchDetailsId);
        }

        /// <summary>
        /// Edits the given locale template information for the locale. It also inserts the template if the configuration does not exist.
        /// </summary>
        /// <param name="localeTemplate">Locale Template</param>
        /// <returns>Returns Locale Template Id</returns>
        [Obsolete("Please use Template Service to Edit the template details.")]
        public string EditLocaleTemplate(LocaleTemplate localeTemplate)
        {
            // Inserts the template when none exists for the locale, otherwise edits it.
            return NotificationConfigurationManager.EditLocaleTemplate(localeTemplate);
        }

        /// <summary>
        /// Removes locale template for the given locale
        /// </summary>
        /// <param name="localeId">Locale Id</param>
        /// <param name="templateId">Template Id</param>
        /// <returns>Returns Returns Locale Template Id</returns>
        [Obsolete("Please use Template Service to delete the template details.")]
        public string RemoveLocaleTemplate(string localeId, string templateId)
        {
            // Both locale id and template id are needed to pick the entry.
            return NotificationConfigurationManager.RemoveLocaleTemplate(localeId, templateId);
        }

        /// <summary>
        /// Returns the Locale Template and data for the given locale id.
        /// </summary>
        /// <param name="templateId">Template Master Id</param>
        /// <param name="localeId">Locale Id</param>
        /// <returns>Returns Locale Template and Locale data</returns>
        [Obsolete("Please use Template Service to get the template details.")]
        public LocaleTemplate GetLocaleTemplateByLocaleId(string templateId, string localeId)
        {
            // Arguments are template id first, then locale id.
            return NotificationConfigurationManager.GetLocaleTemplateByLocaleId(templateId, localeId);
        }

        /// <summary>
        /// Returns the Locale Templates by templateMasterId
        /// </summary>
        /// <param name="templateId">Template Id</param>
        /// <returns>Returns List of Locale Templates</returns>
        [Obsolete("Please use Template Service to get the template details.")]
        public List<LocaleTemplate> GetLocaleTemplates(string templateId)
        {
            // Returns every locale version of the template.
            return NotificationConfigurationManager.GetLocaleTemplates(templateId);
        }

        /// <summary>
        /// Configures the given locale template.
        /// </summary>
        /// <param name="localeTemplate">Locale Template</param>
        [Obsolete("Please use Template Service to configure the locale template details.")]
        public void ConfigureLocaleTemplate(LocaleTemplate localeTemplate)
        {
            // This overload does not name a notification master.
            NotificationConfigurationManager.ConfigureLocaleTemplate(localeTemplate);
        }

        /// <summary>
        /// Configures the given locale template and notification master id
        /// </summary>
        /// <param name="notificationMasterId">Notification Master Id</param>
        /// <param name="localeTemplate">Locale Template</param>
        [Obsolete("Please use Template Service to configure the locale template details.")]
        public void ConfigureLocaleTemplate(string notificationMasterId, LocaleTemplate localeTemplate)
        {
            // Binds the locale template to the given notification master.
            NotificationConfigurationManager.ConfigureLocaleTemplate(notificationMasterId, localeTemplate);
        }

        /// <summary>
        /// Function will return Notification TemplateId
        /// </summary>
        /// <param name="notificationMasterId">Notification Master Id</param>
        /// <returns>Returns Notification TemplateId</returns>
        [Obsolete("Please do not use this service. Notification template was moved to Template")]
        public string GetNotificationTemplateId(string notificationMasterId)
        {
            // Kept only so existing callers still compile.
            return NotificationConfigurationManager.GetNotificationTemplateId(notificationMasterId);
        }
        #endregion
    }
}
