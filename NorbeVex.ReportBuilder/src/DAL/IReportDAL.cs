/*
 * Data-access contract for reports and their report objects. Nearly every member takes a tenant
 * id, so reads and writes are scoped per tenant. Reports and objects travel as dictionaries keyed
 * by id strings. Single adds return a string; most updates and deletes return an int count.
 */
using System.Collections.Generic;
using NorbeVex.Reporting.DataSources.Model;
using NorbeVex.ReportBuilder.Model;

namespace NorbeVex.ReportBuilder.DAL
{
    /// <summary>
    /// Interface for Report DAL
    /// </summary>
    public interface IReportDAL
    {
        Dictionary<string, Report> GetAllReportsBySourceId(string tenantId, string sourceId);

        /// <summary>
        /// reportId defaults to null, so callers checking the name of a report that has no id yet
        /// can leave it out.
        /// </summary>
        bool CheckDuplicateReportName(string reportName, string tenantId, string reportId=null);

        string AddReport(Report report);

        /// <summary>
        /// The dictionary overload returns an int, while the single-object overload below returns a
        /// string.
        /// </summary>
        int AddReportObject(Dictionary<string, ReportObject> reportObjects);

        string AddReportObject(ReportObject reportObject);

        int UpdateReportObject(ReportObject reportObject);

        int DeleteReport(string reportId, string tenantId);

        int DeleteReportObject(string reportObjectId, string tenantId);

        int ResetReportObjectStatus(string reportId, string reportObjectId, int futureState, string tenantId);

        Dictionary<string, Report> GetAllReports(string tenantId);

        Report GetReport(string reportId, string tenantId);

        Dictionary<string, ReportObject> GetReportObjects(string reportId, string tenantId);

        Dictionary<string, ReportObject> GetReportObjects(string tenantId);

        Dictionary<string, ReportObjectType> GetReportObjectTypes();

        Dictionary<string, Report> GetReportsList(string tenantId);

        int UpdateReport(Report report);

        int UpdateReportObjects(Dictionary<string, ReportObject> reportObjects);

        /// <summary>
        /// The positions map is keyed by report object id, with the new ordinal as an int.
        /// </summary>
        int UpdateReportObjectOrdinals(string reportId, string tenantId, Dictionary<string, int> reportObjectPositions);

        Dictionary<string, Report> FindReports(string reportName, string tenantId);

        Dictionary<string, string> GetReportObjectSourceIds(List<string> reportObjectIds);

        bool DisAssociateColumnsFromReportObject(string tenantId, string reportObjectId);
    }
}
