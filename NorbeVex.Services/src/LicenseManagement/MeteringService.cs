/*
 * Implements the metering service for tenants' usage meters, validating tenant and usage arguments
 * and resolving IMeteringDAL from DALImplementationFactory inside each method. It turns any
 * DbException into a LicenseException that keeps the original as inner exception. Increments pass
 * a license check and a configurable pre-process before the meter and a log row are written, then
 * a post-process runs. Search and amount queries first read the tenant license from
 * ILicenseService to restrict or enrich what the DAL returns. The amount queries split licensed
 * usages into cumulative ones, read from the current meter, and other typed ones, summed over a
 * date range. The class holds no fields, so nothing is shared between calls.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.Globalization;
using NorbeVex.DAL.LicenseManagement;
using NorbeVex.Model.LicenseManagement;
using NorbeVex.ServiceContracts.LicenseManagement;
using NorbeVex.Library.DataAccessLayer;
using Microsoft.Practices.Unity.InterceptionExtension;
using NorbeVex.ServiceContracts.UserManagement;
using NorbeVex.ServiceContracts.TenantManagement;
using System.Linq;
using System.Data.Common;
using NorbeVex.Model.TenantManagement;
using NorbeVex.Library;
using NorbeVex.Configuration;

namespace NorbeVex.Services.LicenseManagement
{

    /// <summary>
    /// This class exposes the services for Metering
    /// </summary>
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    public class MeteringService : IMeteringService
    {

        #region Public Methods

        /// <summary>
        /// Increments the usage of the meter with specified value for the specified tenant.
        /// </summary>
        /// <param name="amount">Amount to be incremented</param>
        /// <param name="logDate">Log date of meter increment</param>
        /// <returns>True or False</returns>
        public bool IncrementMeterUsage(string tenantId, string usageCode, double amount, DateTime logDate)
        {
            Guard.NullOrEmpty("tenantId", tenantId);
            Guard.NullOrEmpty("usageCode", usageCode);

            // Set the log date, if log date is the min datetime
            if (logDate == DateTime.MinValue)
                logDate = DateTime.Now;

            // Both the license check and the pre-process callback run before anything is written,
            // so a rejected increment leaves the meter and the log untouched; only DbException
            // from this block is rewrapped.
            try
            {
                // ValidateUsageLicense returns a status string that is compared with the name of
                // UsageStatus.Fail; any other status lets the increment go on.
                if (ServiceLocator.Resolve<ILicenseService>().ValidateUsageLicense(null, usageCode, amount, tenantId) == UsageStatus.Fail.ToString())
                    throw new LicenseLimitException(String.Format(CultureInfo.InvariantCulture, "Usage will be exceeded. UsageCode: {0}, Amount: {1}, TenantId: {2}", usageCode, amount, tenantId));
                //callback method which check whether the incrementing of usage is allowed.
                if (!MeteringPreAndPostProcessConfiguration.ExecutePreProcess(tenantId, usageCode, amount))
                    return false;
                // The meter total is raised first and the log row written second, as two separate
                // DAL calls; the log row carries the caller's logDate, or the current time when
                // MinValue was given.
                IMeteringDAL dal = DALImplementationFactory.Resolve<IMeteringDAL>();
                dal.IncrementMeterUsage(tenantId, usageCode, amount);

                dal.InsertLogMeteringDetails(tenantId, usageCode, amount, logDate);
                // The post-process callback runs only after both writes return, since a
                // DbException from either skips straight to the handler.
                MeteringPreAndPostProcessConfiguration.ExecutePostProcess(tenantId, usageCode, amount);
                return true;
            }
            catch (DbException ex)
            {
                // The rewrapped message names tenant, usage code and amount, with the DbException
                // kept as inner exception.
                throw new LicenseException(string.Format(CultureInfo.InvariantCulture, "Exception while increasing the usage amount in metering - TenantId :{0}, UsageCode:{1},UsageAmount :{2}", tenantId, usageCode, amount), ex);
            }
        }


        /// <summary>
        /// Increments the usage of the meter with specified value for the specified tenant.
        /// </summary>
        /// <param name="amount">Amount to be incremented</param>
        /// <returns>True or False</returns>
        public bool IncrementMeterUsage(string tenantId, string usageCode, double amount)
        {
            // Passes the current time as log date, so the MinValue substitution in the main
            // overload does not come into play.
            return IncrementMeterUsage(tenantId, usageCode, amount, DateTime.Now);
        }

        /// <summary>
        ///  Decrements the usage of the meter with specified value for the specified tenant.
        /// </summary>
        /// <param name="amount">Amount to be decremented</param>
        /// <returns>True or False</returns>
        public bool DecrementMeterUsage(string tenantId, string usageCode, double amount)
        {
            Guard.NullOrEmpty("tenantId", tenantId);
            Guard.NullOrEmpty("usageCode", usageCode);

            try
            {
                // The callbacks always see a non-positive amount: for amount 5 or -5 both receive
                // -5. Unlike an increment, there is no license check, and a false pre-process
                // result does not stop the decrement.
                bool returnValue = MeteringPreAndPostProcessConfiguration.ExecutePreProcess(tenantId, usageCode, amount < 0 ? amount : -amount);
                IMeteringDAL dal = DALImplementationFactory.Resolve<IMeteringDAL>();
                // The DAL receives the amount unchanged, while the log row records its negation:
                // amount 5 logs -5, amount -5 logs 5.
                dal.DecrementMeterUsage(tenantId, usageCode, amount);

                dal.InsertLogMeteringDetails(tenantId, usageCode, -amount, DateTime.Now);
                MeteringPreAndPostProcessConfiguration.ExecutePostProcess(tenantId, usageCode, amount < 0 ? amount : -amount);
                // Returns the pre-process result, even though by now the meter has been
                // decremented and logged.
                return returnValue;
            }
            catch (DbException ex)
            {
                throw new LicenseException(string.Format(CultureInfo.InvariantCulture, "Exception while decreasing the usage amount in metering - TenantId :{0}, UsageCode:{1},UsageAmount :{2}", tenantId, usageCode, amount), ex);
            }
        }

        /// <summary>
        /// Gets the Meter usage for specified tenant.
        /// </summary>
        /// <returns>Amount of Usage</returns>
        public double GetMeterUsage(string tenantId, string usageCode)
        {
            Guard.NullOrEmpty("tenantId", tenantId);
            Guard.NullOrEmpty("usageCode", usageCode);

            try
            {
                // Returns the meter value the DAL holds for the tenant and usage pair, with no
                // license lookup.
                IMeteringDAL dal = DALImplementationFactory.Resolve<IMeteringDAL>();
                return dal.GetMeterUsage(tenantId, usageCode);
            }
            catch (DbException ex)
            {
                throw new LicenseException(string.Format(CultureInfo.InvariantCulture, "Exception while getting the usage amount in metering for tenant- TenantId :{0},usageCode:{1}", tenantId, usageCode), ex);
            }
        }

        /// <summary>
        /// Search based tenant wise usage details
        /// </summary>
        /// <param name="searchCondition">Not null</param>
        ///<remarks>usageCodes must accessed by tenant based on license, if null all usages are took into consideration</remarks>
        public UsageSearchResult SearchUsageDetails(UsageSearchCondition searchCondition)
        {
            // The condition object is changed in place below: missing module and usage codes are
            // filled in from the license, and the caller sees them after the call.
            Guard.Null("searchCondition", searchCondition);
            Guard.Null("searchCondition.TenantId", searchCondition.TenantId, true);

            try
            {
                //variables
                TenantLicense tenantLicense =
                    ServiceLocator.Resolve<ILicenseService>().GetTenantLicense(searchCondition.TenantId);
                // Usage details are keyed by usage code, and each Usage names its module, which is
                // used both to filter codes and to enrich result rows.
                var licenseeUsages = tenantLicense.LicenseUsageDetails;

                //return null when the licensee not assigned usages
                if (licenseeUsages == null || tenantLicense.LicenseModuleDetails == null)
                {
                    // A license without usage or module details yields null rather than an empty
                    // result.
                    return null;
                }

                //check modulecodes 
                if (searchCondition.ModuleCodes == null || searchCondition.ModuleCodes.Length == 0)
                {
                    // Null or empty module codes mean every module in the license.
                    searchCondition.ModuleCodes =
                        tenantLicense.LicenseModuleDetails.Keys.ToArray();
                }
                else if (searchCondition.ModuleCodes.Any(x => !tenantLicense.LicenseModuleDetails.ContainsKey(x)))
                {
                    // One unlicensed module code rejects the whole search with ArgumentException,
                    // which the DbException handler does not wrap.
                    throw new ArgumentException("Invalid module code! searchcondition.ModuleCodes contains not accessable module from tenant license.");
                }

                //check usagecodes 
                if (searchCondition.UsageCodes == null)
                {
                    // Only a null list is derived; an empty array passes through unchanged.
                    // Example: licensed usages U1 in module M1 and U2 in M2, with ModuleCodes
                    // [M1], give UsageCodes [U1].
                    string[] usageCodes =
                        licenseeUsages
                        .Where(x => searchCondition.ModuleCodes.Contains(x.Value.UsageModuleCode))
                        .Select(y => y.Key)
                        .ToArray();

                    searchCondition.UsageCodes = usageCodes;
                }
                else if (searchCondition.UsageCodes.Any(x => !licenseeUsages.ContainsKey(x)))
                {
                    // Any supplied usage code missing from the license rejects the search the same
                    // way.
                    throw new ArgumentException("Invalid module code! searchcondition.ModuleCodes contains not accessable module from tenant license.");
                }

                //get from sp
                //in searchcondition contains usagecodes and module codes
                UsageSearchResult searchResult =
                    DALImplementationFactory.Resolve<IMeteringDAL>().SearchUsageDetails(searchCondition);

                //post
                if (searchResult != null && searchResult.TotalCount > 0)
                {
                    //from module to usage
                    foreach (var result in searchResult.Result)
                    {
                        // Enrichment runs only when TotalCount is positive; rows whose usage code
                        // is absent from the license keep what the DAL returned, the rest get
                        // name, type, threshold, invoice flag and module from the license.
                        if (licenseeUsages.ContainsKey(result.UsageCode))
                        {
                            Usage usage = licenseeUsages[result.UsageCode];
                            result.UsageName = usage.UsageName;
                            result.UsageType = usage.UsageTypeCode;
                            result.Threshold = usage.Threshold;
                            result.CanGenerateInvoice = usage.CanGenerateInvoice;
                            result.ModuleCode = usage.UsageModuleCode;
                        }
                    }
                }

                //response
                return searchResult;
            }
            catch (DbException ex)
            {
                throw new LicenseException("Error while searching usage details", ex);
            }
        }

        /// <summary>
        /// Searches metering log rows for one tenant and usage code, setting SetTotalCount on the
        /// caller's condition before the DAL query; no license data is read.
        /// </summary>
        public MeteringSearchResult SearchMeteringLog(MeteringSearchCondition meteringSearchCondition)
        {
            Guard.Null("meteringSearchCondition", meteringSearchCondition);
            Guard.Null("meteringSearchCondition.TenantId", meteringSearchCondition.TenantId, true);
            Guard.Null("meteringSearchCondition.UsageCode", meteringSearchCondition.UsageCode, true);

            try
            {
                IMeteringDAL dal = DALImplementationFactory.Resolve<IMeteringDAL>();

                meteringSearchCondition.SetTotalCount = true;
                MeteringSearchResult searchResult = dal.SearchMeteringLog(meteringSearchCondition);
                
                //response
                return searchResult;
            }
            catch (DbException ex)
            {
                throw new LicenseException("Error while searching usage details", ex);
            }
        }


        /// <summary>
        /// Gets the total usages based on all licenses
        /// </summary>
        /// <returns>KeyValuePair<TenantId,Result></returns>
        public Dictionary<string, double> GetUsageAmount(string[] usageCodes, DateTime fromDate, DateTime toDate, string tenantId)
        {
            // Only null is checked for the tenant id here, not an empty string.
            Guard.Null("tenantId", tenantId);
            try
            {
                ILicenseService licenseService = ServiceLocator.Resolve<ILicenseService>();
                
                TenantLicense tenantLicense = licenseService.GetTenantLicense(tenantId)   ;
                // An inactive license is the fallback, so usage can still be read after the
                // license stops being active; with neither license, or with no usage details, the
                // method returns null.
                if (tenantLicense == null)
                {
                    tenantLicense = licenseService.GetInActiveTenantLicense(tenantId);
                }
                if (tenantLicense == null
                    || tenantLicense.LicenseUsageDetails == null
                    || tenantLicense.LicenseUsageDetails.Count == 0)
                {
                    return null;
                }

                
                List<string> cumulativeUsages = new List<string>();
                List<string> transactionalUsages = new List<string>();

                // Each licensed usage is routed by type name: CUMULATIVE in any case goes to the
                // meter lookup, any other non-empty type to the date-range sum, and an empty type
                // is dropped. A null usageCodes keeps all. Example: U1 CUMULATIVE and U2 of
                // another type give cumulative [U1] and transactional [U2].
                foreach (KeyValuePair<string, Usage> item in tenantLicense.LicenseUsageDetails)
                {
                    if (usageCodes == null || usageCodes.Contains(item.Value.UsageCode))
                    {
                        if (!String.IsNullOrEmpty(item.Value.UsageTypeName))
                        {
                            if (item.Value.UsageTypeName.Equals("CUMULATIVE",StringComparison.OrdinalIgnoreCase))
                            {
                                cumulativeUsages.Add(item.Value.UsageCode);
                            }
                            else
                            {
                                transactionalUsages.Add(item.Value.UsageCode);
                            }
                        }
                    }
                }

                IMeteringDAL dal = DALImplementationFactory.Resolve<IMeteringDAL>();

                // Starts empty so a license with only cumulative usages still returns a
                // dictionary.
                Dictionary<string, double> result = new Dictionary<string, double>();

                if (transactionalUsages.Count > 0)
                {
                     // Only transactional usages use fromDate and toDate; the DAL's dictionary
                     // replaces the empty one and may be null.
                     result = dal.GetUsageAmount(transactionalUsages.ToArray(), fromDate, toDate, tenantId);
                }

                //Include cumulative usage.(get value from MeterUsage)
                if (cumulativeUsages.Count > 0)
                {
                    // Covers a null dictionary from the transactional query before cumulative
                    // values are added to it.
                    if (result == null)
                        result = new Dictionary<string, double>();

                    // Cumulative values are current meter totals and ignore the date range.
                    Dictionary<string, double> meterResult = dal.GetMeterUsages(tenantId, cumulativeUsages.ToArray());

                    if (meterResult != null && meterResult.Count > 0)
                    {
                        foreach (var item in meterResult)
                        {
                            result.Add(item.Key, item.Value);
                        }
                    }
                }
                // When only transactional usages were found, this is exactly what the DAL
                // returned, null included.
                return result;
            }
            catch (DbException ex)
            {
                throw new LicenseException("Error while searching usage amounts", ex);
            }
        }


        /// <summary>
        /// Gets the total child tenant/tenants usage details based on parentTenant
        /// </summary>
        /// <returns>KeyValuePair<TenantId,Result></returns>
        public Dictionary<string, Dictionary<string, double>> GetChildTenantsUsageAmount(string[] usageCodes, DateTime fromDate, DateTime toDate, string parentTenantId)
        {
            Guard.Null("parentTenantId", parentTenantId);
            try
            {
                //Get All tenants With Parent
                var billableTenantId = UsageValidationHelper.GetBillableParentTenantId(parentTenantId);
                // Children are looked up under the billable parent from UsageValidationHelper,
                // which can differ from parentTenantId.
                Dictionary<string, TenantDetails> childTenants = ServiceLocator.Resolve<ITenantRelationService>().GetAllChildTenants(billableTenantId);
                if (childTenants == null)
                    childTenants = new Dictionary<string, TenantDetails>();
                //Store the neccessary parent Tenant
                if (childTenants.ContainsKey(parentTenantId))
                {
                    // When the requested tenant is among the children, its id is swapped for the
                    // billable parent's id with null details, so the billable parent is queried in
                    // its place.
                    childTenants.Remove(parentTenantId);
                    childTenants.Add(billableTenantId, null);
                }
                // With no tenants left there is nothing to report, and null is returned.
                if (childTenants.Count == 0)
                    return null;
                // These keys are the full set of tenant ids passed to both per-tenant queries.
                var parentTenants = childTenants.Keys.ToArray();

                //Get License and Check
                ILicenseService licenseService = ServiceLocator.Resolve<ILicenseService>();
                // The license, and so the set of usage codes, comes from parentTenantId rather
                // than the billable parent, with the same inactive-license fallback as
                // GetUsageAmount.
                TenantLicense tenantLicense = licenseService.GetTenantLicense(parentTenantId);
                if (tenantLicense == null)
                {
                    tenantLicense = licenseService.GetInActiveTenantLicense(parentTenantId);
                }
                if (tenantLicense == null
                    || tenantLicense.LicenseUsageDetails == null
                    || tenantLicense.LicenseUsageDetails.Count == 0)
                {
                    return null;
                }

                List<string> cumulativeUsages = new List<string>();
                List<string> transactionalUsages = new List<string>();

                // Same split as GetUsageAmount: CUMULATIVE usages go to the meter lookup, other
                // typed usages to the date-range sum, untyped ones are skipped.
                foreach (KeyValuePair<string, Usage> item in tenantLicense.LicenseUsageDetails)
                {
                    if (usageCodes == null || usageCodes.Contains(item.Value.UsageCode))
                    {
                        if (!String.IsNullOrEmpty(item.Value.UsageTypeName))
                        {
                            if (item.Value.UsageTypeName.Equals("CUMULATIVE", StringComparison.OrdinalIgnoreCase))
                            {
                                cumulativeUsages.Add(item.Value.UsageCode);
                            }
                            else
                            {
                                transactionalUsages.Add(item.Value.UsageCode);
                            }
                        }
                    }
                }

                IMeteringDAL dal = DALImplementationFactory.Resolve<IMeteringDAL>();

                Dictionary<string, Dictionary<string, double>> result = new Dictionary<string, Dictionary<string, double>>();

                if (transactionalUsages.Count > 0)
                {
                    // Transactional amounts come back grouped by tenant id, then usage code.
                    result = dal.GetTenantWiseUsageAmount(transactionalUsages.ToArray(), fromDate, toDate, parentTenants);
                }

                //Include cumulative usage.(get value from MeterUsage)
                if (cumulativeUsages.Count > 0)
                {

                    // Cumulative values are current meter totals per tenant, independent of the
                    // dates.
                    Dictionary<string, Dictionary<string, double>> meterResult = dal.GetTenantWiseMeterUsages(parentTenants, cumulativeUsages.ToArray());


                    if (meterResult != null && meterResult.Count > 0)
                    {

                        // Merge per tenant: an existing tenant gains only usage codes it lacks, so
                        // a transactional value wins on a clash, and a new tenant takes the meter
                        // dictionary whole. Example: result {T2: {U2: 10}} and meter {T2: {U1: 4},
                        // T3: {U1: 1}} give {T2: {U2: 10, U1: 4}, T3: {U1: 1}}.
                        foreach (var items in meterResult)
                        {
                            if (result.ContainsKey(items.Key))
                            {
                                var usage = items.Value;
                                foreach (var item in usage)
                                {
                                    if (!result[items.Key].ContainsKey(item.Key))
                                        result[items.Key].Add(item.Key, item.Value);
                                }
                            }
                            else
                                result.Add(items.Key, items.Value);
                        }
                    }
                }
                return result;
            }
            catch (DbException ex)
            {
                throw new LicenseException("Error while searching usage amounts", ex);
            }
        }


        /// <summary>
        /// Inserts the log metering details for the specified tenant.
        /// </summary>
        /// <param name="amount">Usage amount</param>
        /// <returns>Id of metering log</returns>
        public string InsertLogMeteringDetails(string tenantId, string usageCode, double amount)
        {
            Guard.NullOrEmpty("tenantId", tenantId);
            Guard.NullOrEmpty("usageCode", usageCode);

            try
            {
                IMeteringDAL dal = DALImplementationFactory.Resolve<IMeteringDAL>();
                // Writes a log row stamped with the current time without touching the meter total,
                // and returns the id the DAL gives back.
                return dal.InsertLogMeteringDetails(tenantId, usageCode, amount, DateTime.Now);
            }
            catch (DbException ex)
            {
                throw new LicenseException(string.Format(CultureInfo.InvariantCulture, "Exception while inserting metering log details - TenantId :{0}, UsageCode:{1}", tenantId, usageCode), ex);
            }
        }

        /// <summary>
        /// Gets the Metering log details
        /// </summary>
        /// <returns>Dictionary of UsageCode and MeteringLog</returns>
        public Dictionary<string, List<MeteringLog>> GetMeteringLogDetails(string tenantId, DateTime? startDate, DateTime? endDate)
        {
            Guard.NullOrEmpty("tenantId", tenantId);

            try
            {
                IMeteringDAL dal = DALImplementationFactory.Resolve<IMeteringDAL>();
                // Null start or end dates go to the DAL unchanged, and the DAL decides how they
                // bound the result.
                return dal.GetMeteringLogDetails(tenantId, startDate, endDate);
            }
            catch (DbException ex)
            {
                throw new LicenseException(string.Format(CultureInfo.InvariantCulture, "Exception while getting metering log details - TenantId :{0}", tenantId), ex);
            }
        }


    

        /// <summary>
        /// Reset the MeterUsage against Usages for the tenant
        /// </summary>
        /// <returns>Status of query execution</returns>
        public bool ResetMeterUsage(string tenantId, string[] usageCodes)
        {
            Guard.NullOrEmpty("tenantId", tenantId);
            // Usage codes are checked as a non-empty collection before anything is reset.
            Guard.NullOrEmptyEnumerable("usageCodes", usageCodes);

            try
            {
                // The status comes straight from the DAL, and no metering log row is written for a
                // reset.
                return DALImplementationFactory.Resolve<IMeteringDAL>().ResetMeterUsage(tenantId, usageCodes);
            }
            catch(DbException ex)
            {
                throw new LicenseException("Exception while resetting the metering usage details.", ex);
            }
        }

        #endregion
    }
}
