/*
 * Static pass-through for price plan operations. Every call resolves IBillingPlanService from
 * ServiceLocator again and returns whatever that service returns, so an implementation must be
 * registered before the first call.
 */
namespace NorbeVex.Billing.ServiceProxies
{
    using System;
    using System.Collections.Generic;
    using NorbeVex.Billing.Model;
    using NorbeVex.Billing.ServiceContracts;
    using NorbeVex.Library;

    public static class BillingPlanProxy
    {
        public static Guid AddPricePlan(PricePlan entity)
        {
            return ServiceLocator.Resolve<IBillingPlanService>().AddPricePlan(entity);
        }

        /// <summary>
        /// Lookups and deletes take the tenant id alongside the plan id and pass both on; the proxy
        /// does no tenant scoping of its own.
        /// </summary>
        public static void DeletePricePlan(Guid pricePlanId, Guid tenantId)
        {
            ServiceLocator.Resolve<IBillingPlanService>().DeletePricePlan(pricePlanId, tenantId);
        }

        public static PricePlan GetPricePlan(Guid pricePlanId, Guid tenantId)
        {
            return ServiceLocator.Resolve<IBillingPlanService>().GetPricePlan(pricePlanId, tenantId);
        }

        /// <summary>
        /// Results come back keyed by price plan id, in whatever map the service builds.
        /// </summary>
        public static Dictionary<Guid, PricePlan> GetPricePlans(Guid[] pricePlanIds, Guid tenantId)
        {
            return ServiceLocator.Resolve<IBillingPlanService>().GetPricePlans(pricePlanIds, tenantId);
        }

        public static Dictionary<Guid, PricePlan> GetPricePlansByPackageId(Guid packageId, Guid tenantId)
        {
            return ServiceLocator.Resolve<IBillingPlanService>().GetPricePlansByPackageId(packageId, tenantId);
        }

        public static void UpdatePricePlan(PricePlan entity)
        {
            ServiceLocator.Resolve<IBillingPlanService>().UpdatePricePlan(entity);
        }
    }
}
