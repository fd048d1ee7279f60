namespace NorbeVex.ChartBuilder.ServiceContracts
{
    using System;
    using System.Collections.Generic;
    using NorbeVex.ChartBuilder.DataAccess;
    using NorbeVex.ChartBuilder.Model;
    using NorbeVex.ChartBuilder.ServiceProxies.Common;
    using NorbeVex.QueryBuilder.ServiceContracts;
    using NorbeVex.ServiceContracts.AccessControlManagement;

    using Newtonsoft.Json.Linq;

    /// <summary>
    /// This interface has abstract method implementations for the Chart builder service
    /// </summary>
    public interface IChartDetailsService
    {
        /// <summary>
        /// This method acts as an validator for newly created chart.
        /// </summary>
        /// <returns>
        /// true/false if the chart name already exists for the corresponding tenant.
        /// </returns>
        bool CheckDuplicateChartName(string chartName, string tenantId);

        /// <summary>
        /// This function will add the chart basic details.
        /// </summary>
        /// <param name="chartDetails">The details.</param>
        /// <returns>The chart id corresponds to the chart name and data source id inserted.</returns>
        string AddChartDetails(ChartDetails chartDetails);

        /// <summary>
        /// This function will deactivate the chart .
        /// </summary>
        /// <param name="chartId">The chart id.</param>
        void DeactivateChart(string chartId);

        /// <summary>
        /// This function returns all the charts 
        /// </summary>
        /// <returns>The collection of the active charts of the tenant.</returns>
        Dictionary<string, ChartDetails> GetAllCharts(string tenantId);

        /// <summary>
        /// This function returns all the charts 
        /// </summary>
        /// <returns>The collection of the charts of the tenant with the given status.</returns>
        Dictionary<string, ChartDetails> GetAllCharts(string tenantId, bool status);

        /// <summary>
        /// Get the details of the chart, corresponds to the chart Id.
        /// </summary>
        /// <returns>The details about the chart.</returns>
        ChartDetails GetChartDetails(string chartId, string tenantId);

        /// <summary>
        /// This function will update the chart basic details.
        /// </summary>
        /// <param name="chartDetails">The details.</param>
        void UpdateChartDetails(ChartDetails chartDetails);

        /// <summary>
        /// This function returns the charts for given sourceId
        /// </summary>
        /// <returns>The collection of the charts for the given sourceId in the corresponding tenant.</returns>
        Dictionary<string, ChartDetails> GetChartsBySourceId(string sourceId, string tenantId);

        /// <summary>
        /// Gets the list of charts of the tenant.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        Dictionary<string, string> GetAllChartsList(string tenantId);

        /// <summary>
        /// Find all charts given chartName using "LIKE" operator
        /// </summary>
        /// <param name="chartName">The chart name.</param>
        /// <param name="tenantId">The tenant id.</param>
        Dictionary<string, ChartDetails> FindChartsByName(string chartName, string tenantId);

        /// <summary>
        /// Saves the query result as chart.
        /// </summary>
        /// <param name="queryId">The query id.</param>
        /// <param name="chartName">Name of the chart.</param>
        /// <param name="chartOptions">The chart options.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="userId">The user id.</param>
        /// <returns>Chart id of the newly added chart</returns>
        string SaveQueryAsChart(string queryId, string chartName, string chartOptions, string tenantId, String userId);
    }

    /// <summary>
    /// [Serializable] and the protected serialization constructor together let this exception be
    /// serialized and rebuilt, for example across an AppDomain or remoting boundary. A derived
    /// exception that adds fields must also write those fields and read them back there.
    /// </summary>
    [Serializable]
    public class DuplicateChartNameException : NorbeVex.Library.Exceptions.BaseException
    {
        /// <summary>
        /// The four constructors follow the standard exception pattern. Each hands straight to the
        /// matching BaseException constructor and adds no state.
        /// </summary>
        public DuplicateChartNameException()
            : base()
        {
        }

        public DuplicateChartNameException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Keeps the inner exception, so the underlying cause stays in the chain when it is
        /// reported through this type.
        /// </summary>
        public DuplicateChartNameException(string message, Exception ex)
            : base(message, ex)
        {
        }

        /// <summary>
        /// The runtime calls this when deserializing; without it, deserializing the exception
        /// fails. It is protected so that derived types can chain to it.
        /// </summary>
        protected DuplicateChartNameException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}
