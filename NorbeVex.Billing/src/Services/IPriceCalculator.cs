/*
 * Declares the pricing contract that prices a plan line item for a tenant over a date range,
 * computes adjustment amounts and exposes usage amounts keyed by string.
 */
using System;
using System.Collections.Generic;

using NorbeVex.Billing.Model;

namespace NorbeVex.Billing.Services
{
    public interface IPriceCalculator
    {
        double Calculate(Guid tenantId, DateTime startDate, DateTime endDate, PricePlanLineItem pricePlanLineItem);

        /// <summary>
        /// Takes no arguments, so its result depends on state held by the implementation.
        /// </summary>
        Dictionary<string, double> GetUsageAmounts();

        double CalculateAdjustment(Guid tenantId, DateTime startDate, DateTime endDate, PricePlanLineItem lineItem, double amount);
    }
}
