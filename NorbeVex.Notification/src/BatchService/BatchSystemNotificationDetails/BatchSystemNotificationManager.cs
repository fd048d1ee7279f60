using System;
using System.Data.Common;
using System.Transactions;

using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Notification.DAL;
using NorbeVex.Notification.Model.SystemNotification;

namespace NorbeVex.Notification.BatchService.BatchSystemNotificationDetails
{
    /// <summary>
    /// BatchSystemNotificationManager
    /// </summary>
    public static class BatchSystemNotificationManager
    {
        /// <summary>
        /// Add To System Notification Batch
        /// </summary>
        /// <param name="systemNotificationBatch">The system notification batch.</param>
        /// <exception cref="System.ArgumentNullException">
        /// systemNotificationBatch is null.
        /// </exception>
        public static void AddToSystemNotificationBatch(SystemNotificationBatch systemNotificationBatch)
        {
            if (systemNotificationBatch == null)
            {
                throw new ArgumentNullException("systemNotificationBatch", "system notification batch Detail is null.");
            }
            try
            {
                using (TransactionScope scope = new TransactionScope())
                {
                //Get Notification Audit Details DAL
                INotificationAuditDetailsDAL notificationAuditDetailsDAL = DALImplementationFactory.GetDALImplementation(typeof(INotificationAuditDetailsDAL)) as INotificationAuditDetailsDAL;

                // The batch is saved first so its new id can be stored on the batch before the
                // notifications that refer to it are written.
                systemNotificationBatch.NotificationBatch.BatchId = notificationAuditDetailsDAL.AddNotificationBatchDetails(systemNotificationBatch.NotificationBatch);
                //Get System Notification DAL
                ISystemNotificationDAL systemNotificationDAL = DALImplementationFactory.GetDALImplementation(typeof(ISystemNotificationDAL)) as ISystemNotificationDAL;
                // These writes share one transaction, so a failure here also rolls back the
                // batch row saved above.
                systemNotificationDAL.AddBatchSystemNotificationDetails(systemNotificationBatch);
                // The audit entry is linked to the batch last, once the batch id and its
                // notifications exist.
                notificationAuditDetailsDAL.UpdateAuditDetails(systemNotificationBatch.NotificationBatch.BatchId, systemNotificationBatch.AuditId, systemNotificationBatch.UpdatedBy);
                scope.Complete();
                }
            }
            catch (DbException ex)
            {
                throw new BatchManagerException("Exception while dispatch batch system notification details", ex);
            }
        }
    }
}
