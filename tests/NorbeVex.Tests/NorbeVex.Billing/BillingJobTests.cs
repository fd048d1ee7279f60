/*
 * Runs the billing jobs end to end against the database behind SqlServerStandIn and the gateway
 * server behind PaymentGatewayStandIn: invoices are generated, stored, paid and audited through
 * the billing, payment, tax and audit proxies. Each test gets its own parent and tenant ids and
 * its own RecordingService objects for metering, licences and tenants. SetUpTenant stores a price
 * plan and billing setting and feeds the licence history, SetUpApiAccount stores the parent's
 * encrypted key and API account, and SetUpPaymentAccount adds the tenant's own account on top of
 * it. Tests call these before generating invoices, then check the database through Stored, the
 * payment audits through PaymentAuditOf and the gateway's recorded requests.
 */
using System;
using System.Collections.Generic;
using System.Security.Principal;
using System.Threading;
using System.Data.SqlClient;
using System.Linq;
using NorbeVex.Billing.Model;
using NorbeVex.Billing.ServiceProxies;
using NorbeVex.Billing.Services;
using NorbeVex.Library;
using NorbeVex.Library.Encryption;
using NorbeVex.Model.LicenseManagement;
using NorbeVex.Model.TenantManagement;
using NorbeVex.ServiceContracts.LicenseManagement;
using NorbeVex.ServiceContracts.TenantManagement;
using NorbeVex.Tests.EncryptionProvider;
using NorbeVex.Tests.ServiceProxies;
using NorbeVex.Tests.SqlServer;
using PaymentGateway;
using Xunit;

namespace NorbeVex.Tests.Billing
{
    /// <summary>
    /// DisableParallelization keeps this collection from running beside any other collection, not
    /// just within itself; BillingRuleTests joins it by the same name.
    /// </summary>
    [CollectionDefinition(BillingJobTests.Collection, DisableParallelization = true)]
    public class BillingCollection
    {
    }

    /// <summary>
    /// The billing jobs on the SQL Server stand-in and the payment gateway stand-in (port of the
    /// tests' PayPal.endpoint and AuthorizeNet.Url settings). The tenant, licence and metering
    /// services are the tests' own: the product's are behind the licence check.
    /// </summary>
    [Collection(BillingJobTests.Collection)]
    public class BillingJobTests
    {
        /// <summary>The billing tests register their own tenant, licence and metering services in the shared service locator: they run alone.</summary>
        internal const string Collection = "Billing";

        /// <summary>
        /// Lazy starts the gateway once per test process, on first use in a test constructor. Every
        /// later test shares its Requests list, so assertions look for a matching request with
        /// Contains rather than counting requests.
        /// </summary>
        internal static readonly Lazy<PaymentGatewayStandIn> Gateway = new Lazy<PaymentGatewayStandIn>(StartGateway);

        private static PaymentGatewayStandIn StartGateway()
        {
            // Up to 121 tries, 500 ms apart (about a minute in all), before the failure to bind
            // the port is rethrown.
            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    return new PaymentGatewayStandIn(14341);
                }
                catch (System.Net.Sockets.SocketException)
                {
                    // Another test run on this machine holds the port for its duration.
                    if (attempt == 120) throw;
                    System.Threading.Thread.Sleep(500);
                }
            }
        }

        /// <summary>
        /// xUnit builds a new instance for each test, so these fresh ids keep one test's plans,
        /// settings, invoices and audits apart from another's in the shared database.
        /// </summary>
        private readonly Guid parentId = Guid.NewGuid();
        private readonly Guid tenantId = Guid.NewGuid();
        /// <summary>
        /// Each recording service is filled through Results, keyed by the name of the call it
        /// answers.
        /// </summary>
        private readonly RecordingService<IMeteringService> metering = new RecordingService<IMeteringService>();
        private readonly RecordingService<ILicenseService> licences = new RecordingService<ILicenseService>();
        private readonly RecordingService<ITenantService> tenants = new RecordingService<ITenantService>();

        public BillingJobTests()
        {
            // No tenant context left on this thread by an earlier test: services come from the shared container.
            Thread.CurrentPrincipal = new GenericPrincipal(new SignalRIdentity(null, Guid.NewGuid().ToString(), "billing"), new string[0]);
            // Both are read before any proxy call, so a missing database or a gateway that cannot
            // start fails here rather than partway through a test; reading Gateway.Value is what
            // starts the gateway.
            Assert.NotNull(SqlServerStandIn.ConnectionString);
            Assert.NotNull(Gateway.Value);
            // Every test gets metering that accepts usage increments and a tenant whose parent is
            // parentId with auto-debit enabled, the setting under which the first two tests see
            // their invoices go on to a payment attempt.
            metering.Results["IncrementMeterUsage"] = true;
            tenants.Results["GetTenantDetailsByTenantId"] = new Tenant
            {
                TenantDetails = new TenantDetails { TenantCode = tenantId.ToString(), TenantName = "Acme", ParentTenantId = parentId.ToString(), EnableAutoDebit = true }
            };
        }

        /// <summary>A monthly plan of 100 with a per-user line item priced by the given calculation; the tenant's licence began on the given day.</summary>
        private void SetUpTenant(BillCycleMode mode, DateTime licenceStart, string calculationType = BillingConstants.CalculationTypeConstants.ThresholdPricing)
        {
            // The plan belongs to the parent tenant. Its one line item uses the Users meter both
            // to choose the slab and as the charged amount: 0 to 10 at 2 each, 11 upward at 1
            // each. With threshold pricing, 15 users land in the upper slab and cost 15 × 1 = 15.
            var planId = BillingPlanProxy.AddPricePlan(new PricePlan
            {
                Name = "Standard",
                PackageId = Guid.NewGuid(),
                TenantId = parentId,
                Price = 100,
                BillFrequency = BillFrequency.Monthly,
                Status = true,
                LineItems = new List<PricePlanLineItem>
                {
                    new PricePlanLineItem
                    {
                        Name = "Users",
                        PriceTable = new PriceTable
                        {
                            SlabMeterVariable = "Users",
                            ActedOnMeterVariable = "Users",
                            CalculationType = calculationType,
                            FactorType = FactorType.Each,
                            PriceSlabs = new List<PriceSlab>
                            {
                                new PriceSlab { StartValue = 0, EndValue = 10, Factor = 2 },
                                new PriceSlab { StartValue = 11, EndValue = null, Factor = 1 }
                            }
                        }
                    }
                }
            });

            // Start day and charge day both take the day of the month of the licence start.
            BillingProxy.AddBillingSetting(new BillingSetting { TenantId = tenantId, Mode = mode, BillFrequency = BillFrequency.Monthly, StartDay = licenceStart.Day, ChargeDay = licenceStart.Day });
            var licence = new TenantLicense
            {
                TenantId = tenantId.ToString(), TenantLicenseCode = Guid.NewGuid().ToString(), PackageId = Guid.NewGuid().ToString(), PackageName = "Gold", PricePlanId = planId.ToString(), ValidityStart = licenceStart,
                LicenseUsageDetails = new Dictionary<string, Usage> { { "Users", new Usage { UsageCode = "Users" } } }
            };
            // The history holds just this licence. Its PricePlanId links the tenant to the plan
            // stored above, and its Users usage entry matches the line item's meter.
            licences.Results["GetTenantLicenseHistory"] = new List<TenantLicense> { licence };
            licences.Results["GetPackageDetailsByPackageId"] = new PackageDetails { PackageId = licence.PackageId, PackageName = "Gold" };
        }

        private void SetUpApiAccount(PaymentAccountType type)
        {
            // The parent tenant's key, which the API account's credentials are encrypted with.
            var keys = new EncryptionKeyStore();
            // The parent's key is kept encrypted with the store's crypt key and sample vector; its
            // 24-character plaintext matches a three-key Triple DES key length.
            string key = TripleDESCryptoService.EncryptValue(keys.GetCryptKey(), keys.Get3DESSampleVector(), "parent tenant's key 24ch");
            new MemoryTenantKeyStore().StoreTenantKey(parentId.ToString(), new TenantCryptKey { TenantId = parentId.ToString(), PublicKey = key });
            // The API account belongs to parentId, the tenant's parent; the tenant's own payment
            // account in SetUpPaymentAccount is created after it and relies on it.
            PaymentProxy.CreateApiAccount(new PaymentApiAccount { TenantId = parentId, AccountType = type, UserName = "api-user", Password = "api-key", Email = "billing@parent.example" });
        }

        private void SetUpPaymentAccount(PaymentAccountType type, string storeKey)
        {
            SetUpApiAccount(type);
            // StoreKey is what the gateway is charged with. The two invoice tests show its form: a
            // card number and code separated by a slash for credit cards, and a preapproval key
            // for PayPal.
            PaymentProxy.CreateAccount(new PaymentAccount { TenantId = tenantId, AccountType = type, StoreKey = storeKey, Email = "payer@tenant.example", CurrencyCode = "USD", Status = true });
        }

        /// <summary>The stored invoice's line items' total and its status.</summary>
        private static Tuple<double, int> Stored(Invoice invoice)
        {
            // Reads the line items' total and the status straight from the database rather than
            // from the returned object, so the assertions show what was saved. Reading the row is
            // asserted, so an invoice that was never stored fails plainly.
            using (var connection = new SqlConnection(SqlServerStandIn.ConnectionString))
            using (var command = new SqlCommand("SELECT (SELECT SUM(Amount) FROM InvoiceLineItems WHERE InvoiceId = i.Id), i.InvoiceStatus FROM Invoices AS i WHERE i.Id = @id", connection))
            {
                connection.Open();
                command.Parameters.AddWithValue("@id", invoice.Id);
                using (var reader = command.ExecuteReader())
                {
                    Assert.True(reader.Read());
                    return Tuple.Create(Convert.ToDouble(reader[0]), Convert.ToInt32(reader[1]));
                }
            }
        }

        private PaymentAudit PaymentAuditOf(Invoice invoice)
        {
            // Single fails the test unless exactly one audit matches both this invoice and this
            // tenant.
            return PaymentProxy.SearchPaymentAudits(new PaymentAuditSearchCondition { InvoiceId = invoice.Id, TenantIds = new[] { tenantId } }).Items.Values.Single();
        }

        [Fact]
        public void PostpaidInvoiceChargesThePlanTheMonthsUsageAndTaxAndTheCardGatewayDeclinesItsPayment()
        {
            // Postpaid, with a licence that began a month ago, so there is a past month of usage
            // to bill.
            SetUpTenant(BillCycleMode.Postpaid, DateTime.Today.AddMonths(-1));
            Guid taxRateId = Guid.NewGuid();
            // One 10% VAT rate at order 0, the only valid order for a single rate.
            TaxProxy.AddTaxRate(new TaxRate { TaxRateId = taxRateId, TenantId = tenantId, TenantTaxRates = new List<TenantTaxRate> { new TenantTaxRate { TenantTaxRateId = Guid.NewGuid(), TaxRateId = taxRateId, Name = "VAT", Percentage = 10, TaxOrder = 0 } } });
            metering.Results["GetUsageAmount"] = new Dictionary<string, double> { { "Users", 15 } };
            SetUpPaymentAccount(PaymentAccountType.CreditCard, "4111111111111111/123");

            // One call prices the invoice, stores it and attempts the payment, as the gateway
            // request and the audit below show.
            Invoice invoice = BillingProxy.GenerateInvoice(tenantId);

            Assert.Equal(100, invoice.LineItems.Single(x => x.Type == "Plan").Amount);
            // 15 users reach the slab above 10, priced 1 each; VAT on both.
            Assert.Equal(15, invoice.LineItems.Single(x => x.Type == "Usage").Amount);
            // Tax is 10% of plan plus usage, (100 + 15) × 0.10 = 11.5, so the stored total is 100
            // + 15 + 11.5 = 126.5.
            Assert.Equal(11.5, invoice.LineItems.Single(x => x.Type == "Tax").Amount);
            Assert.Equal(InvoiceStatus.UnPaid, invoice.InvoiceStatus);
            Assert.Equal(Tuple.Create(126.5, (int)InvoiceStatus.UnPaid), Stored(invoice));

            // The gateway declines the card and the invoice stays unpaid. Its request carries the
            // invoice number, the full total and only the part of StoreKey before the slash as the
            // card number.
            PaymentAudit audit = PaymentAuditOf(invoice);
            Assert.Equal("FAILURE", audit.Status);
            Assert.Equal("This transaction has been declined.", audit.Details);
            Assert.Contains(Gateway.Value.Requests, r => r["x_invoice_num"] == invoice.InvoiceNo && r["x_amount"] == "126.5" && r["x_card_num"] == "4111111111111111");
        }

        [Fact]
        public void PrepaidInvoiceChargesTheComingMonthAndPayPalDeclinesItsPayment()
        {
            // Prepaid, with a licence starting today, bills the month ahead, from today to the
            // same day next month.
            SetUpTenant(BillCycleMode.Prepaid, DateTime.Today);
            SetUpPaymentAccount(PaymentAccountType.PayPal, "PA-preapproval");

            Invoice invoice = BillingProxy.GenerateInvoice(tenantId);

            Assert.Equal(DateTime.Today, invoice.StartDate);
            Assert.Equal(DateTime.Today.AddMonths(1), invoice.EndDate);
            Assert.Equal(100, invoice.LineItems.Single(x => x.Type == "Plan").Amount);
            Assert.Equal(InvoiceStatus.UnPaid, invoice.InvoiceStatus);
            // The stored total of 100.0 equals the plan price alone: no tax rate is set up and no
            // usage is recorded for this tenant.
            Assert.Equal(Tuple.Create(100.0, (int)InvoiceStatus.UnPaid), Stored(invoice));

            PaymentAudit audit = PaymentAuditOf(invoice);
            Assert.Equal("FAILURE", audit.Status);
            Assert.Contains("The payment was declined.", audit.Details);
            // The PayPal request carries the tenant's preapproval key and the invoice id, not its
            // number as in the card request.
            Assert.Contains(Gateway.Value.Requests, r => r["preapprovalKey"] == "PA-preapproval" && r["receiverList.receiver(0).invoiceId"] == invoice.Id.ToString());
        }

        [Fact]
        public void AManualPaymentAndARemovedLineItemAreSavedOnTheStoredInvoice()
        {
            DateTime day = DateTime.Today;
            // The invoice is created directly, with no plan, licence or payment setup; its two
            // line items total 100 + 20 = 120.
            Guid invoiceId = BillingProxy.CreateInvoice(new Invoice
            {
                TenantId = tenantId, ParentTenantId = parentId, PackageId = Guid.NewGuid(), PricePlanId = Guid.NewGuid(), InvoiceStatus = InvoiceStatus.UnPaid,
                InvoiceDate = day, StartDate = day, EndDate = day.AddMonths(1), NextInvoiceDate = day.AddMonths(1), DueDate = day,
                LineItems = new List<InvoiceLineItem> { new InvoiceLineItem { TenantId = tenantId, Name = "Plan", Type = "Plan", Amount = 100 }, new InvoiceLineItem { TenantId = tenantId, Name = "Setup", Type = "Other", Amount = 20 } }
            });

            // A cash payment of 40 against 120.
            BillingProxy.AddInvoicePayment(new InvoicePayment { InvoiceId = invoiceId, TenantId = tenantId, PaidAmount = 40, PaymentDate = day, PaymentMode = PaymentMode.Cash });
            Invoice invoice = BillingProxy.GetInvoiceById(invoiceId, tenantId);
            invoice.LineItems = invoice.LineItems.Where(x => x.Type == "Plan").ToList();
            // Dropping the Setup item and updating brings the stored total from 120 to 100. The
            // status stays UnPaid with 40 of 100 paid, and PaidAmount keeps the payment made
            // before the update.
            BillingProxy.UpdateInvoice(invoice);

            Assert.Equal(Tuple.Create(100.0, (int)InvoiceStatus.UnPaid), Stored(invoice));
            Assert.Equal(40, BillingProxy.GetInvoiceById(invoiceId, tenantId).PaidAmount);
        }

        [Fact]
        public void APayPalPreapprovalIsKeptAsAnInactiveAccountAsNoPayerHasApprovedIt()
        {
            // Without the parent's PayPal API account there is no preapproval.
            Assert.Throws<InvalidPaymentAPIAccountException>(() => PaymentProxy.CreatePreapprovalRequest(new PreapprovalRequest { TenantId = tenantId }));
            SetUpApiAccount(PaymentAccountType.PayPal);

            // The gateway answers with a preapproval key. The account is stored with that key as
            // StoreKey and Status false, and the request sent carries today's date in yyyy-MM-dd
            // form as its starting date.
            PreapprovalResponse response = PaymentProxy.CreatePreapprovalRequest(new PreapprovalRequest { TenantId = tenantId, Email = "payer@tenant.example", CurrencyCode = "USD", ReturnUrl = "http://127.0.0.1/approved", CancelUrl = "http://127.0.0.1/cancelled" });

            Assert.EndsWith("preapprovalkey=" + response.PreapprovalKey, response.ReturnUrl);
            PaymentAccountSetting account = PaymentProxy.GetAccountSetting(tenantId);
            Assert.Equal(Tuple.Create(PaymentAccountType.PayPal, response.PreapprovalKey, false), Tuple.Create(account.AccountType, account.StoreKey, account.Status));
            Assert.Contains(Gateway.Value.Requests, r => r["senderEmail"] == "payer@tenant.example" && r["returnUrl"] == "http://127.0.0.1/approved" && r["startingDate"] == DateTime.Today.ToString("yyyy-MM-dd"));
            // The account read back carries the preapproval as the gateway answers it: not approved.
            PreapprovalDetails details = ((PayPalAccount)PaymentProxy.GetAccountDetails(tenantId)).PreapprovalDetails;
            Assert.Equal(Tuple.Create((bool?)false, "payer@tenant.example", "http://127.0.0.1/cancelled"), Tuple.Create(details.Approved, details.SenderEmail, details.CancelUrl));
        }

        [Fact]
        public void AnAuthorizeNetProfileWithNoPaymentMethodLeavesTheCardAccountInactive()
        {
            // Only the parent's card API account exists here; the tenant has no customer profile
            // yet.
            SetUpApiAccount(PaymentAccountType.CreditCard);
            // The hosted form needs the tenant's customer profile.
            Assert.Throws<BillingException>(() => PaymentProxy.GetAuthorizeNetHostedFormToken(tenantId, "http://127.0.0.1/back", "Return"));

            // A second call returns the same id, so the tenant's existing profile is reused rather
            // than a new one being made.
            string profileId = PaymentProxy.CreateAuthorizeNetCustomerProfile(tenantId);

            Assert.Equal(profileId, PaymentProxy.CreateAuthorizeNetCustomerProfile(tenantId));
            Assert.NotEmpty(PaymentProxy.GetAuthorizeNetHostedFormToken(tenantId, "http://127.0.0.1/back", "Return"));
            Assert.Contains(Gateway.Value.Requests, r => r["x_type"] == "GET_HOSTED_PROFILE_PAGE" && r["x_customer_profile_id"] == profileId && r["x_return_url"] == "http://127.0.0.1/back");
            // Saving fails because the gateway's profile holds no payment method. The account is
            // still recorded as CreditCard with the profile id as StoreKey, but inactive and with
            // no card details.
            Assert.Contains("no payment method", Assert.Throws<BillingException>(() => PaymentProxy.SaveAuthorizeNetPaymentProfile(tenantId)).Message);
            PaymentAccountSetting account = PaymentProxy.GetAccountSetting(tenantId);
            Assert.Equal(Tuple.Create(PaymentAccountType.CreditCard, profileId, false), Tuple.Create(account.AccountType, account.StoreKey, account.Status));
            Assert.Null(((CreditCardAccount)PaymentProxy.GetAccountDetails(tenantId)).CreditCardInfo);
        }

        [Fact]
        public void AnInvoiceThatCannotBePricedIsNotGeneratedAndItsBillingAuditRecordsTheFailure()
        {
            // An unknown calculation type makes pricing fail. GenerateInvoice returns null rather
            // than throwing, and the failure is audited under the parent tenant with the exception
            // text, which asks for the calculator as a type name and assembly.
            SetUpTenant(BillCycleMode.Postpaid, DateTime.Today.AddMonths(-1), "NoSuchCalculator");

            Assert.Null(BillingProxy.GenerateInvoice(tenantId));

            var audit = BillingAuditProxy.SearchBillAudits(new BillingAuditSearchCondition { TenantId = parentId }).Single();
            Assert.Equal(BillingAuditStatus.Failed, audit.BillingAuditStatus);
            Assert.Contains("Price calculator type should be FullyQualifiedTypeName,AssemblyName", audit.ExceptionDetails);
        }
    }
}
