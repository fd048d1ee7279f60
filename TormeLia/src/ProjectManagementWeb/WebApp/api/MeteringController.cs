/*
 * Lets the calling tenant read, raise, lower and search its usage meters through the metering
 * service resolved once per controller. The read, increment and decrement actions work on the
 * caller's TenantId only. The two searches accept another tenant id and fall back to the caller's
 * when none is given. They return the results together with the normalized condition and a total
 * count.
 */
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web.Http;
using System.ComponentModel.DataAnnotations;

using NorbeVex.RestApiSDK;
using NorbeVex.ServiceContracts.DataManagement;
using NorbeVex.Library;
using NorbeVex.ServiceContracts.LicenseManagement;
using NorbeVex.ServiceContracts.UserManagement;

namespace ProjectManagementWeb.WebApp.api
{
    public class MeteringController : CelloApiController
    {
        IMeteringService service;
        public MeteringController()
        {
            this.service = ServiceLocator.Resolve<IMeteringService>();
        }

        [HttpGet]
        public double get_meter_amount([Required]string usage_code)
        {
            Guard.NullOrEmpty("usage_code", usage_code);            

            // Returns the current metered amount for the usage code as reported by the service.
            var amount = this.service.GetMeterUsage(TenantId.ToString(), usage_code);
            return amount;
        }

        [HttpPost]
        public bool increment([Required]string usage_code, [Required]double amount)
        {
            Guard.NullOrEmpty("usage_code", usage_code);
            // A LicenseLimitException from the increment is logged through the exception service
            // and turned into false, so exceeding a license limit is not an HTTP error; any other
            // exception propagates.
            try
            {
                return this.service.IncrementMeterUsage(TenantId.ToString(), usage_code, amount);
            }
            catch (LicenseLimitException licEx)
            {
                ExceptionService.HandleException(licEx);
                return false;
            }
        }

        [HttpDelete]
        public HttpResponseMessage decrement([Required]string usage_code, [Required]double amount)
        {
            Guard.NullOrEmpty("usage_code", usage_code);
            // The decrement is mapped to HTTP DELETE and answers 204 with no body.
            this.service.DecrementMeterUsage(TenantId.ToString(), usage_code, amount);

            return Request.CreateResponse(HttpStatusCode.NoContent);
        }

        [HttpPost]
        public MeteringSearchResultDTO search(MeteringSearchConditionDTO condition)
        {
            if (condition == null) condition = new MeteringSearchConditionDTO();
            if (!condition.tenant_id.HasValue) condition.tenant_id = TenantId;
            // Page defaults are 1 and 100, and the condition is echoed back to the client with
            // those values filled in.
            if (condition.page <= 0) condition.page = 1;
            if (condition.page_size <= 0) condition.page_size = 100;

            // SetTotalCount asks the service to fill TotalCount so that the client can page
            // through the results.
            var cond = new NorbeVex.Model.LicenseManagement.MeteringSearchCondition
            {
                TenantId = condition.tenant_id.ToString(),
                UsageCode = condition.usage_code,
                PageNumber = condition.page,
                PageSize = condition.page_size,
                SetTotalCount = true
            };

            // The optional filters are copied only when given, so otherwise the service condition
            // keeps its own defaults.
            if (condition.user_id != null) 
                cond.LoggedBy = condition.user_id.ToString();

            if (condition.start_date != null) 
                cond.StartDate = condition.start_date.Value;

            if (condition.end_date != null)
                cond.EndDate = condition.end_date.Value;

            var res = this.service.SearchMeteringLog(cond);

            var ret = new MeteringSearchResultDTO
            {
                result = res.Result.Values.ToViewModel(),
                total_count = res.TotalCount,
                condition = condition
            };

            return ret;
        }

        [HttpPost]
        public UsageSearchResultDTO search_usage(UsageSearchConditionDTO condition)
        {
            if (condition == null) condition = new UsageSearchConditionDTO();
            if (!condition.tenant_id.HasValue) condition.tenant_id = TenantId;

            // Usage search has no paging; the usage and module code lists are passed on as
            // received.
            var cond = new NorbeVex.Model.LicenseManagement.UsageSearchCondition
            {
                TenantId = condition.tenant_id.ToString(),
                UsageCodes = condition.usage_codes,
                ModuleCodes = condition.module_codes
            };

            var res = this.service.SearchUsageDetails(cond);

            var ret = new UsageSearchResultDTO
            {
                result = res.Result.ToViewModel(),
                total_count = res.TotalCount,
                condition = condition
            };

            return ret;
        }
    }
}
