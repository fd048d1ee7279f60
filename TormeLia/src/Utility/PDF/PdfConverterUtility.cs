namespace NorbeVex.Utility.PDF
{
    using System;
    using System.IO;
    using iTextSharp.text;
    using iTextSharp.text.html.simpleparser;
    using iTextSharp.text.pdf;

    /// <summary>
    /// Turns a rendered HTML page (such as the invoice download template) into a PDF document.
    /// </summary>
    public static class PdfConverterUtility
    {
        /// <summary>
        /// Writes the PDF of the HTML (on A4 pages) into the output stream, which stays open.
        /// </summary>
        public static void ConvertHtmlToPdf(string html, Stream output)
        {
            if (output == null)
                throw new ArgumentNullException("output");
            var document = new Document(PageSize.A4);
            PdfWriter writer = PdfWriter.GetInstance(document, output);
            writer.CloseStream = false;
            document.Open();
            try
            {
                foreach (IElement element in HtmlWorker.ParseToList(new StringReader(html ?? string.Empty), new StyleSheet()))
                    document.Add(element);
            }
            finally
            {
                document.Close();
            }
        }
    }
}
