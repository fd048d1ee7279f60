using System;
using System.Collections.Generic;
using NorbeVex.Billing.Model;
using System.Linq;

namespace NorbeVex.Billing.Services
{
    /// <summary>
    /// Step pricing calculator
    /// </summary>
    public class StepPricingCalculator : IPriceCalculator
    {
        /// <summary>
        /// Holds the meter readings of the last Calculate or CalculateAdjustment call, keyed by
        /// meter variable, so one instance shared across threads would mix the readings of
        /// concurrent calls.
        /// </summary>
        private Dictionary<string, double> _usages;
        /// <summary>
        /// Calculates the specified tenant id.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="startDate">The start date.</param>
        /// <param name="endDate">The end date.</param>
        /// <param name="pricePlanLineItem">The price plan line item.</param>
        /// <returns></returns>
        public double Calculate(Guid tenantId, DateTime startDate, DateTime endDate, Model.PricePlanLineItem pricePlanLineItem)
        {
            // A new dictionary per call keeps readings from an earlier line item out of
            // GetUsageAmounts.
            _usages = new Dictionary<string, double>();

            string slabMeterVariable = pricePlanLineItem.PriceTable.SlabMeterVariable;
            string actedOnMeterVariable = pricePlanLineItem.PriceTable.ActedOnMeterVariable;

            ICollection<PriceSlab> priceSlabs = pricePlanLineItem.PriceTable.PriceSlabs;

            double slabMeterAmount = 0;
            double actedOnMeterAmount = 0;
            // Both amounts start as the slab meter reading, so when the two variables are the same
            // the difference passed on is zero and the reading serves as both.
            slabMeterAmount = actedOnMeterAmount = BillingSchedulerHelper.GetMeteringUsage(tenantId.ToString(), slabMeterVariable, startDate, endDate);
            _usages.Add(slabMeterVariable, slabMeterAmount);
            // Reading the acted-on meter only when it differs avoids a second lookup and a
            // duplicate key in the dictionary, which Add would reject.
            if (slabMeterVariable != actedOnMeterVariable)
            {
                actedOnMeterAmount = BillingSchedulerHelper.GetMeteringUsage(tenantId.ToString(), actedOnMeterVariable, startDate, endDate);
                _usages.Add(actedOnMeterVariable, actedOnMeterAmount);
            }
            return CalculatePrice(slabMeterAmount, actedOnMeterAmount, pricePlanLineItem.PriceTable.FactorType, priceSlabs);
        }

        /// <summary>
        /// Calculates the adjustment.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="startDate">The start date.</param>
        /// <param name="endDate">The end date.</param>
        /// <param name="lineItem">The line item.</param>
        /// <param name="amount">The amount.</param>
        /// <returns></returns>
        public double CalculateAdjustment(Guid tenantId, DateTime startDate, DateTime endDate, PricePlanLineItem lineItem, double amount)
        {
            _usages = new Dictionary<string, double>();

            string slabMeterVariable = lineItem.PriceTable.SlabMeterVariable;
            string actedOnMeterVariable = lineItem.PriceTable.ActedOnMeterVariable;

            ICollection<PriceSlab> priceSlabs = lineItem.PriceTable.PriceSlabs;

            double slabMeterAmount = 0;
            double actedOnMeterAmount = 0;
            // The extra amount is added to each reading, so the recorded usages include the
            // adjustment.
            slabMeterAmount = actedOnMeterAmount = amount + BillingSchedulerHelper.GetMeteringUsage(tenantId.ToString(), slabMeterVariable, startDate, endDate);
            _usages.Add(slabMeterVariable, slabMeterAmount);
            if (slabMeterVariable != actedOnMeterVariable)
            {
                actedOnMeterAmount = amount + BillingSchedulerHelper.GetMeteringUsage(tenantId.ToString(), actedOnMeterVariable, startDate, endDate);
                _usages.Add(actedOnMeterVariable, actedOnMeterAmount);
            }
            // Unlike Calculate, the raw extra amount is passed as the slab amount, so slabs are
            // chosen from the difference between it and the acted-on total rather than between the
            // two meter readings.
            return CalculatePrice(amount, actedOnMeterAmount, lineItem.PriceTable.FactorType, priceSlabs);
        }
        /// <summary>
        /// Gets the usage amounts.
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, double> GetUsageAmounts()
        {
            return _usages;
        }
        /// <summary>
        /// Calculates the price.
        /// </summary>
        /// <param name="slabMeterAmount">The slab meter amount.</param>
        /// <param name="actedOnMeterAmount">The acted on meter amount.</param>
        /// <param name="factorType">Type of the factor.</param>
        /// <param name="priceSlabs">The price slabs.</param>
        /// <returns></returns>
        private static double CalculatePrice(double slabMeterAmount, double actedOnMeterAmount, FactorType factorType, ICollection<PriceSlab> priceSlabs)
        {
            // Slabs are selected by the absolute difference of the two amounts; with equal amounts
            // this is zero and pricing starts from the lowest slab.
            double meterValue = Math.Abs(slabMeterAmount - actedOnMeterAmount);
            double price = 0;
            // Slabs are visited in the collection's own order, so they must be stored in ascending
            // StartValue order for the running value to step through them correctly.
            for (int i = 0; i < priceSlabs.Count; i++)
            {
                PriceSlab slab = priceSlabs.ElementAt(i);
                //if the slab end value is equal to or greater than the calulated value, add the value
                if (slab.EndValue != null && meterValue > slab.EndValue)
                {
                    continue;
                }

                // The +1 lets a slab starting one unit above the value still match, e.g. a value
                // of 10 enters a slab starting at 11.
                if (meterValue + 1 >= slab.StartValue)
                {
                    if (slab.EndValue != null && meterValue > slab.EndValue)
                        continue;

                    double factor = slab.Factor;

                    // An open-ended slab takes everything that is left and ends the walk.
                    if (slab.EndValue == null)
                    {
                        // Each prices per unit of acted-on usage beyond the value; any other
                        // factor type adds the slab factor once as a flat charge.
                        price += (factorType == FactorType.Each ? Math.Abs(actedOnMeterAmount - meterValue) * factor : factor);
                        break;
                    }
                    // The walk stops in the first bounded slab that also covers the acted-on
                    // amount.
                    if (slab.EndValue != null && actedOnMeterAmount <= slab.EndValue)
                    {
                        price += (factorType == FactorType.Each ? Math.Abs(actedOnMeterAmount - meterValue) * factor : factor);
                        break;
                    }

                    // Otherwise the slab is charged up to its end and the value moves to EndValue,
                    // e.g. a value of 5 in a slab ending at 20 with factor 2 adds 30 and continues
                    // from 20.
                    price += factorType == FactorType.Each ? (double)(slab.EndValue - meterValue) * factor : factor;
                    meterValue += (double)(slab.EndValue - meterValue);
                }
            }
            return price;
        }
    }
}
