/*
 * Sends emails one at a time through EmailUtil.DispatchEmailDetails and returns the results,
 * either as a list in input order or grouped by the status each email ended with. Both methods
 * send every email in the list and throw ArgumentNullException for a null list and also for an
 * empty one.
 */
using System;
using System.Collections.Generic;
using NorbeVex.Notification.Model.Email;
using NorbeVex.Notification.DispatchService;
using NorbeVex.Notification.Model;

namespace NorbeVex.Notification.BatchService.BatchEmailDetails
{
    /// <summary>
    /// Email Dispatch Manager
    /// </summary>
    public static class EmailDispatchManager
    {
        /// <summary>
        /// Emails dispatch.
        /// </summary>
        /// <param name="emails">The emails.</param>
        /// <returns></returns>
        public static List<EmailDetails> DispatchEmails(List<EmailDetails> emails)
        {
            if (emails == null || emails.Count == 0)
            {
                throw new ArgumentNullException("emails", "Email List is null or empty.");
            }

            List<EmailDetails> sentEmailDetails = new List<EmailDetails>();

            foreach (EmailDetails email in emails)
            {
                // One result is added per input email, in the same order as the input, so the
                // caller can pair results with requests by position.
                sentEmailDetails.Add(EmailUtil.DispatchEmailDetails(email));
            }
            return sentEmailDetails;
        }

        /// <summary>
        /// Dispatches the email details.
        /// </summary>
        /// <param name="emails">The emails.</param>
        /// <returns></returns>
        public static Dictionary<EmailStatus, List<EmailDetails>> DispatchEmailDetails(List<EmailDetails> emails)
        {
            if (emails == null || emails.Count == 0)
            {
                throw new ArgumentNullException("emails", "Email List is null or empty.");
            }

            // Results are bucketed by their resulting EmailStatus. For example, three emails where
            // two end in one status and the third in another give two keys, and the first list
            // holds its two results in input order.
            Dictionary<EmailStatus, List<EmailDetails>> returnBatchStatus = new Dictionary<EmailStatus, List<EmailDetails>>();
            foreach (EmailDetails email in emails)
            {
                EmailDetails batch = EmailUtil.DispatchEmailDetails(email);
                if (returnBatchStatus.ContainsKey(batch.EmailStatus))
                {
                    returnBatchStatus[batch.EmailStatus].Add(batch);
                }
                else
                {
                    returnBatchStatus.Add(batch.EmailStatus, new List<EmailDetails>() { batch });
                }
            }
            return returnBatchStatus;
        }
    }
}
