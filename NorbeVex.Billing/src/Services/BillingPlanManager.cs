using System;
using System.ServiceModel;
using NorbeVex.Billing.DAL;
using NorbeVex.Library;
using NorbeVex.Billing.Model;
using System.Data.Common;
using NorbeVex.Library.DataAccessLayer;
using System.Collections.Generic;
using NorbeVex.Billing.ServiceContracts;
using System.ServiceModel.Activation;

namespace NorbeVex.Billing.Services
{
    /// <summary>
    /// A wrapper class that caches the price plans
    /// </summary>
    internal static class PricePlanCacheService
    {
        #region Fields

        private const string CacheKey = "PricePlanCacheKey";

        #endregion

        #region Caching
        /// <summary>
        /// Adds the plan to cache.
        /// </summary>
        /// <param name="entity">The entity.</param>
        internal static void AddPlanToCache(PricePlan entity)
        {
            if (entity == null)
                return;

            // The key joins plan id and tenant id, so the same plan is cached separately per
            // tenant.
            CelloCacheManager.AddToCache((CacheKey + entity.Id.ToString() + entity.TenantId.ToString()).ToUpperInvariant(), BinaryCloneUtility.Clone(entity));
        }

        /// <summary>
        /// Gets the plan from cache.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        internal static PricePlan GetPlanFromCache(Guid id, Guid tenantId)
        {
            // An empty id always misses the cache.
            if (id == Guid.Empty)
                return null;

            return BinaryCloneUtility.Clone(CelloCacheManager.GetData((CacheKey + id.ToString() + tenantId.ToString()).ToUpperInvariant()) as PricePlan);
        }

        /// <summary>
        /// Removes the plan from cache.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="tenantId">The tenant id.</param>
        internal static void RemovePlanFromCache(Guid id, Guid tenantId)
        {
            if (id == Guid.Empty)
                return;

            CelloCacheManager.RemoveFromCache((CacheKey + id.ToString() + tenantId.ToString()).ToUpperInvariant());
        }

        #endregion
    }

    /// <summary>
    /// Contains all the methods to perform add, update, delete of the price plan
    /// </summary>
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    public class BillingPlanService : IBillingPlanService
    {
        /// <summary>
        /// Adds the price plan.
        /// </summary>
        /// <param name="pricePlan">The price plan.</param>
        /// <returns></returns>
        /// <Exception cref="System.ArgumentException">when plan is not valid</Exception>
        public Guid AddPricePlan(PricePlan pricePlan)
        {
            Guard.Null("pricePlan", pricePlan);
            Guard.NullGuid("pricePlan.PackageId", pricePlan.PackageId);
            Guard.NullGuid("pricePlan.TenantId", pricePlan.TenantId);

            //Validate the price plan
            ValidePricePlanDetails(pricePlan);
            try
            {
                IPricePlanDAL pricePlanDAL = DALImplementationFactory.Resolve<IPricePlanDAL>();

                //Throw exception when a duplicate plan already exists
                if (pricePlanDAL.CheckDuplicatePlanName(null, pricePlan.Name, pricePlan.TenantId))
                {
                    throw new DuplicatePricePlanException("Price plan should be unique!");
                }

                // Creation fields and an active status are set here, overwriting any values sent
                // by the caller.
                pricePlan.CreatedOn = DateTime.Now;
                pricePlan.CreatedBy = UserIdentity.UserId;
                pricePlan.Status = true;
                return pricePlanDAL.Create(pricePlan);
            }
            catch (DbException dbEx)
            {
                throw new BillingException("Error while adding price plan", dbEx);
            }
        }

        /// <summary>
        /// Updates the price plan.
        /// </summary>
        /// <param name="pricePlan">The price plan.</param>
        /// <Exception cref="System.ArgumentException">when plan is not valid</Exception>
        public void UpdatePricePlan(PricePlan pricePlan)
        {
            Guard.Null("pricePlan", pricePlan);
            Guard.NullGuid("pricePlan.Id", pricePlan.Id);
            Guard.NullGuid("pricePlan.PackageId", pricePlan.PackageId);
            Guard.NullGuid("pricePlan.TenantId", pricePlan.TenantId);

            //Validate the price plan
            ValidePricePlanDetails(pricePlan);
            try
            {
                IPricePlanDAL pricePlanDAL = DALImplementationFactory.Resolve<IPricePlanDAL>();

                //Throw exception when a duplicate plan already exists
                if (pricePlanDAL.CheckDuplicatePlanName(pricePlan.Id, pricePlan.Name, pricePlan.TenantId))
                {
                    throw new DuplicatePricePlanException("Price plan should be unique!");
                }

                pricePlan.UpdatedOn = DateTime.Now;
                pricePlan.UpdatedBy = UserIdentity.UserId;
                pricePlanDAL.Update(pricePlan);
                // The cached copy is removed only after a successful update, so the next read
                // loads fresh data.
                PricePlanCacheService.RemovePlanFromCache(pricePlan.Id, pricePlan.TenantId);
            }
            catch (DbException dbEx)
            {
                throw new BillingException("Error while updating price plan", dbEx);
            }
        }

        /// <summary>
        /// Deletes the price plan.
        /// </summary>
        /// <param name="pricePlanId">The price plan id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <Exception cref="System.ArgumentException">when plan is not valid</Exception>
        public void DeletePricePlan(Guid pricePlanId, Guid tenantId)
        {
            Guard.NullGuid("pricePlanId", pricePlanId);
            Guard.NullGuid("tenantId", tenantId);
            try
            {
                IPricePlanDAL pricePlanDAL = DALImplementationFactory.Resolve<IPricePlanDAL>();

                //Do not allow to delete if the plan is already in use
                if (pricePlanDAL.IsPricePlanAssigned(pricePlanId))
                {
                    throw new ArgumentException("Price plan cannot be deleted. It's been used in tenant license!");
                }
                pricePlanDAL.Delete(pricePlanId, tenantId);
                // The cache entry is removed after the row is deleted.
                PricePlanCacheService.RemovePlanFromCache(pricePlanId, tenantId);
            }
            catch (DbException dbEx)
            {
                throw new BillingException("Error while deleting price plan", dbEx);
            }
        }

        /// <summary>
        /// Gets the price plans by package id.
        /// </summary>
        /// <param name="packageId">The package id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        public Dictionary<Guid, PricePlan> GetPricePlansByPackageId(Guid packageId, Guid tenantId)
        {
            Guard.NullGuid("packageId", packageId);
            Guard.NullGuid("tenantId", tenantId);
            try
            {
                return DALImplementationFactory.Resolve<IPricePlanDAL>().GetPricePlansByPackageId(packageId, tenantId);
            }
            catch (DbException dbEx)
            {
                throw new BillingException("Error while searching price plan", dbEx);
            }
        }

        /// <summary>
        /// Gets the name of the price plan of given tenant by.
        /// </summary>
        /// <param name="pricePlanId">The price plan id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        public PricePlan GetPricePlan(Guid pricePlanId, Guid tenantId)
        {
            Guard.NullGuid("pricePlanId", pricePlanId);
            Guard.NullGuid("tenantId", tenantId);
            try
            {
                //check in cache
                PricePlan plan = PricePlanCacheService.GetPlanFromCache(pricePlanId, tenantId);
                if (plan == null)
                {
                    //get from db
                    plan = DALImplementationFactory.Resolve<IPricePlanDAL>().GetPricePlan(pricePlanId, tenantId);

                    //add to cache
                    PricePlanCacheService.AddPlanToCache(plan);
                }

                return plan;
            }
            catch (DbException dbEx)
            {
                throw new BillingException("Error while fetching price plan", dbEx);
            }
        }

        /// <summary>
        /// Gets the price plans.
        /// </summary>
        /// <param name="pricePlanIds">The price plan ids.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        public Dictionary<Guid, PricePlan> GetPricePlans(Guid[] pricePlanIds, Guid tenantId)
        {
            Guard.NullOrEmptyEnumerable<Guid>("pricePlanIds", pricePlanIds);
            Guard.NullGuid("tenantId", tenantId);
            try
            {
                // This bulk lookup reads the database directly and does not use the plan cache.
                return DALImplementationFactory.Resolve<IPricePlanDAL>().GetPricePlans(pricePlanIds, tenantId);
            }
            catch (DbException dbEx)
            {
                throw new BillingException("Error while fetching price plan", dbEx);
            }
        }

        /// <summary>
        /// Valides the price plan.
        /// </summary>
        /// <param name="pricePlan">The price plan.</param>
        /// <exception cref="System.ArgumentException">If price is negative</exception>
        private static void ValidePricePlanDetails(PricePlan pricePlan)
        {
            Guard.NullOrEmpty("pricePlan.Name", pricePlan.Name, true);
            // Zero price is allowed; only negative values are rejected.
            if (pricePlan.Price < 0)
            {
                throw new ArgumentException("Price cannot be a negative value!");
            }
            // A plan without line items passes validation.
            if (pricePlan.LineItems != null && pricePlan.LineItems.Count > 0)
            {
                foreach (PricePlanLineItem item in pricePlan.LineItems)
                {
                    ValidatePricePlanLineItem(item);
                }
            }
        }

        /// <summary>
        /// Valides the price plan line item.
        /// </summary>
        /// <param name="lineitem">The lineitem.</param>
        /// <Exception cref="System.ArgumentException">if the line item is not valid</Exception>
        private static void ValidatePricePlanLineItem(PricePlanLineItem lineitem)
        {
            Guard.NullOrEmpty("LineItem.Name", lineitem.Name, true);
            Guard.Null("LineItem.PriceTable", lineitem.PriceTable, true);
            Guard.NullOrEmpty("LineItem.PriceTable.SlabMeterVariable", lineitem.PriceTable.SlabMeterVariable, true);
            Guard.NullOrEmpty("LineItem.PriceTable.CalculationType", lineitem.PriceTable.CalculationType, true);

            // Step pricing reads a second meter, so an acted-on variable is required.
            if (lineitem.PriceTable.CalculationType == BillingConstants.CalculationTypeConstants.StepPricing)
                if (string.IsNullOrEmpty(lineitem.PriceTable.ActedOnMeterVariable))
                    throw new ArgumentException("Acted on usage varaible is required!");
            if (lineitem.PriceTable.PriceSlabs != null)
            {
                foreach (PriceSlab slab in lineitem.PriceTable.PriceSlabs)
                {
                    // A slab with an open end compares false on both tests and is allowed; bounded
                    // slabs must have StartValue less than EndValue. Overlap between slabs is not
                    // checked.
                    if (slab.StartValue == slab.EndValue)
                    {
                        throw new ArgumentException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Slab StartValue '{0}' cannot be equal to EndValue '{1}'!", slab.StartValue, slab.EndValue));
                    }
                    if (slab.StartValue > slab.EndValue)
                    {
                        throw new ArgumentException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Slab StartValue '{0}' cannot be greater then EndValue '{1}'!", slab.StartValue, slab.EndValue));
                    }
                }
            }
        }
    }
}
