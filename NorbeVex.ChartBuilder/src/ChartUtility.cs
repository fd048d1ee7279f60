using System.Collections.Generic;
using NorbeVex.ChartBuilder.ServiceContracts;

namespace NorbeVex.ChartBuilder
{
    /// <summary>
    /// A chart as an image for a report's PDF. The chart image would be drawn by
    /// System.Web.DataVisualization, which Mono does not have: here the call ends in a
    /// ChartBuilderException, which the report export writes into the document in the chart's place.
    /// </summary>
    public static class ChartUtility
    {
        public static byte[] GetChartAsBytes(string chartId, string tenantId, Dictionary<string, string> dynamicVariables = null)
        {
            throw new ChartBuilderException("The chart " + chartId + " cannot be drawn as an image: System.Web.DataVisualization is not on this platform.");
        }
    }
}
