namespace NorbeVex.Util.Library.Export
{
    /// <summary>
    /// The formats a query's result is exported in.
    /// </summary>
    public enum ExportFormat
    {
        /// <summary>A PDF document with the result as a table.</summary>
        PDF,

        /// <summary>CSV text built by <see cref="CSVConverter"/>.</summary>
        CSVCode,

        /// <summary>CSV written straight to the output stream by <see cref="ExportUtil"/>.</summary>
        CSVNative
    }
}
