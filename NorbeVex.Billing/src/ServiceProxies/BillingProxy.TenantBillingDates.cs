namespace NorbeVex.Billing.ServiceProxies
{
    using System;
    using NorbeVex.Billing.Model;
    using NorbeVex.Library;
    using NorbeVex.Library.Constants;
    using NorbeVex.Model.LicenseManagement;
    using NorbeVex.ServiceContracts.LicenseManagement;
    using NorbeVex.ServiceContracts.TenantManagement;

    /// <summary>
    /// A tenant's billing start day, as the tenant screen reads and resets it: the billing setting
    /// of the frequency of the tenant's price plan (the parent's plan).
    /// </summary>
    public static partial class BillingProxy
    {
        /// <summary>
        /// The tenant's billing start day in the current month; null without a price plan or setting.
        /// </summary>
        public static DateTime? GetTenantDate(string tenantId)
        {
            BillingSetting setting = GetTenantBillingSetting(tenantId, false);
            if (setting == null)
            {
                return null;
            }

            DateTime today = DateTime.Today;
            return new DateTime(today.Year, today.Month, Math.Min(setting.StartDay, DateTime.DaysInMonth(today.Year, today.Month)));
        }

        /// <summary>
        /// Removes the tenant's own billing setting (the parent's then applies).
        /// </summary>
        public static void EndTenant(string tenantId)
        {
            BillingSetting setting = GetTenantBillingSetting(tenantId, false);
            if (setting != null && setting.TenantId == Guid.Parse(tenantId))
            {
                DeleteBillingSetting(setting.Id, Guid.Parse(tenantId));
            }
        }

        /// <summary>
        /// Gives the tenant its own billing setting from the parent's, starting on the given day
        /// (DaysByConfig: the parent's start day) and charging as many days later as the parent's.
        /// </summary>
        public static void StartTenant(string tenantId, DayOfMonth startDay)
        {
            BillingSetting parentSetting = GetTenantBillingSetting(tenantId, true);
            if (parentSetting == null)
            {
                return;
            }

            int day = startDay == DayOfMonth.DaysByConfig ? parentSetting.StartDay : (int)startDay;
            AddBillingSetting(new BillingSetting
            {
                Id = Guid.Empty,
                TenantId = Guid.Parse(tenantId),
                Mode = parentSetting.Mode,
                BillFrequency = parentSetting.BillFrequency,
                ChargeDay = day + (parentSetting.ChargeDay - parentSetting.StartDay),
                StartDay = day
            });
        }

        private static BillingSetting GetTenantBillingSetting(string tenantId, bool parents)
        {
            TenantLicense license = ServiceLocator.Resolve<ILicenseService>().GetTenantLicense(tenantId);
            if (license == null || string.IsNullOrEmpty(license.PricePlanId))
            {
                return null;
            }

            Guid parentId = Guid.Parse(ServiceLocator.Resolve<ITenantService>().GetTenantDetailsByTenantId(tenantId).TenantDetails.ParentTenantId);
            PricePlan plan = BillingPlanProxy.GetPricePlan(Guid.Parse(license.PricePlanId), parentId);
            return GetBillingSetting(plan.BillFrequency, parents ? parentId : Guid.Parse(tenantId));
        }
    }
}
