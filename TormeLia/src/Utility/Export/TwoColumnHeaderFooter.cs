using iTextSharp.text;
using iTextSharp.text.pdf;

namespace NorbeVex.Util.Library.Export
{
    /// <summary>
    /// The page event of an exported report: each page gets the title on the left and its page number
    /// on the right of a header line.
    /// </summary>
    public class TwoColumnHeaderFooter : PdfPageEventHelper
    {
        public string Title { get; set; }

        public Font HeaderFont { get; set; }

        public override void OnEndPage(PdfWriter writer, Document document)
        {
            var font = this.HeaderFont ?? FontFactory.GetFont(FontFactory.HELVETICA, 8);
            var header = new PdfPTable(2) { TotalWidth = document.PageSize.Width - document.LeftMargin - document.RightMargin };
            header.DefaultCell.Border = Rectangle.NO_BORDER;
            header.AddCell(new Phrase(this.Title ?? string.Empty, font));
            header.DefaultCell.HorizontalAlignment = Element.ALIGN_RIGHT;
            header.AddCell(new Phrase(writer.PageNumber.ToString(), font));
            header.WriteSelectedRows(0, -1, document.LeftMargin, document.PageSize.Height - 10, writer.DirectContent);
        }
    }
}
