using System.Collections.Generic;
using NorbeVex.Reporting.DataSources.Model;

namespace NorbeVex.ReportBuilder.Model.ViewModels
{
    /// <summary>
    /// A report as the report screen runs and exports it: its objects in order, each with the
    /// values of its dynamic variables.
    /// </summary>
    public class ReportViewModel
    {
        public string ReportId { get; set; }

        public string Name { get; set; }

        public List<ReportObjectModel> ReportObjects { get; set; }

        public ReportViewModel()
        {
            this.ReportObjects = new List<ReportObjectModel>();
        }
    }

    /// <summary>
    /// One object (table or chart) of a report view model.
    /// </summary>
    public class ReportObjectModel
    {
        public string ReportId { get; set; }

        public string ObjectId { get; set; }

        public string Name { get; set; }

        public string TypeId { get; set; }

        public string SourceId { get; set; }

        public int Ordinal { get; set; }

        public int RowsPerPage { get; set; }

        public List<DynamicVariable> DynamicVariables { get; set; }

        public ReportObjectModel()
        {
            this.DynamicVariables = new List<DynamicVariable>();
        }
    }
}
