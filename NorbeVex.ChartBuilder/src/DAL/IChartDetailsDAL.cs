using NorbeVex.ChartBuilder.Model;
using System;
using System.Collections.Generic;

namespace NorbeVex.ChartBuilder.DAL
{
    /// <summary>
    /// This interface specifies the methods involved in managing and querying chart details 
    /// </summary>
    public interface IChartDetailsDAL
    {

        #region Chart Details
        /// <summary>
        ///  This method is used to check whether the chart name is duplicate
        /// </summary>
        /// <param name="chartName">Name of the chart</param>
        /// <param name="tenantId">Tenant Id</param>
        /// <returns>Returns true is chart name is duplicate else returns false</returns>
        bool CheckDuplicateChartName(string chartName, string tenantId);

        /// <summary>
        /// This method is used to add the newly created chart details
        /// </summary>
        /// <param name="chartDetails">Object containing the Chart details</param>
        /// <returns>String containing the newly generated Id for the new chart details</returns>
        string AddChartDetails(ChartDetails chartDetails);

        /// <summary>
        /// This method is used to deactivate the chart
        /// </summary>
        /// <param name="chartId">Id of the chart which has to be deactivated</param>
        void DeactivateChart(string chartId);

        /// <summary>
        /// This method is used to get the charts associated with the given source Id
        /// </summary>
        /// <param name="sourceId">Id of the source</param>
        /// <param name="tenantId">Tenant Id</param>
        /// <returns>Dictionary containing the chart details</returns>
        Dictionary<string, ChartDetails> GetChartsBySourceId(string sourceId, string tenantId);

        /// <summary>
        /// This method is used to get all the chart details created by the user
        /// </summary>
        /// <param name="tenantId">Tenant Id</param>
        /// <returns>Dictionary containing all the chart details</returns>
        Dictionary<string, ChartDetails> GetAllCharts(string tenantId);

        /// <summary>
        /// This method is used to get all the chart details created by the user
        /// </summary>
        /// <param name="tenantId">Tenant Id</param>
        /// <param name="status">status of the charts</param>
        /// <returns>Dictionary containing all the chart details</returns>
        Dictionary<string, ChartDetails> GetAllCharts(string tenantId,bool status);

        /// <summary>
        /// This method is used to get the complete chart details
        /// </summary>
        /// <param name="chartId">Id of the chart</param>
        /// <param name="tenantId">Tenant Id</param>
        /// <returns>Object containing the chart details</returns>
        ChartDetails GetChartDetails(string chartId, string tenantId);

        /// <summary>
        /// This method is used to get all the chart details created by the user
        /// </summary>
        /// <param name="tenantId">Tenant Id</param>
        /// <param name="queryId">Query Id</param>
        /// <returns>Dictionary containing all the chart details</returns>
        Dictionary<string, ChartDetails> GetChartDetailsByDataSource(string tenantId,string queryId);
        
        /// <summary>
        /// This method is used to update the chart detail
        /// </summary>
        /// <param name="chartDetails">Object containing the updated chart details</param>
        void UpdateChartDetails(ChartDetails chartDetails);

        /// <summary>
        /// This method is used to get chart lists based on chart id
        /// </summary>
        /// <param name="tenantId">Tenant id</param>
        /// <returns>Dictionary containing the chart ids and names</returns>
        Dictionary<string, string> GetAllChartsList(string tenantId);

        /// <summary>
        /// This method is used to find charts by name
        /// </summary>
        /// <param name="chartName">Chart name</param>
        /// <param name="tenantId">Tenant id</param>
        /// <returns>Dictionary containing chart details</returns>
        Dictionary<string, ChartDetails> FindChartsByName(string chartName, string tenantId);
        #endregion
    }
}
