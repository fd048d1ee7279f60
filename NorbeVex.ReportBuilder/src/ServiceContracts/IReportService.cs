/*
 * Service-level contract for reports and report objects, mirroring much of IReportDAL. Several
 * members differ from the DAL. AddReportObject takes a List and returns a List of strings rather
 * than taking a dictionary and returning an int. GetAllTypeBasedSources and GetShallowReportDetail
 * have no DAL counterpart. The DAL-only members are CheckDuplicateReportName,
 * GetReportObjectSourceIds and DisAssociateColumnsFromReportObject.
 */
using System.Collections.Generic;
using NorbeVex.Model.LicenseManagement;
using NorbeVex.Reporting.DataSources.Model;
using NorbeVex.ReportBuilder.Model;

namespace NorbeVex.ReportBuilder.ServiceContracts
{
    /// <summary>
    /// Contract which exposes the Report Services.
    /// </summary>
    public interface IReportService
    {
        Dictionary<string, Report> GetAllReportsBySourceId(string tenantId, string sourceId);

        /// <summary>
        /// The list overload returns a list of strings; the single-object overload further down
        /// returns one string.
        /// </summary>
        List<string> AddReportObject(List<ReportObject> reportObjects);

        int DeleteReportObject(string reportObjectId, string tenantId);

        int ResetReportObjectStatus(string reportId, string reportObjectId, int futureState, string tenantId);

        Dictionary<string, ReportObject> GetReportObjects(string reportId, string tenantId);

        Dictionary<string, ReportObject> GetReportObjects(string tenantId);

        int UpdateReportObjects(Dictionary<string, ReportObject> reportObjects);

        // Reports

        string AddReport(Report report);

        string AddReportObject(ReportObject reportObject);

        int DeleteReport(string reportId, string tenantId);

        Dictionary<string, Report> GetAllReports(string tenantId);

        Report GetReport(string reportId, string tenantId);

        Dictionary<string, ReportObjectType> GetReportObjectTypes();

        Dictionary<string, Report> GetReportsList(string tenantId);

        int UpdateReport(Report report);

        /// <summary>
        /// Returns IObjectSource values keyed by string, filtered by a source type given as a
        /// string.
        /// </summary>
        Dictionary<string, IObjectSource> GetAllTypeBasedSources(string sourceType, string tenantId);

        int UpdateReportObjectOrdinals(string reportId, string tenantId, Dictionary<string, int> reportObjectPositions);

        Dictionary<string, Report> FindReports(string reportName, string tenantId);

        Report GetShallowReportDetail(string reportId, string tenantId);
    }
}
