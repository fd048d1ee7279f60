using System.Collections.Generic;

using NorbeVex.Library;
using NorbeVex.Reporting.DataSources.Model;
using NorbeVex.Reporting.DataSources.ServiceContracts;

namespace NorbeVex.Reporting.DataSources.ServiceProxies
{
    /// <summary>
    /// Static proxy that resolves ITextSourceService on each call and forwards unchanged. A locator
    /// result of another type makes the "as" cast null and the call throw.
    /// </summary>
    public static class TextSourceProxy
    {
        /// <summary>
        /// Gets the text source.
        /// </summary>
        /// <param name="sourceId">The source id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        public static IObjectSource GetSource(string sourceId, string tenantId)
        {
            return (ServiceLocator.GetServiceImplementation(typeof(ITextSourceService)) as ITextSourceService).GetSource(sourceId, tenantId);
        }


        /// <summary>
        /// Gets the sources keyed by SourceId
        /// </summary>
        /// <param name="sourceIds">source ids to fetch</param>
        /// <param name="tenantId">tenant id</param>
        /// <returns>Table source keyed by SourceId </returns>
        public static Dictionary<string, IObjectSource> GetSources(List<string> sourceIds, string tenantId)
        {
            // The current TextSourceService always throws NotImplementedException for this call.
            return (ServiceLocator.GetServiceImplementation(typeof(ITextSourceService)) as ITextSourceService).GetSources(sourceIds, tenantId);
        }

        /// <summary>
        /// Gets all text sources.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        public static Dictionary<string, IObjectSource> GetAllSources(string tenantId)
        {
            return (ServiceLocator.GetServiceImplementation(typeof(ITextSourceService)) as ITextSourceService).GetAllSources(tenantId);
        }

        /// <summary>
        /// List all shallow sources in a tenant
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        public static Dictionary<string, string> GetShallowSources(string tenantId)
        {
            // The current TextSourceService always throws NotImplementedException here.
            return (ServiceLocator.GetServiceImplementation(typeof(ITextSourceService)) as ITextSourceService).GetShallowSources(tenantId);
        }

        /// <summary>
        /// Adds the source.
        /// </summary>
        /// <param name="newSource">The new source.</param>
        /// <returns></returns>
        public static string AddSource(IObjectSource newSource)
        {
            return (ServiceLocator.GetServiceImplementation(typeof(ITextSourceService)) as ITextSourceService).AddSource(newSource);
        }

        /// <summary>
        /// Updates the source.
        /// </summary>
        /// <param name="updatedSource">The updated source.</param>
        /// <returns></returns>
        public static int UpdateSource(IObjectSource updatedSource)
        {
            return (ServiceLocator.GetServiceImplementation(typeof(ITextSourceService)) as ITextSourceService).UpdateSource(updatedSource);
        }

        /// <summary>
        /// Deletes the source.
        /// </summary>
        /// <param name="sourceId">The source id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        public static int DeleteSource(string sourceId, string tenantId)
        {
            // The current TextSourceService always throws NotImplementedException here.
            return (ServiceLocator.GetServiceImplementation(typeof(ITextSourceService)) as ITextSourceService).DeleteSource(sourceId, tenantId);
        }

        /// <summary>
        /// Executes the source.
        /// </summary>
        /// <param name="sourceId">The source id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        public static string ExecuteSource(string sourceId, string tenantId)
        {
            // This returns a string, unlike the DataSourceProxy overloads, which return a
            // DataTable.
            return (ServiceLocator.GetServiceImplementation(typeof(ITextSourceService)) as ITextSourceService).ExecuteSource(sourceId, tenantId);
        }
    }
}
