namespace NorbeVex.Notification.DispatchService
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Net;
    using NorbeVex.Notification.Model.Ftp;

    /// <summary>
    /// Uploads one file to the FTP server its details name (FTP over TLS when secured).
    /// </summary>
    public static class FtpUtil
    {
        /// <summary>
        /// Uploads FilePath/FileName to FtpAddress/FileName and returns the details with the status
        /// (and failure message) it reached; a failure is recorded, not thrown.
        /// </summary>
        public static FtpDetails DispatchFileDetails(FtpDetails ftpDetails)
        {
            try
            {
                var request = (FtpWebRequest)WebRequest.Create(ftpDetails.FtpAddress.TrimEnd('/') + "/" + ftpDetails.FileName);
                request.Method = WebRequestMethods.Ftp.UploadFile;
                request.EnableSsl = ftpDetails.IsSecured;
                if (!string.IsNullOrEmpty(ftpDetails.FtpUserName))
                {
                    request.Credentials = new NetworkCredential(ftpDetails.FtpUserName, ftpDetails.FtpPassword);
                }

                byte[] file = File.ReadAllBytes(Path.Combine(ftpDetails.FilePath ?? string.Empty, ftpDetails.FileName));
                request.ContentLength = file.Length;
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(file, 0, file.Length);
                }

                using (var response = (FtpWebResponse)request.GetResponse())
                {
                    ftpDetails.StatusMessage = response.StatusDescription;
                }

                ftpDetails.FtpStatus = FtpStatus.Success;
            }
            catch (Exception ex)
            {
                ftpDetails.FtpStatus = FtpStatus.Failure;
                ftpDetails.StatusMessage = Convert.ToString(ex, CultureInfo.InvariantCulture);
            }

            return ftpDetails;
        }
    }
}
