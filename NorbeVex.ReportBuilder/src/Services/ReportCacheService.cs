/*
 * Keeps one dictionary of report object types in CacheManager under a fixed key, which both the
 * add and get methods use.
 */
using System.Collections.Generic;
using NorbeVex.ReportBuilder.Model;
using NorbeVex.Library;

namespace NorbeVex.ReportBuilder.Services
{
    internal static class ReportCacheService
    {
        public static string ReportObjectTypesKey
        {
            get
            {
                return "ReportObjectTypeKey";
            }
        }        

        internal static void AddReportObjectTypesToCache(Dictionary<string, ReportObjectType> reportObjectTypes)
        {
            // Null or empty input is ignored, so whatever is already cached under the key stays
            // unchanged.
            if (reportObjectTypes == null || reportObjectTypes.Count < 1)
                return;

            CacheManager.AddToCache(ReportObjectTypesKey, reportObjectTypes);
        }

        internal static Dictionary<string, ReportObjectType> GetReportObjectTypesFromCache()
        {
            Dictionary<string, ReportObjectType> reportObjectTypes = (Dictionary<string, ReportObjectType>)CacheManager.GetData(ReportObjectTypesKey);
            // An empty cached dictionary is returned as null, like a missing entry, so callers
            // need only check for null.
            if (reportObjectTypes != null && reportObjectTypes.Count > 0)
                return reportObjectTypes;
            return null;
        }
    }
}
