/*
 * Builds or rebuilds a postpaid invoice for one tenant and billing period from the tenant's
 * license history. Generate clamps the period to the license that started most recently. When the
 * charge date is not in the past, it reuses a stored invoice for the period start, and it returns
 * a paid one untouched. Otherwise the line items are rebuilt: CalculateLicenseCost adds a prorated
 * plan charge, usage charges and a trial credit for the latest license.
 * UpdateInvoiceWithRemainingLicenses repeats this for each older overlapping license with upgrade
 * set, which drops cumulative meters. User-added items survive the rebuild.
 */
using NorbeVex.Billing.DAL;
using NorbeVex.Billing.Model;
using NorbeVex.Billing.ServiceContracts;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Library.Helpers;
using NorbeVex.Model.LicenseManagement;
using NorbeVex.ServiceContracts.LicenseManagement;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Web;

namespace NorbeVex.Billing.Services
{
    /// <summary>
    /// The Invoice Generator Class
    /// </summary>
    class PostpaidBiller : IBiller
    {
        /// <summary>
        /// Holds the model from the latest Generate call; the static helpers take their inputs as
        /// parameters instead.
        /// </summary>
        private BillModel Model { get; set; }

        /// <summary>
        /// Builds the invoice.
        /// </summary>
        /// <returns>The invoice.</returns>
        public Invoice Generate(BillModel model)
        {
            this.Model = model;

            // Adjustment invoices are not built here, and null tells the caller there is nothing
            // to bill.
            if (model.IsAdjustmentInvoice)
            {
                return null;
            }

            string tenantId = model.TenantInfo.TenantDetails.TenantCode;
            // Both ids must be Guid strings, or Guid.Parse throws a FormatException before any
            // billing work starts.
            Guid parentTenantId = Guid.Parse(model.TenantInfo.TenantDetails.ParentTenantId);
            Guid tenantIdG = Guid.Parse(tenantId);
            PricePlan pricePlan = model.Plan;

            BillFrequency frequency = pricePlan.BillFrequency;
            DateTime startDate = model.StartDate;
            DateTime endDate = model.EndDate;
            DateTime chargeDate = model.ChargeDate;

            // A period that ends before it starts is logged as a tenant added this month, and no
            // invoice is made.
            if (endDate < startDate)
            {
                Logger.Trace("Tenant {0} was added this month only. So not generating bill.", tenantId);
                return null;
            }

            // Get the list of valid license for the period
            List<TenantLicense> billableLicenses = GetBillableTenantLicenses(tenantId, startDate, endDate, frequency);

            // An empty result is an error, not a skip: at least one priced license must overlap
            // the period.
            if (billableLicenses == null || billableLicenses.Count == 0)
            {
                throw new BillingException(string.Format(CultureInfo.InvariantCulture,
                    "No billable license found for the period {0} to {1}. Tenant Id: {2}", startDate, endDate, tenantId));
            }

            // The list is ordered newest ValidityStart first, so this is the latest license.
            // Removing it leaves only older licenses for UpdateInvoiceWithRemainingLicenses.
            TenantLicense tenantLicense = billableLicenses.First();
            billableLicenses.Remove(tenantLicense);

            // The start moves to the license start only when no older license remains to cover the
            // earlier days. Example: for a period of 1 to 31 March and a single license from 10
            // March, billing starts on 10 March. If an older license also exists, billing keeps 1
            // March.
            if (startDate < tenantLicense.ValidityStart && billableLicenses.Count == 0)
            {
                startDate = tenantLicense.ValidityStart;
            }

            if (tenantLicense.ValidityEnd != null && endDate > tenantLicense.ValidityEnd.Value)
            {
                endDate = tenantLicense.ValidityEnd.Value;
            }

            // No invoice is made when the clamped period has zero length or the latest license
            // ended before the current time.
            if (startDate == endDate || (tenantLicense.ValidityEnd != null && tenantLicense.ValidityEnd.Value < DateTime.Now))
            {
                return null;
            }

            Invoice invoice = null;

            // A stored invoice is looked up only when the charge date is today or later. For a
            // past charge date, invoice stays null and a new one is built.
            if (chargeDate >= System.DateTime.Today)
            {
                invoice = DALImplementationFactory.Resolve<IInvoiceDAL>().GetInvoice(tenantIdG, startDate);
            }

            // A paid invoice is returned as it is, without recalculating its items.
            if (invoice != null && invoice.InvoiceStatus == InvoiceStatus.Paid)
            {
                return invoice;
            }

            // User-added items are copied out before LineItems is cleared below, so they can be
            // put back after the computed items.
            var userAddeedLineItems = invoice != null && invoice.LineItems != null ? invoice.LineItems.Where(x => x.IsUserAdded).ToList() : new List<InvoiceLineItem>();

            // A new invoice starts as Current with empty item and payment lists. An existing one
            // keeps its Id, payments, memo and status.
            Invoice invoiceDetails = invoice ?? new Invoice
            {
                TenantId = tenantIdG,
                LineItems = new List<InvoiceLineItem>(),
                Payments = new List<InvoicePayment>(),
                InvoiceStatus = InvoiceStatus.Current,
            };

            invoiceDetails.ParentTenantId = parentTenantId;
            invoiceDetails.PackageId = Guid.Parse(tenantLicense.PackageId);
            invoiceDetails.PricePlanId = pricePlan.Id;
            invoiceDetails.BillFrequency = pricePlan.BillFrequency;
            invoiceDetails.StartDate = startDate;
            invoiceDetails.EndDate = endDate;
            // InvoiceDate is the generation time, DueDate is the charge date, and NextInvoiceDate
            // is derived from the charge date by the bill frequency.
            invoiceDetails.InvoiceDate = DateTime.Now;
            invoiceDetails.DueDate = chargeDate;
            invoiceDetails.NextInvoiceDate = BillingSchedulerHelper.GetInvoiceEndDate(frequency, chargeDate);
            invoiceDetails.PendingBalance = 0;
            // Clearing removes computed items from an earlier run, so regenerating the same
            // invoice does not duplicate them.
            invoiceDetails.LineItems.Clear();

            // The default note is applied only when the invoice has no memo yet. It is
            // HTML-decoded so that entities in the constant become plain characters.
            if (string.IsNullOrEmpty(invoiceDetails.Memo) && !string.IsNullOrEmpty(BillingConstants.DefaultInvoiceNote))
            {
                invoiceDetails.Memo = HttpUtility.HtmlDecode(BillingConstants.DefaultInvoiceNote);
            }

            // The latest license is priced with the model's plan first; older licenses follow,
            // each priced with its own plan.
            CalculateLicenseCost(invoiceDetails, tenantLicense, pricePlan);
            UpdateInvoiceWithRemainingLicenses(invoiceDetails, billableLicenses);

            // Add the user added line items to the invoice
            foreach (InvoiceLineItem userAddeedLineItem in userAddeedLineItems)
            {
                invoiceDetails.LineItems.Add(userAddeedLineItem);
            }

            // Stamps the invoice, parent tenant and tenant ids on every item, including the
            // restored user items and the items built for older licenses.
            foreach (var lineItem in invoiceDetails.LineItems)
            {
                lineItem.InvoiceId = invoiceDetails.Id;
                lineItem.ParentTenantId = invoiceDetails.ParentTenantId;
                lineItem.TenantId = invoiceDetails.TenantId;
            }

            return invoiceDetails;
        }

        /// <summary>
        /// Gets the billable tenant licenses.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="startDate">The start date.</param>
        /// <param name="endDate">The end date.</param>
        /// <returns>The list of licenses.</returns>
        private static List<TenantLicense> GetBillableTenantLicenses(
            string tenantId,
            DateTime startDate,
            DateTime endDate,
            BillFrequency frequency)
        {
            // Get the list of valid license for the period
            List<TenantLicense> tenantLicenses = ServiceLocator.Resolve<ILicenseService>().GetTenantLicenseHistory(tenantId)
                .OrderByDescending(x => x.ValidityStart).Where(x => !string.IsNullOrEmpty(x.PricePlanId)).ToList();

            // Before this loop, the history is filtered to licenses that have a price plan id and
            // ordered by ValidityStart descending. The loop keeps that order.
            List<TenantLicense> billableLicenses = new List<TenantLicense>();
            foreach (TenantLicense tenantLicense in tenantLicenses)
            {
                // ValidityStart cannot be both after and before startDate, so this condition only
                // skips licenses that start after endDate. Example: for a period of 1 to 31 March,
                // a license from 2 April is skipped, while licenses from 15 March or 1 January are
                // kept.
                if (tenantLicense.ValidityStart > startDate && (tenantLicense.ValidityStart < startDate || tenantLicense.ValidityStart > endDate))
                {
                    continue;
                }
                if (tenantLicense.ValidityEnd != null)
                {
                    // Licenses that ended before the period began are skipped, but one ending
                    // exactly on startDate is kept.
                    if (tenantLicense.ValidityEnd.Value < startDate)
                    {
                        continue;
                    }
                }

                billableLicenses.Add(tenantLicense);
            }

            return billableLicenses;
        }

        /// <summary>
        /// Gets the base line item with the amount for the number of days in the period.
        /// </summary>
        /// <param name="tenantLicense">The tenant license.</param>
        /// <param name="pricePlan">The price plan.</param>
        /// <param name="startDate">The start date.</param>
        /// <param name="endDate">The end date.</param>
        private static InvoiceLineItem GetBaseLineItemWithProRated(
            TenantLicense tenantLicense,
            PricePlan pricePlan,
            DateTime startDate,
            DateTime endDate)
        {
            // The plan item is named after the package and plan and covers the sub-period that
            // CalculateLicenseCost has already clamped to the license.
            InvoiceLineItem lineItem = new InvoiceLineItem
            {
                Name = string.Format(CultureInfo.InvariantCulture, "{0} - {1}", tenantLicense.PackageName, pricePlan.Name),
                Description = string.Format(
                    CultureInfo.InvariantCulture,
                    "Period: {0} to {1}",
                    startDate.ToString(DateTimeHelper.GetDateFormat()),
                    endDate.ToString(DateTimeHelper.GetDateFormat())),
                TenantId = Guid.Parse(tenantLicense.TenantId),
                Type = "Plan"
            };

            // The plan price is multiplied by the quantity the helper derives from the bill
            // frequency and the dates. Example: a price of 30 with a quantity of 0.5 gives 15,
            // rounded to BillingConstants.RoundDecimals.
            double daysQty = BillingSchedulerHelper.GetDaysQuantity(pricePlan.BillFrequency, startDate, endDate);
            double actualAmount = pricePlan.Price * daysQty;

            lineItem.Amount = Math.Round(actualAmount, BillingConstants.RoundDecimals);
            return lineItem;
        }

        /// <summary>
        /// Gets the invoice line items.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="startDate">The start date.</param>
        /// <param name="endDate">The end date.</param>
        /// <param name="priceLineItems">The price line items.</param>
        /// <returns>The line items.</returns>
        private static List<InvoiceLineItem> GetInvoiceLineItems(
            Guid tenantId,
            DateTime startDate,
            DateTime endDate,
            ICollection<PricePlanLineItem> priceLineItems)
        {
            // Produces one usage item for each price plan line item, in the collection's order.
            List<InvoiceLineItem> invoiceLineItems = new List<InvoiceLineItem>();

            foreach (PricePlanLineItem pricePlanLineItem in priceLineItems)
            {
                string calcType = pricePlanLineItem.PriceTable.CalculationType;

                InvoiceLineItem lineItem = new InvoiceLineItem
                {
                    Name = pricePlanLineItem.Name,
                    Description = pricePlanLineItem.Description,
                    TenantId = tenantId,
                    Type = "Usage"
                };

                // The calculator is chosen by the price table's calculation type and returns the
                // amount for this tenant and these dates.
                IPriceCalculator priceCalculator = BillLineItemPriceCalculatorFactory.GetPriceCalculator(calcType);
                double amount = priceCalculator.Calculate(
                    tenantId,
                    startDate,
                    endDate,
                    pricePlanLineItem);

                // Quantity is fixed at 1, so the item amount equals the calculator's amount.
                double quantity = 1;

                lineItem.Amount = amount * quantity;

                // Usage amounts are read right after Calculate, so they describe this line item's
                // calculation.
                var usageAmounts = priceCalculator.GetUsageAmounts();

                if (usageAmounts != null && usageAmounts.Count > 0)
                {
                    StringBuilder sb = new StringBuilder();
                    foreach (var usage in usageAmounts)
                    {
                        // Each usage entry is written as key, count, unit or units, then the start
                        // and end dates, ending with a semicolon. Example: key Users with a count
                        // of 3 gives "Users: 3 units:" followed by the dates, and a count of 1
                        // gives "unit".
                        sb.AppendFormat(
                            CultureInfo.InvariantCulture,
                            "{0}: {1} unit{2}:{3}:{4};",
                            usage.Key,
                            usage.Value,
                            usage.Value > 1 ? "s" : string.Empty,
                            startDate.ToString(DateTimeHelper.GetDateFormat()),
                            endDate.ToString(DateTimeHelper.GetDateFormat()));
                    }

                    // The last semicolon is removed; the non-empty check above guarantees that
                    // there is one.
                    lineItem.Usage = sb.Remove(sb.Length - 1, 1).ToString();
                }

                invoiceLineItems.Add(lineItem);
            }

            return invoiceLineItems;
        }

        /// <summary>
        /// Applies the trial adjustments.
        /// </summary>
        /// <param name="tenantLicense">The tenant license.</param>
        /// <param name="invoiceDetails">The invoice details.</param>
        /// <param name="pricePlan">The pricePlan.</param>
        /// <param name="upgrade">Is upgrade.</param>
        private static void ApplyTrialAdjustments(
            TenantLicense tenantLicense,
            Invoice invoiceDetails,
            PricePlan pricePlan,
            bool upgrade = false)
        {
            // No credit is added when the license has no trial, or when its trial ended on or
            // before the invoice start.
            if (tenantLicense.TrialEndDate == null || tenantLicense.TrialEndDate.Value <= invoiceDetails.StartDate)
            {
                return;
            }

            // The trial window runs from the later of the invoice start and the license start to
            // the earliest of the trial end, the invoice end and the license end.
            DateTime startDate = invoiceDetails.StartDate;

            if (tenantLicense.ValidityStart > startDate)
            {
                startDate = tenantLicense.ValidityStart;
            }

            DateTime endDate = tenantLicense.TrialEndDate.Value > invoiceDetails.EndDate ? invoiceDetails.EndDate : tenantLicense.TrialEndDate.Value;

            if (tenantLicense.ValidityEnd != null && endDate > tenantLicense.ValidityEnd.Value)
            {
                endDate = tenantLicense.ValidityEnd.Value;
            }

            double daysQty = BillingSchedulerHelper.GetDaysQuantity(pricePlan.BillFrequency, startDate, endDate);
            // The credit repeats the plan charge for the trial window and adds the usage charges
            // for the same window. Example: price 30, quantity 0.5 and usage of 5 give a line of
            // -20.
            double baseAmount = daysQty * pricePlan.Price;

            if (pricePlan.LineItems != null && pricePlan.LineItems.Count > 0)
            {
                // For an older license, only non-cumulative items are credited, the same set
                // CalculateLicenseCost uses for it.
                var applicableLineItems = upgrade
                    ? GetNonCumulativeLineItems(tenantLicense, pricePlan.LineItems)
                    : pricePlan.LineItems;

                var invoiceLineItems = GetInvoiceLineItems(Guid.Parse(tenantLicense.TenantId),
                    startDate, endDate, applicableLineItems);

                baseAmount += invoiceLineItems.Sum(x => x.Amount);
            }

            // The credit is stored as a negative amount, rounded, with type Trial.
            InvoiceLineItem lineItem = new InvoiceLineItem
            {
                Name = string.Format(CultureInfo.InvariantCulture, "Trial period adjustments"),
                Description = string.Format(
                    CultureInfo.InvariantCulture,
                    "Period: {0} to {1}",
                    startDate.ToString(DateTimeHelper.GetDateFormat()),
                    endDate.ToString(DateTimeHelper.GetDateFormat())),
                Amount = -Math.Round(baseAmount, BillingConstants.RoundDecimals),
                Type = "Trial",
                InvoiceId = invoiceDetails.Id,
                TenantId = invoiceDetails.TenantId
            };

            invoiceDetails.LineItems.Add(lineItem);
        }

        /// <summary>
        /// Updates the invoice with remaining licenses.
        /// </summary>
        /// <param name="invoiceDetails">The invoice details.</param>
        /// <param name="billableLicenses">The billable licenses.</param>
        private static void UpdateInvoiceWithRemainingLicenses(Invoice invoiceDetails, List<TenantLicense> billableLicenses)
        {
            if (billableLicenses.Count == 0)
            {
                return;
            }

            var billingPlanService = ServiceLocator.Resolve<IBillingPlanService>();
            Guid parentTenantId = invoiceDetails.ParentTenantId;

            foreach (TenantLicense tenantLicense in billableLicenses)
            {
                // Each older license is priced with the plan named by its own PricePlanId under
                // the parent tenant, not with the model's plan, and is passed as an upgrade.
                PricePlan pricePlan = billingPlanService.GetPricePlan(Guid.Parse(tenantLicense.PricePlanId), parentTenantId);
                CalculateLicenseCost(invoiceDetails, tenantLicense, pricePlan, true);
            }
        }

        /// <summary>
        /// Calculates the license cost.
        /// </summary>
        /// <param name="invoiceDetails">The invoice details.</param>
        /// <param name="tenantLicense">The tenant license.</param>
        /// <param name="pricePlan">The pricePlan.</param>
        /// <param name="upgrade">Is upgrade.</param>
        private static void CalculateLicenseCost(
            Invoice invoiceDetails,
            TenantLicense tenantLicense,
            PricePlan pricePlan,
            bool upgrade = false)
        {
            // The charged sub-period is the overlap of the license validity and the invoice
            // period: the later of the two starts and the earlier of the two ends. An open license
            // end counts as the invoice end.
            DateTime startDate = tenantLicense.ValidityStart > invoiceDetails.StartDate
                ? tenantLicense.ValidityStart
                : invoiceDetails.StartDate;

            DateTime endDate = tenantLicense.ValidityEnd != null
                               && tenantLicense.ValidityEnd.Value < invoiceDetails.EndDate
                                   ? tenantLicense.ValidityEnd.Value
                                   : invoiceDetails.EndDate;

            // The prorated plan charge is added for every license, even one without usage data.
            InvoiceLineItem baseLineItem = GetBaseLineItemWithProRated(tenantLicense, pricePlan, startDate, endDate);

            invoiceDetails.LineItems.Add(baseLineItem);

            // Usage items are added only when the license has usage details and the plan defines
            // line items.
            if (tenantLicense.LicenseUsageDetails != null
                && tenantLicense.LicenseUsageDetails.Count > 0
                && pricePlan.LineItems != null
                && pricePlan.LineItems.Count > 0)
            {
                var applicableLineItems = upgrade
                    ? GetNonCumulativeLineItems(tenantLicense, pricePlan.LineItems)
                    : pricePlan.LineItems;

                var lineItems = GetInvoiceLineItems(
                    invoiceDetails.TenantId,
                    startDate,
                    endDate,
                    applicableLineItems);

                lineItems.ForEach(lineItem =>
                {
                    invoiceDetails.LineItems.Add(lineItem);
                });
            }

            // The trial credit follows the charges and takes the same upgrade flag, so it uses the
            // same set of line items.
            ApplyTrialAdjustments(tenantLicense, invoiceDetails, pricePlan, upgrade);
        }

        /// <summary>
        /// Gets the non cumulative line items.
        /// </summary>
        /// <param name="tenantLicense">The tenant license.</param>
        /// <param name="lineItems">The line items.</param>
        private static ICollection<PricePlanLineItem> GetNonCumulativeLineItems(TenantLicense tenantLicense,
            ICollection<PricePlanLineItem> lineItems)
        {
            // Usage details are looked up by meter variable name. Without any details, every line
            // item applies.
            var usageDetails = tenantLicense.LicenseUsageDetails;

            if (usageDetails == null || usageDetails.Count == 0)
            {
                return lineItems;
            }

            var applicableLineItems = new List<PricePlanLineItem>();

            foreach (var item in lineItems)
            {
                // An item is dropped when either its slab meter or its acted-on meter is marked
                // CUMULATIVE, compared case-insensitively. Meters that are missing from the
                // details do not exclude an item.
                if (usageDetails.ContainsKey(item.PriceTable.SlabMeterVariable)
                    && usageDetails[item.PriceTable.SlabMeterVariable].UsageTypeName.Equals("CUMULATIVE",
                        StringComparison.OrdinalIgnoreCase))
                    continue;

                if (usageDetails.ContainsKey(item.PriceTable.ActedOnMeterVariable)
                    && usageDetails[item.PriceTable.ActedOnMeterVariable].UsageTypeName.Equals("CUMULATIVE",
                        StringComparison.OrdinalIgnoreCase))
                    continue;

                applicableLineItems.Add(item);
            }

            return applicableLineItems;
        }
    }
}
