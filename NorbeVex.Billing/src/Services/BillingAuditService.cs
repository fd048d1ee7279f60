using System;
using System.Collections.Generic;
using System.Data.Common;

using NorbeVex.Library;
using NorbeVex.Billing.DAL;
using NorbeVex.Billing.Model;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Billing.ServiceContracts;
using System.ServiceModel;
using System.ServiceModel.Activation;

namespace NorbeVex.Billing.Services
{
    /// <summary>
    /// Contains data methods for get and set billing records.
    /// </summary>
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    public class BillingAuditService : IBillingAuditService
    {
        /// <summary>
        /// Creates a new billing audit record.
        /// </summary>
        /// <param name="entity"></param>
        public Guid CreateAudit(BillingAudit entity)
        {
            // Each call resolves the data access implementation afresh and passes the entity
            // through without validation.
            return DALImplementationFactory.Resolve<IBillingAuditDAL>().CreateAudit(entity);
        }

        /// <summary>
        /// Updates an audit record.
        /// </summary>
        /// <param name="entity"></param>
        public void UpdateAudit(BillingAudit entity)
        {
            DALImplementationFactory.Resolve<IBillingAuditDAL>().UpdateAudit(entity);
        }

        /// <summary>
        /// Searches the bill audits.
        /// </summary>
        /// <param name="searchCondition">The search condition.</param>
        /// <returns></returns>
        public ICollection<BillingAudit> SearchBillAudits(BillingAuditSearchCondition searchCondition)
        {
            // Filtering is left entirely to the data layer.
            return DALImplementationFactory.Resolve<IBillingAuditDAL>().SearchBillAudits(searchCondition);
        }
    }
}
