/*
 * Static facade that forwards each call to whatever IReportService the ServiceLocator supplies.
 * Every method looks up the implementation again on each call, with no caching. It passes its
 * arguments through unchanged and returns the service's result as is. The explicit cast throws
 * InvalidCastException if the locator returns an object that is not an IReportService. If the
 * locator returns null, the cast yields null and the call throws NullReferenceException. The proxy
 * keeps no state, so its calls can be made in any order.
 */
using NorbeVex.Library;
using NorbeVex.Reporting.DataSources.Model;
using NorbeVex.ReportBuilder.Model;
using NorbeVex.ReportBuilder.ServiceContracts;
using System.Collections.Generic;
namespace NorbeVex.ReportBuilder.ServiceProxies
{
    public static class ReportProxy
    {
        /// <summary>
        /// Arguments go to the service in the same order, tenant first and then source, so callers
        /// must keep that order too.
        /// </summary>
        public static Dictionary<string, Report> GetAllReportsBySourceId(string tenantId, string sourceId)
        {
            return ((IReportService)ServiceLocator.GetServiceImplementation(typeof(IReportService))).GetAllReportsBySourceId(tenantId, sourceId);
        }

        public static string AddReport(Report report)
        {
            return ((IReportService)ServiceLocator.GetServiceImplementation(typeof(IReportService))).AddReport(report);
        }

        public static int DeleteReport(string reportId, string tenantId)
        {
            return ((IReportService)ServiceLocator.GetServiceImplementation(typeof(IReportService))).DeleteReport(reportId, tenantId);
        }

        public static Dictionary<string, Report> GetAllReports(string tenantId)
        {
            return ((IReportService)ServiceLocator.GetServiceImplementation(typeof(IReportService))).GetAllReports(tenantId);
        }

        /// <summary>
        /// Stores the resolved service in a local before calling it, which behaves the same as the
        /// one-line form used elsewhere.
        /// </summary>
        public static Report GetShallowReportDetail(string reportId, string tenantId)
        {
            var service = ((IReportService)ServiceLocator.GetServiceImplementation(typeof(IReportService)));
            return service.GetShallowReportDetail(reportId, tenantId);
        }

        public static Report GetReport(string reportId, string tenantId)
        {
            return ((IReportService)ServiceLocator.GetServiceImplementation(typeof(IReportService))).GetReport(reportId, tenantId);
        }

        public static Dictionary<string, ReportObjectType> GetReportObjectTypes()
        {
            return ((IReportService)ServiceLocator.GetServiceImplementation(typeof(IReportService))).GetReportObjectTypes();
        }

        public static Dictionary<string, Report> GetReportsList(string tenantId)
        {
            return ((IReportService)ServiceLocator.GetServiceImplementation(typeof(IReportService))).GetReportsList(tenantId);
        }

        public static int UpdateReport(Report report)
        {
            return ((IReportService)ServiceLocator.GetServiceImplementation(typeof(IReportService))).UpdateReport(report);
        }

        public static Dictionary<string, IObjectSource> GetAllTypeBasedSources(string sourceType, string tenantId)
        {
            return ((IReportService)ServiceLocator.GetServiceImplementation(typeof(IReportService))).GetAllTypeBasedSources(sourceType, tenantId);
        }

        /// <summary>
        /// The list overload returns one string per item as the service supplies it; the overload
        /// below returns a single string.
        /// </summary>
        public static List<string> AddReportObject(List<ReportObject> reportObjects)
        {
            return ((IReportService)ServiceLocator.GetServiceImplementation(typeof(IReportService))).AddReportObject(reportObjects);
        }

        public static string AddReportObject(ReportObject reportObject)
        {
            return ((IReportService)ServiceLocator.GetServiceImplementation(typeof(IReportService))).AddReportObject(reportObject);
        }

        public static int DeleteReportObject(string reportObjectId, string tenantId)
        {
            return ((IReportService)ServiceLocator.GetServiceImplementation(typeof(IReportService))).DeleteReportObject(reportObjectId, tenantId);
        }

        /// <summary>
        /// futureState is passed on as a plain int with no range check here.
        /// </summary>
        public static int ResetReportObjectStatus(string reportId, string reportObjectId, int futureState, string tenantId)
        {
            return ((IReportService)ServiceLocator.GetServiceImplementation(typeof(IReportService))).ResetReportObjectStatus(reportId, reportObjectId, futureState, tenantId);
        }

        public static Dictionary<string, ReportObject> GetReportObjects(string reportId, string tenantId)
        {
            return ((IReportService)ServiceLocator.GetServiceImplementation(typeof(IReportService))).GetReportObjects(reportId, tenantId);
        }

        public static Dictionary<string, ReportObject> GetReportObjects(string tenantId)
        {
            return ((IReportService)ServiceLocator.GetServiceImplementation(typeof(IReportService))).GetReportObjects(tenantId);
        }

        public static int UpdateReportObjects(Dictionary<string, ReportObject> reportObjects)
        {
            return ((IReportService)ServiceLocator.GetServiceImplementation(typeof(IReportService))).UpdateReportObjects(reportObjects);
        }

        /// <summary>
        /// reportObjectPositions maps each report object id to its new ordinal and is handed over
        /// without any checking.
        /// </summary>
        public static int UpdateReportObjectOrdinals(string reportId, string tenantId, Dictionary<string, int> reportObjectPositions)
        {
            return ((IReportService)ServiceLocator.GetServiceImplementation(typeof(IReportService))).UpdateReportObjectOrdinals(reportId, tenantId, reportObjectPositions);
        }

        /// <summary>
        /// Matching on reportName is left entirely to the service implementation.
        /// </summary>
        public static Dictionary<string, Report> FindReports(string reportName, string tenantId)
        {
            return ((IReportService)ServiceLocator.GetServiceImplementation(typeof(IReportService))).FindReports(reportName, tenantId);
        }

    }
}
