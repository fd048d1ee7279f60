/*
 * Uploads one file to an FTP or SFTP destination and records the attempt in the FTP DAL. A
 * FileContent and an FtpDestination are merged into FtpDetails. The record is inserted first, with
 * the password encrypted. The password is then restored, FtpUtil.DispatchFileDetails transfers the
 * file, and the record is updated with the returned details. The result is true only when the
 * returned FtpStatus is Success.
 */
namespace NorbeVex.Notification.NotificationManager.Dispatch
{
    using System;
    using System.Data.Common;
    using NorbeVex.Library;
    using NorbeVex.Library.DataAccessLayer;
    using NorbeVex.Library.Encryption;
    using NorbeVex.Notification.DAL;
    using NorbeVex.Notification.DispatchService;
    using NorbeVex.Notification.Model.Content;
    using NorbeVex.Notification.Model.Dispatch;
    using NorbeVex.Notification.Model.Ftp;

    /// <summary>
    /// File dispatch manager class provide services to dispatch file details.
    /// </summary>
    public class FileDispatchManager : INotificationDispatchManager
    {
        /// <summary>
        /// Dispatches the notification.
        /// </summary>
        /// <param name="notificationContent">Notification content.</param>
        /// <param name="notificationDestination">Notification destination.</param>
        /// <param name="auditId">Audit id.</param>
        /// <returns>Returns true if success.</returns>
        /// <exception cref="System.ArgumentException">File content and destination details are not matching.</exception>
        /// <exception cref="NorbeVex.Notification.NotificationManager.NotificationException">Exception while sending ftp details.</exception>
        public bool DispatchNotification(INotificationContent notificationContent, INotificationDestination notificationDestination, string auditId)
        {
            // Null arguments and wrong types all raise ArgumentException before any record is
            // created.
            if (notificationContent == null)
            {
                throw new ArgumentException("Notification Content Details are null or empty.", "notificationContent");
            }

            if (notificationDestination == null)
            {
                throw new ArgumentException("Notification dispatch Details are null or empty.", "notificationDestination");
            }

            var ftpDestinationDetails = notificationDestination as FtpDestination;
            if (ftpDestinationDetails == null)
            {
                throw new ArgumentException("Ftp destination Details are null or empty.");
            }

            var fileContent = notificationContent as FileContent;
            if (fileContent == null)
            {
                throw new ArgumentException("File content Details are null or empty.");
            }

            try
            {
                FtpDetails ftpDetails = new FtpDetails();
                ftpDetails.FtpAddress = ftpDestinationDetails.FtpAddress;
                ftpDetails.FtpUserName = ftpDestinationDetails.UserName;
                ftpDetails.FtpPassword = ftpDestinationDetails.Password;
                ftpDetails.IsSecured = ftpDestinationDetails.IsSecured;
                ftpDetails.FilePath = fileContent.FilePath;
                ftpDetails.FileName = fileContent.FileName;
                ftpDetails.CreatedBy = notificationDestination.CreatedBy;
                ftpDetails.UpdatedBy = notificationDestination.UpdatedBy;
                // The record is written before the transfer, so an attempt is stored even when the
                // later dispatch does not succeed.
                IFtpDetailsDAL ftpDetailsDal = (IFtpDetailsDAL)DALImplementationFactory.GetDALImplementation(typeof(IFtpDetailsDAL));
                var passwordEncryption = (IPasswordEncrptionService)ServiceLocator.GetServiceImplementation(typeof(IPasswordEncrptionService));
                // Encryption applies only to the copy being inserted; the destination object keeps
                // its own password.
                ftpDetails.FtpPassword = passwordEncryption.EncryptPassword(string.Empty, ftpDetails.FtpPassword);
                ftpDetails.Id = ftpDetailsDal.AddFtpDetails(ftpDetails);
                // The destination's password is put back after the insert, and the transfer step
                // is handed this value.
                ftpDetails.FtpPassword = ftpDestinationDetails.Password;
                // An empty Id from the insert throws NotificationException. This is not a
                // DbException, so it propagates unwrapped.
                if (string.IsNullOrEmpty(ftpDetails.Id))
                {
                    throw new NotificationException("Exception while adding ftp details.");
                }

                // The dispatch result replaces the local details, and that result is what gets
                // updated and checked.
                ftpDetails = FtpUtil.DispatchFileDetails(ftpDetails);
                ftpDetailsDal.UpdateFtpDetails(ftpDetails);

                // Any status other than Success yields false after the record has been updated.
                return ftpDetails.FtpStatus.Equals(FtpStatus.Success);
            }
            catch (DbException exception)
            {
                throw new NotificationException("Exception while dispatching ftp details", exception);
            }
        }
    }
}
