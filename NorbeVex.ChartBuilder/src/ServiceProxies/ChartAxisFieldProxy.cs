namespace NorbeVex.ChartBuilder.ServiceProxies
{
    using System.Collections.Generic;
    using NorbeVex.ChartBuilder.Model;
    using NorbeVex.ChartBuilder.ServiceContracts;
    using NorbeVex.Library;

    /// <summary>
    /// This class represents chart axis field service proxy
    /// </summary>
    public static class ChartAxisFieldProxy
    {

        /// <summary>
        /// Add Chart Axis Fields
        /// </summary>
        /// <param name="chartAxisFields">The chart axis fields.</param>
        /// <returns>The id of the added axis fields.</returns>
        public static string AddChartAxisFields(ChartAxisFields chartAxisFields)
        {
            // The service is looked up and cast on every call. A missing or wrongly typed
            // registration therefore fails at call time, in each member.
            return ((IChartAxisFieldService)ServiceLocator.GetServiceImplementation(typeof(IChartAxisFieldService))).AddChartAxisFields(chartAxisFields);
        }

        /// <summary>
        /// Update Chart Axis Fields
        /// </summary>
        /// <param name="chartAxisFields">The chart axis fields.</param>
        public static void UpdateChartAxisFields(ChartAxisFields chartAxisFields)
        {
            ((IChartAxisFieldService)ServiceLocator.GetServiceImplementation(typeof(IChartAxisFieldService))).UpdateChartAxisFields(chartAxisFields);
        }

        /// <summary>
        /// Get Chart Axis Fields for Chart
        /// </summary>
        /// <param name="chartId">The chart id.</param>
        public static Dictionary<string, ChartAxisFields> GetChartAxisFieldsForChart(string chartId)
        {
            // Returns the fields of one chart. GetChartAxisFieldsForCharts covers many charts in a
            // single service call.
            return ((IChartAxisFieldService)ServiceLocator.GetServiceImplementation(typeof(IChartAxisFieldService))).GetChartAxisFieldsForChart(chartId);
        }

        /// <summary>
        /// Get Chart Axis Fields for Charts
        /// </summary>
        /// <param name="chartIds">The chart ids.</param>
        public static Dictionary<string, Dictionary<string, ChartAxisFields>> GetChartAxisFieldsForCharts(string[] chartIds)
        {
            // The ids go through as one array. What the outer key of the result holds is set by
            // the service.
            return ((IChartAxisFieldService)ServiceLocator.GetServiceImplementation(typeof(IChartAxisFieldService))).GetChartAxisFieldsForCharts(chartIds);
        }
    }
}
