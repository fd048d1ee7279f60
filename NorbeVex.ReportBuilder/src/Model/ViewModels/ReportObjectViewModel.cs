/*
 * Flat string and int shapes for moving report-object data between a view and the service layer.
 * Neither class has logic; callers map them to and from ReportObject.
 */
namespace NorbeVex.ReportBuilder.Model.ViewModels
{
    public class ReportObjectPositions
    {
        public string ReportId { get; set; }
        public string ReportObjectId { get; set; }
        /// <summary>
        /// Ordinal is a string here but an int in the ordinal-update calls, so callers must parse
        /// it first.
        /// </summary>
        public string Ordinal { get; set; }
    }
    public class ReportObjectViewModel
    {
        public string ViewId { get; set; }
        public string ObjectId { get; set; }
        public string ObjectName { get; set; }
        public string TypeName { get; set; }
        public string TypeId { get; set; }
        public string DataSourceId { get; set; }
        public string SourceName { get; set; }
        public string SourceDesc { get; set; }
        public string SourceId { get; set; }        
        public string ReportId { get; set; }
        public int Ordinal { get; set; }
        /// <summary>
        /// Status is an int here, while ReportObject.Status is a bool, so mapping between them
        /// needs a conversion.
        /// </summary>
        public int status { get; set; }
        public int RowsPerPage { get; set; }
    }
}
