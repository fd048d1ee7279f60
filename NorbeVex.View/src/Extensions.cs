namespace NorbeVex.View
{
    using System;
    using System.Linq;
    using System.Web.Mvc;
    using NorbeVex.Billing.Model;
    using NorbeVex.Billing.ServiceProxies;
    using NorbeVex.Billing.Services;
    using NorbeVex.Model.LicenseManagement;
    using NorbeVex.ServiceProxies.TenantManagement;

    /// <summary>
    /// Helpers the controllers share for what they answer.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// The model state's error messages (or their exceptions' messages), one a line, for a JSON
        /// answer.
        /// </summary>
        public static string ErrorString(ModelStateDictionary modelState)
        {
            if (modelState == null)
            {
                return string.Empty;
            }

            return string.Join(Environment.NewLine, modelState.Values.SelectMany(v => v.Errors)
                .Select(e => !string.IsNullOrEmpty(e.ErrorMessage) ? e.ErrorMessage : e.Exception != null ? e.Exception.Message : string.Empty)
                .Where(m => !string.IsNullOrEmpty(m)));
        }

        /// <summary>
        /// The billing period a tenant's licence is in, as the billing scheduler works it out from
        /// the licence's price plan, the tenant's billing setting and its previous invoice; answers
        /// the billing setting's cycle mode.
        /// </summary>
        public static BillCycleMode GetStartAndEndDates(TenantLicense license, out DateTime startDate, out DateTime endDate, out DateTime chargeDate)
        {
            Guid tenantId = Guid.Parse(license.TenantId);
            var tenant = TenantProxy.GetTenantDetailsByTenantId(license.TenantId, license.TenantId);
            PricePlan plan = BillingPlanProxy.GetPricePlan(Guid.Parse(license.PricePlanId), Guid.Parse(tenant.TenantDetails.ParentTenantId));
            BillingSetting setting = BillingProxy.GetBillingSetting(plan.BillFrequency, tenantId);
            BillingSchedulerHelper.GetStartDateAndEndDate(license, setting, out startDate, out endDate, out chargeDate, BillingProxy.GetPreviousInvoice(tenantId));
            return setting.Mode;
        }
    }
}
