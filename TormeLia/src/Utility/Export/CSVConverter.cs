using System;
using System.Data;
using System.Linq;
using System.Text;

namespace NorbeVex.Util.Library.Export
{
    /// <summary>
    /// Writes a data table as CSV text: a line of column names, then a line per row; a value holding
    /// the separator, a quote or a line break is quoted, its quotes doubled.
    /// </summary>
    public static class CSVConverter
    {
        public static string ToCSV(DataTable data)
        {
            if (data == null)
            {
                throw new ExportException("There is no data to export.");
            }

            var csv = new StringBuilder();
            csv.AppendLine(string.Join(",", data.Columns.Cast<DataColumn>().Select(c => Quote(c.ColumnName))));

            foreach (DataRow row in data.Rows)
            {
                csv.AppendLine(string.Join(",", row.ItemArray.Select(v => Quote(v == null || v == DBNull.Value ? string.Empty : Convert.ToString(v)))));
            }

            return csv.ToString();
        }

        private static string Quote(string value)
        {
            return value.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0 ? value : "\"" + value.Replace("\"", "\"\"") + "\"";
        }
    }
}
