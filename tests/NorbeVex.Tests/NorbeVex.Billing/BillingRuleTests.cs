/*
 * Checks the rules behind the billing jobs directly rather than through invoice generation. These
 * are the price calculators, fed usage through a RecordingService for metering; the period and
 * charge-date arithmetic of BillingSchedulerHelper; tax-rate checks in TaxProxy; and when
 * PayInvoice attempts a payment. The class joins the Billing collection, so it does not run beside
 * the job tests and their service registrations. Each test first sets the thread's principal, as
 * the job tests do.
 */
using System;
using System.Collections.Generic;
using System.Security.Principal;
using System.Threading;
using NorbeVex.Billing.Model;
using NorbeVex.Billing.ServiceContracts;
using NorbeVex.Billing.ServiceProxies;
using NorbeVex.Billing.Services;
using NorbeVex.Library;
using NorbeVex.Model.LicenseManagement;
using NorbeVex.Model.TenantManagement;
using NorbeVex.ServiceContracts.LicenseManagement;
using NorbeVex.ServiceContracts.TenantManagement;
using NorbeVex.Tests.ServiceProxies;
using NorbeVex.Tests.SqlServer;
using Xunit;

namespace NorbeVex.Tests.Billing
{
    /// <summary>The rules the billing jobs rest on: price calculators, billing periods, tax rates and payment attempts.</summary>
    [Collection(BillingJobTests.Collection)]
    public class BillingRuleTests
    {
        /// <summary>
        /// Price rewrites its GetUsageAmount result before each calculation, so this one field
        /// serves every call in a test.
        /// </summary>
        private readonly RecordingService<IMeteringService> metering = new RecordingService<IMeteringService>();

        public BillingRuleTests()
        {
            Thread.CurrentPrincipal = new GenericPrincipal(new SignalRIdentity(null, Guid.NewGuid().ToString(), "billing"), new string[0]);
        }

        private static PricePlanLineItem LineItem(string calculationType, FactorType factorType, string actedOn, params PriceSlab[] slabs)
        {
            return new PricePlanLineItem
            {
                PriceTable = new PriceTable { SlabMeterVariable = "Users", ActedOnMeterVariable = actedOn, CalculationType = calculationType, FactorType = factorType, PriceSlabs = slabs }
            };
        }

        /// <summary>
        /// Slabs 0 to 10 at factor 2 and 11 upward at factor 1; the null EndValue leaves the top
        /// slab open.
        /// </summary>
        private static readonly PriceSlab[] UpToTenAtTwoThenOne = { new PriceSlab { StartValue = 0, EndValue = 10, Factor = 2 }, new PriceSlab { StartValue = 11, EndValue = null, Factor = 1 } };

        private double Price(IPriceCalculator calculator, PricePlanLineItem lineItem, double users, double storage = 0)
        {
            metering.Results["GetUsageAmount"] = new Dictionary<string, double> { { "Users", users }, { "Storage", storage } };
            // The calculators read the usage for this period from the recorded result, whatever
            // tenant id is passed.
            return calculator.Calculate(Guid.NewGuid(), DateTime.Today.AddMonths(-1), DateTime.Today, lineItem);
        }

        [Fact]
        public void StepPricingChargesEachSlabItsShareOfTheUsageOrItsFlatFactorOnce()
        {
            // Step pricing with 15 users: 10 at 2 = 20, plus 5 at 1 = 5, for 25. With 8 users the
            // first slab alone gives 8 × 2 = 16. Flat adds each reached slab's factor once: 2 + 1
            // = 3.
            Assert.Equal(25, Price(new StepPricingCalculator(), LineItem("StepPricing", FactorType.Each, "Users", UpToTenAtTwoThenOne), 15));
            Assert.Equal(16, Price(new StepPricingCalculator(), LineItem("StepPricing", FactorType.Each, "Users", UpToTenAtTwoThenOne), 8));
            Assert.Equal(3, Price(new StepPricingCalculator(), LineItem("StepPricing", FactorType.Flat, "Users", UpToTenAtTwoThenOne), 15));
        }

        [Fact]
        public void ThresholdPricingChargesAllTheUsageAtTheFactorOfTheSlabItReaches()
        {
            // Threshold pricing with 15 users lands in the 11-upward slab: 15 × 1 = 15. With
            // Storage at 5 as the acted-on meter, slab 0 to 10 gives factor 2, so Users is charged
            // 15 × 2 = 30. With 12 users and only a slab up to 10, nothing is charged.
            Assert.Equal(15, Price(new ThresholdPricingCalculator(), LineItem("ThresholdPricing", FactorType.Each, "Users", UpToTenAtTwoThenOne), 15));
            // The acted-on meter picks the slab; the slab meter's usage is charged.
            Assert.Equal(30, Price(new ThresholdPricingCalculator(), LineItem("ThresholdPricing", FactorType.Each, "Storage", UpToTenAtTwoThenOne), 15, 5));
            // Usage beyond every slab is not charged.
            Assert.Equal(0, Price(new ThresholdPricingCalculator(), LineItem("ThresholdPricing", FactorType.Each, "Users", new PriceSlab { StartValue = 0, EndValue = 10, Factor = 2 }), 12));
        }

        [Fact]
        public void BillingPeriodsStartAfterTheTrialOrThePreviousInvoiceAndPostpaidOnesEndOnTheStartDay()
        {
            var postpaid = new BillingSetting { Mode = BillCycleMode.Postpaid, BillFrequency = BillFrequency.Monthly, StartDay = 1, ChargeDay = 5 };
            var licence = new TenantLicense { ValidityStart = new DateTime(2026, 1, 1), TrialEndDate = new DateTime(2026, 1, 15) };
            DateTime start, end, charge;

            // The trial ends on 15 January and StartDay is 1, so the first postpaid period runs
            // from the trial's end to the next 1st, 1 February, and the charge falls on ChargeDay
            // 5 after it, 5 February.
            BillingSchedulerHelper.GetStartDateAndEndDate(licence, postpaid, out start, out end, out charge, null);
            Assert.Equal(new[] { new DateTime(2026, 1, 15), new DateTime(2026, 2, 1), new DateTime(2026, 2, 5) }, new[] { start, end, charge });

            // After a monthly invoice ending 1 February, the next period starts at that end and
            // runs a month, to 1 March.
            BillingSchedulerHelper.GetStartDateAndEndDate(licence, postpaid, out start, out end, out charge, new Invoice { EndDate = new DateTime(2026, 2, 1), BillFrequency = BillFrequency.Monthly });
            Assert.Equal(new[] { new DateTime(2026, 2, 1), new DateTime(2026, 3, 1) }, new[] { start, end });

            // A prepaid tenant moving from an annual invoice to monthly billing starts again at its licence's start.
            var prepaid = new BillingSetting { Mode = BillCycleMode.Prepaid, BillFrequency = BillFrequency.Monthly, StartDay = 1, ChargeDay = 3 };
            // Unlike postpaid, the prepaid charge date lies inside the period's first month: 3
            // January for the period from 1 January to 1 February.
            BillingSchedulerHelper.GetStartDateAndEndDate(licence, prepaid, out start, out end, out charge, new Invoice { EndDate = new DateTime(2027, 1, 1), BillFrequency = BillFrequency.Annual });
            Assert.Equal(new[] { new DateTime(2026, 1, 1), new DateTime(2026, 2, 1), new DateTime(2026, 1, 3) }, new[] { start, end, charge });

            // Given this prepaid period's end and start, the postpaid setting yields
            // DateTime.MinValue as the charge date.
            Assert.Equal(DateTime.MinValue, BillingSchedulerHelper.GetInvoiceChargeDate(postpaid, end, start));
        }

        [Fact]
        public void PartOfAPeriodIsChargedByTheDaysUsedCappedAtAWholePeriod()
        {
            // 15 of April's 30 days give 0.5. 1 January to 2 April runs one day past a whole
            // quarter and is capped at 1. 182.5 days is half of 2026's 365 days.
            Assert.Equal(0.5, BillingSchedulerHelper.GetDaysQuantity(BillFrequency.Monthly, new DateTime(2026, 4, 1), new DateTime(2026, 4, 16)));
            Assert.Equal(1, BillingSchedulerHelper.GetDaysQuantity(BillFrequency.Quarterly, new DateTime(2026, 1, 1), new DateTime(2026, 4, 2)));
            Assert.Equal(0.5, BillingSchedulerHelper.GetDaysQuantity(BillFrequency.Annual, new DateTime(2026, 1, 1), new DateTime(2026, 1, 1).AddDays(182.5)));
        }

        [Fact]
        public void TaxRatesNeedANameAPositivePercentageAndAnOrderWithinTheirCount()
        {
            // Each call stores one tenant rate under a new tax rate id and tenant id, so the cases
            // do not see each other's rates.
            Func<TenantTaxRate, Guid> add = rate => TaxProxy.AddTaxRate(new TaxRate { TaxRateId = Guid.NewGuid(), TenantId = Guid.NewGuid(), TenantTaxRates = new List<TenantTaxRate> { rate } });

            // A missing name or a zero percentage throws ArgumentException. An order of 1 with a
            // single rate throws BillingException, because valid orders run from 0 up to one below
            // the count.
            Assert.Throws<ArgumentException>(() => add(new TenantTaxRate { Percentage = 10, TaxOrder = 0 }));
            Assert.Throws<ArgumentException>(() => add(new TenantTaxRate { Name = "VAT", Percentage = 0, TaxOrder = 0 }));
            Assert.Contains("\"VAT\" order is not valid", Assert.Throws<BillingException>(() => add(new TenantTaxRate { Name = "VAT", Percentage = 10, TaxOrder = 1 })).Message);
        }

        [Fact]
        public void APaymentIsAttemptedOnlyWhenDueAndUnpaidAndAFailedAttemptIsAudited()
        {
            Assert.NotNull(SqlServerStandIn.ConnectionString);
            Guid tenantId = Guid.NewGuid();
            // The tenant service is not kept in a field; it answers for this tenant with
            // auto-debit enabled.
            new RecordingService<ITenantService>().Results["GetTenantDetailsByTenantId"] = new Tenant { TenantDetails = new TenantDetails { TenantCode = tenantId.ToString(), EnableAutoDebit = true } };
            Func<DateTime, InvoiceStatus, Invoice> invoice = (dueDate, status) => new Invoice
            {
                Id = Guid.NewGuid(), TenantId = tenantId, ParentTenantId = Guid.NewGuid(), InvoiceNo = "9001", DueDate = dueDate, InvoiceStatus = status,
                LineItems = new List<InvoiceLineItem> { new InvoiceLineItem { Type = "Plan", Amount = 50 } }, Payments = new List<InvoicePayment>()
            };
            // Audits are searched by this test's new tenant id only, so audits from other tests do
            // not change the counts.
            Func<PaymentAuditSearchResult> audits = () => ServiceLocator.Resolve<IPaymentService>().SearchPaymentAudits(new PaymentAuditSearchCondition { TenantIds = new[] { tenantId } });

            // An invoice due tomorrow, or one already paid, returns 0 and leaves no audit, as the
            // count of 0 below shows.
            Assert.Equal(0, BillingSchedulerHelper.PayInvoice(invoice(DateTime.Today.AddDays(1), InvoiceStatus.UnPaid)));
            Assert.Equal(0, BillingSchedulerHelper.PayInvoice(invoice(DateTime.Today, InvoiceStatus.Paid)));
            Assert.Equal(0, audits().TotalCount);

            // The tenant has no payment account: the attempt is audited as an error.
            Invoice due = invoice(DateTime.Today, InvoiceStatus.UnPaid);
            // The second argument becomes the audit's Attempt, 2 here. The audited amount is the
            // 50 of the only line item, and PayInvoice still returns 0.
            Assert.Equal(0, BillingSchedulerHelper.PayInvoice(due, 2));
            PaymentAudit audit = Assert.Single(audits().Items.Values);
            Assert.Equal(new object[] { "ERROR", "The tenant has no active payment account.", 2, 50.0, due.Id }, new object[] { audit.Status, audit.Details, audit.Attempt, audit.Amount, audit.InvoiceId });
        }
    }
}
