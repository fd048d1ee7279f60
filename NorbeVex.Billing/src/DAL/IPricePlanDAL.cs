/*
 * Declares the storage contract for price plans, scoped by tenant, with lookups by plan id,
 * package id or a set of ids, plus assignment and duplicate-name checks.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;

using NorbeVex.Library;
using NorbeVex.Billing.Model;

namespace NorbeVex.Billing.DAL
{
    public interface IPricePlanDAL
    {
        Guid Create(PricePlan entity);
        void Update(PricePlan entity);
        void Delete(Guid pricePlanId, Guid tenantId);
        void DeleteByPackageId(Guid packageId, Guid tenantId);
        /// <summary>
        /// Takes only the plan id, with no tenant id, unlike the other lookups here.
        /// </summary>
        bool IsPricePlanAssigned(Guid id);
        /// <summary>
        /// The plan id is nullable and is passed alongside the name and tenant.
        /// </summary>
        bool CheckDuplicatePlanName(Guid? id, string name, Guid tenantId);
        PricePlan GetPricePlan(Guid pricePlanId, Guid tenantId);
        Dictionary<Guid, PricePlan> GetPricePlansByPackageId(Guid packageId, Guid tenantId);
        Dictionary<Guid, PricePlan> GetPricePlans(Guid[] pricePlanIds, Guid tenantId);
    }
}
