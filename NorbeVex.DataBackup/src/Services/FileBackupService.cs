/*
 * Exports a SQL Server database's tables to files and can zip them and upload them over FTP.
 * Process validates the destination, creating the local folder if needed, lists the source tables
 * and starts the helper's export tasks, each of which yields the paths of the files it wrote.
 * After the tasks finish, the collected paths are either merged into one zip, which alone is
 * sized, uploaded and kept while the loose files are deleted, or sized and uploaded as they are.
 * BackupSize ends in megabytes, and CompletedDate is set whenever Process returns without an
 * exception.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using NorbeVex.DataBackup.Model;
using NorbeVex.DataBackup.ServiceContracts;
using NorbeVex.Library.Helpers;
using Microsoft.SqlServer.Management.Smo;
using System.Collections.Generic;
using Microsoft.SqlServer.Management.Common;

namespace NorbeVex.DataBackup.Services
{
    public class FileBackupService : IBackupService
    {
        public void Process(BackupRequest request, BackupSetting setting)
        {
            ValidateRequest(request);

            // Non-null here, because ValidateRequest has already thrown for any other type.
            FileBackupDestination destDetails = request.DestinationDetails as FileBackupDestination;

            Server server = null;
            ServerConnection connection = null;
            try
            {
                var connectionInfo = DatabackupHelper.GetConnectionInfo(request.Source);

                // Kept in a local so the finally block can close it alongside the server.
                connection = DatabackupHelper.GetConnection(request.Source);

                server = DatabackupHelper.ConnectToSqlServer(connection);

                // request.BackupMode is passed to the helper that picks the tables.
                var tables = DatabackupHelper.GetTableObjects(server, connectionInfo.InitialCatalog, request.BackupMode);

                // An empty database still counts as done: CompletedDate is stamped, nothing is
                // exported and BackupSize is left unchanged.
                if (tables.Count == 0)
                {
                    Logger.Trace("No tables found in the database {0}! Exiting...", connectionInfo.InitialCatalog);
                    request.CompletedDate = DateTimeHelper.GetDatabaseDateTime();
                    return;
                }


                var tasks = DatabackupHelper.BackupDataToFile(request.TenantIds, setting, destDetails.FilePath, destDetails.DataFormat, connectionInfo, tables).ToArray();

                // Rethrows any export failure before the backup is marked completed.
                Task.WaitAll(tasks);

                // Stamped before zipping or uploading, so it marks the end of the export, not of
                // the FTP transfer.
                request.CompletedDate = DateTimeHelper.GetDatabaseDateTime();

                // One array of file paths per export task; SelectMany flattens them wherever all
                // the files are needed.
                var exportedFiles = new List<string[]>();

                foreach (var task in tasks)
                {
                    // Empty export tasks are skipped silently and leave their tables
                    // out of the backup.
                    if (task.IsCompleted && !task.IsFaulted && task.Result != null && task.Result.Length > 0)
                    {
                        exportedFiles.Add(task.Result);
                    }
                }

                // With no files, BackupSize is left as it was and nothing is zipped or uploaded.
                if (exportedFiles.Count > 0)
                {
                    // Zip path example: FilePath D:\Backups and database Sales give
                    // D:\Backups\Sales.zip, after MakeValidFileName has adjusted the database
                    // name.
                    if (destDetails.ZipFiles)
                    {
                        //merge all files into a single zip file.
                        string zipFilePath = destDetails.FilePath + "\\" + DatabackupHelper.MakeValidFileName(connectionInfo.InitialCatalog) + ".zip";
                        DatabackupHelper.MergeFiles(zipFilePath, exportedFiles.SelectMany(x => x).ToArray());

                        FileInfo fileInfo = new FileInfo(zipFilePath);
                        // Bytes to megabytes, e.g. 5,242,880 bytes give 5.0.
                        request.BackupSize = fileInfo.Length / (1024.0 * 1024.0);

                        if (destDetails.UploadToFtp)
                        {
                            var ftpDetails = destDetails.FtpDetails;
                            // Only the zip is uploaded, in a single call on this thread.
                            Upload(ftpDetails.ServerName, ftpDetails.Path, ftpDetails.UserName, ftpDetails.Password, new[] { zipFilePath });
                        }

                        // The loose exported files are removed once they are merged; the zip stays
                        // in FilePath.
                        DatabackupHelper.DeleteFiles(exportedFiles.SelectMany(x => x));
                    }
                    else
                    {
                        foreach (var exportedFile in exportedFiles.SelectMany(x => x))
                        {
                            // Sums raw bytes into BackupSize before converting; e.g. files of
                            // 1,048,576 and 2,097,152 bytes give 3.0 after the division below.
                            request.BackupSize += new FileInfo(exportedFile).Length;
                        }

                        request.BackupSize = request.BackupSize / (1024.0 * 1024.0);

                        if (destDetails.UploadToFtp)
                        {
                            // Uploads each export task's files in a task of their own.
                            UploadIndividualFiles(destDetails.FtpDetails, exportedFiles);
                        }
                    }
                }
            }
            finally
            {
                // Both the SMO server and the raw ServerConnection are closed, the latter only
                // while it is still open.
                DatabackupHelper.Disconnect(server);

                if (connection != null && connection.IsOpen)
                    connection.Disconnect();
            }
        }

        /// <summary>
        /// Starts one task per export group; files within a group upload in sequence, while the
        /// groups upload in parallel. WaitAll rethrows any upload failure as an AggregateException.
        /// </summary>
        private static void UploadIndividualFiles(FTPDetails ftpDetails, List<string[]> allFiles)
        {
            Task[] tasks = new Task[allFiles.Count];

            for (int i = 0; i < allFiles.Count; i++)
            {
                var t = Task.Factory.StartNew(
                    files => Upload(ftpDetails.ServerName, ftpDetails.Path, ftpDetails.UserName, ftpDetails.Password, files as string[]),
                    allFiles[i],
                    TaskCreationOptions.PreferFairness | TaskCreationOptions.LongRunning);
                tasks[i] = t;
            }

            Task.WaitAll(tasks);
        }

        /// <summary>
        /// Makes sure the remote directory exists, then sends each file in its own request named
        /// ftpPath + "/" + the local file name; e.g. path /backups and D:\x\Orders.csv go to
        /// /backups/Orders.csv.
        /// </summary>
        private static void Upload(string ftpServer, string ftpPath, string userName, string password, string[] files)
        {
            CheckFtpPath(ftpServer, ftpPath, userName, password);


            foreach (string filepath in files)
            {
                string ftpFullPath = ftpPath + "/" + Path.GetFileName(filepath);

                var ftp = GetFtpWebRequest(ftpServer, ftpFullPath, userName, password);

                Logger.Trace("Uploading {0}/{1}", ftpServer, ftpFullPath);

                long numberOfBytes = 0;
                // Writing to the request stream sends the file, and closing it ends the data
                // transfer before GetResponse.
                using (var requestStream = ftp.GetRequestStream())
                {
                    using (var fileStream = File.OpenRead(filepath))
                    {
                        int numberOfReadBytes = -1;
                        // A fixed-size buffer reused for each read.
                        var buffer = new byte[10485760];
                        // Read returns 0 only at end of file, which ends the loop; the last Write
                        // then writes zero bytes.
                        while (numberOfReadBytes != 0)
                        {
                            numberOfReadBytes = fileStream.Read(buffer, 0, buffer.Length);
                            requestStream.Write(buffer, 0, numberOfReadBytes);
                            numberOfBytes += numberOfReadBytes;
                        }
                    }
                }
                // GetResponse after the stream has closed completes the upload, and the response
                // is closed right away.
                Logger.Trace("Uploaded {0} bytes", numberOfBytes);
                ((System.Net.FtpWebResponse)ftp.GetResponse()).Close();
            }
        }

        private static System.Net.FtpWebRequest GetFtpWebRequest(string ftpServer, string ftpPath, string userName, string password)
        {
            System.Net.FtpWebRequest ftp = (System.Net.FtpWebRequest)System.Net.WebRequest.Create(ftpServer + ftpPath);
            // With no proxy, the request goes straight to the server.
            ftp.Proxy = null;
            ftp.UseBinary = true;
            // KeepAlive lets the control connection stay open for the next request; a Timeout of
            // -1 means no timeout.
            ftp.KeepAlive = true;
            ftp.Timeout = -1;
            ftp.Credentials = new System.Net.NetworkCredential(userName, password);
            ftp.Method = System.Net.WebRequestMethods.Ftp.UploadFile;
            return ftp;
        }

        /// <summary>
        /// Tries to create the directory and treats a WebException as non-fatal: the returned FTP
        /// status is logged and the upload goes ahead, so an existing directory does not stop the
        /// backup.
        /// </summary>
        private static void CheckFtpPath(string ftpServer, string ftpPath, string userName, string password)
        {
            try
            {
                //createdir
                System.Net.FtpWebRequest ftp = (System.Net.FtpWebRequest)System.Net.FtpWebRequest.Create(ftpServer + ftpPath);
                ftp.Proxy = null;
                ftp.UseBinary = true;
                ftp.Credentials = new System.Net.NetworkCredential(userName, password);
                ftp.Method = System.Net.WebRequestMethods.Ftp.MakeDirectory;
                System.Net.FtpWebResponse response = null;
                response = (System.Net.FtpWebResponse)ftp.GetResponse();
                Logger.Trace("FTP Directory '{0}' created. Status - {1}", ftpPath, response.StatusCode);
                response.Close();
            }
            catch (System.Net.WebException e)
            {
                System.Net.FtpWebResponse response = (System.Net.FtpWebResponse)e.Response;
                Logger.Trace("Returned FTP Status code '{0}'", response.StatusCode);
                response.Close();
            }
        }

        /// <summary>
        /// Besides checking, this creates the local export folder when it is missing, so validation
        /// changes the file system.
        /// </summary>
        static void ValidateRequest(BackupRequest request)
        {
            if (!(request.DestinationDetails is FileBackupDestination))
            {
                throw new System.ArgumentException("Invalid destination deatils!");
            }
            var destDetails = request.DestinationDetails as FileBackupDestination;
            if (string.IsNullOrEmpty(destDetails.FilePath))
            {
                throw new System.ArgumentException("FilePath cannot be null or empty!");
            }
            if (!Directory.Exists(destDetails.FilePath))
            {
                Logger.Trace("Creating directory at {0}", destDetails.FilePath);
                Directory.CreateDirectory(destDetails.FilePath);
            }

            // The FTP fields are checked only when an upload is requested.
            if (destDetails.UploadToFtp)
            {
                ValidateFtpDetails(destDetails.FtpDetails);
            }
        }

        /// <summary>
        /// Each string field must be non-empty, and the port is not checked; the first failure
        /// throws ArgumentException.
        /// </summary>
        private static void ValidateFtpDetails(FTPDetails fTPDetails)
        {
            if (fTPDetails == null)
            {
                throw new System.ArgumentException("Ftpdetails cannot be null!");
            }
            if (string.IsNullOrEmpty(fTPDetails.Path))
            {
                throw new System.ArgumentException("Ftp Path cannot be null or empty!");
            }

            if (string.IsNullOrEmpty(fTPDetails.ServerName))
            {
                throw new System.ArgumentException("Ftp Server name cannot be null or empty!");
            }
            if (string.IsNullOrEmpty(fTPDetails.UserName))
            {
                throw new System.ArgumentException("Ftp username cannot be null or empty!");
            }
            if (string.IsNullOrEmpty(fTPDetails.Password))
            {
                throw new System.ArgumentException("Ftp password cannot be null or empty!");
            }
        }
    }
}
