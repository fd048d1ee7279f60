namespace NorbeVex.Notification.DispatchService
{
    using System;
    using System.Globalization;
    using System.IO;
    using NorbeVex.Library.DataAccessLayer;
    using NorbeVex.Notification.DAL;
    using NorbeVex.Notification.Model.Ftp;
    using PdfSharp.Pdf;
    using PdfSharp.Pdf.IO;

    /// <summary>
    /// Merges the PDF files a combined batch sent into the batch's own file.
    /// </summary>
    public static class PdfMerge
    {
        /// <summary>
        /// Writes the pages of the batch's sent files, in their order, into FilePath/FileName of the
        /// batch's details and returns them with the status (and failure message) it reached.
        /// </summary>
        public static FtpDetails MergePdfDetails(FtpDetails ftpDetails)
        {
            try
            {
                var ftpDal = (IFtpDetailsDAL)DALImplementationFactory.GetDALImplementation(typeof(IFtpDetailsDAL));
                using (var merged = new PdfDocument())
                {
                    foreach (FtpDetails sent in ftpDal.GetProcessedFtpList(ftpDetails.BatchId))
                    {
                        using (PdfDocument document = PdfReader.Open(Path.Combine(sent.FilePath ?? string.Empty, sent.FileName), PdfDocumentOpenMode.Import))
                        {
                            foreach (PdfPage page in document.Pages)
                            {
                                merged.AddPage(page);
                            }
                        }
                    }

                    merged.Save(Path.Combine(ftpDetails.FilePath ?? string.Empty, ftpDetails.FileName));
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
