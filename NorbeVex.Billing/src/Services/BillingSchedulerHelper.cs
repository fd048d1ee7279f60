/*
 * Picks which tenants are due for billing and builds a BillModel for each from the tenant, its
 * license, price plan, billing setting and previous invoice. It then turns each model into an
 * invoice: generate, tax, save, meter, publish an event, notify and charge. GetTenantsToProcess
 * and GetBillableTenants produce models through GetResellerChildTenants and
 * GetTodayChargeableTenants, and ProcessInvoice consumes them. GetStartDateAndEndDate,
 * GetInvoiceEndDate and GetInvoiceChargeDate hold the period and charge-date rules that the
 * selection and GetBillModel share. RetryPayment and AttemptRePayment re-enter PayInvoice for
 * unpaid invoices. Four app settings are read once, when the class is first used, and shared by
 * every call.
 */
#region

using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.Linq;
using NorbeVex.Billing.DAL;
using NorbeVex.Billing.Model;
using NorbeVex.Billing.ServiceContracts;
using NorbeVex.EventScheduler.EventPublishingEngine;
using NorbeVex.EventScheduler.ServiceProxies;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Library.Exceptions;
using NorbeVex.Library.Helpers;
using NorbeVex.Library.Utilities;
using NorbeVex.Model.AccessControlManagement;
using NorbeVex.Model.LicenseManagement;
using NorbeVex.Model.TenantManagement;
using NorbeVex.Notification.Model.Content;
using NorbeVex.Notification.Model.Dispatch;
using NorbeVex.Notification.NotificationManager;
using NorbeVex.ServiceContracts.AccessControlManagement;
using NorbeVex.ServiceContracts.LicenseManagement;
using NorbeVex.ServiceContracts.TenantManagement;
using PayPal.Manager;

#endregion //End of Region Using Directive

namespace NorbeVex.Billing.Services
{
    public static class BillingSchedulerHelper
    {
        /// <summary>
        /// Read once per process, so a change in the app settings takes effect only after a
        /// restart; a missing key falls back to "True", so notifications are on by default.
        /// </summary>
        private static bool _sendBillGeneratedNotification = Convert.ToBoolean(ConfigurationManager.AppSettings["SendBillGeneratedNotification"] ?? "True", CultureInfo.InvariantCulture);
        private static bool _sendPaymentSuccessNotification = Convert.ToBoolean(ConfigurationManager.AppSettings["SendPaymentSuccessNotification"] ?? "True", CultureInfo.InvariantCulture);
        private static bool _sendPaymentFailureNotification = Convert.ToBoolean(ConfigurationManager.AppSettings["SendPaymentFailureNotification"] ?? "True", CultureInfo.InvariantCulture);
        /// <summary>
        /// Grace period in minutes, default 30, that GetTodayChargeableTenants adds after a trial's
        /// end before the tenant becomes chargeable.
        /// </summary>
        private static int _trialCheckWindowInMinutes = Convert.ToInt32(ConfigurationManager.AppSettings["TrialCheckWindowInMinutes"] ?? "30", CultureInfo.InvariantCulture);

        /// <summary>
        /// Returns the next batch of bills for the scheduler, or null when the product admin tenant
        /// has no approved, active direct children. Reseller children take priority: direct
        /// children are used only when no reseller child is due. count caps the result, and -1
        /// means no cap.
        /// </summary>
        internal static BillModel[] GetTenantsToProcess(int count)
        {
            string productAdminTenantId = ProductAdminConstants.ProductAdminTenantId;
            ITenantService tenantService = ServiceLocator.Resolve<ITenantService>();
            IBillingAuditService billingAuditService = ServiceLocator.Resolve<IBillingAuditService>();

            // PageNo 0 and PageSize 0 are passed so the search is not cut to one page; the
            // returned Items are keyed by tenant id as a string.
            TenantDetailsSearchResult searchResults = tenantService.SearchTenantDetails(new TenantDetailsSearchCondition { PageNo = 0, PageSize = 0, ApprovalStatus = new[] { ApprovalStatus.Approved.ToString() }, Status = true, ParentTenantId = Guid.Parse(productAdminTenantId) });

            if (searchResults == null || searchResults.TotalCount == 0)
            {
                Logger.Trace("No immediate child tenants are available to generate their bills!");
                return null;
            }

            // Keeps direct children already created by now and drops any tenant carrying the type
            // ID tested here; the result is a list of string keys so it can be pruned in place
            // below.
            var tenantIds = (from x in searchResults.Items
                             where x.Value.TenantDetails.CreatedOn <= DateTime.Now
                             && (x.Value.Types == null || !x.Value.Types.Any(u => u.ID == "a459db23-d2bd-4b7a-a761-deb236499c1a")) //Should be active tenants only
                             select x.Key)
                             .ToList();

            // Each audit for today's invoice date marks a tenant as already attempted today,
            // whatever its status. This keeps the scheduler from billing the same tenant twice in
            // one day.
            ICollection<BillingAudit> audits = billingAuditService.SearchBillAudits(new BillingAuditSearchCondition { InvoiceDate = DateTime.Today });

            List<string> skipTenantIds = new List<string>();

            if (audits != null && audits.Count > 0)
            {
                // Audit tenant ids are Guids, while the search keys are strings, so they are
                // turned into strings to match the keys.
                skipTenantIds.AddRange(from x in audits select x.TenantId.ToString());
            }

            if (skipTenantIds.Count > 0)
            {
                tenantIds.RemoveAll(x => skipTenantIds.Contains(x));
            }

            // Deferred query over the pruned id list. It is enumerated again by each method it is
            // passed to, and it still contains the resellers themselves.
            var childTenants = (from x in searchResults.Items
                                where tenantIds.Contains(x.Key)
                                select x.Value);

            // The skip list goes along so that a reseller's own children who were audited today
            // are filtered out too.
            var resellerChildTenants = GetResellerChildTenants(childTenants, skipTenantIds, count, true);

            if (resellerChildTenants != null && resellerChildTenants.Length > 0)
            {
                return resellerChildTenants;
            }

            // Fallback path: bills direct children against the product admin's price plans, with
            // todayChargeable true so that only tenants whose charge date has arrived are kept.
            return GetTodayChargeableTenants(productAdminTenantId, childTenants, count, true).ToArray();
        }

        /// <summary>
        /// Builds one BillModel per tenant that has a license with a price plan, is past its trial
        /// plus the grace window, and whose plan resolves under parentTenantId. When
        /// todayChargeable is true, a model is kept only if its computed charge date is not after
        /// now, and its period and charge dates are set. When false, every qualifying model is kept
        /// without dates. count -1 means no cap.
        /// </summary>
        private static BillModel[] GetTodayChargeableTenants(string parentTenantId, IEnumerable<Tenant> childTenants, int count, bool todayChargeable)
        {
            DateTime currentDate = DateTime.Now;

            ILicenseService licenseService = ServiceLocator.Resolve<ILicenseService>();
            IBillingPlanService billingPlanService = ServiceLocator.Resolve<IBillingPlanService>();
            IBillingService billingService = ServiceLocator.Resolve<IBillingService>();
            var invoiceDAL = DALImplementationFactory.Resolve<IInvoiceDAL>();

            List<BillModel> bills = new List<BillModel>();
            // Tenant codes must parse as Guids, since Guid.Parse throws on anything else; licenses
            // are then fetched in one batch for all of them.
            Guid[] tenantIds = childTenants.Select(x => Guid.Parse(x.TenantDetails.TenantCode)).ToArray();

            var tenantLicenses = licenseService.SearchTenantLicenses(new TenantLicenseSearchCondition { TenantIds = tenantIds });
            // Without any license in the batch, no tenant can have a price plan, so an empty array
            // is returned rather than null.
            if (tenantLicenses == null || tenantLicenses.Count == 0)
            {
                return bills.ToArray();
            }

            foreach (var tenant in childTenants)
            {
                // Stops early once the cap is reached, so later tenants are not looked up at all.
                if (count != -1 && bills.Count >= count)
                {
                    break;
                }

                Guid tenantId = Guid.Parse(tenant.TenantDetails.TenantCode);

                TenantLicense tenantLicense = tenantLicenses.ContainsKey(tenantId) ? tenantLicenses[tenantId] : null;
                if (tenantLicense == null || string.IsNullOrEmpty(tenantLicense.PricePlanId))
                {
                    Logger.Trace("Price plan was not assigned for this tenantId: {0} ({1})", tenant.TenantDetails.TenantName, tenantId);
                    continue;
                }

                if (tenantLicense.TrialEndDate.HasValue)
                {
                    // A tenant stays in trial until the grace window has passed. With the default
                    // of 30, a trial that ended 10 minutes ago is still skipped, and one that
                    // ended 45 minutes ago is billed.
                    if (tenantLicense.TrialEndDate.Value > DateTime.Now.AddMinutes(-_trialCheckWindowInMinutes))
                    {
                        Logger.Trace("{0} ({1}) is in trial period {2} (Now: {3})", tenant.TenantDetails.TenantName, tenantId, tenantLicense.TrialEndDate.Value, DateTime.Now);
                        continue;
                    }
                }

                Guid pricePlanId = Guid.Parse(tenantLicense.PricePlanId);
                // The plan is looked up under the parent tenant passed in: the product admin for
                // direct children, or the reseller for a reseller's children.
                var pricePlan = billingPlanService.GetPricePlan(pricePlanId, Guid.Parse(parentTenantId));
                if (pricePlan == null)
                {
                    Logger.Trace("Price plan details are not available for {0} ({1}), Price PlanId: {2}", tenant.TenantDetails.TenantName, tenantId, tenantLicense.PricePlanId);
                    continue;
                }

                // The billing setting is chosen by the plan's frequency for this tenant. It
                // supplies the Mode, StartDay and ChargeDay used in the date rules.
                var billSetting = billingService.GetBillingSetting(pricePlan.BillFrequency, tenantId);

                Invoice previousInvoice = invoiceDAL.GetPreviousInvoice(tenantId);

                BillModel model = new BillModel
                {
                    TenantInfo = tenant,
                    License = tenantLicense,
                    Plan = pricePlan,
                    Package = licenseService.GetPackageDetailsByPackageId(tenantLicense.PackageId),
                    BillSetting = billSetting,
                    PreviousInvoice = previousInvoice
                };

                if (todayChargeable)
                {
                    DateTime startDate, endDate, chargeDate;
                    startDate = DateTime.MinValue;
                    endDate = DateTime.MinValue;
                    chargeDate = DateTime.MinValue;
                    // A previous invoice whose NextInvoiceDate has arrived dictates the next
                    // period directly. The new period starts where that invoice ended, runs one
                    // frequency length, and is charged on the stored next invoice date.
                    if (previousInvoice != null && previousInvoice.NextInvoiceDate <= currentDate)
                    {
                        startDate = previousInvoice.EndDate; //Overridden from GetStartDateAndEndDate
                        endDate = GetInvoiceEndDate(billSetting.BillFrequency, startDate);//Overridden from GetStartDateAndEndDate
                        chargeDate = previousInvoice.NextInvoiceDate;
                    }
                    else
                    {
                        // Otherwise the general rules derive the dates. For a tenant never
                        // invoiced, the period starts at the trial end or at the license start.
                        GetStartDateAndEndDate(tenantLicense, billSetting, out startDate, out endDate, out chargeDate, previousInvoice);
                    }

                    // Only due models are kept; a charge date in the future, or DateTime.MinValue
                    // from an inverted period, means the tenant is not billed this run.
                    if (chargeDate <= currentDate)
                    {
                        model.StartDate = startDate;
                        model.EndDate = endDate;
                        model.ChargeDate = chargeDate;

                        bills.Add(model);
                    }
                }
                else
                {
                    bills.Add(model);
                }
            }

            if (count != -1)
            {
                // The loop already stops at count, so Take acts as a second bound on the same
                // limit.
                return bills.Take(count).ToArray();
            }
            return bills.ToArray();
        }

        /// <summary>
        /// Collects bills for the children of reseller tenants, meaning tenants carrying the type
        /// ID tested below. Returns null when there are no such tenants or none of them has a
        /// license. Only resellers whose license has a price plan and a ManagePricePlan feature
        /// entry have their children billed. Each reseller's children are billed against plans
        /// owned by that reseller.
        /// </summary>
        internal static BillModel[] GetResellerChildTenants(IEnumerable<Tenant> tenants, IEnumerable<string> skipTenantIds, int count, bool todayChargeable)
        {
            ITenantService tenantService = ServiceLocator.Resolve<ITenantService>();
            ITenantTypesService tenantTypesService = ServiceLocator.Resolve<ITenantTypesService>();
            ILicenseService licenseService = ServiceLocator.Resolve<ILicenseService>();

            IEnumerable<Tenant> resellers = tenants.Where(t => t.Types != null && t.Types.Any(x => x.ID == "af4d738c-6b7c-49b3-afa8-f7840568ba9d")); //Only reseller tenants

            // Count() runs the deferred tenant query; the same query is enumerated again below.
            if (resellers.Count() == 0)
            {
                return null;
            }

            Guid[] tenantIds = resellers.Select(x => Guid.Parse(x.TenantDetails.TenantCode)).ToArray();

            var tenantLicenses = licenseService.SearchTenantLicenses(new TenantLicenseSearchCondition { TenantIds = tenantIds });
            if (tenantLicenses == null || tenantLicenses.Count == 0)
            {
                return null;
            }

            List<BillModel> bills = new List<BillModel>();
            foreach (var tenant in resellers)
            {
                if (count != -1 && bills.Count >= count)
                {
                    break;
                }

                Guid tenantId = Guid.Parse(tenant.TenantDetails.TenantCode);

                TenantLicense tenantLicense = tenantLicenses.ContainsKey(tenantId) ? tenantLicenses[tenantId] : null;
                if (tenantLicense != null && !string.IsNullOrEmpty(tenantLicense.PricePlanId) && tenantLicense.LicenseFeatureDetails != null && tenantLicense.LicenseFeatureDetails.ContainsKey("ManagePricePlan"))
                {
                    // Approved, active children are searched with the reseller as the parent, so a
                    // second level of tenants is reached this way.
                    var searchResults = tenantService.SearchTenantDetails(new TenantDetailsSearchCondition { PageNo = 0, PageSize = 0, ApprovalStatus = new[] { ApprovalStatus.Approved.ToString() }, Status = true, ParentTenantId = tenantId });
                    if (searchResults != null && searchResults.TotalCount > 0)
                    {
                        // The same creation-date and type filters as for direct children apply,
                        // plus the skip list of tenants already audited today.
                        var childTenants = (from x in searchResults.Items
                                            where x.Value.TenantDetails.CreatedOn <= DateTime.Now
                                            && (x.Value.Types == null || !x.Value.Types.Any(u => u.ID == "a459db23-d2bd-4b7a-a761-deb236499c1a"))
                                            && !skipTenantIds.Contains(x.Key)
                                            select x.Value);

                        if (childTenants.Count() > 0)
                        {
                            // The full count is passed to each reseller, so one reseller can fill
                            // the batch. The loop check above then stops further resellers, and
                            // the Take below trims any overshoot.
                            BillModel[] childBills = GetTodayChargeableTenants(tenantId.ToString(), childTenants, count, todayChargeable);

                            bills.AddRange(childBills);
                        }
                    }
                }
            }

            if (count == -1)
            {
                return bills.ToArray();
            }
            return bills.Take(count).ToArray();
        }

        /// <summary>
        /// Turns one model into a stored invoice and returns it, or returns null for a null model.
        /// Exceptions are caught and logged, so a failure also yields null or a partly processed
        /// invoice, not a throw. With enableAudit true, a BillingAudit row brackets the work, and
        /// the invoice is marked UnPaid or Paid, metered, announced and charged. With false, the
        /// invoice is still generated, taxed and saved, but none of these steps run.
        /// </summary>
        internal static Invoice ProcessInvoice(BillModel model, bool enableAudit = true)
        {
            if (model == null)
            {
                return null;
            }

            Invoice invoiceDetails = null;
            PerformanceTimer timer = new PerformanceTimer();
            string exceptionString = null;
            IBillingService billingService = ServiceLocator.Resolve<IBillingService>();
            IBillingAuditService billingAuditService = ServiceLocator.Resolve<IBillingAuditService>();

            var tenantId = model.TenantInfo.TenantDetails.TenantCode;

            Guid parentTenantId = Guid.Parse(model.TenantInfo.TenantDetails.ParentTenantId);
            // The audit starts in Progress and is written before any work, so a crash that skips
            // the finally still leaves a Progress row. GetTenantsToProcess counts that row when it
            // skips tenants for today.
            BillingAudit audit = new BillingAudit { TenantId = Guid.Parse(tenantId), ParentTenantId = parentTenantId, InvoiceDate = DateTime.Now, BillingAuditStatus = BillingAuditStatus.Progress };

            try
            {
                if (enableAudit)
                {
                    audit.Id = billingAuditService.CreateAudit(audit);
                }

                timer.Start();

                IBiller biller = null;
                // The biller is picked by the billing setting's cycle mode: PostpaidBiller for
                // Postpaid, PrepaidBiller for Prepaid.
                switch (model.BillSetting.Mode)
                {
                    case BillCycleMode.Postpaid:
                        biller = new PostpaidBiller();
                        break;
                    case BillCycleMode.Prepaid:
                        biller = new PrepaidBiller();
                        break;
                }

                invoiceDetails = biller.Generate(model);

                if (invoiceDetails != null)
                {
                    // Tax is applied before the status and save steps, so the stored Amount and
                    // line items already include tax.
                    ApplyTax(invoiceDetails);

                    if (enableAudit)
                    {
                        invoiceDetails.InvoiceStatus = InvoiceStatus.UnPaid;
                    }

                    // A zero or negative total, for example a full credit, is stored as Paid, so
                    // PayInvoice below and later retries leave it alone.
                    if (enableAudit && invoiceDetails.Amount <= 0)
                    {
                        invoiceDetails.InvoiceStatus = InvoiceStatus.Paid;
                    }

                    // A biller that returns an invoice with an Id has updated an existing one, so
                    // it is updated; otherwise it is inserted and receives its new Id here, before
                    // metering and events use it.
                    if (invoiceDetails.Id != Guid.Empty)
                    {
                        billingService.UpdateInvoice(invoiceDetails);
                    }
                    else
                    {
                        invoiceDetails.Id = billingService.CreateInvoice(invoiceDetails);
                    }

                    if (enableAudit)
                    {
                        // Metering, the event and payment run only after the save, because the
                        // event serializes the invoice and payment needs its Id.
                        MeterInvoice(invoiceDetails, model.BillSetting.Mode);

                        RaiseBillGeneratedEvent(invoiceDetails);

                        // PayInvoice is called with the default attempt 0, and it charges only if
                        // the due date has arrived and the tenant has auto debit enabled.
                        PayInvoice(invoiceDetails);
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception text is kept for the audit; it is what turns the audit status to
                // Failed in UpdateAuditDetails.
                exceptionString = ex.ToString();

                Logger.Debug(ex);
            }
            finally
            {
                timer.Stop();

                // Runs on both success and failure, so the audit always receives its duration, its
                // status and, if an invoice exists, the invoice fields.
                UpdateAuditDetails(tenantId, invoiceDetails, timer, exceptionString, audit);

                if (enableAudit)
                {
                    billingAuditService.UpdateAudit(audit);
                }
            }

            return invoiceDetails;
        }

        /// <summary>
        /// GetBillModel runs before ProcessInvoice's try block, so its exceptions reach the caller,
        /// and a null model makes ProcessInvoice return null.
        /// </summary>
        internal static Invoice ProcessInvoice(string tenantId, bool enableAudit = true)
        {
            return ProcessInvoice(GetBillModel(tenantId, enableAudit), enableAudit);
        }

        /// <summary>
        /// Builds a model for one tenant on demand, returning null for an unknown tenant, a tenant
        /// of the excluded type, or a license, package or price plan that is missing. Unlike the
        /// batch selection, it does not test whether the charge date has arrived.
        /// </summary>
        private static BillModel GetBillModel(string tenantId, bool enableAudit)
        {
            ITenantService tenantService = ServiceLocator.Resolve<ITenantService>();
            ILicenseService licenseService = ServiceLocator.Resolve<ILicenseService>();
            IBillingPlanService pricePlanService = ServiceLocator.Resolve<IBillingPlanService>();
            IBillingService billingService = ServiceLocator.Resolve<IBillingService>();

            Tenant tenantInfo = tenantService.GetTenantDetailsByTenantId(tenantId);

            if (tenantInfo == null || (tenantInfo.Types != null && tenantInfo.Types.Any(x => x.ID == "a459db23-d2bd-4b7a-a761-deb236499c1a")))
            {
                return null;
            }

            // The license with the latest ValidityStart is taken as the current one.
            TenantLicense tenantLicense = licenseService.GetTenantLicenseHistory(tenantId).OrderByDescending(x => x.ValidityStart).FirstOrDefault();

            if (string.IsNullOrEmpty(tenantLicense.PricePlanId))
            {
                return null;
            }

            PackageDetails packageDetails = licenseService.GetPackageDetailsByPackageId(tenantLicense.PackageId);
            if (packageDetails == null)
            {
                return null;
            }

            // The plan is resolved under the tenant's own parent, so a reseller's child gets the
            // reseller's plan.
            PricePlan pricePlan = pricePlanService.GetPricePlan(Guid.Parse(tenantLicense.PricePlanId), Guid.Parse(tenantInfo.TenantDetails.ParentTenantId));

            if (pricePlan == null)
            {
                return null;
            }

            var billSetting = billingService.GetBillingSetting(pricePlan.BillFrequency, Guid.Parse(tenantId));

            // The previous invoice comes from the billing service here, whereas the batch path
            // reads it from the invoice DAL.
            Invoice previousInvoice = billingService.GetPreviousInvoice(Guid.Parse(tenantId));

            var model = new BillModel
            {
                TenantInfo = tenantInfo,
                License = tenantLicense,
                Package = packageDetails,
                Plan = pricePlan,
                BillSetting = billSetting,
                PreviousInvoice = previousInvoice
            };

            // Setting ChargeDay to today's day changes the charge-date offset in
            // GetInvoiceChargeDate. With StartDay 1 on the 10th of the month, a prepaid period is
            // charged 9 days after its start. This runs before the dates are computed.
            if (enableAudit)
            {
                //Force today as billing day and generate invoice
                billSetting.ChargeDay = DateTime.Today.Day;
            }
            DateTime startDate, endDate, chargeDate;
            GetStartDateAndEndDate(tenantLicense, billSetting, out startDate, out endDate, out chargeDate, previousInvoice);

            model.StartDate = startDate;
            model.EndDate = endDate;
            model.ChargeDate = chargeDate;

            return model;
        }

        /// <summary>
        /// Builds an adjustment invoice that carries a single usage code and amount for a tenant
        /// that has already been invoiced and bills in Prepaid mode. It returns null in every other
        /// case. Auditing is on, so the adjustment is metered, announced and charged like a regular
        /// invoice.
        /// </summary>
        internal static Invoice ProcessAdjustmentInvoice(string tenantId, string usageCode, double amount)
        {
            var model = GetBillModel(tenantId, true);

            //Do not process if no previously generated invoice exists
            if (model == null || model.PreviousInvoice == null)
            {
                return null;
            }

            //Adjustment is not processed for postpaid model
            if (model.BillSetting.Mode == BillCycleMode.Postpaid)
            {
                return null;
            }

            // These fields mark the model as an adjustment for the biller; the period dates still
            // come from GetBillModel.
            model.UsageCode = usageCode;
            model.UsageAmount = amount;
            model.IsAdjustmentInvoice = true;

            return ProcessInvoice(model);
        }

        /// <summary>
        /// Derives the billing period and charge date. The start is the previous invoice's end, or
        /// the license start when a prepaid tenant moves from an annual invoice to monthly billing,
        /// or the trial end or license start when there is no previous invoice. The end is one
        /// frequency length later. Postpaid ends are moved to the setting's StartDay.
        /// </summary>
        public static void GetStartDateAndEndDate(TenantLicense tenantLicense, BillingSetting billingSetting, out DateTime startDate, out DateTime endDate, out DateTime chargeDate, Invoice previousInvoice)
        {
            if (previousInvoice != null)
            {
                // Only this one prepaid case, annual to monthly, restarts from the license start
                // instead of continuing from the last invoice's end.
                if (billingSetting.Mode == BillCycleMode.Prepaid && previousInvoice.BillFrequency == BillFrequency.Annual && billingSetting.BillFrequency == BillFrequency.Monthly)
                {
                    startDate = tenantLicense.ValidityStart;
                }
                else
                {
                    startDate = previousInvoice.EndDate;
                }
            }

            else
            {
                // A trial end wins over the license start, so a first invoice begins when the
                // trial ends.
                startDate = tenantLicense.TrialEndDate.HasValue ? tenantLicense.TrialEndDate.Value : tenantLicense.ValidityStart;
            }

            endDate = GetInvoiceEndDate(billingSetting.BillFrequency, startDate);

            if (billingSetting.Mode == BillCycleMode.Postpaid)
            {
                if (startDate.Day != billingSetting.StartDay)
                {
                    // Postpaid periods are aligned to StartDay in the end month. With StartDay 1,
                    // a monthly period starting on the 15th ends on the 1st of the following
                    // month, not the 15th. ParseExact throws a FormatException if StartDay does
                    // not exist in that month, for example 31 in a 30-day month.
                    endDate = DateTime.ParseExact(endDate.Month.ToString("D2") + "/" + billingSetting.StartDay.ToString("D2") + "/" + endDate.Year.ToString("D4"), "MM/dd/yyyy", CultureInfo.InvariantCulture);
                }
                else
                {
                    // When the start already falls on StartDay, only the time of day is dropped.
                    endDate = endDate.Date;
                }
            }

            chargeDate = GetInvoiceChargeDate(billingSetting, startDate, endDate);
        }

        /// <summary>
        /// Adds one period to the start: 3, 6 or 12 months, or one month for Monthly and any other
        /// value. AddMonths clamps to the end of the month, so a monthly start on the 31st ends on
        /// the last day of the next month, for example the 30th.
        /// </summary>
        public static DateTime GetInvoiceEndDate(BillFrequency frequency, DateTime startDate)
        {
            DateTime endDate = startDate;

            switch (frequency)
            {
                case BillFrequency.Quarterly:
                    endDate = startDate.AddMonths(3);
                    break;
                case BillFrequency.Semiannual:
                    endDate = startDate.AddMonths(6);
                    break;
                case BillFrequency.Annual:
                    endDate = startDate.AddYears(1);
                    break;
                case BillFrequency.Monthly:
                default:
                    endDate = startDate.AddMonths(1);
                    break;
            }
            return endDate;
        }

        /// <summary>
        /// Offsets by ChargeDay minus StartDay, from the period start for Prepaid or from the
        /// period end otherwise. With StartDay 1 and ChargeDay 5, a prepaid period is charged 4
        /// days after it starts, and a postpaid one 4 days after it ends. A negative difference
        /// moves the charge before that date.
        /// </summary>
        public static DateTime GetInvoiceChargeDate(BillingSetting billSetting, DateTime startDate, DateTime endDate)
        {
            // An end before the start gives DateTime.MinValue. The batch selection reads that as
            // due, since MinValue is not after now.
            if (endDate < startDate)
            {
                return DateTime.MinValue;
            }

            if (billSetting.Mode == BillCycleMode.Prepaid)
            {
                return startDate.AddDays(billSetting.ChargeDay - billSetting.StartDay);
            }

            return endDate.AddDays(billSetting.ChargeDay - billSetting.StartDay);
        }

        /// <summary>
        /// Returns the fraction of a full period covered by startDate to endDate, used for
        /// proration. Monthly divides by the days in the start month, so 15 days in a 30-day month
        /// gives 0.5, and a span longer than the month gives more than 1. The other frequencies use
        /// 90, 182 or 365 days and are capped at 1, so 45 days quarterly gives 0.5 and 120 days
        /// gives 1. Any other frequency gives 0.
        /// </summary>
        public static double GetDaysQuantity(BillFrequency frequency, DateTime startDate, DateTime endDate)
        {
            double usedDays = endDate.Subtract(startDate).TotalDays;

            double days = 0;
            switch (frequency)
            {
                case BillFrequency.Monthly:
                    int daysInMonth = DateTime.DaysInMonth(startDate.Year, startDate.Month);
                    days = usedDays / daysInMonth;
                    break;
                case BillFrequency.Quarterly:
                    days = usedDays > 90 ? 1 : usedDays / 90;
                    break;
                case BillFrequency.Semiannual:
                    days = usedDays > 182 ? 1 : usedDays / 182;
                    break;
                case BillFrequency.Annual:
                    days = usedDays > 365 ? 1 : usedDays / 365;
                    break;
            }
            return days;
        }

        #region Private Methods

        /// <summary>
        /// Replaces the invoice's Tax line items with freshly computed ones from the tenant's tax
        /// rates, or from the rates returned for a null tenant when the tenant has none. The
        /// invoice is left untouched when neither has any rates. Amount is not recomputed here.
        /// </summary>
        private static void ApplyTax(Invoice invoiceDetails)
        {
            var taxService = ServiceLocator.Resolve<ITaxService>();
            TaxRate taxRate = taxService.GetTaxRateByTenantId(invoiceDetails.TenantId);
            if (taxRate == null)
            {
                taxRate = taxService.GetTaxRateByTenantId(null);
            }

            if (taxRate == null || taxRate.TenantTaxRates == null || taxRate.TenantTaxRates.Count == 0)
            {
                return;
            }

            // Old tax lines are removed first so that repeated processing of an updated invoice
            // does not stack taxes. ToArray makes a copy, so removing items during the loop is
            // allowed.
            foreach (var invoiceTax in invoiceDetails.LineItems.Where(x => x.Type == "Tax").ToArray())
            {
                invoiceDetails.LineItems.Remove(invoiceTax);
            }

            // Rates with the same TaxOrder share one base. Each later order's base includes the
            // tax lines added by earlier orders, so taxes compound. For lines totalling 100, an
            // order-1 rate of 10% adds 10, and an order-2 rate of 5% is taken on 110 and adds 5.5.
            foreach (var rate in taxRate.TenantTaxRates.OrderBy(x => x.TaxOrder).GroupBy(x => x.TaxOrder))
            {
                // Adjustment lines are excluded from every tax base.
                double lineItemsAmount = invoiceDetails.LineItems.Where(x => x.Type != "Adjustment").Sum(x => x.Amount);

                foreach (var tenantTaxRate in rate)
                {
                    // Percentage is a percent, so 10 means ten percent, and it is divided by 100
                    // before use.
                    double amount = (lineItemsAmount) * (tenantTaxRate.Percentage / 100);

                    InvoiceLineItem invoiceLineItem = new InvoiceLineItem
                    {
                        Type = "Tax",
                        InvoiceId = invoiceDetails.Id,
                        TenantId = invoiceDetails.TenantId,
                        ParentTenantId = invoiceDetails.ParentTenantId,
                        Description = tenantTaxRate.Description,
                        Name = tenantTaxRate.Name,
                        IsUserAdded = false,
                        Amount = amount
                    };

                    invoiceDetails.LineItems.Add(invoiceLineItem);
                }
            }
        }

        /// <summary>
        /// Copies the timing, outcome and, when an invoice exists, its identity and period fields
        /// onto the audit, and writes a trace line. The audit is Success exactly when no exception
        /// text was captured, even if no invoice was produced.
        /// </summary>
        private static void UpdateAuditDetails(string tenantId, Invoice invoiceDetails, PerformanceTimer perfTimer, string exceptionString, BillingAudit audit)
        {
            audit.Duration = perfTimer.Duration;
            audit.ExceptionDetails = exceptionString;
            audit.BillingAuditStatus = string.IsNullOrEmpty(exceptionString) ? BillingAuditStatus.Success : BillingAuditStatus.Failed;

            if (invoiceDetails != null)
            {
                audit.InvoiceId = invoiceDetails.Id;
                audit.InvoiceNo = invoiceDetails.InvoiceNo;
                audit.InvoiceDate = invoiceDetails.InvoiceDate;
                audit.BillFrequency = invoiceDetails.BillFrequency;
                audit.PackageId = invoiceDetails.PackageId;
                audit.PricePlanId = invoiceDetails.PricePlanId;

                Logger.Trace("TenantId: {0}, InvoiceId: {1}, InvoiceNo#: {2}, Period: {3} - {4}, Amount: {5}, Time elapsed: {6} sec.", tenantId, invoiceDetails.Id, invoiceDetails.InvoiceNo, invoiceDetails.StartDate, invoiceDetails.EndDate, invoiceDetails.Amount, perfTimer.Duration);
            }
            else
            {
                Logger.Trace("TenantId: {0}, Error: {1}, Time elapsed: {2} sec.", tenantId, exceptionString, perfTimer.Duration);
            }
        }

        /// <summary>
        /// Returns the tenant's Overdue figure from the bill statistics, or 0 when the service has
        /// no entry for the tenant.
        /// </summary>
        internal static double GetPendingBalance(Guid tenantId)
        {
            IBillingService billingService = ServiceLocator.Resolve<IBillingService>();

            BillStatisticsSearchCondition condition = new BillStatisticsSearchCondition { TenantIds = new[] { tenantId } };
            IDictionary<Guid, BillStatistics> stats = billingService.GetBillStatistics(condition);
            if (stats != null && stats.ContainsKey(tenantId))
            {
                return stats[tenantId].Overdue;
            }
            return 0;
        }

        /// <summary>
        /// Sums one usage code over the date range for the given tenant itself plus each child
        /// tenant that reports that code; codes missing anywhere add 0.
        /// </summary>
        internal static double GetMeteringUsage(string parentTenantId, string usageCode, DateTime startDate, DateTime endDate)
        {
            var meteringService = ServiceLocator.Resolve<IMeteringService>();

            double usageAmount = 0;

            Dictionary<string, double> usages = meteringService.GetUsageAmount(new string[] { usageCode }, startDate, endDate, parentTenantId);
            if (usages != null && usages.ContainsKey(usageCode))
            {
                usageAmount += usages[usageCode];
            }

            Dictionary<string, Dictionary<string, double>> childUsages = meteringService.GetChildTenantsUsageAmount(new[] { usageCode }, startDate, endDate, parentTenantId);
            if (childUsages != null && childUsages.Count > 0)
            {
                foreach (var child in childUsages)
                {
                    if (child.Value.ContainsKey(usageCode))
                    {
                        usageAmount += child.Value[usageCode];
                    }
                }
            }
            return usageAmount;
        }

        /// <summary>
        /// Returns the Factor of the first slab whose range holds totalUsage, with both ends
        /// inclusive and a null EndValue meaning no upper limit, or 0 when no slab matches. Slabs
        /// are tried in EndValue order, and null sorts first, so an open-ended slab is tested
        /// first. For slabs 0–100 (factor 1) and 101–open (factor 2), usage 150 gives 2 and usage
        /// 50 gives 1.
        /// </summary>
        internal static double GetSlabFactor(double totalUsage, ICollection<PriceSlab> priceSlabs)
        {
            if (priceSlabs == null || priceSlabs.Count == 0)
            {
                return 0;
            }

            foreach (var slab in priceSlabs.OrderBy(x => x.EndValue))
            {
                if (totalUsage >= slab.StartValue && (slab.EndValue == null || totalUsage <= slab.EndValue.GetValueOrDefault()))
                {
                    return slab.Factor;
                }
            }

            return 0;
        }

        /// <summary>
        /// Publishes a payment event for the invoice and then sends the payment notification; both
        /// do nothing when either argument is null.
        /// </summary>
        public static void RaiseBillPaymentEvent(Invoice invoiceDetails, PaymentAudit paymentAudit)
        {
            if (invoiceDetails == null || paymentAudit == null)
            {
                return;
            }

            string tenantId = invoiceDetails.TenantId.ToString();
            Tenant tenantInfo = ServiceLocator.Resolve<ITenantService>().GetTenantDetailsByTenantId(tenantId);

            try
            {
                // A COMPLETED status selects one event ID and every other status selects the
                // other, so ERROR and pending statuses count as failures.
                string eventId = paymentAudit.Status == "COMPLETED" ? "27dc8184-4dd2-e211-9b6b-000000000000" : "6d65ab6e-4dd2-e211-9b6b-000000000000";

                // The event is registered under the invoice's parent tenant, with the invoice as
                // subject, the payment audit as context and the billed tenant as target, each
                // serialized to XML.
                EventRegisterProxy.RegisterEvent(new Event
                {
                    EventId = eventId,
                    TenantId = invoiceDetails.ParentTenantId.ToString(),
                    UserId = invoiceDetails.CreatedBy,
                    SubjectId = invoiceDetails.Id.ToString(),
                    SubjectType = "Invoice",
                    SubjectXmlValue = invoiceDetails.SerializeToXml(),
                    ContextId = paymentAudit.Id.ToString(),
                    ContextType = "PaymentAudit",
                    ContextXmlValue = paymentAudit.SerializeToXml(),
                    TargetId = tenantId,
                    TargetType = "Tenant",
                    TargetXmlValue = tenantInfo.SerializeToXml()
                });
            }
            catch (Exception ex)
            {
                Logger.Debug(ex);
            }

            // Runs even when registering the event failed, because that failure is only logged.
            NotifyBillPayment(tenantInfo, invoiceDetails, paymentAudit);
        }

        /// <summary>
        /// Publishes the bill-generated event under the parent tenant, with the invoice as subject
        /// and the billed tenant as target, then sends the notification even if publishing failed.
        /// </summary>
        public static void RaiseBillGeneratedEvent(Invoice invoiceDetails)
        {
            if (invoiceDetails == null)
            {
                return;
            }

            string tenantId = invoiceDetails.TenantId.ToString();
            Tenant tenantInfo = ServiceLocator.Resolve<ITenantService>().GetTenantDetailsByTenantId(tenantId);

            try
            {
                EventRegisterProxy.RegisterEvent(new Event
                {
                    EventId = "ae1f552a-4dd2-e211-9b6b-000000000000",
                    TenantId = invoiceDetails.ParentTenantId.ToString(),
                    UserId = invoiceDetails.CreatedBy,
                    SubjectId = invoiceDetails.Id.ToString(),
                    SubjectType = "Invoice",
                    SubjectXmlValue = invoiceDetails.SerializeToXml(),
                    TargetId = tenantId,
                    TargetType = "Tenant",
                    TargetXmlValue = tenantInfo.SerializeToXml()
                });
            }
            catch (Exception ex)
            {
                Logger.Debug(ex);
            }

            NotifyBillGenerated(tenantInfo, invoiceDetails);
        }

        /// <summary>
        /// Emails the tenant's contact about a new invoice, using the notification defined under
        /// the invoice's parent tenant. The setting switch, a missing email and any exception all
        /// end it quietly.
        /// </summary>
        private static void NotifyBillGenerated(Tenant tenantInfo, Invoice invoiceDetails)
        {
            if (!_sendBillGeneratedNotification)
            {
                return;
            }

            try
            {
                //This notification should be always sent to product admin tenant
                string notifyTenantId = invoiceDetails.ParentTenantId.ToString();
                string notificationId = BillingConstants.BillGeneratedNotificationId;

                // The tenant and invoice objects are handed over as placeholders for the template
                // to fill from.
                object[] placeHolder = new object[] { tenantInfo, invoiceDetails };

                string receiverEmail = tenantInfo.ContactDetail != null ? tenantInfo.ContactDetail.Email : null;
                if (string.IsNullOrEmpty(receiverEmail))
                {
                    Logger.Trace("Contact email not available for tenant {0}", tenantInfo.TenantDetails.TenantName);
                }
                else
                {
                    Notify(invoiceDetails.Id.ToString(), notificationId, notifyTenantId, receiverEmail, null, placeHolder);
                }
            }
            catch (Exception exception)
            {
                Logger.Debug(exception);
            }
        }

        /// <summary>
        /// Sends the success or failure email for a payment, subject to the two setting switches. A
        /// repeated failure, with Attempt 2 or more, uses a notification named with the attempt
        /// number, such as "Payment Failure Notification 2", looked up under the parent tenant; if
        /// none exists, nothing is sent. Exceptions are logged and swallowed.
        /// </summary>
        private static void NotifyBillPayment(Tenant tenantInfo, Invoice invoiceDetails, PaymentAudit paymentAudit)
        {
            try
            {
                string notificationId = string.Empty;

                if (paymentAudit.Status == "COMPLETED")
                {
                    if (!_sendPaymentSuccessNotification)
                    {
                        return;
                    }
                    notificationId = BillingConstants.PaymentSuccessNotificationId;
                }
                else
                {
                    if (!_sendPaymentFailureNotification)
                    {
                        return;
                    }
                    notificationId = BillingConstants.PaymentFailureNotificationId;
                }

                string tenantId = invoiceDetails.TenantId.ToString();
                string productAdminTenantId = invoiceDetails.ParentTenantId.ToString();
                // The parent tenant is loaded for its contact email, which is copied on failure
                // notices.
                Tenant productAdmin = ServiceLocator.Resolve<ITenantService>().GetTenantDetailsByTenantId(productAdminTenantId);

                //The notification to be sent
                if (notificationId == BillingConstants.PaymentFailureNotificationId && paymentAudit.Attempt > 1)
                {
                    string paymentFailedNotification = "Payment Failure Notification " + paymentAudit.Attempt;
                    NorbeVex.Notification.Model.NotificationDetails notificationDetails = NotificationManagerDetails.GetNotificationDetailsByName(paymentFailedNotification, productAdminTenantId);
                    if (notificationDetails != null)
                    {
                        notificationId = notificationDetails.NotificationId;
                    }
                    else
                    {
                        Logger.Trace("Cannot send failure notification. \"{0}\" not found! InvoiceNo:#{1}, TenantId: {2}", paymentFailedNotification, invoiceDetails.InvoiceNo, tenantId);
                        return;
                    }
                }

                //Replace placeholders
                object[] placeHolder = new object[] { tenantInfo, invoiceDetails, paymentAudit };

                string receiverEmail = tenantInfo.ContactDetail != null ? tenantInfo.ContactDetail.Email : null;
                // The parent's contact is copied only when the status is not COMPLETED, so the
                // parent hears about failures but not successes.
                string ccEmail = paymentAudit.Status != "COMPLETED" && productAdmin != null && productAdmin.ContactDetail != null ? productAdmin.ContactDetail.Email : null;

                if (string.IsNullOrEmpty(receiverEmail))
                {
                    Logger.Trace("Contact email not available for tenant {0}", tenantInfo.TenantDetails.TenantName);
                }
                else
                {
                    //This notification should be always sent to product admin tenant
                    Notify(invoiceDetails.Id.ToString(), notificationId, productAdminTenantId, receiverEmail, ccEmail, placeHolder);
                }
            }
            catch (Exception exception)
            {
                Logger.Debug(exception);
            }
        }

        /// <summary>
        /// Looks up the notification by id under tenantId and fills its text content with the
        /// placeholder objects and the support defaults. When the destination is email and a
        /// receiver is given, it is addressed to that receiver with an optional cc before being
        /// sent. Nothing is sent when the notification, its content or its destination is missing.
        /// </summary>
        private static void Notify(string trackId, string notifyId, string tenantId, string receiverEmail, string ccEmail, object[] placeHolders)
        {
            NorbeVex.Notification.Model.NotificationDetails notificationDetails = NotificationManagerDetails.GetNotificationDetails(notifyId, tenantId);

            if (notificationDetails != null && notificationDetails.NotificationContent != null && notificationDetails.NotificationDestination != null)
            {
                // The content is assumed to be a TextMessageContent; the placeholder object set by
                // the template is replaced rather than merged.
                TextMessageContent textMessage = notificationDetails.NotificationContent as TextMessageContent;
                textMessage.Placeholder = new NorbeVex.Notification.Model.Content.NotificationPlaceholder { ObjectPlaceholders = placeHolders };

                //Add default Skype, Email etc.
                textMessage.Placeholder.Keys = textMessage.Placeholder.Keys ?? new Dictionary<string, string>();
                // Defaults go into the existing Keys dictionary, so keys already defined by the
                // template stay alongside them.
                IncludeNotificationDefaults(textMessage.Placeholder.Keys);

                // A non-email destination is sent as-is, without the receiver, the cc or the track
                // id.
                EmailDestination destination = notificationDetails.NotificationDestination as EmailDestination;

                if (destination != null && !string.IsNullOrEmpty(receiverEmail))
                {
                    destination.TrackId = trackId;
                    destination.RecipientAddress = receiverEmail;
                    if (!string.IsNullOrEmpty(ccEmail))
                    {
                        destination.SecondaryRecipientAddress = new[] { ccEmail };
                    }
                }

                NotificationManagerDetails.ProcessAndSendNotification(notificationDetails.NotificationId, tenantId, textMessage, destination);
            }
            else
            {
                Logger.Trace("Notification details not found! Id: {0}, TenantId: {1}", notifyId, tenantId);
            }
        }

        /// <summary>
        /// Adds the product support Skype name, email, website and signature name as placeholder
        /// keys. Dictionary.Add throws ArgumentException if any of these keys already exists, and
        /// the notify methods catch and log that.
        /// </summary>
        private static void IncludeNotificationDefaults(Dictionary<string, string> notificationPlaceHolder)
        {
            if (notificationPlaceHolder == null)
            {
                notificationPlaceHolder = new Dictionary<string, string>();
            }

            notificationPlaceHolder.Add("Skype", ConfigHelper.ProductSupportSkypeName);
            notificationPlaceHolder.Add("Email", ConfigHelper.ProductSupportEmail);
            notificationPlaceHolder.Add("WebSite", ConfigHelper.ProductWebSite);
            notificationPlaceHolder.Add("SignatureName", ConfigHelper.ProductSupportSignatureName);
        }

        /// <summary>
        /// Returns a copy of the PayPal SDK's configured properties with the account0 credentials,
        /// application id and mode overwritten from apiAccount. The SDK's own configuration is left
        /// unchanged because a new dictionary is built.
        /// </summary>
        internal static Dictionary<string, string> GetPayPalConfig(PaymentApiAccount apiAccount)
        {
            Dictionary<string, string> sdkConfig = new Dictionary<string, string>(ConfigManager.Instance.GetProperties());
            if (sdkConfig.ContainsKey("account0.apiUsername"))
            {
                sdkConfig["account0.apiUsername"] = apiAccount.UserName;
            }
            else
            {
                sdkConfig.Add("account0.apiUsername", apiAccount.UserName);
            }

            if (sdkConfig.ContainsKey("account0.apiPassword"))
            {
                sdkConfig["account0.apiPassword"] = apiAccount.Password;
            }
            else
            {
                sdkConfig.Add("account0.apiPassword", apiAccount.Password);
            }

            if (sdkConfig.ContainsKey("account0.apiSignature"))
            {
                sdkConfig["account0.apiSignature"] = apiAccount.Signature;
            }
            else
            {
                sdkConfig.Add("account0.apiSignature", apiAccount.Signature);
            }

            if (sdkConfig.ContainsKey("account0.applicationId"))
            {
                sdkConfig["account0.applicationId"] = apiAccount.AppId;
            }
            else
            {
                sdkConfig.Add("account0.applicationId", apiAccount.AppId);
            }

            // Mode true selects "live" and false selects "sandbox".
            var mode = apiAccount.Mode ? "live" : "sandbox";
            if (sdkConfig.ContainsKey("account0.mode"))
            {
                sdkConfig["account0.mode"] = mode;
            }
            else
            {
                sdkConfig.Add("account0.mode", mode);
            }

            return sdkConfig;
        }

        /// <summary>
        /// Returns one more than the highest Attempt recorded for this invoice's payment audits, or
        /// 1 when none exist. For audits with attempts 1 and 2, it returns 3.
        /// </summary>
        internal static int GetPaymentAuditAttempt(Invoice invoiceDetails)
        {
            int attempt = 1;

            IPaymentService paymentService = ServiceLocator.Resolve<IPaymentService>();
            PaymentAuditSearchResult audits = paymentService.SearchPaymentAudits(new PaymentAuditSearchCondition { InvoiceId = invoiceDetails.Id, TenantIds = new[] { invoiceDetails.TenantId } });
            if (audits != null && audits.Items != null && audits.Items.Count > 0)
            {
                attempt = audits.Items.Max(x => x.Value.Attempt) + 1;
            }
            return attempt;
        }

        /// <summary>
        /// Charges the invoice through the payment service and returns that result, or 0 when
        /// nothing is charged. Nothing is charged for a null, zero or Paid invoice, one not yet
        /// due, or a tenant without auto debit. On an exception, an ERROR payment audit is stored
        /// with the given attempt number and 0 is returned.
        /// </summary>
        public static double PayInvoice(Invoice invoiceDetails, int attempt = 0)
        {
            // A due date later than today defers payment. A prepaid invoice due in the future is
            // therefore charged later by RetryPayment, not at generation time.
            if (invoiceDetails == null || invoiceDetails.Amount <= 0 || invoiceDetails.DueDate.Date > DateTime.Now.Date || invoiceDetails.InvoiceStatus == Model.InvoiceStatus.Paid)
            {
                return 0;//Already paid or no amount is to be paid
            }

            try
            {
                var tenantInfo = ServiceLocator.Resolve<ITenantService>().GetTenantDetailsByTenantId(invoiceDetails.TenantId.ToString());

                if (!tenantInfo.TenantDetails.EnableAutoDebit)
                {
                    Logger.Trace("Auto Debit is not enabled of the tenant. ({0}, {1})", tenantInfo.TenantDetails.TenantCode, tenantInfo.TenantDetails.TenantName);
                    return 0;
                }

                IPaymentService paymentService = ServiceLocator.Resolve<IPaymentService>();
                return paymentService.Pay(invoiceDetails);
            }
            catch (System.Exception ex)
            {
                Logger.Debug(ex);
                // The failed attempt is stored as a payment audit so that AttemptRePayment counts
                // it toward the retry limit and dates the next retry from it.
                var paymentAudit = new PaymentAudit
                {
                    InvoiceId = invoiceDetails.Id,
                    InvoiceNo = invoiceDetails.InvoiceNo,
                    AccountType = PaymentAccountType.Other,
                    TenantId = invoiceDetails.TenantId,
                    Attempt = attempt,
                    Amount = invoiceDetails.Amount,
                    TransactionDate = DateTime.Now,
                    Status = "ERROR",
                    Details = ex.Message
                };

                var paymentDAL = DALImplementationFactory.Resolve<IPaymentDAL>();
                paymentDAL.CreatePaymentAudit(paymentAudit);
            }

            return 0;
        }

        /// <summary>
        /// Adds the invoice amount to the parent tenant's year-to-date and invoice-amount sales
        /// counters. Failures are logged and do not stop invoice processing.
        /// </summary>
        internal static void MeterInvoice(Invoice invoiceDetails, BillCycleMode mode)
        {
            if (invoiceDetails == null)
            {
                return;
            }

            try
            {
                string tenantId = invoiceDetails.ParentTenantId.ToString();
                IMeteringService meteringService = ServiceLocator.Resolve<IMeteringService>();

                DateTime meterDate = DateTime.Now;
                // Postpaid invoices count toward the period they cover by using the period end,
                // while prepaid ones count at the time of metering.
                if (mode == BillCycleMode.Postpaid)
                {
                    meterDate = invoiceDetails.EndDate;
                }

                //Year to date sales
                meteringService.IncrementMeterUsage(tenantId, BillingConstants.UsageCodes.BillingInvoiceYTD, invoiceDetails.Amount, meterDate);

                //Sales
                meteringService.IncrementMeterUsage(tenantId, BillingConstants.UsageCodes.BillingInvoiceAmount, invoiceDetails.Amount, meterDate);
            }
            catch (Exception ex)
            {
                Logger.Debug(ex);
            }
        }

        #endregion

        /// <summary>
        /// Lists every model that has a usable license and price plan, whatever its charge date:
        /// reseller children first, then direct children of the product admin. Neither the
        /// tenant-type exclusion nor the today's-audit skip applies to the direct children here,
        /// and resellers appear in the second group as well.
        /// </summary>
        internal static BillModel[] GetBillableTenants()
        {
            string productAdminTenantId = ProductAdminConstants.ProductAdminTenantId;
            ITenantService tenantService = ServiceLocator.Resolve<ITenantService>();

            TenantDetailsSearchResult searchResults = tenantService.SearchTenantDetails(new TenantDetailsSearchCondition { PageNo = 0, PageSize = 0, ApprovalStatus = new[] { ApprovalStatus.Approved.ToString() }, Status = true, ParentTenantId = Guid.Parse(productAdminTenantId) });

            if (searchResults == null || searchResults.TotalCount == 0)
            {
                Logger.Trace("No immediate child tenants are available to generate their bills!");
                return null;
            }

            var childTenants = (from x in searchResults.Items
                                where x.Value.TenantDetails.CreatedOn <= DateTime.Now
                                select x.Value);

            var billableTenants = new List<BillModel>();

            // An empty skip list, count -1 for no cap and todayChargeable false leave the models
            // without period dates.
            var resellerChildTenants = GetResellerChildTenants(childTenants, new List<string>(), -1, false);
            if (resellerChildTenants != null && resellerChildTenants.Length > 0)
            {
                billableTenants.AddRange(resellerChildTenants);
            }

            var todayChargeableTenants = GetTodayChargeableTenants(productAdminTenantId, childTenants, -1, false);
            if (todayChargeableTenants != null && todayChargeableTenants.Length > 0)
            {
                billableTenants.AddRange(todayChargeableTenants);
            }

            return billableTenants.ToArray();
        }

        /// <summary>
        /// Walks the tenant's UnPaid invoices, oldest invoice date first, and gives each one a
        /// chance of a retry charge. An invoice with a zero or negative amount, or one already
        /// fully paid, ends the whole walk with a return, so newer invoices wait for a later run.
        /// </summary>
        internal static void RetryPayment(Guid tenantId, int maxPaymentRetry, int retryIntervalDays)
        {
            IBillingService billingService = ServiceLocator.Resolve<IBillingService>();

            InvoiceSearchResult invoiceResult = billingService.SearchInvoices(new InvoiceSearchCondition { TenantIds = new[] { tenantId }, InvoiceStatus = InvoiceStatus.UnPaid });

            if (invoiceResult == null || invoiceResult.Items == null || invoiceResult.Items.Count == 0)
            {
                return;
            }

            foreach (var invoiceDetail in invoiceResult.Items.Values.OrderBy(x => x.InvoiceDate))
            {
                //Basic validation for genuine invoice
                if (invoiceDetail.Amount <= 0)
                {
                    Logger.Trace("Invalid Invoice amount. InvoiceId: {0} (Amt: {2}, Paid: {3}), TenantId: {1}", invoiceDetail.Id, invoiceDetail.TenantId, invoiceDetail.Amount.ToString("C", CultureInfo.InvariantCulture), invoiceDetail.PaidAmount.ToString("C", CultureInfo.InvariantCulture));
                    return;
                }

                //Do not process the invoice if it was fully paid
                if (invoiceDetail.PaidAmount >= invoiceDetail.Amount)
                {
                    Logger.Trace("Oops! Invoice already paid. InvoiceId: {0} (Amt: {2}, Paid: {3}), TenantId: {1}", invoiceDetail.Id, invoiceDetail.TenantId, invoiceDetail.Amount.ToString("C", CultureInfo.InvariantCulture), invoiceDetail.PaidAmount.ToString("C", CultureInfo.InvariantCulture));
                    return;
                }

                AttemptRePayment(tenantId, maxPaymentRetry, retryIntervalDays, invoiceDetail);
            }
        }

        /// <summary>
        /// Retries one invoice when today is exactly retryIntervalDays after the last payment
        /// attempt, or after the invoice date if there are none, and the recorded attempt count is
        /// within maxPaymentRetry. Once a full month has passed since the last attempt, the count
        /// starts over. Any COMPLETED audit stops the retry for a manual check.
        /// </summary>
        private static void AttemptRePayment(Guid tenantId, int maxPaymentRetry, int retryIntervalDays, Invoice invoiceDetails)
        {
            DateTime today = DateTime.Today;
            IPaymentService paymentService = ServiceLocator.Resolve<IPaymentService>();
            PaymentAuditSearchResult paymentResults = paymentService.SearchPaymentAudits(new PaymentAuditSearchCondition { TenantIds = new[] { tenantId }, InvoiceId = invoiceDetails.Id });

            int attempt = 0;
            // With no payment audits, the retry clock starts at the invoice date with attempt 0.
            DateTime lastPaymentDate = invoiceDetails.InvoiceDate.Date;

            if (paymentResults != null && paymentResults.Items != null && paymentResults.Items.Count > 0)
            {
                //Ignore processing if there are any completed payment yet
                if (paymentResults.Items.Any(x => x.Value.Status == "COMPLETED"))
                {
                    Logger.Trace("Oops! Something went wrong. Please take a manual review! InvoiceId: {0}, TenantId: {1}", invoiceDetails.Id, invoiceDetails.TenantId);
                    return;
                }

                // The latest audit by transaction date gives both the current attempt number and
                // the date the interval is counted from.
                PaymentAudit lastAudit = paymentResults.Items.OrderByDescending(x => x.Value.TransactionDate).First().Value;

                attempt = lastAudit.Attempt;

                lastPaymentDate = lastAudit.TransactionDate.Date;
            }

            // A gap at least as long as the days in the last attempt's month resets the cycle. The
            // last date is set back exactly one interval so the check below matches today, and the
            // attempt count returns to 0, so the next charge is attempt 1.
            if ((today - lastPaymentDate).TotalDays >= DateTime.DaysInMonth(lastPaymentDate.Year, lastPaymentDate.Month))
            {
                lastPaymentDate = today.AddDays(-retryIntervalDays);
                attempt = 0;//--Start Over--
            }

            // Only the exact day matches. With an interval of 3 and a last attempt 3 days ago at
            // attempt 2 and a max of 3, attempt 3 is charged; if the run misses that day, no retry
            // happens until the monthly reset.
            if (attempt <= maxPaymentRetry && lastPaymentDate.AddDays(retryIntervalDays) == today)
            {
                PayInvoice(invoiceDetails, ++attempt);
                return;
            }

            if (attempt > maxPaymentRetry)
            {
                Logger.Trace("Max payment retry has exceeded for InvoiceId: {0}, TenantId: {1}", invoiceDetails.Id, invoiceDetails.TenantId);
            }
        }

        /// <summary>
        /// Builds an invoice for the given period and charge date with the same biller and tax
        /// logic as ProcessInvoice, but does not save, meter, announce or charge it. GetBillModel
        /// is called with enableAudit false, so the charge day is not forced to today, and the
        /// dates passed in replace the computed ones.
        /// </summary>
        public static Invoice TestGenerateInvoice(string tenantId, DateTime startDate, DateTime endDate, DateTime chargeDate)
        {
            var model = GetBillModel(tenantId, false);

            model.StartDate = startDate;
            model.EndDate = endDate;
            model.ChargeDate = chargeDate;

            IBiller biller = null;
            switch (model.BillSetting.Mode)
            {
                case BillCycleMode.Postpaid:
                    biller = new PostpaidBiller();
                    break;
                case BillCycleMode.Prepaid:
                    biller = new PrepaidBiller();
                    break;
            }

            Invoice invoice = biller.Generate(model);

            if (invoice != null)
            {
                ApplyTax(invoice);

                // The status is set here regardless of auditing: a zero or negative amount is
                // Paid, anything else UnPaid.
                if (invoice.Amount <= 0)
                {
                    invoice.InvoiceStatus = InvoiceStatus.Paid;
                }
                else
                {
                    invoice.InvoiceStatus = InvoiceStatus.UnPaid;
                }
            }

            return invoice;
        }
    }
}
