/*
 * Sends FTP items one after another through FtpUtil.DispatchFileDetails, in list order on the
 * calling thread. One method returns the results as a list, and the other groups them by the
 * status each result reports. Both reject a null or empty list with ArgumentNullException.
 */
using NorbeVex.Library;
using NorbeVex.Notification.DispatchService;
using System;
using System.Collections.Generic;
using NorbeVex.Notification.Model.Ftp;

namespace NorbeVex.Notification.BatchService.BatchFtpDetails
{
    /// <summary>
    /// Manages all Ftp related Actions
    /// </summary>
    public static class FtpDispatchManager
    {
        /// <summary>
        /// Dispatch all Ftp List
        /// </summary>
        /// <param name="ftpDetailsList"></param>
        /// <returns></returns>
        public static List<FtpDetails> DispatchFtp(List<FtpDetails> ftpDetailsList)
        {
            if (ftpDetailsList == null || ftpDetailsList.Count == 0)
                throw new ArgumentNullException("ftpDetailsList", "Ftp List is null or empty.");

            // Holds one result per input item, in input order.
            var result = new List<FtpDetails>();
            foreach (var ftpDetail in ftpDetailsList)
            {
                // An exception from any dispatch stops the loop, and no partial list is returned.
                result.Add(FtpUtil.DispatchFileDetails(ftpDetail));
            }
            return result;
        }

        /// <summary>
        /// Dispatches FTP
        /// </summary>
        /// <param name="ftpDetailsList"></param>
        /// <returns></returns>
        public static Dictionary<FtpStatus, List<FtpDetails>> DispatchFtpDetails(List<FtpDetails> ftpDetailsList)
        {
            if (ftpDetailsList == null || ftpDetailsList.Count == 0)
                throw new ArgumentNullException("ftpDetailsList", "Ftp Details List is null or empty.");

            var result = new Dictionary<FtpStatus, List<FtpDetails>>();
            foreach (var ftpDetail in ftpDetailsList)
            {
                var dispatchedFtp = FtpUtil.DispatchFileDetails(ftpDetail);
                // A status key exists only if some result has that status. For example, results
                // with statuses A, B, A give two keys, with A holding two items in dispatch order.
                if (result.ContainsKey(dispatchedFtp.FtpStatus))
                {
                    result[dispatchedFtp.FtpStatus].Add(dispatchedFtp);
                }
                else
                {
                    result.Add(dispatchedFtp.FtpStatus, new List<FtpDetails>() { dispatchedFtp });
                }
            }

            return result;
        }
    }
}
