/*
 * Declares the price plan service contract exposed over WCF. It mirrors the create, update, delete
 * and lookup methods of IPricePlanDAL, and every operation is scoped by a tenant id.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;

using NorbeVex.Library;
using NorbeVex.Library.Helpers;
using NorbeVex.ServiceContracts.UserManagement;
using NorbeVex.Model.UserManagement;

using NorbeVex.Billing.DAL;
using NorbeVex.Billing.Model;
using NorbeVex.Billing.Services;


namespace NorbeVex.Billing.ServiceContracts
{
    #region Service Contract

    [ServiceContract]
    public interface IBillingPlanService
    {
        [OperationContract]
        Guid AddPricePlan(PricePlan pricePlan);

        [OperationContract]
        void UpdatePricePlan(PricePlan pricePlan);

        /// <summary>
        /// The DAL's DeleteByPackageId, IsPricePlanAssigned and CheckDuplicatePlanName have no
        /// matching operations here.
        /// </summary>
        [OperationContract]
        void DeletePricePlan(Guid pricePlanId, Guid tenantId);

        [OperationContract]
        PricePlan GetPricePlan(Guid pricePlanId, Guid tenantId);

        /// <summary>
        /// Both lookups return plans keyed by plan id, so duplicate ids in the input collapse to
        /// one entry.
        /// </summary>
        [OperationContract]
        Dictionary<Guid, PricePlan> GetPricePlansByPackageId(Guid packageId, Guid tenantId);

        [OperationContract]
        Dictionary<Guid, PricePlan> GetPricePlans(Guid[] pricePlanIds, Guid tenantId);
    }
    #endregion
}
