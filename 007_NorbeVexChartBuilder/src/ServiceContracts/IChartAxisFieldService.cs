namespace NorbeVex.ChartBuilder.ServiceContracts
{
    using System.Collections.Generic;
    using NorbeVex.ChartBuilder.DataAccess;
    using NorbeVex.ChartBuilder.Model;
    using NorbeVex.ChartBuilder.ServiceProxies.Common;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// This interface has abstract method implementations for the Chart Axis Field service
    /// </summary>
    public interface IChartAxisFieldService
    {


        /// <summary>
        /// This function will add the chart Axis fields.
        /// </summary>
        /// <param name="chartAxisFields">The details.</param>
        string AddChartAxisFields(ChartAxisFields chartAxisFields);


        /// <summary>
        /// This function will update the chart Axis fields.
        /// </summary>
        /// <param name="chartAxisFields">The details.</param>
        void UpdateChartAxisFields(ChartAxisFields chartAxisFields);

        /// <summary>
        /// Gets chart Axis Fields for a single chart.
        /// </summary>
        /// <param name="chartId">The chart id</param>
        /// <returns>A collection of Chart Axis Field for a given chart id.</returns>
        Dictionary<string, ChartAxisFields> GetChartAxisFieldsForChart(string chartId);

        /// <summary>
        /// Gets chart Axis Fields for multiple charts.
        /// </summary>
        /// <param name="chartIds">The chart ids</param>
        /// <returns>A nested collection of Chart Axis Field for given chart ids.</returns>
        Dictionary<string, Dictionary<string, ChartAxisFields>> GetChartAxisFieldsForCharts(string[] chartIds);
    }
}
