using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Web;
using NorbeVex.Model.LicenseManagement;

namespace NorbeVex.ServiceContracts.LicenseManagement
{
    /// <summary>
    /// Provide service contract to Metering Services
    /// </summary>
    [ServiceContract]
    public interface IMeteringService
    {
        /// <summary>
        /// Incremnets the meter usage.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="usageCode">The usage code.</param>
        /// <param name="amount">The amount.</param>
        /// <returns></returns>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/IncrementMeterUsage", BodyStyle = WebMessageBodyStyle.Wrapped)]
        bool IncrementMeterUsage(string tenantId, string usageCode, double amount);

        /// <summary>
        /// Incremnets the meter usage.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="usageCode">The usage code.</param>
        /// <param name="amount">The amount.</param>
        /// <param name = "logDate"></param>
        /// <returns></returns>
        bool IncrementMeterUsage(string tenantId, string usageCode, double amount, DateTime logDate);


        /// <summary>
        /// Decrements the meter usage.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="usageCode">The usage code.</param>
        /// <param name="amount">The amount.</param>
        /// <returns></returns>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/DecrementMeterUsage", BodyStyle = WebMessageBodyStyle.Wrapped)]
        bool DecrementMeterUsage(string tenantId, string usageCode, double amount);

        /// <summary>
        /// Gets the meter usage.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="usageCode">The usage code.</param>
        /// <returns></returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetMeterUsage/{tenantId}/{usageCode}")]
        double GetMeterUsage(string tenantId, string usageCode);

        /// <summary>
        /// Searches the usage details.
        /// </summary>
        /// <param name="searchCondition">The search condition.</param>
        /// <returns></returns>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/SearchUsageDetails", BodyStyle = WebMessageBodyStyle.Wrapped)]
        UsageSearchResult SearchUsageDetails(UsageSearchCondition searchCondition);

        /// <summary>
        /// Inserts the log metering details.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="usageCode">The usage code.</param>
        /// <param name="amount">The amount.</param>
        /// <returns></returns>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/InsertLogMeteringDetails", BodyStyle = WebMessageBodyStyle.Wrapped)]
        string InsertLogMeteringDetails(string tenantId, string usageCode, double amount);

        /// <summary>
        /// Gets the metering log details.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="startDate">The start date.</param>
        /// <param name="endDate">The end date.</param>
        /// <returns></returns>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/GetMeteringLogDetails", BodyStyle = WebMessageBodyStyle.Wrapped)]
        Dictionary<string, List<MeteringLog>> GetMeteringLogDetails(string tenantId, DateTime? startDate, DateTime? endDate);

        /// <summary>
        /// Resets the meter usage.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="usageCodes">The usage codes.</param>
        /// <returns></returns>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/ResetMeterUsage", BodyStyle = WebMessageBodyStyle.Wrapped)]
        bool ResetMeterUsage(string tenantId, string[] usageCodes);

        /// <summary>
        /// Searches the metering log.
        /// </summary>
        /// <param name="meteringSearchCondition">The metering search condition.</param>
        /// <returns></returns>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/SearchMeteringLog", BodyStyle = WebMessageBodyStyle.Wrapped)]
        MeteringSearchResult SearchMeteringLog(MeteringSearchCondition meteringSearchCondition);

        /// <summary>
        /// Gets the usage amount.
        /// </summary>
        /// <param name="usageCodes">The usage codes.</param>
        /// <param name="fromDate">From date.</param>
        /// <param name="toDate">To date.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/GetUsageAmount", BodyStyle = WebMessageBodyStyle.Wrapped)]
        Dictionary<string, double> GetUsageAmount(string[] usageCodes, DateTime fromDate, DateTime toDate, string tenantId);

        /// <summary>
        /// Gets the child tenants usage amount.
        /// </summary>
        /// <param name="usageCodes">The usage codes.</param>
        /// <param name="fromDate">From date.</param>
        /// <param name="toDate">To date.</param>
        /// <param name="parentTenantId">The parent tenant id.</param>
        /// <returns></returns>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/GetChildTenantsUsageAmount", BodyStyle = WebMessageBodyStyle.Wrapped)]
        Dictionary<string, Dictionary<string, double>> GetChildTenantsUsageAmount(string[] usageCodes, DateTime fromDate, DateTime toDate, string parentTenantId);
    }
}
