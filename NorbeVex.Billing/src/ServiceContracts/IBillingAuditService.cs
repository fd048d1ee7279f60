/*
 * Declares the billing audit service contract. Only SearchBillAudits carries OperationContract, so
 * it is the only member exposed as a WCF operation.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Data.Common;

using NorbeVex.Library;
using NorbeVex.Library.Helpers;

using NorbeVex.Billing.DAL;
using NorbeVex.Billing.Model;


namespace NorbeVex.Billing.ServiceContracts
{
    #region Service Contract

    [ServiceContract]
    public interface IBillingAuditService
    {
        /// <summary>
        /// Without OperationContract, neither this nor UpdateAudit is callable through the service
        /// endpoint, only by direct in-process calls on an implementation.
        /// </summary>
        Guid CreateAudit(BillingAudit entity);

        void UpdateAudit(BillingAudit entity);

        [OperationContract]
        ICollection<BillingAudit> SearchBillAudits(BillingAuditSearchCondition searchCondition);
    }

    #endregion
}
