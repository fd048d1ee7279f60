using NorbeVex.ChartBuilder.Model;
using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace NorbeVex.ChartBuilder.ServiceContracts
{
    /// <summary>
    /// This contract specifies the methods involved in managing chart axis details 
    /// </summary>
    [ServiceContract]
    public interface IChartAxisFieldService
    {
        #region ChartAxis Fields

        /// <summary>
        /// This method is used to add the newly created chart axis fields
        /// </summary>
        /// <param name="chartAxisFields">object containing chart axis field details</param>
        /// <returns>string value containing the new field id generated</returns>
        [OperationContract]
        string AddChartAxisFields(ChartAxisFields chartAxisFields);

        /// <summary>
        /// This method is used to get the chart axis fields for the given chart
        /// </summary>
        /// <param name="chartId">Id of the chart</param>
        /// <returns>Dictionary containing the chart axis fields</returns>
        [OperationContract]
        Dictionary<string, ChartAxisFields> GetChartAxisFieldsForChart(string chartId);

        /// <summary>
        /// This method is used to get the chart axis fields for the given charts
        /// </summary>
        /// <param name="chartIds">List containing chart Ids</param>
        /// <returns>Dictionary containing the chart axis fields</returns>
        [OperationContract]
        Dictionary<string, Dictionary<string, ChartAxisFields>> GetChartAxisFieldsForCharts(string[] chartIds);

        /// <summary>
        /// This method is used to update the chart axis field details
        /// </summary>
        /// <param name="chartAxisFields">Object containing the updated chart axis field details</param>
        [OperationContract]
        void UpdateChartAxisFields(ChartAxisFields chartAxisFields);
        #endregion
    }
}
