using NorbeVex.Library;
using NorbeVex.Model.LicenseManagement;
using NorbeVex.Model.TenantManagement;
using NorbeVex.ServiceContracts.LicenseManagement;
using NorbeVex.ServiceContracts.TenantManagement;

namespace NorbeVex.Services.LicenseManagement
{
    /// <summary>
    /// Usage checks against the licence of the tenant that pays for the usage.
    /// </summary>
    internal static class UsageValidationHelper
    {
        /// <summary>
        /// The tenant that is billed for the given tenant: its parent, up the tree, for as long as
        /// the tenant bills its usage to another tenant.
        /// </summary>
        internal static string GetBillableParentTenantId(string tenantId)
        {
            ITenantService tenantService = ServiceLocator.Resolve<ITenantService>();
            string billableTenantId = tenantId;
            Tenant tenant = tenantService.GetTenantDetailsByTenantId(billableTenantId);
            while (tenant != null && tenant.TenantDetails != null && tenant.TenantDetails.BillOther
                && !string.IsNullOrEmpty(tenant.TenantDetails.ParentTenantId)
                && tenant.TenantDetails.ParentTenantId != billableTenantId)
            {
                billableTenantId = tenant.TenantDetails.ParentTenantId;
                tenant = tenantService.GetTenantDetailsByTenantId(billableTenantId);
            }
            return billableTenantId;
        }

        /// <summary>
        /// True when the tenant's licence lets its metered usage grow by the amount: the usage has
        /// no maximum, allows over usage, or stays within its maximum.
        /// </summary>
        internal static bool ValidateUsage(double amount, string usageCode, string tenantId)
        {
            TenantLicense license = ServiceLocator.Resolve<ILicenseService>().GetTenantLicense(GetBillableParentTenantId(tenantId));
            if (license == null || license.LicenseUsageDetails == null || !license.LicenseUsageDetails.ContainsKey(usageCode))
            {
                return true;
            }

            Usage usage = license.LicenseUsageDetails[usageCode];
            if (usage.MaximumCapacityUsage == null || usage.AllowOverUsage == true)
            {
                return true;
            }

            double used = ServiceLocator.Resolve<IMeteringService>().GetMeterUsage(tenantId, usageCode);
            return used + amount <= usage.MaximumCapacityUsage.Value;
        }
    }
}
