namespace NorbeVex.Library
{
    /// <summary>
    /// Parameters sent by the jQuery data table.
    /// </summary>
    public interface IJQueryDataTableParamModel
    {
        int sEcho { get; set; }

        string sSearch { get; set; }

        /// <summary>
        /// Nullable, unlike the other counts; null means no value was supplied.
        /// </summary>
        int? iDisplayLength { get; set; }

        int? iDisplayStart { get; set; }

        int iColumns { get; set; }

        int iSortingCols { get; set; }

        string sColumns { get; set; }
    }
}
