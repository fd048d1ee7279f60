using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using NorbeVex.Library;
using NorbeVex.Model.LicenseManagement;


namespace NorbeVex.DAL.LicenseManagement
{
    /// <summary>
    /// Data Access Layer for Metering
    /// </summary>
    public interface IMeteringDAL
    {
        /// <summary>
        /// Incrments the meter usage.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="usageCode">The usage code.</param>
        /// <param name="amount">The amount.</param>
        bool IncrementMeterUsage(string tenantId, string usageCode, double amount);

        /// <summary>
        /// Decrements the meter usage.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="usageCode">The usage code.</param>
        /// <param name="amount">The amount.</param>
        bool DecrementMeterUsage(string tenantId, string usageCode, double amount);

        /// <summary>
        /// Gets the meter usage.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="usageCode">The usage code.</param>
        double GetMeterUsage(string tenantId, string usageCode);

        /// <summary>
        /// Gets the meter usages.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="usageCodes">The usage codes.</param>
        Dictionary<string, double> GetMeterUsages(string tenantId, string[] usageCodes);

        /// <summary>
        /// To get the tenant wise Meter usages
        /// </summary>
        /// <param name="tenantIds">The tenant ids.</param>
        /// <param name="usageCodes">The usage codes.</param>
        /// <returns>Dict <TenantId, Dict<UsageCode, Amount>></returns>
        Dictionary<string, Dictionary<string, double>> GetTenantWiseMeterUsages(string[] tenantIds, string[] usageCodes);

        /// <summary>
        /// Inserts the log metering details.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="usageCode">The usage code.</param>
        /// <param name="amount">The amount.</param>
        /// <param name="logDate">The log date.</param>
        string InsertLogMeteringDetails(string tenantId, string usageCode, double amount, DateTime logDate);

        /// <summary>
        /// Gets the metering log details.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="startDate">The start date.</param>
        /// <param name="endDate">The end date.</param>
        Dictionary<string, List<MeteringLog>> GetMeteringLogDetails(string tenantId, DateTime? startDate, DateTime? endDate);

        /// <summary>
        /// Searches the usage details.
        /// </summary>
        /// <param name="searchCondition">The search condition.</param>
        /// <returns> Summary(GetUsageDetailsCount) and Usage Details(GetUsageProgressDetails)</returns>
        UsageSearchResult SearchUsageDetails(UsageSearchCondition searchCondition);


        /// <summary>
        /// Resets the meter usage.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="usageCodes">The usage codes.</param>
        bool ResetMeterUsage(string tenantId, string[] usageCodes);

        /// <summary>
        /// Search Metering Log Details.
        /// </summary>
        /// <param name="meteringSearchCondition">meteringSearchCondition</param>
        /// <returns>MeteringSearchResult</returns>
        MeteringSearchResult SearchMeteringLog(MeteringSearchCondition meteringSearchCondition);

        /// <summary>
        /// Returns usage Amount for given tenant, i/p usages, start and end date.
        /// Also find the usage amount for all the tenants with its logged date(date and total amout)
        /// </summary>
        /// <param name="usageCodes">The usage codes.</param>
        /// <param name="fromDate">The start date.</param>
        /// <param name="toDate">The end date.</param>
        /// <param name="tenantId">The tenant id.</param>
        Dictionary<string, double> GetUsageAmount(string[] usageCodes, DateTime? fromDate, DateTime? toDate, string tenantId);

        /// <summary>
        /// Returns tenant wise usage Amount for given tenant, i/p usages, start and end date.
        /// Also find the usage amount for all the tenants with its logged date(date and total amout)
        /// </summary>
        /// <param name="usageCodes">The usage codes.</param>
        /// <param name="fromDate">The start date.</param>
        /// <param name="toDate">The end date.</param>
        /// <param name="tenantIds">The tenant ids.</param>
        Dictionary<string, Dictionary<string, double>> GetTenantWiseUsageAmount(string[] usageCodes, DateTime? fromDate, DateTime? toDate, string[] tenantIds);
    }
}
