using NorbeVex.ChartBuilder.Model;
using System;
using System.Collections.Generic;

using System.ServiceModel;

namespace NorbeVex.ChartBuilder.ServiceContracts
{
    /// <summary>
    /// This contract specifies the methods involved in managing and querying chart details 
    /// </summary>
    [ServiceContract]
    public interface IChartDetailsService
    {

        #region Chart Details
        /// <summary>
        ///  This method is used to check whether the chart name is duplicate
        /// </summary>
        /// <param name="chartName">Name of the chart</param>
        /// <param name="tenantId">Tenant Id</param>
        /// <returns>Returns true is chart name is duplicate else returns false</returns>
        [OperationContract]
        bool CheckDuplicateChartName(string chartName, string tenantId);

        /// <summary>
        /// This method is used to add the newly created chart details
        /// </summary>
        /// <param name="chartDetails">Object containing the Chart details</param>
        /// <returns>String containing the newly generated Id for the new chart details</returns>
        [OperationContract]
        string AddChartDetails(ChartDetails chartDetails);

        /// <summary>
        /// This method is used to deactivate the chart
        /// </summary>
        /// <param name="chartId">Id of the chart which has to be deactivated</param>
        [OperationContract]
        void DeactivateChart(string chartId);

        /// <summary>
        /// This method is used to get all the chart details created by the user
        /// </summary>
        /// <param name="tenantId">Tenant Id</param>
        /// <returns>Dictionary containing all the chart details</returns>
        [OperationContract(Name = "GetAllChartsForTenant")]
        Dictionary<string, ChartDetails> GetAllCharts(string tenantId);

        /// <summary>
        /// This method is used to get all the chart details created by the user
        /// </summary>
        /// <param name="tenantId">Tenant Id</param>
        /// <param name="status">Status of the charts</param>
        /// <returns>Dictionary containing all the chart details</returns>
        [OperationContract(Name = "GetAllChartsForTenantWithStatus")]
        Dictionary<string, ChartDetails> GetAllCharts(string tenantId,bool status);

        /// <summary>
        /// This method is used to get the complete chart details
        /// </summary>
        /// <param name="chartId">Id of the chart</param>
        /// <param name="tenantId">Tenant Id</param>
        /// <returns>Object containing the chart details</returns>
        [OperationContract]
        ChartDetails GetChartDetails(string chartId, string tenantId);

        /// <summary>
        /// This method is used to update the chart detail
        /// </summary>
        /// <param name="chartDetails">Object containing the updated chart details</param>
        [OperationContract]
        void UpdateChartDetails(ChartDetails chartDetails);

        /// <summary>
        /// This method is used to get chart lists based on chart id
        /// </summary>
        /// <param name="tenantId">Tenant id</param>
        /// <returns>Dictionary containing the chart ids and names</returns>
        [OperationContract]
        Dictionary<string, string> GetAllChartsList(string tenantId);

        /// <summary>
        /// This method is used to find charts by name
        /// </summary>
        /// <param name="chartName">Chart name</param>
        /// <param name="tenantId">Tenant id</param>
        /// <returns>Dictionary containing chart details</returns>
        [OperationContract]
        Dictionary<string, ChartDetails> FindChartsByName(string chartName, string tenantId);

        /// <summary>
        ///This method returns all the charts by source id
        /// </summary>
        /// <param name="sourceId">Id of the source</param>
        /// <param name="tenantId">Tenant Id</param>
        /// <returns>Dictionary containing the chart details</returns>
        [OperationContract]
        Dictionary<string, ChartDetails> GetChartsBySourceId(string sourceId,string tenantId);
        #endregion

        /// <summary>
        /// This method is used to save the query as the new chart
        /// </summary>
        /// <param name="queryId">Query Id</param>
        /// <param name="chartName">Name of the chart</param>
        /// <param name="chartOptions">Chart options</param>
        /// <param name="tenantId">Tenant Id</param>
        /// <param name="userId">User Id</param>
        /// <returns>Id of the chart</returns>
        [OperationContract]
        string SaveQueryAsChart(string queryId,string chartName,string chartOptions,string tenantId,string userId);
    }
}
