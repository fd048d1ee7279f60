/*
 * Builds prepaid invoices for one tenant from a BillModel. Generate either hands usage-adjustment
 * requests to GenerateAdjustmentInvoice, or clamps the proposed period to the license's start,
 * trial end and validity end. It then reuses any stored invoice for that start date as a template
 * and fills it with a prorated plan charge plus metered usage charges. When a previous invoice
 * exists, the tenant's license history decides between an unchanged renewal and the upgrade path,
 * which restarts the period at the new license start and credits the unused share of earlier
 * invoices. Credits from earlier invoices and adjustment invoices travel as negative "Adjustment"
 * line items, and user-added items are appended last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using NorbeVex.Billing.Model;
using NorbeVex.Library;
using NorbeVex.ServiceContracts.LicenseManagement;
using NorbeVex.Model.LicenseManagement;
using NorbeVex.Model.TenantManagement;
using NorbeVex.ServiceContracts.TenantManagement;
using NorbeVex.Billing.ServiceContracts;
using NorbeVex.Library.Helpers;
using System.Globalization;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Billing.DAL;

namespace NorbeVex.Billing.Services
{
    /// <summary>
    /// Biller to generate prepaid invoices
    /// </summary> 
    internal class PrepaidBiller : IBiller
    {
        #region Private Properties

        /// <summary>
        /// Gets or sets Model
        /// </summary>
        private BillModel Model { get; set; }

        #endregion

        /// <summary>
        /// Generates the invoice
        /// </summary>
        /// <param name="model">The model.</param>
        /// <returns></returns>
        public Invoice Generate(BillModel model)
        {
            this.Model = model;

            // Adjustment requests bypass all of the period clamping and license-history comparison
            // below and build a separate invoice instead.
            if (model.IsAdjustmentInvoice)
            {
                return GenerateAdjustmentInvoice(model);
            }

            //Validate the tenant validation date
            if (model.License.ValidityEnd.HasValue)
            {
                // The comparison uses local DateTime.Now, so a license whose validity has already
                // ended produces a null result rather than an invoice.
                if (model.License.ValidityEnd.Value < DateTime.Now)
                {
                    return null;
                }
            }

            // Both identifiers go through Guid.Parse, which throws FormatException unless the
            // tenant code and parent tenant id strings are GUIDs.
            string tenantCode = model.TenantInfo.TenantDetails.TenantCode;

            Guid parentTenantId = Guid.Parse(model.TenantInfo.TenantDetails.ParentTenantId),
                 tenantId = Guid.Parse(tenantCode);

            IInvoiceDAL invoiceDal = DALImplementationFactory.Resolve<IInvoiceDAL>();

            //For all adjustment and credit invoice, update the last prev invoice
            //If there are several adjustment invoice generated between prev invoice start date and end date
            bool updatePrevAdjustmentInvoice = true;

            PricePlan pricePlan = model.Plan;

            //Get dates
            BillFrequency frequency = pricePlan.BillFrequency;

            // The model's dates are only a proposal; AssignDates may move all three before
            // anything is billed.
            DateTime startDate = model.StartDate,
                     endDate = model.EndDate,
                     chargeDate = model.ChargeDate;

            TenantLicense tenantLicense = model.License;

            // AssignDates must run before the invoice lookup, because the stored invoice is found
            // by the adjusted start date.
            AssignDates(frequency, ref startDate, ref endDate, ref chargeDate, tenantLicense);

            //Check whether the invoice has already generated or not
            if (startDate == endDate)
            {
                // AssignDates can only leave an empty period when the model's start and end were
                // already equal and no rule moved them. It can also leave one when a start was
                // moved and the frequency is none of the four that GetInvoiceEndDate handles;
                // either case returns null.
                return null;
            }

            // An invoice already stored for this tenant and start date becomes the template. Its
            // id, number, status and memo are kept, while its line items are rebuilt from scratch.
            Invoice oldInvoice = invoiceDal.GetInvoice(tenantId, startDate);

            // Only items flagged IsUserAdded survive regeneration; they are captured here before
            // InitializeInvoiceDetails gives the invoice an empty item list, and re-added at the
            // end.
            List<InvoiceLineItem> userAddedLineItems = oldInvoice != null && oldInvoice.LineItems != null
                                                    ? oldInvoice.LineItems.Where(x => x.IsUserAdded).ToList() : new List<InvoiceLineItem>();

            Invoice invoiceDetails = InitializeInvoiceDetails(parentTenantId, tenantId, pricePlan, startDate, endDate, chargeDate, tenantLicense, oldInvoice);

            //Add main license line item charge
            Invoice prevInvoice = model.PreviousInvoice;

            // With a previous invoice, usage is charged over that invoice's period; without one,
            // it is charged over the frequency-length span ending at startDate.
            AddMainLicenseCharge(pricePlan, startDate, endDate, tenantLicense, invoiceDetails, prevInvoice);

            if (prevInvoice != null)
            {
                //For upgrade and downgrade process, the prev package license start and end date changes
                List<TenantLicense> billableLicenses = GetBillableTenantLicenses(
                    tenantCode, prevInvoice.StartDate, prevInvoice.EndDate, prevInvoice.BillFrequency);

                if (billableLicenses != null)
                {
                    // The history is sorted by ValidityStart descending, so this is the most
                    // recently started license overlapping the previous period. First() needs at
                    // least one such license and throws InvalidOperationException on an empty
                    // list.
                    TenantLicense lastLicense = billableLicenses.First();

                    if (billableLicenses.Count != 1 ||
                        lastLicense.TenantLicenseCode != tenantLicense.TenantLicenseCode ||
                        lastLicense.PricePlanId != tenantLicense.PricePlanId ||
                        lastLicense.ValidityStart != tenantLicense.ValidityStart)
                    {
                        // More than one overlapping license, or a different license code, plan or
                        // start, means the license changed. The upgrade path then rewrites the
                        // dates and line items, and returns false when it has already credited
                        // adjustment invoices itself.
                        updatePrevAdjustmentInvoice = CalcualateUpgradeScenario(model, tenantId, invoiceDal, pricePlan, ref startDate, ref endDate, ref chargeDate, tenantLicense, invoiceDetails, prevInvoice);
                    }
                    else if (oldInvoice != null && (oldInvoice.InvoiceStatus == InvoiceStatus.Paid || oldInvoice.InvoiceStatus == InvoiceStatus.UnPaid))
                    {
                        //No changes to prepaid license so do not update the invoice
                        return oldInvoice;
                    }
                }

                // This is reached after the upgrade path and after an unchanged license whose
                // stored invoice is neither Paid nor UnPaid (or absent); the flag stops a second
                // credit for adjustment invoices the upgrade path already prorated.
                DoAdjustments(invoiceDal, updatePrevAdjustmentInvoice, invoiceDetails, prevInvoice);
            }

            // Running last ensures the computed items and the carried-over user items all receive
            // this invoice's id and tenant ids.
            UpdateInvoiceWithTenantIdAndUserLineItems(userAddedLineItems, invoiceDetails);

            return invoiceDetails;
        }

        /// <summary>
        /// Assigns the dates.
        /// </summary>
        /// <param name="frequency">The frequency.</param>
        /// <param name="startDate">The start date.</param>
        /// <param name="endDate">The end date.</param>
        /// <param name="chargeDate">The charge date.</param>
        /// <param name="tenantLicense">The tenant license.</param>
        private static void AssignDates(BillFrequency frequency, ref DateTime startDate, ref DateTime endDate, ref DateTime chargeDate, TenantLicense tenantLicense)
        {
            // The order matters: license start is applied first and trial end second, so a trial
            // ending after the license start wins. Each move resets the charge date and recomputes
            // the end from the frequency. Example, monthly: proposed start day 0, license start
            // day 10, trial end day 24 gives start day 24 and end one month later.
            if (tenantLicense.ValidityStart > startDate)
            {
                chargeDate = startDate = tenantLicense.ValidityStart;
                endDate = GetInvoiceEndDate(frequency, startDate);
            }

            if (tenantLicense.TrialEndDate.HasValue)
            {
                if (tenantLicense.TrialEndDate.Value > startDate)
                {
                    chargeDate = startDate = tenantLicense.TrialEndDate.Value;
                    endDate = GetInvoiceEndDate(frequency, startDate);
                }
            }

            if (tenantLicense.ValidityEnd.HasValue)
            {
                // Validity end can only shorten the period, and only when it falls strictly
                // between start and end; an end at or before start leaves the dates as they are.
                if (tenantLicense.ValidityEnd.Value > startDate)
                {
                    if (tenantLicense.ValidityEnd.Value < endDate)
                    {
                        endDate = tenantLicense.ValidityEnd.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Dos the adjustments.
        /// </summary>
        /// <param name="invoiceDal">The invoice dal.</param>
        /// <param name="updatePrevAdjustmentInvoice">if set to <c>true</c> [update previous adjustment invoice].</param>
        /// <param name="invoiceDetails">The invoice details.</param>
        /// <param name="prevInvoice">The previous invoice.</param>
        private static void DoAdjustments(IInvoiceDAL invoiceDal, bool updatePrevAdjustmentInvoice, Invoice invoiceDetails, Invoice prevInvoice)
        {
            //Add adjustment line items for negative amount
            if (prevInvoice.Amount < 0)
            {
                // A previous invoice with a negative total is a credit, so it is carried over with
                // the same negative amount and reduces this invoice.
                InvoiceLineItem lineItem = new InvoiceLineItem()
                {
                    Name = string.Format(CultureInfo.InvariantCulture, "Adjustments No#{0}", prevInvoice.InvoiceNo),
                    Description = string.Format(CultureInfo.InvariantCulture, "Period: {0} to {1}",
                        prevInvoice.StartDate.ToString(DateTimeHelper.GetDateFormat()), prevInvoice.EndDate.ToString(DateTimeHelper.GetDateFormat())),
                    Type = "Adjustment",
                    Amount = prevInvoice.Amount
                };

                invoiceDetails.LineItems.Add(lineItem);
            }

            //For downgrade license, after upgrade license
            if (updatePrevAdjustmentInvoice)
            {
                // Only the adjustment invoice with the latest StartDate inside the previous period
                // is considered, and only a negative one is carried; the upgrade path instead
                // prorates every one it finds.
                List<Invoice> adjustments = invoiceDal.GetAdjustmentInvoices(invoiceDetails.TenantId, prevInvoice.StartDate, prevInvoice.EndDate);

                Invoice adjustmentInvoice = adjustments != null ? adjustments.OrderByDescending(x => x.StartDate).FirstOrDefault() : null;

                if (adjustmentInvoice != null && adjustmentInvoice.Amount < 0)
                {
                    InvoiceLineItem lineItem = new InvoiceLineItem()
                    {
                        Name = string.Format(CultureInfo.InvariantCulture, "Adjustments No#{0}", adjustmentInvoice.InvoiceNo),
                        Type = "Adjustment",
                        Amount = adjustmentInvoice.Amount
                    };

                    invoiceDetails.LineItems.Add(lineItem);
                }
            }
        }

        /// <summary>
        /// Updates the invoice with tenant id and user line items.
        /// </summary>
        /// <param name="userAddedLineItems">The user added line items.</param>
        /// <param name="invoiceDetails">The invoice details.</param>
        private static void UpdateInvoiceWithTenantIdAndUserLineItems(ICollection<InvoiceLineItem> userAddedLineItems, Invoice invoiceDetails)
        {
            //Add User Added Line Items
            foreach (InvoiceLineItem lineItem in userAddedLineItems)
            {
                // User items go after the computed ones, keeping plan and usage items first in the
                // list.
                invoiceDetails.LineItems.Add(lineItem);
            }

            //Update Invoice Id and Tenant Ids
            foreach (InvoiceLineItem lineItem in invoiceDetails.LineItems)
            {
                // After the upgrade path the Id is Guid.Empty, so every item, including
                // carried-over user items, receives the empty id.
                lineItem.InvoiceId = invoiceDetails.Id;
                lineItem.ParentTenantId = invoiceDetails.ParentTenantId;
                lineItem.TenantId = invoiceDetails.TenantId;
            }
        }

        /// <summary>
        /// Calcualates the upgrade scenario.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="TenantId">The tenant id.</param>
        /// <param name="invoiceDal">The invoice dal.</param>
        /// <param name="pricePlan">The price plan.</param>
        /// <param name="startDate">The start date.</param>
        /// <param name="endDate">The end date.</param>
        /// <param name="chargeDate">The charge date.</param>
        /// <param name="tenantLicense">The tenant license.</param>
        /// <param name="invoiceDetails">The invoice details.</param>
        /// <param name="prevInvoice">The previous invoice.</param>
        /// <returns></returns>
        private static bool CalcualateUpgradeScenario(BillModel model,
            Guid TenantId,
            IInvoiceDAL invoiceDal,            
            PricePlan pricePlan, 
            ref DateTime startDate, 
            ref DateTime endDate, 
            ref DateTime chargeDate, 
            TenantLicense tenantLicense, 
            Invoice invoiceDetails,
            Invoice prevInvoice)
        {
            // Stays true when no adjustment invoices fall inside the truncated previous period,
            // which lets DoAdjustments look for one afterwards.
            bool updatePrevAdjustmentInvoice = true;

            // Clearing the Id and payments detaches the result from the cloned stored invoice, so
            // it carries neither that invoice's id nor its payments.
            invoiceDetails.Id = Guid.Empty;
            invoiceDetails.Payments = new List<InvoicePayment>();

            // prevInvoice.EndDate is rewritten several times below on the caller's object; the
            // original is saved so the proration can use the full earlier period.
            DateTime oldInvoiceEndDate = prevInvoice.EndDate;

            // The new period starts at the license start, overriding whatever AssignDates chose.
            startDate = invoiceDetails.StartDate = tenantLicense.ValidityStart;
            // Ending the previous invoice at the new start makes AddMainLicenseCharge bill usage
            // only from the previous start up to the change.
            prevInvoice.EndDate = startDate;

            BillFrequency frequency = pricePlan.BillFrequency;

            endDate = invoiceDetails.EndDate = BillingSchedulerHelper.GetInvoiceEndDate(frequency, startDate);
            // The charge date comes from the bill settings; the next invoice date is one frequency
            // after it, as in InitializeInvoiceDetails.
            chargeDate = invoiceDetails.DueDate = BillingSchedulerHelper.GetInvoiceChargeDate(model.BillSetting, startDate, endDate);
            invoiceDetails.NextInvoiceDate = GetInvoiceEndDate(frequency, chargeDate);

            // This drops the base and usage items added in Generate for the old period, so they
            // are not billed twice.
            invoiceDetails.LineItems.Clear();

            AddMainLicenseCharge(pricePlan, startDate, endDate, tenantLicense, invoiceDetails, prevInvoice);

            // Restoring the original end makes the credit's per-day rate use the whole previous
            // period as its denominator.
            prevInvoice.EndDate = oldInvoiceEndDate;
            //Generate an adjustment line item of current invoice for the previous old invoice
            InvoiceLineItem lineItem = GetProRatedAdjustmentLineItem(startDate, prevInvoice);

            invoiceDetails.LineItems.Add(lineItem);

            // The truncated end stays on model.PreviousInvoice after return, so DoAdjustments and
            // the caller see the previous period ending at the new license start.
            prevInvoice.EndDate = startDate;

            List<Invoice> adjustments = invoiceDal.GetAdjustmentInvoices(TenantId, prevInvoice.StartDate, prevInvoice.EndDate);

            if (adjustments != null && adjustments.Count > 0)
            {
                foreach (Invoice item in adjustments)
                {
                    InvoiceLineItem adjustmentlineItem = GetProRatedAdjustmentLineItem(startDate, item);
                    invoiceDetails.LineItems.Add(adjustmentlineItem);
                }

                // Every adjustment invoice in the truncated period has been prorated here, so
                // DoAdjustments must not carry the latest one a second time.
                updatePrevAdjustmentInvoice = false;
            }
            return updatePrevAdjustmentInvoice;
        }

        /// <summary>
        /// Initializes the invoice details.
        /// </summary>
        /// <param name="parentTenantId">The parent tenant id.</param>
        /// <param name="TenantId">The tenant id.</param>
        /// <param name="pricePlan">The price plan.</param>
        /// <param name="startDate">The start date.</param>
        /// <param name="endDate">The end date.</param>
        /// <param name="chargeDate">The charge date.</param>
        /// <param name="tenantLicense">The tenant license.</param>
        /// <param name="oldInvoice">The old invoice.</param>
        /// <returns></returns>
        private static Invoice InitializeInvoiceDetails(Guid parentTenantId, Guid TenantId, PricePlan pricePlan, DateTime startDate, DateTime endDate, DateTime chargeDate, TenantLicense tenantLicense, Invoice oldInvoice)
        {
            //Init Invoice
            Invoice invoiceDetails = null;

            if (oldInvoice != null)
            {
                // Cloning keeps the stored invoice's fields; the line items are emptied, and the
                // payments are copied into a fresh list so later changes to the list do not touch
                // the stored invoice.
                invoiceDetails = oldInvoice.Clone<Invoice>();
                invoiceDetails.LineItems = new List<InvoiceLineItem>();
                invoiceDetails.Payments = new List<InvoicePayment>(oldInvoice.Payments);
            }
            else
            {
                // A brand-new invoice starts in Current status with empty item and payment lists.
                invoiceDetails = new Invoice()
                {
                    TenantId = TenantId,
                    Payments = new List<InvoicePayment>(),
                    LineItems = new List<InvoiceLineItem>(),
                    InvoiceStatus = InvoiceStatus.Current
                };
            }

            // The type is forced to Regular even when the template was stored with another type.
            invoiceDetails.InvoiceType = InvoiceType.Regular;
            invoiceDetails.ParentTenantId = parentTenantId;
            invoiceDetails.PackageId = Guid.Parse(tenantLicense.PackageId);
            invoiceDetails.PricePlanId = pricePlan.Id;
            invoiceDetails.BillFrequency = pricePlan.BillFrequency;

            invoiceDetails.StartDate = startDate;
            invoiceDetails.EndDate = endDate;

            // InvoiceDate is reset to the current local time on every regeneration, while status
            // and number come from the template.
            invoiceDetails.InvoiceDate = DateTime.Now;
            invoiceDetails.DueDate = chargeDate;
            // Example, quarterly: the next invoice is due three months after this charge date.
            invoiceDetails.NextInvoiceDate = GetInvoiceEndDate(pricePlan.BillFrequency, chargeDate);
            invoiceDetails.PendingBalance = 0;

            // The default note fills only an empty memo, so a memo already on a stored invoice
            // survives regeneration.
            if (string.IsNullOrEmpty(invoiceDetails.Memo) && !string.IsNullOrEmpty(BillingConstants.DefaultInvoiceNote))
            {
                invoiceDetails.Memo = System.Web.HttpUtility.HtmlDecode(BillingConstants.DefaultInvoiceNote);
            }
            return invoiceDetails;
        }

        /// <summary>
        /// Generates the adjustment invoice.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <returns></returns>
        public Invoice GenerateAdjustmentInvoice(BillModel model)
        {
            // The previous invoice supplies the proration period, so without one no adjustment can
            // be computed.
            if (model.PreviousInvoice == null)
            {
                return null;
            }

            TenantLicense tenantLicense = model.License;
            PricePlan pricePlan = model.Plan;

            // The usage code must be tracked on the license and the plan must have line items;
            // otherwise there is nothing to price.
            if (tenantLicense.LicenseUsageDetails == null || !tenantLicense.LicenseUsageDetails.ContainsKey(model.UsageCode) ||
                pricePlan.LineItems == null || pricePlan.LineItems.Count == 0)
            {
                return null;
            }

            // The first plan item metering this code, either as slab or as acted-on variable,
            // decides the calculator and the item name.
            PricePlanLineItem lineItem = pricePlan.LineItems
                .Where(x => x.PriceTable.SlabMeterVariable == model.UsageCode || x.PriceTable.ActedOnMeterVariable == model.UsageCode)
                .FirstOrDefault();

            if (lineItem == null)
            {
                return null;
            }

            Guid parentTenantId = Guid.Parse(model.TenantInfo.TenantDetails.ParentTenantId);
            Guid tenantId = Guid.Parse(model.TenantInfo.TenantDetails.TenantCode);

            // The adjustment covers from now until the previous invoice ends, and is due
            // immediately.
            DateTime startDate = DateTime.Now;

            DateTime endDate = model.PreviousInvoice.EndDate,  //new prev invoice end date
                dueDate = startDate;

            //Init Invoice
            Invoice invoiceDetails = new Invoice()
            {
                TenantId = tenantId,
                LineItems = new List<InvoiceLineItem>(),
                Payments = new List<InvoicePayment>(),
                InvoiceStatus = InvoiceStatus.Current,
                InvoiceType = InvoiceType.Adjustment,

                ParentTenantId = parentTenantId,
                PackageId = Guid.Parse(tenantLicense.PackageId),
                PricePlanId = pricePlan.Id,
                BillFrequency = pricePlan.BillFrequency,

                StartDate = startDate,
                EndDate = endDate,

                InvoiceDate = dueDate,
                DueDate = dueDate,
                NextInvoiceDate = GetInvoiceEndDate(pricePlan.BillFrequency, dueDate)
            };

            if (string.IsNullOrEmpty(invoiceDetails.Memo) && !string.IsNullOrEmpty(BillingConstants.DefaultInvoiceNote))
            {
                invoiceDetails.Memo = System.Web.HttpUtility.HtmlDecode(BillingConstants.DefaultInvoiceNote);
            }

            // The calculator receives the magnitude only; the sign of the usage change is
            // reapplied after proration.
            double quantity = Math.Abs(model.UsageAmount);

            var calculator = BillLineItemPriceCalculatorFactory.GetPriceCalculator(lineItem.PriceTable.CalculationType);

            // The calculator prices the usage change from the model's start date until now for
            // this plan item.
            double calculatedAmt = calculator.CalculateAdjustment(tenantId, model.StartDate, DateTime.Now, lineItem, quantity);

            //Assume none slab, calculate from pro-rated
            double totalDays = endDate.Subtract(model.PreviousInvoice.StartDate).TotalDays;

            //Pro rate 
            double perDayRateForTenantLicense = calculatedAmt / totalDays,
                   adjustmentAmt = Math.Round(endDate.Subtract(startDate).TotalDays * perDayRateForTenantLicense, BillingConstants.RoundDecimals);

            InvoiceLineItem item = new InvoiceLineItem()
            {
                Name = lineItem.Name,
                Description = lineItem.Description,
                TenantId = tenantId,
                Amount = adjustmentAmt,
                Type = "UsageAdjustment"
            };

            // A negative usage amount, meaning reduced usage, turns the charge into a credit.
            if (Math.Sign(model.UsageAmount) == -1)
            {
                item.Amount = -item.Amount;
            }

            invoiceDetails.LineItems.Add(item);

            IInvoiceDAL invoiceDal = DALImplementationFactory.Resolve<IInvoiceDAL>();

            // Unlike DoAdjustments, this search runs from the previous invoice start up to now,
            // and only the latest negative adjustment invoice is carried.
            List<Invoice> adjustments = invoiceDal.GetAdjustmentInvoices(tenantId, model.PreviousInvoice.StartDate, DateTime.Now);

            Invoice adjustmentInvoice = adjustments != null ? adjustments.OrderByDescending(x => x.StartDate).FirstOrDefault() : null;

            if (adjustmentInvoice != null && adjustmentInvoice.Amount < 0)
            {
                InvoiceLineItem adjItem = new InvoiceLineItem()
                {
                    Name = string.Format(CultureInfo.InvariantCulture, "Adjustments No#{0}", adjustmentInvoice.InvoiceNo),
                    Description = string.Empty,
                    Amount = adjustmentInvoice.Amount,
                    Type = "Adjustment"
                };

                invoiceDetails.LineItems.Add(adjItem);
            }
            return invoiceDetails;
        }

        /// <summary>
        /// Generates the refund invoice.
        /// </summary>
        /// <param name="prevInvoice">The prev invoice.</param>
        /// <param name="startDate">The start date.</param>
        /// <param name="endDate">The end date.</param>
        /// <returns></returns>
        private Invoice GenerateRefundInvoice(Invoice prevInvoice, DateTime startDate, DateTime endDate)
        {
            //Init Invoice
            Invoice invoiceDetails = new Invoice()
            {
                TenantId = prevInvoice.TenantId,
                LineItems = new List<InvoiceLineItem>(),
                Payments = new List<InvoicePayment>(),
                InvoiceStatus = InvoiceStatus.Current,
                InvoiceType = InvoiceType.Adjustment
            };

            // Plan, package and frequency are copied from the invoice being refunded rather than
            // from the current license.
            invoiceDetails.ParentTenantId = prevInvoice.ParentTenantId;
            invoiceDetails.PackageId = prevInvoice.PackageId;
            invoiceDetails.PricePlanId = prevInvoice.PricePlanId;
            invoiceDetails.BillFrequency = prevInvoice.BillFrequency;

            invoiceDetails.StartDate = startDate;
            invoiceDetails.EndDate = endDate;

            invoiceDetails.InvoiceDate = DateTime.Now;
            invoiceDetails.DueDate = startDate;
            // The next invoice date counts from the end date here, not from the due date as in the
            // other builders.
            invoiceDetails.NextInvoiceDate = GetInvoiceEndDate(prevInvoice.BillFrequency, endDate);
            // Unlike Generate, which zeroes it, the pending balance is fetched from the tenant's
            // billing state.
            invoiceDetails.PendingBalance = BillingSchedulerHelper.GetPendingBalance(invoiceDetails.TenantId);

            invoiceDetails.LineItems.Clear();

            if (string.IsNullOrEmpty(invoiceDetails.Memo) && !string.IsNullOrEmpty(BillingConstants.DefaultInvoiceNote))
            {
                invoiceDetails.Memo = System.Web.HttpUtility.HtmlDecode(BillingConstants.DefaultInvoiceNote);
            }
            // Example: non-adjustment items totalling 100, an end date 40 days after the previous
            // start and a 30-day previous invoice give a rate of 2.5, a used amount of 75 and a
            // refund of 25. The resulting line item is -25. Earlier adjustment items are excluded
            // from the base.
            double totalInvoiceAmount = prevInvoice.LineItems.Where(x => x.Type != "Adjustment").Sum(x => x.Amount),
                   totalDays = endDate.Subtract(prevInvoice.StartDate).TotalDays,
                   perDayRateForTenantLicense = totalInvoiceAmount / totalDays,
                   adjustmentAmt = prevInvoice.EndDate.Subtract(prevInvoice.StartDate).TotalDays * perDayRateForTenantLicense,
                   refundAmt = totalInvoiceAmount - adjustmentAmt;

            InvoiceLineItem lineItem = new InvoiceLineItem()
            {
                Name = string.Format(CultureInfo.InvariantCulture, "Adjustments No#{0}", prevInvoice.InvoiceNo),
                Description = string.Format(CultureInfo.InvariantCulture, "Period: {0} to {1} Pro-amount: {2}",
                    prevInvoice.StartDate.ToString(DateTimeHelper.GetDateFormat()), prevInvoice.EndDate.ToString(DateTimeHelper.GetDateFormat()), adjustmentAmt.ToString("C", CultureInfo.InvariantCulture)),
                Amount = -(Math.Round(refundAmt, BillingConstants.RoundDecimals)),
                Type = "Adjustment"
            };

            invoiceDetails.LineItems.Add(lineItem);

            //Add adjustment line items for negative amount
            IInvoiceDAL invoiceDal = DALImplementationFactory.Resolve<IInvoiceDAL>();

            // The same rule as DoAdjustments: the latest adjustment invoice in the previous period
            // is carried only when negative.
            List<Invoice> adjustments = invoiceDal.GetAdjustmentInvoices(invoiceDetails.TenantId, prevInvoice.StartDate, prevInvoice.EndDate);

            Invoice adjustmentInvoice = adjustments != null ? adjustments.OrderByDescending(x => x.StartDate).FirstOrDefault() : null;

            if (adjustmentInvoice != null && adjustmentInvoice.Amount < 0)
            {
                InvoiceLineItem adjLineItem = new InvoiceLineItem()
                {
                    Name = string.Format(CultureInfo.InvariantCulture, "Adjustments No#{0}", adjustmentInvoice.InvoiceNo),
                    Type = "Adjustment",
                    Amount = adjustmentInvoice.Amount
                };

                invoiceDetails.LineItems.Add(adjLineItem);
            }
            return invoiceDetails;
        }

        /// <summary>
        /// Gets the pro rated amount.
        /// </summary>
        /// <param name="startDate">The start date.</param>
        /// <param name="item">The item.</param>
        /// <returns></returns>
        private static InvoiceLineItem GetProRatedAdjustmentLineItem(DateTime startDate, Invoice item)
        {
            // Credits the unused share of an invoice after startDate. Example: non-adjustment
            // items totalling 100 on a 30-day invoice, with startDate 12 days in, give a used
            // amount of 40 and a credit of -60. Adjustment items are left out of the base, so
            // earlier credits are not prorated again.
            double totalInvoiceAmount = item.LineItems.Where(x => x.Type != "Adjustment").Sum(x => x.Amount),
                   totalDays = item.EndDate.Subtract(item.StartDate).TotalDays,
                   perDayRateForTenantLicense = totalInvoiceAmount / totalDays,
                   adjustmentAmt = startDate.Subtract(item.StartDate).TotalDays * perDayRateForTenantLicense,
                   refundAmt = -(totalInvoiceAmount - adjustmentAmt);

            // For an invoice whose total is negative, the amount becomes the used portion instead;
            // its sign follows the summed non-adjustment items.
            if (Math.Sign(item.Amount) == -1)
            {
                refundAmt = adjustmentAmt;
            }

            InvoiceLineItem lineItem = new InvoiceLineItem()
            {
                Name = string.Format(CultureInfo.InvariantCulture, "Adjustments No#{0}", item.InvoiceNo),
                Description = string.Format(CultureInfo.InvariantCulture, "Period: {0} to {1}. Pro-amount: {2}",
                    item.StartDate.ToString(DateTimeHelper.GetDateFormat()), startDate.ToString(DateTimeHelper.GetDateFormat()), adjustmentAmt.ToString("C", CultureInfo.InvariantCulture)),
                Type = "Adjustment",
                Amount = Math.Round(refundAmt, BillingConstants.RoundDecimals)
            };

            return lineItem;
        }

        /// <summary>
        /// Adds the main license charge.
        /// </summary>
        /// <param name="pricePlan">The price plan.</param>
        /// <param name="startDate">The start date.</param>
        /// <param name="endDate">The end date.</param>
        /// <param name="tenantLicense">The tenant license.</param>
        /// <param name="invoiceDetails">The invoice details.</param>
        /// <param name="prevInvoice">The previous invoice.</param>
        private static void AddMainLicenseCharge(PricePlan pricePlan, DateTime startDate, DateTime endDate, TenantLicense tenantLicense, Invoice invoiceDetails, Invoice prevInvoice)
        {
            // The prorated plan charge is added before any usage item, so it stays first among the
            // computed items.
            InvoiceLineItem lineItem = GetBaseLineItemWithProRated(tenantLicense, pricePlan, startDate, endDate);

            invoiceDetails.LineItems.Add(lineItem);

            // Usage is billed only when the license tracks meters and the plan prices some; either
            // missing means a plan-only invoice.
            if (tenantLicense.LicenseUsageDetails != null && tenantLicense.LicenseUsageDetails.Count > 0 &&
                pricePlan.LineItems != null && pricePlan.LineItems.Count > 0)
            {
                // Example, monthly, no previous invoice: a period starting at day X bills usage
                // from one month before X up to X. In the upgrade path prevInvoice.EndDate has
                // been cut to the new start, so usage stops at the change.
                DateTime usageStartDate = prevInvoice != null ? prevInvoice.StartDate : GetUsageStartDate(invoiceDetails.BillFrequency, startDate),
                         usageEndDate = prevInvoice != null ? prevInvoice.EndDate : startDate;

                GetInvoiceLineItems(invoiceDetails.TenantId, usageStartDate, usageEndDate, pricePlan.LineItems, tenantLicense).ForEach(usageLineItem =>
                {
                    invoiceDetails.LineItems.Add(usageLineItem);
                });
            }
        }

        /// <summary>
        /// Gets the billable tenant licenses.
        /// </summary>
        /// <param name="tenantId">The new tenant id.</param>
        /// <param name="startDate">The start date.</param>
        /// <param name="endDate">The end date.</param>
        /// <param name="frequency">The frequency.</param>
        /// <returns></returns>
        private static List<TenantLicense> GetBillableTenantLicenses(string tenantId, DateTime startDate, DateTime endDate, BillFrequency frequency)
        {
            //Get previous month invoice billable licenses
            List<TenantLicense> tenantLicenses = ServiceLocator
                                                .Resolve<ILicenseService>()
                                                .GetTenantLicenseHistory(tenantId)
                                                .OrderByDescending(x => x.ValidityStart)
                                                .Where(x => !string.IsNullOrEmpty(x.PricePlanId))
                                                .ToList();

            // The history is ordered newest start first and limited to licenses with a price plan,
            // so the caller can take the first entry as the latest.
            List<TenantLicense> billableLicenses = new List<TenantLicense>();

            foreach (TenantLicense item in tenantLicenses)
            {
                // Together the two clauses reduce to a start on or before the period end, so a
                // license is kept when it overlaps the period, including one starting exactly at
                // the end.
                if (item.ValidityStart <= startDate || 
                    (item.ValidityStart >= startDate && item.ValidityStart <= endDate))
                {
                    if (item.ValidityEnd.HasValue)
                    {
                        // A license that ended on or before the period start did not cover any of
                        // it. Example: for period days 0 to 30, a license ending at day 0 is
                        // dropped, while one starting at day 30 is kept.
                        if (item.ValidityEnd.Value <= startDate)
                        {
                            continue;
                        }
                    }
                    billableLicenses.Add(item);
                }
            }
            return billableLicenses;
        }

        /// <summary>
        /// Gets the base line item with pro rated.
        /// </summary>
        /// <param name="tenantLicense">The tenant license.</param>
        /// <param name="pricePlan">The price plan.</param>
        /// <param name="startDate">The start date.</param>
        /// <param name="endDate">The end date.</param>
        /// <returns></returns>
        private static InvoiceLineItem GetBaseLineItemWithProRated(TenantLicense tenantLicense, PricePlan pricePlan, DateTime startDate, DateTime endDate)
        {
            InvoiceLineItem baseLineItem = new InvoiceLineItem()
            {
                Name = string.Format(CultureInfo.InvariantCulture, "{0} - {1}", tenantLicense.PackageName, pricePlan.Name),
                Description = string.Format(CultureInfo.InvariantCulture, "Period: {0} to {1}",
                              startDate.ToString(DateTimeHelper.GetDateFormat()), endDate.ToString(DateTimeHelper.GetDateFormat())),
                TenantId = Guid.Parse(tenantLicense.TenantId),
                Type = "Plan"
            };

            // The period length is converted into a quantity of billing periods by the helper.
            // Example: price 30 with quantity 0.5 gives 15, rounded to
            // BillingConstants.RoundDecimals.
            double quantity = BillingSchedulerHelper.GetDaysQuantity(pricePlan.BillFrequency, startDate, endDate);

            baseLineItem.Amount = Math.Round(pricePlan.Price * quantity, BillingConstants.RoundDecimals);

            return baseLineItem;
        }

        /// <summary>
        /// Gets the invoice line items.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="startDate">The start date.</param>
        /// <param name="endDate">The end date.</param>
        /// <param name="priceLineItems">The price line items.</param>
        /// <param name="tenantLicense">The tenant license.</param>
        /// <param name="upgrade">if set to <c>true</c> [upgrade].</param>
        /// <returns></returns>
        private static List<InvoiceLineItem> GetInvoiceLineItems(Guid tenantId, DateTime startDate, DateTime endDate, ICollection<PricePlanLineItem> priceLineItems, TenantLicense tenantLicense, bool upgrade = false)
        {
            List<InvoiceLineItem> invoiceLineItems = new List<InvoiceLineItem>();
            // A license without usage details yields an empty list rather than an error.
            if (tenantLicense.LicenseUsageDetails == null)
            {
                return invoiceLineItems;
            }

            foreach (PricePlanLineItem lineItem in priceLineItems)
            {
                // The slab meter is also used as the dictionary key in the upgrade check below, so
                // a plan item whose slab meter is not tracked is skipped.
                if (!tenantLicense.LicenseUsageDetails.ContainsKey(lineItem.PriceTable.SlabMeterVariable))
                {
                    continue;
                }

                //Continue when price plan line item contains invalid acted on meter variable
                if (!string.IsNullOrEmpty(lineItem.PriceTable.ActedOnMeterVariable))
                {
                    if (!tenantLicense.LicenseUsageDetails.ContainsKey(lineItem.PriceTable.ActedOnMeterVariable))
                    {
                        continue;
                    }
                }

                // In upgrade mode, meters flagged CanGenerateInvoice are left out, so only the
                // other meters are priced for a license's slice of the period.
                if (upgrade && tenantLicense.LicenseUsageDetails[lineItem.PriceTable.SlabMeterVariable].CanGenerateInvoice)
                {
                    continue;
                }

                string calculationType = lineItem.PriceTable.CalculationType;

                InvoiceLineItem invoiceLineItem = new InvoiceLineItem()
                {
                    Name = lineItem.Name,
                    Description = lineItem.Description,
                    TenantId = tenantId,
                    Type = "Usage"
                };

                // The calculation type selects the pricing strategy; the same calculator instance
                // then supplies the per-meter amounts for the usage column.
                var calculator = BillLineItemPriceCalculatorFactory.GetPriceCalculator(calculationType);

                invoiceLineItem.Amount = calculator.Calculate(tenantId, startDate, endDate, lineItem);

                Dictionary<string, double> amounts = calculator.GetUsageAmounts();

                //Make a usage column string
                if (amounts != null && amounts.Count > 0)
                {
                    StringBuilder usageSb = new StringBuilder();
                    foreach (var keyValue in amounts)
                    {
                        // Each meter becomes "key: value unit(s):start:end;", with the plural "s"
                        // only above 1; a value of 1 or 0 reads "unit".
                        usageSb.AppendFormat(CultureInfo.InvariantCulture, "{0}: {1} unit{2}:{3}:{4};",
                            keyValue.Key, keyValue.Value, keyValue.Value > 1 ? "s" : string.Empty, startDate.ToString(DateTimeHelper.GetDateFormat()), endDate.ToString(DateTimeHelper.GetDateFormat()));
                    }

                    // The trailing semicolon is trimmed; the non-empty check above guarantees at
                    // least one was appended.
                    invoiceLineItem.Usage = usageSb.Remove(usageSb.Length - 1, 1).ToString();
                }

                invoiceLineItems.Add(invoiceLineItem);
            }
            return invoiceLineItems;
        }

        /// <summary>
        /// Updates the invoice with remaining licenses.
        /// </summary>
        /// <param name="invoiceDetails">The invoice details.</param>
        /// <param name="billableLicenses">The billable licenses.</param>
        /// <param name="startDate">The start date.</param>
        /// <param name="endDate">The end date.</param>
        private static void UpdateInvoiceWithRemainingLicenses(Invoice invoiceDetails, List<TenantLicense> billableLicenses, DateTime startDate, DateTime endDate)
        {
            // An empty list adds nothing and skips resolving the plan service.
            if (billableLicenses.Count == 0)
            {
                return;
            }

            IBillingPlanService planService = ServiceLocator.Resolve<IBillingPlanService>();

            Guid parentTenantId = invoiceDetails.ParentTenantId;

            foreach (TenantLicense license in billableLicenses)
            {
                // Each license's plan is fetched separately under the invoice's parent tenant, so
                // licenses on different plans are priced with their own rates.
                PricePlan plan = planService.GetPricePlan(Guid.Parse(license.PricePlanId), parentTenantId);

                CalculateLicenseCost(invoiceDetails, license, plan, startDate, endDate);
            }
        }

        /// <summary>
        /// Calculates the license cost.
        /// </summary>
        /// <param name="invoiceDetails">The invoice details.</param>
        /// <param name="tenantLicense">The tenant license.</param>
        /// <param name="pricePlan">The price plan.</param>
        /// <param name="startDate">The start date.</param>
        /// <param name="endDate">The end date.</param>
        private static void CalculateLicenseCost(Invoice invoiceDetails, TenantLicense tenantLicense, PricePlan pricePlan, DateTime startDate, DateTime endDate)
        {
            // The license is clamped to the period: the later of the two starts and the earlier of
            // the two ends. Example: for period days 0 to 30, a license valid days 10 to 20 is
            // billed for days 10 to 20.
            DateTime licenseStartDate = tenantLicense.ValidityStart > startDate ? tenantLicense.ValidityStart : startDate,
                     licenseEndDate = tenantLicense.ValidityEnd.HasValue && tenantLicense.ValidityEnd.Value < endDate ? tenantLicense.ValidityEnd.Value : endDate;

            InvoiceLineItem lineItem = GetBaseLineItemWithProRated(tenantLicense, pricePlan, licenseStartDate, licenseEndDate);

            invoiceDetails.LineItems.Add(lineItem);

            if (tenantLicense.LicenseUsageDetails != null && tenantLicense.LicenseUsageDetails.Count > 0 &&
                pricePlan.LineItems != null && pricePlan.LineItems.Count > 0)
            {
                // Upgrade mode is passed so meters flagged CanGenerateInvoice are not priced again
                // for this slice.
                GetInvoiceLineItems(invoiceDetails.TenantId, licenseStartDate, licenseEndDate, pricePlan.LineItems, tenantLicense, true).ForEach(usageLineItem =>
                {
                    invoiceDetails.LineItems.Add(usageLineItem);
                });
            }
        }

        /// <summary>
        /// Get invoice end date
        /// </summary>
        /// <param name="frequency"> invoice frequency </param>
        /// <param name="startDate"> The invoice start date </param>
        /// <returns> invoice end date </returns>
        private static DateTime GetInvoiceEndDate(BillFrequency frequency, DateTime startDate)
        {
            // An unrecognised frequency returns the start unchanged, giving a zero-length period
            // that Generate treats as no invoice.
            DateTime endDate = startDate;
            switch (frequency)
            {
                case BillFrequency.Monthly:
                    {
                        // AddMonths clamps to the last day of the target month, so a start on day
                        // 31 ends on the last day of a shorter following month.
                        endDate = startDate.AddMonths(1);
                        break;
                    }
                case BillFrequency.Quarterly:
                    {
                        endDate = startDate.AddMonths(3);
                        break;
                    }
                case BillFrequency.Semiannual:
                    {
                        endDate = startDate.AddMonths(6);
                        break;
                    }
                case BillFrequency.Annual:
                    {
                        endDate = startDate.AddYears(1);
                        break;
                    }
            }
            return endDate;
        }

        /// <summary>
        /// Gets the usage start date.
        /// </summary>
        /// <param name="frequency">The frequency.</param>
        /// <param name="startDate">The start date.</param>
        /// <returns></returns>
        private static DateTime GetUsageStartDate(BillFrequency frequency, DateTime startDate)
        {
            // This mirrors GetInvoiceEndDate backwards; an unrecognised frequency returns the same
            // date, making the usage window empty when there is no previous invoice.
            DateTime endDate = startDate;
            switch (frequency)
            {
                case BillFrequency.Monthly:
                    {
                        endDate = startDate.AddMonths(-1);
                        break;
                    }
                case BillFrequency.Quarterly:
                    {
                        endDate = startDate.AddMonths(-3);
                        break;
                    }
                case BillFrequency.Semiannual:
                    {
                        endDate = startDate.AddMonths(-6);
                        break;
                    }
                case BillFrequency.Annual:
                    {
                        endDate = startDate.AddYears(-1);
                        break;
                    }
            }
            return endDate;
        }
    }
}
