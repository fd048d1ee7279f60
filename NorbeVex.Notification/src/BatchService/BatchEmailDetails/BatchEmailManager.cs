/*
 * Stores an email batch for later sending. Inside one transaction it inserts the batch row,
 * encrypts each email's SMTP password in place, inserts the email rows and updates the audit
 * entry, so all of these writes are committed together or rolled back together.
 */
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Library.Encryption;
using System;
using System.Transactions;
using NorbeVex.Notification.DAL;
using NorbeVex.Notification.Model;
using NorbeVex.Notification.Model.Email;

namespace NorbeVex.Notification.BatchService.BatchEmailDetails
{
    /// <summary>
    /// Batch Email Manager
    /// </summary>
    public static class BatchEmailManager
    {
        /// <summary>
        /// Add the batch email to the audit table
        /// </summary>
        /// <param name="batch"></param>
        public static void AddToEmailBatch(EmailBatch batch)
        {
            if (batch == null)
            {
                throw new ArgumentNullException("batch", "Email batch Detail is null.");
            }

            // A batch with no emails is rejected before any database work, so no empty batch row
            // is written.
            if (batch.Emails == null || batch.Emails.Length == 0)
            {
                throw new ArgumentException("Batch emails is empty.", "batch");
            }
            try
            {
                using (TransactionScope scope = new TransactionScope())
                {

                //Add Notification Batch details to database
                INotificationAuditDetailsDAL auditDal = (INotificationAuditDetailsDAL)DALImplementationFactory.GetDALImplementation(typeof(INotificationAuditDetailsDAL));
                // The generated batch id is written back onto the batch object, so the email rows
                // and the audit update below refer to the new row.
                batch.NotificationBatch.BatchId = auditDal.AddNotificationBatchDetails(batch.NotificationBatch);

                IEmailDetailsDAL emailDal = (IEmailDetailsDAL)DALImplementationFactory.GetDALImplementation(typeof(IEmailDetailsDAL));
                string smtpPassword;
                foreach (EmailDetails email in batch.Emails)
                {
                    // An email without its own password falls back to the batch-wide one. For
                    // example, an email with an empty password in a batch whose password is set
                    // gets the batch's value.
                    smtpPassword = string.IsNullOrEmpty(email.SmtpPassword) ? batch.SmtpPassword : email.SmtpPassword;
                    // This changes the caller's email objects: each plain password is replaced by
                    // its encrypted value before the rows are written.
                    email.SmtpPassword = ((IPasswordEncrptionService)ServiceLocator.GetServiceImplementation(typeof(IPasswordEncrptionService))).EncryptPassword(string.Empty, smtpPassword);
                }

                emailDal.AddBatchEmailDetails(batch);
                // Only database errors are wrapped. If a later write fails, the transaction is not
                // completed and the batch row added earlier is rolled back.
                auditDal.UpdateAuditDetails(batch.NotificationBatch.BatchId, batch.AuditId, batch.UpdatedBy);
                scope.Complete();
                }
            }
            catch (System.Data.Common.DbException exc)
            {
                throw new BatchManagerException("Exception while dispatch batch email details", exc);
            }
        }
    }
}
