namespace NorbeVex.ChartBuilder.ServiceProxies
{
    using System;
    using System.Collections.Generic;
    using NorbeVex.ChartBuilder.Model;
    using NorbeVex.ChartBuilder.ServiceContracts;
    using NorbeVex.Library;

    /// <summary>
    /// This class represents Chart Builder Service Proxy
    /// </summary>
    public static class ChartDetailsProxy
    {
       /// <summary>
        /// Check Duplicate Chart Name
       /// </summary>
       /// <param name="chartName">The chart name.</param>
       /// <param name="tenantId">The tenant id.</param>
        public static bool CheckDuplicateChartName(string chartName, string tenantId)
        {
            // Per the contract, true means the name is already taken in this tenant. This check
            // and a later AddChartDetails are separate service calls. The answer can therefore be
            // out of date by the time the chart is added.
            return ((IChartDetailsService)ServiceLocator.GetServiceImplementation(typeof(IChartDetailsService))).CheckDuplicateChartName(chartName, tenantId);
        }

        /// <summary>
        /// Add Chart Details
        /// </summary>
        /// <param name="chartDetails">The chart details.</param>
        /// <returns>The id of the added chart.</returns>
        public static string AddChartDetails(ChartDetails chartDetails)
        {
            // Unlike the lookups, no tenant id is passed alongside the details.
            return ((IChartDetailsService)ServiceLocator.GetServiceImplementation(typeof(IChartDetailsService))).AddChartDetails(chartDetails);
        }

        /// <summary>
        /// De Activate Chart
        /// </summary>
        /// <param name="chartId">The chart id.</param>
        public static void DeactivateChart(string chartId)
        {
            ((IChartDetailsService)ServiceLocator.GetServiceImplementation(typeof(IChartDetailsService))).DeactivateChart(chartId);
        }

        /// <summary>
        /// Get All Charts
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        public static Dictionary<string, ChartDetails> GetAllCharts(string tenantId)
        {
            // Goes to the two-argument GetAllCharts on the service with status true, not to its
            // one-argument overload. Any behaviour specific to that overload is not reached from
            // here.
            return ((IChartDetailsService)ServiceLocator.GetServiceImplementation(typeof(IChartDetailsService))).GetAllCharts(tenantId, true);
        }

        /// <summary>
        /// Get All Charts
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="status">The chart status.</param>
        public static Dictionary<string, ChartDetails> GetAllCharts(string tenantId, bool status)
        {
            return ((IChartDetailsService)ServiceLocator.GetServiceImplementation(typeof(IChartDetailsService))).GetAllCharts(tenantId, status);
        }

        /// <summary>
        /// Get Chart Details
        /// </summary>
        /// <param name="chartId">The chart id.</param>
        /// <param name="tenantId">The tenant id.</param>
        public static ChartDetails GetChartDetails(string chartId, string tenantId)
        {
            return ((IChartDetailsService)ServiceLocator.GetServiceImplementation(typeof(IChartDetailsService))).GetChartDetails(chartId, tenantId);
        }

        /// <summary>
        /// Update Chart Details
        /// </summary>
        /// <param name="chartDetails">The chart details.</param>
        public static void UpdateChartDetails(ChartDetails chartDetails)
        {
            ((IChartDetailsService)ServiceLocator.GetServiceImplementation(typeof(IChartDetailsService))).UpdateChartDetails(chartDetails);
        }

        /// <summary>
        /// Get Charts By SourceId
        /// </summary>
        /// <param name="sourceId">The source id.</param>
        /// <param name="tenantId">The tenant id.</param>
        public static Dictionary<string, ChartDetails> GetChartsBySourceId(string sourceId, string tenantId)
        {
            return ((IChartDetailsService)ServiceLocator.GetServiceImplementation(typeof(IChartDetailsService))).GetChartsBySourceId(sourceId, tenantId);
        }

        /// <summary>
        /// Returns plain strings rather than ChartDetails. What the key and the value hold is
        /// decided by the service.
        /// </summary>
        public static Dictionary<string, string> GetAllChartsList(String tenantId)
        {
            return ((IChartDetailsService)ServiceLocator.GetServiceImplementation(typeof(IChartDetailsService))).GetAllChartsList(tenantId);
        }
        /// <summary>
        ///  Find all charts given chartName using "LIKE" operator
        /// </summary>
        /// <param name="chartName">The chart name.</param>
        /// <param name="tenantId">The tenant id.</param>
        public static Dictionary<string, ChartDetails> FindChartsByName(string chartName, string tenantId)
        {
            // The chart name is passed unchanged. Any LIKE wildcard characters it contains reach
            // the service without being escaped by this proxy.
            return ((IChartDetailsService)ServiceLocator.GetServiceImplementation(typeof(IChartDetailsService))).FindChartsByName(chartName, tenantId);
        }

        /// <summary>
        /// Save Query as Chart
        /// </summary>
        /// <param name="queryId">The query id.</param>
        /// <param name="chartName">The chart name.</param>
        /// <param name="chartOptions">The chart options.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="userId">The user id.</param>
        /// <returns>The id of the new chart.</returns>
        public static string SaveQueryAsChart(string queryId, string chartName, string chartOptions, string tenantId, String userId)
        {
            // Unlike the other members, this resolves through the generic Resolve instead of
            // GetServiceImplementation and a cast. A change to how the service is registered must
            // keep both lookups working.
            return ServiceLocator.Resolve<IChartDetailsService>()
                .SaveQueryAsChart(queryId, chartName, chartOptions, tenantId, userId);
        }
    }
}
