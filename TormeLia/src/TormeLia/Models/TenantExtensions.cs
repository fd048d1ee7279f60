using System;
using System.Linq;
using NorbeVex.Billing.Model;
using NorbeVex.Billing.ServiceProxies;

namespace TormeLia.Models
{
    /// <summary>
    /// Tenant helpers of the tenant screens: a discount code is the name of an active price plan of the
    /// package, of the bill frequency the tenant signs up for, that the parent tenant offers.
    /// </summary>
    public static class TenantExtensions
    {
        /// <summary>
        /// The id of the package's plan the discount code names, for the bill frequency; null when no code
        /// or no package is given or no plan answers to the code.
        /// </summary>
        public static string GetDiscountedPricePlanId(string discountCode, string packageId, string tenantId, BillFrequency billFrequency)
        {
            if (string.IsNullOrWhiteSpace(discountCode) || string.IsNullOrWhiteSpace(packageId))
            {
                return null;
            }

            var plans = BillingPlanProxy.GetPricePlansByPackageId(Guid.Parse(packageId.Trim()), Guid.Parse(tenantId));
            if (plans == null)
            {
                return null;
            }

            var plan = plans.Values.FirstOrDefault(p => p.Status && p.BillFrequency == billFrequency
                && string.Equals(p.Name, discountCode.Trim(), StringComparison.OrdinalIgnoreCase));
            return plan != null ? plan.Id.ToString() : null;
        }

        /// <summary>
        /// The same, for the bill frequency of the tenant's current plan.
        /// </summary>
        public static string GetDiscountedPricePlanId(string discountCode, string packageId, string tenantId, string pricePlanId)
        {
            if (string.IsNullOrWhiteSpace(discountCode) || string.IsNullOrWhiteSpace(packageId) || string.IsNullOrEmpty(pricePlanId))
            {
                return null;
            }

            var current = BillingPlanProxy.GetPricePlan(Guid.Parse(pricePlanId), Guid.Parse(tenantId));
            return current == null ? null : GetDiscountedPricePlanId(discountCode, packageId, tenantId, current.BillFrequency);
        }
    }
}
