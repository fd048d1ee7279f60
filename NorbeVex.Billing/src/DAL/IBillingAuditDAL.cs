/*
 * Declares the storage contract for billing audit records: create returns the new record's Guid,
 * update writes an existing one back, and search filters by a condition object.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;

using NorbeVex.Library;
using NorbeVex.Billing.Model;

namespace NorbeVex.Billing.DAL
{
    public interface IBillingAuditDAL
    {
        Guid CreateAudit(BillingAudit entity);

        void UpdateAudit(BillingAudit entity);

        ICollection<BillingAudit> SearchBillAudits(BillingAuditSearchCondition searchCondition);
    }
}
