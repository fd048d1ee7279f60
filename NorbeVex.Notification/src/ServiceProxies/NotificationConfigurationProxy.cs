using NorbeVex.Library;
using NorbeVex.Notification.Model;
using NorbeVex.Notification.Model.Content;
using NorbeVex.Notification.Model.Dispatch;
using NorbeVex.Notification.Model.Email;
using NorbeVex.Notification.Model.Ftp;
using NorbeVex.Notification.ServiceContracts;
using System;
using System.Collections.Generic;

namespace NorbeVex.Notification.ServiceProxies
{
    /// <summary>
    /// Notification configuration proxy
    /// </summary>
    public static class NotificationConfigurationProxy
    {
        #region Notification Configuration

        /// <summary>
        /// Configures the given email details as notification for the given notification details
        /// </summary>
        /// <param name="notificationDetails">Notification Master</param>
        /// <param name="emailDetails">Email Details</param>
        public static void ConfigureEmailDetails(NotificationDetails notificationDetails, EmailDetails emailDetails)
        {
            // Each method resolves the configuration service afresh through the locator.
            Type type = typeof(INotificationConfigurationService);
            INotificationConfigurationService service = (INotificationConfigurationService)ServiceLocator.GetServiceImplementation(type);
            // Calls go to whichever implementation is registered for the contract.
            service.ConfigureEmailDetails(notificationDetails, emailDetails);
        }

        /// <summary>
        /// Configures the given FTP details as notification for the given notification details
        /// </summary>
        /// <param name="notificationDetails">Notification Master</param>
        /// <param name="ftpDetails">FTP Details</param>
        public static void ConfigureFtpDetails(NotificationDetails notificationDetails, FtpDetails ftpDetails)
        {
            Type type = typeof(INotificationConfigurationService);
            INotificationConfigurationService service = (INotificationConfigurationService)ServiceLocator.GetServiceImplementation(type);
            // FTP settings are stored against the given notification master.
            service.ConfigureFtpDetails(notificationDetails, ftpDetails);
        }

        /// <summary>
        /// Configures the given system notification details as notification for the given notification details
        /// </summary>
        /// <param name="notificationDetails">Notification Master</param>
        /// <param name="systemNotificationDestination">System Notification Details</param>
        public static void ConfigureSystemNotificationDetails(NotificationDetails notificationDetails, SystemNotificationDestination systemNotificationDestination, SystemNotificationContent systemNotificationContent)
        {
            Type type = typeof(INotificationConfigurationService);
            INotificationConfigurationService service = (INotificationConfigurationService)ServiceLocator.GetServiceImplementation(type);
            // Destination and content are passed together in one call.
            service.ConfigureSystemNotificationDetails(notificationDetails, systemNotificationDestination,systemNotificationContent);
        }

        /// <summary>
        /// Configures the given notification with destination and content.
        /// </summary>
        /// <param name="notificationDetails">Notification Details</param>
        /// <returns>Notification Master Id</returns>
        public static string ConfigureNotificationMaster(NotificationDetails notificationDetails)
        {
            Type type = typeof(INotificationConfigurationService);
            INotificationConfigurationService service = (INotificationConfigurationService)ServiceLocator.GetServiceImplementation(type);
            // Returns the new master id for later configuration calls.
            return service.ConfigureNotificationMaster(notificationDetails);
        }

        /// <summary>
        /// Removes the Existing Notification Details from Notification Master,Dispatch Tables. 
        /// </summary>
        /// <param name="notificationDetailsNotificationId">Notification Master Id</param>
        public static void RemoveConfiguration(string notificationDetailsNotificationId)
        {
            Type type = typeof(INotificationConfigurationService);
            INotificationConfigurationService service = (INotificationConfigurationService)ServiceLocator.GetServiceImplementation(type);
            // Removes the master together with its dispatch records.
            service.RemoveConfiguration(notificationDetailsNotificationId);
        }

        /// <summary>
        /// Only the records of the given tenant are returned.
        /// </summary>
        public static List<NotificationDetails> GetNotificationMasterDetailsByTenantId(string tenantId)
        {
            Type type = typeof(INotificationConfigurationService);
            INotificationConfigurationService service = (INotificationConfigurationService)ServiceLocator.GetServiceImplementation(type);
            return service.GetNotificationMasterDetailsByTenantId(tenantId);
        }

        /// <summary>
        /// Returns the Notification Master Details for the given notification master id.
        /// </summary>
        /// <param name="notificationMasterId">Notification Master Id</param>
        /// <returns>Returns Notification Master Details</returns>
        public static NotificationDetails GetNotificationMasterDetailsById(string notificationMasterId)
        {
            Type type = typeof(INotificationConfigurationService);
            INotificationConfigurationService service = (INotificationConfigurationService)ServiceLocator.GetServiceImplementation(type);
            // Lookup by master id alone, with no tenant filter.
            return service.GetNotificationMasterDetailsById(notificationMasterId);
        }

        /// <summary>
        /// Updates the Notification master details
        /// </summary>
        /// <param name="notificationDetails">Notification Details</param>
        /// <returns>Notification master id</returns>
        public static string UpdateNotificationMasterDetails(NotificationDetails notificationDetails)
        {
            Type type = typeof(INotificationConfigurationService);
            INotificationConfigurationService service = (INotificationConfigurationService)ServiceLocator.GetServiceImplementation(type);
            // Returns the master id of the updated record.
            return service.UpdateNotificationMasterDetails(notificationDetails);
        }

        /// <summary>
        /// Function will Update Email Details to Notification Tbl
        /// </summary>
        /// <param name="emailDestination">Email Destination Details</param>
        /// <returns>Returns Email Id </returns>
        public static string UpdateEmailDispatchDetails(EmailDestination emailDestination)
        {
            Type type = typeof(INotificationConfigurationService);
            INotificationConfigurationService service = (INotificationConfigurationService)ServiceLocator.GetServiceImplementation(type);
            // Returns the id of the updated e-mail destination.
            return service.UpdateEmailDispatchDetails(emailDestination);
        }

        /// <summary>
        /// Function will Update Email Contents to Notification Tbl
        /// </summary>
        /// <param name="emailDestination">Email Destination Details</param>
        /// <param name="notificationContent">Notification Content Details</param>
        /// <param name="emailContent">Email Content</param>
        /// <returns>Returns Notification Master Id</returns>
        public static string UpdateEmailDetails(EmailDestination emailDestination, TextMessageContent notificationContent, string emailContent)
        {
            Type type = typeof(INotificationConfigurationService);
            INotificationConfigurationService service = (INotificationConfigurationService)ServiceLocator.GetServiceImplementation(type);
            // Returns the notification master id, not the e-mail id.
            return service.UpdateEmailDetails(emailDestination, notificationContent, emailContent);

        }

        /// <summary>
        /// Function will Update Ftp Details in Notification Dispatch Tbl
        /// </summary>
        /// <param name="ftpDestination">Ftp Destination Details</param>
        /// <returns>Return FTP Details Id</returns>
        public static string UpdateFtpDetails(FtpDestination ftpDestination, FileContent fileContent)
        {
            Type type = typeof(INotificationConfigurationService);
            INotificationConfigurationService service = (INotificationConfigurationService)ServiceLocator.GetServiceImplementation(type);
            // Destination and file content are updated together.
            return service.UpdateFtpDetails(ftpDestination, fileContent);
        }
        #endregion
    }
}
