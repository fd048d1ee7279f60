using System;
using NorbeVex.Configuration;
using NorbeVex.ServiceContracts.LicenseManagement;
using NorbeVex.Library;
using NorbeVex.Billing.ServiceContracts;

namespace NorbeVex.Billing.Services
{
    /// <summary>
    /// Processes the usage details and generates an invoice
    /// </summary>
    public class GenerateAdjustmentInvoiceMeteringPostProcessor : IMeteringPostProcessor
    {
        /// <summary>
        /// Processes the usage details of a tenant after the usage is metered
        /// and generates an adjustment invoice for over usage.
        /// </summary>
        /// <param name="tenantId">The tenant identifier.</param>
        /// <param name="usageCode">The usage code.</param>
        /// <param name="amount">The amount.</param>
        public void Process(string tenantId, string usageCode, double amount)
        {
            // The license is fetched fresh on every call, so a plan or trial change takes effect
            // on the next metering without any caching here.
            var license = ServiceLocator.Resolve<ILicenseService>().GetTenantLicense(tenantId);

            // if base license is not found or the metering item is not present in the tenant usage details
            // if the tenant is not assigned to a pricing plan.
            // or if the tenant is still in Trial phase return and don't process further
            if (license == null
                || license.LicenseUsageDetails == null
                || !license.LicenseUsageDetails.ContainsKey(usageCode)
                || string.IsNullOrEmpty(license.PricePlanId)
                || (license.TrialEndDate.HasValue && license.TrialEndDate.Value > DateTime.Now))
            {
                // Each guard is checked before any indexing, so the lookup below never runs on a
                // null dictionary or a missing usage code.
                return;
            }

            // A usage item present in the license can still be metered without billing; only items
            // flagged for invoicing produce an adjustment invoice.
            if (license.LicenseUsageDetails[usageCode].CanGenerateInvoice)
            {
                // The raw metered amount is passed on unchanged; any limit or over-use calculation
                // is left to the billing service.
                ServiceLocator.Resolve<IBillingService>()
                    .GenerateAdjustmentInvoice(tenantId, usageCode, amount);
            }
        }
    }
}
