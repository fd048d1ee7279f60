/*
 * Prices a metered line item from a slab table. It reads the tenant's usage of the slab meter for
 * the period, then picks a factor from the slabs using either that usage or the usage of a
 * separate acted-on meter. The result is usage times factor, or the factor as a flat amount. Each
 * Calculate or CalculateAdjustment call replaces _usages with the usages it read, so
 * GetUsageAmounts reflects only the latest call on this instance.
 */
using System;
using System.Collections.Generic;
using NorbeVex.Billing.Model;

namespace NorbeVex.Billing.Services
{
    public class ThresholdPricingCalculator : IPriceCalculator
    {
        /// <summary>
        /// This is rebuilt on every call and shared by the instance, so two calls running at once
        /// on one instance overwrite each other's usages.
        /// </summary>
        private Dictionary<string, double> _usages;

        public double Calculate(Guid tenantId, DateTime startDate, DateTime endDate, PricePlanLineItem pricePlanLineItem)
        {
            _usages = new Dictionary<string, double>();
            string slabMeterVariable = pricePlanLineItem.PriceTable.SlabMeterVariable;
            string actedOnMeterVariable = pricePlanLineItem.PriceTable.ActedOnMeterVariable;
            ICollection<PriceSlab> slabs = pricePlanLineItem.PriceTable.PriceSlabs;

            double lineItemPrice = 0d;
            double slabFactor = 0d;
            double slabMeterUsage = BillingSchedulerHelper.GetMeteringUsage(tenantId.ToString(), slabMeterVariable, startDate, endDate);
            _usages.Add(slabMeterVariable, slabMeterUsage);

            // When no separate acted-on meter is set, or it names the slab meter itself, the slab
            // meter's usage selects the slab. This also keeps the same key from being added to
            // _usages twice.
            if (string.IsNullOrEmpty(actedOnMeterVariable) || slabMeterVariable == actedOnMeterVariable)
            {
                slabFactor = BillingSchedulerHelper.GetSlabFactor(slabMeterUsage, slabs);
            }
            else
            {
                double actedOnMeterUsage = BillingSchedulerHelper.GetMeteringUsage(tenantId.ToString(), actedOnMeterVariable, startDate, endDate);
                _usages.Add(actedOnMeterVariable, actedOnMeterUsage);

                slabFactor = BillingSchedulerHelper.GetSlabFactor(actedOnMeterUsage, slabs);
            }

            if (pricePlanLineItem.PriceTable.FactorType == FactorType.Each)
            {
                // Each multiplies usage by factor, for example 120 units at factor 0.5 gives 60.
                // Any other factor type uses the factor as the whole price for the period.
                lineItemPrice = slabMeterUsage * slabFactor;
            }
            else
            {
                lineItemPrice = slabFactor;
            }

            return Math.Round(lineItemPrice, BillingConstants.RoundDecimals);
        }

        public double CalculateAdjustment(Guid tenantId, DateTime startDate, DateTime endDate, PricePlanLineItem lineItem, double amount)
        {
            _usages = new Dictionary<string, double>();
            string slabMeterVariable = lineItem.PriceTable.SlabMeterVariable;
            string actedOnMeterVariable = lineItem.PriceTable.ActedOnMeterVariable;
            ICollection<PriceSlab> slabs = lineItem.PriceTable.PriceSlabs;

            double lineItemPrice = 0d;
            double slabFactor = 0d;
            // The adjustment amount is added to metered usage before slab selection, so an amount
            // of 10 with 100 metered selects the slab for 110.
            double slabMeterUsage = amount + BillingSchedulerHelper.GetMeteringUsage(tenantId.ToString(), slabMeterVariable, startDate, endDate);
            _usages.Add(slabMeterVariable, slabMeterUsage);

            if (string.IsNullOrEmpty(actedOnMeterVariable) || slabMeterVariable == actedOnMeterVariable)
            {
                slabFactor = BillingSchedulerHelper.GetSlabFactor(slabMeterUsage, slabs);
            }
            else
            {
                double actedOnMeterUsage = amount + BillingSchedulerHelper.GetMeteringUsage(tenantId.ToString(), actedOnMeterVariable, startDate, endDate);
                _usages.Add(actedOnMeterVariable, actedOnMeterUsage);

                slabFactor = BillingSchedulerHelper.GetSlabFactor(actedOnMeterUsage, slabs);
            }

            if (lineItem.PriceTable.FactorType == FactorType.Each)
            {
                // Only the adjustment amount is priced, not total usage: in the example above, 10
                // times the factor chosen for 110.
                lineItemPrice = amount * slabFactor;
            }
            else
            {
                lineItemPrice = slabFactor;
            }

            return Math.Round(lineItemPrice, BillingConstants.RoundDecimals);
        }

        /// <summary>
        /// Returns null if no calculation has run on this instance yet.
        /// </summary>
        public Dictionary<string, double> GetUsageAmounts()
        {
            return _usages;
        }
    }
}
