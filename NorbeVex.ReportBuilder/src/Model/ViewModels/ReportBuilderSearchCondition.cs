using System;
using NorbeVex.Library;

namespace NorbeVex.ReportBuilder.Model.ViewModels
{
    /// <summary>
    /// The jQuery DataTables request for one page of a report's table object. The lower-case
    /// prefixed names are the DataTables request parameters.
    /// </summary>
    [Serializable]
    public class ReportBuilderSearchCondition : IJQueryDataTableParamModel
    {
        public Int32 sEcho { get; set; }

        public String sSearch { get; set; }

        public Nullable<Int32> iDisplayLength { get; set; }

        public Nullable<Int32> iDisplayStart { get; set; }

        public Int32 iColumns { get; set; }

        public Int32 iSortingCols { get; set; }

        public string sColumns { get; set; }

        public string ReportId { get; set; }

        public string ReportObjectId { get; set; }

        public string ReportObjectTypeId { get; set; }

        public string ReportObjectSourceId { get; set; }
    }
}
