/*
 * Records a batch of FTP transfers in one TransactionScope. It saves the notification batch and
 * writes the returned id back into the batch, and when Combine is set it also saves one shared FTP
 * record built from batch-level fields. It then encrypts every item's password, saves the items
 * and updates the audit entry. Complete is reached only after every step succeeds, so an exception
 * leaves the scope uncompleted and its ambient transaction is rolled back on dispose.
 */
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Library.Encryption;
using NorbeVex.Notification.DAL;
using NorbeVex.Notification.Model.Ftp;
using System;
using System.Data.Common;
using System.Transactions;

namespace NorbeVex.Notification.BatchService.BatchFtpDetails
{
    /// <summary>
    /// Manages all Ftp related Actions
    /// </summary>
    public static class BatchFtpManager
    {
        /// <summary>
        /// insert batchFtp details
        /// </summary>
        /// <param name="batch"></param>
        public static void AddToFtpBatch(Model.Ftp.BatchFtp batch)
        {
            if (batch == null)
                throw new ArgumentNullException("batch", "Ftp batch Detail is null.");

            // An empty FtpDetails array is rejected like a null one, so at least one item is
            // always saved.
            if (batch.FtpDetails == null || batch.FtpDetails.Length == 0)
                throw new ArgumentException("Batch Ftp is null or empty.");

            try
            {
                using (TransactionScope scope = new TransactionScope())
                {
                var auditDal = DALImplementationFactory.GetDALImplementation<INotificationAuditDetailsDAL>();
                // The batch id must be set here first, because the shared record built in
                // GetCommonFtpDetailsFromBatchFtpDetails copies it from NotificationBatch.
                batch.NotificationBatch.BatchId = auditDal.AddNotificationBatchDetails(batch.NotificationBatch);
                if (batch.NotificationBatch.Combine)
                {
                    FtpDetails ftpDetails = GetCommonFtpDetailsFromBatchFtpDetails(batch);
                    //encrypt password
                    ftpDetails.FtpPassword = ServiceLocator.GetServiceImplementation<IPasswordEncrptionService>().EncryptPassword(string.Empty, ftpDetails.FtpPassword);
                    auditDal.AddBatchFtpDetails(ftpDetails);
                }
                var ftpDetailsDal = DALImplementationFactory.GetDALImplementation<IFtpDetailsDAL>();
                foreach (FtpDetails ftpDetail in batch.FtpDetails)
                {
                    // An item without its own password uses the batch password. For example, an
                    // item with an empty password gets the batch password, encrypted.
                    var ftpPassword = string.IsNullOrEmpty(ftpDetail.FtpPassword) ? batch.FtpPassword : ftpDetail.FtpPassword;
                    ftpDetail.FtpPassword = ServiceLocator.GetServiceImplementation<IPasswordEncrptionService>().EncryptPassword(string.Empty, ftpPassword);
                }
                // Items are saved only after the loop, so every stored item password is already
                // encrypted.
                ftpDetailsDal.AddBatchFtpDetails(batch);
                auditDal.UpdateAuditDetails(batch.NotificationBatch.BatchId, batch.AuditId, batch.UpdatedBy);
                scope.Complete();
                }
            }
            catch (DbException ex)
            {
                // Only DbException is wrapped; any other exception passes out unchanged.
                throw new BatchManagerException("Exception while dispatch batch ftp details", ex);
            }
        }

        /// <summary>
        /// Get CommonFtpDetails From BatchFtpDetails
        /// </summary>
        /// <param name="batch"></param>
        /// <returns></returns>
        private static FtpDetails GetCommonFtpDetailsFromBatchFtpDetails(Model.Ftp.BatchFtp batch)
        {
            // The password is copied in plain form; AddToFtpBatch encrypts it before saving.
            var commonFtpDetails = new FtpDetails()
            {
                BatchId = batch.NotificationBatch.BatchId,
                FilePath = batch.FilePath,
                FileName = batch.FileName,
                FtpAddress = batch.FtpAddress,
                FtpUserName = batch.FtpUserName,
                FtpPassword = batch.FtpPassword,
                CreatedBy = batch.CreatedBy,
                UpdatedBy = batch.UpdatedBy
            };
            return commonFtpDetails;
        }
    }
}
