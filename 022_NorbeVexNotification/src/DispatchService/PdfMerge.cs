namespace NorbeVex.Notification.DispatchService
{
    using NorbeVex.Notification.Model.Ftp;

    public static class PdfMerge
    {
        public static FtpDetails MergePdfDetails(FtpDetails ftpDetails)
        {
            return ftpDetails;
        }
    }
}
