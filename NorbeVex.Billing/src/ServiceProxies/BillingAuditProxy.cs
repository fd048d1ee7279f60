/*
 * Static entry point for billing audit records. Each method resolves IBillingAuditService through
 * ServiceLocator when it is called, forwards its arguments unchanged, returns the service's result
 * and lets the service's exceptions propagate.
 */
namespace NorbeVex.Billing.ServiceProxies
{
    using System;
    using System.Collections.Generic;
    using NorbeVex.Billing.Model;
    using NorbeVex.Billing.ServiceContracts;
    using NorbeVex.Library;

    public static class BillingAuditProxy
    {
        public static Guid CreateAudit(BillingAudit entity)
        {
            return ServiceLocator.Resolve<IBillingAuditService>().CreateAudit(entity);
        }

        public static void UpdateAudit(BillingAudit entity)
        {
            ServiceLocator.Resolve<IBillingAuditService>().UpdateAudit(entity);
        }

        public static ICollection<BillingAudit> SearchBillAudits(BillingAuditSearchCondition searchCondition)
        {
            return ServiceLocator.Resolve<IBillingAuditService>().SearchBillAudits(searchCondition);
        }
    }
}
