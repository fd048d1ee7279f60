using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace NorbeVex.Util.Library.Export
{
    /// <summary>
    /// Writes a query's or a report object's result as a PDF table or as CSV.
    /// </summary>
    public static class ExportUtil
    {
        /// <summary>
        /// Writes the data as a PDF document (a table with a line naming who exported it) to the output,
        /// which stays open.
        /// </summary>
        public static void ExportPDF(DataTable data, Stream output, string userName)
        {
            var document = new Document(PageSize.A4.Rotate());
            try
            {
                PdfWriter writer = PdfWriter.GetInstance(document, output);
                writer.CloseStream = false;
                GetPdfDocumentForDataTable(document, data, null, userName, data != null ? data.TableName : null);
            }
            catch (DocumentException ex)
            {
                throw new ExportException(ex.Message, ex);
            }
            finally
            {
                if (document.IsOpen())
                {
                    document.Close();
                }
            }
        }

        /// <summary>
        /// Writes the data as CSV (UTF-8) to the output, which stays open.
        /// </summary>
        public static void ExportCSV(DataTable data, Stream output)
        {
            byte[] buffer = Encoding.UTF8.GetBytes(CSVConverter.ToCSV(data));
            output.Write(buffer, 0, buffer.Length);
        }

        /// <summary>
        /// Adds the data to the document, opening it when it is not open yet: the title, the table
        /// (column headers from <paramref name="columnNames"/> where it names the column) and a line
        /// naming who exported it. Returns the document.
        /// </summary>
        public static Document GetPdfDocumentForDataTable(Document document, DataTable data, Dictionary<string, string> columnNames, string userName, string title)
        {
            if (data == null)
            {
                throw new ExportException("There is no data to export.");
            }

            if (!document.IsOpen())
            {
                document.Open();
            }

            if (!string.IsNullOrEmpty(title))
            {
                document.Add(new Paragraph(title, FontFactory.GetFont(FontFactory.HELVETICA_BOLD, 12)));
            }

            if (data.Columns.Count > 0)
            {
                var cellFont = FontFactory.GetFont(FontFactory.HELVETICA, 8);
                var headerFont = FontFactory.GetFont(FontFactory.HELVETICA_BOLD, 8);
                var table = new PdfPTable(data.Columns.Count) { WidthPercentage = 100, HeaderRows = 1, SpacingBefore = 6 };

                foreach (DataColumn column in data.Columns)
                {
                    string name;
                    if (columnNames == null || !columnNames.TryGetValue(column.ColumnName, out name))
                    {
                        name = column.ColumnName;
                    }

                    table.AddCell(new PdfPCell(new Phrase(name, headerFont)) { GrayFill = 0.9f });
                }

                foreach (DataRow row in data.Rows)
                {
                    foreach (object value in row.ItemArray)
                    {
                        table.AddCell(new Phrase(value == null || value == DBNull.Value ? string.Empty : Convert.ToString(value), cellFont));
                    }
                }

                document.Add(table);
            }

            document.Add(new Paragraph(string.Format("{0} {1:u}", userName, DateTime.Now), FontFactory.GetFont(FontFactory.HELVETICA, 6)));
            return document;
        }
    }
}
