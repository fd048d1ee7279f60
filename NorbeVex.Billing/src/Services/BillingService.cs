using NorbeVex.Billing.DAL;
using NorbeVex.Billing.Model;
using NorbeVex.Billing.ServiceContracts;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Model.TenantManagement;
using NorbeVex.ServiceContracts.TenantManagement;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.ServiceModel.Activation;
using System.Transactions;

namespace NorbeVex.Billing.Services
{
    /// <summary>
    /// This billing service offers,
    /// <list type="bullet">
    /// <item>
    ///     <description>Create, update, delete, fetch billing settings</description>
    /// </item>
    /// <item>
    ///     <description>Create, update, delete, fetch invoices</description>
    /// </item>
    /// <item>
    ///     <description>Get current invoice, previous invoice</description>
    /// </item>
    /// <item>
    ///     <description>Search invoices</description>
    /// </item>
    /// <item>
    ///     <description>Bill statistics, revenue report, tax report, tenant overdues</description>
    /// </item>
    /// <item>
    ///     <description>Generate invoice, generate adjustment invoice</description>
    /// </item>
    /// <item>
    ///     <description>Add invoice payments, line items and memo</description>
    /// </item>
    /// </list>
    /// </summary>
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    public class BillingService : IBillingService
    {
        /// <summary>
        /// Static, so it is shared by every BillingService instance and serializes invoice
        /// numbering among them.
        /// </summary>
        private static object lockObject = new object();

        #region IBillingService Members

        /// <summary>
        /// Add a billing setting for the given frequency. If the bill setting tenant id is empty, then the system will assume as global bill setting.
        /// Available bill frequency: <see cref="BillFrequency"/>
        /// </summary>
        /// <param name="entity">Billing setting object.</param>
        /// <returns>New billing setting id is returned.</returns>
        public Guid AddBillingSetting(BillingSetting entity)
        {
            Guard.Null("entity", entity);

            // A setting with no tenant id is global, and only the product admin role may add one.
            if (!entity.TenantId.HasValue && !UserIdentity.IsInRole("GR$Product_Admin"))
            {
                throw new System.UnauthorizedAccessException("You don't have permission to add global bill settings!");
            }

            // Only DbException is wrapped in BillingException; the ArgumentException for a
            // duplicate reaches the caller unchanged.
            try
            {
                IBillingSettingDAL billingSettingDal = DALImplementationFactory.Resolve<IBillingSettingDAL>();
                BillingSetting billingSetting = billingSettingDal.GetBillingSetting(entity.BillFrequency, entity.TenantId);

                //check for existing bill setting
                if (billingSetting != null && billingSetting.TenantId == entity.TenantId)
                {
                    throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Bill setting for frequency '{0}' is already available!", entity.BillFrequency));
                }

                //Save billing setting
                Guid id = billingSettingDal.AddBillingSetting(entity);

                //remove cache
                BillingCacheService.RemoveBillingSettingFromCache(entity.BillFrequency, entity.TenantId);

                return id;
            }
            catch (DbException exp)
            {
                throw new BillingException("Error while adding billing settings", exp);
            }
        }

        /// <summary>
        /// Updates a given billing setting details.
        /// </summary>
        /// <param name="entity">Billing setting object.</param>
        public void UpdateBillingSetting(BillingSetting entity)
        {
            Guard.Null("entity", entity);
            Guard.NullGuid("entity.Id", entity.Id);

            if (!entity.TenantId.HasValue && !UserIdentity.IsInRole("GR$Product_Admin"))
            {
                throw new System.UnauthorizedAccessException("You don't have permission to update global bill settings!");
            }

            try
            {
                IBillingSettingDAL billingSettingDal = DALImplementationFactory.Resolve<IBillingSettingDAL>();

                //check for existing bill setting
                BillingSetting existingBillSetting = billingSettingDal.GetBillingSettingById(entity.Id, entity.TenantId);
                if (existingBillSetting == null)
                {
                    throw new ArgumentException("Bill setting is not found!");
                }

                // The frequency always comes from the stored setting, so an update never changes
                // it, and the cache entry removed below matches the stored frequency.
                entity.BillFrequency = existingBillSetting.BillFrequency;

                // Saving a global setting with a non-empty tenant id leaves the global row
                // unchanged and stores a new tenant-specific copy instead. Guid.Empty is treated
                // like no tenant here, so that case updates in place.
                if (!existingBillSetting.TenantId.HasValue && entity.TenantId.HasValue && entity.TenantId.Value != Guid.Empty)//update global setting to tenant setting
                {
                    // The id is cleared so the copy is added as a new row and not under the global
                    // setting's id.
                    entity.Id = Guid.Empty;
                    billingSettingDal.AddBillingSetting(entity);
                }
                else//update global setting to global setting or tenant setting to tenant setting
                {
                    billingSettingDal.UpdateBillingSetting(entity);
                }

                //remove cache
                BillingCacheService.RemoveBillingSettingFromCache(entity.BillFrequency, entity.TenantId);
            }
            catch (DbException exp)
            {
                throw new BillingException("Error while updating billing settings", exp);
            }
        }

        /// <summary>
        /// Deletes the given tenant bill settings.
        /// Only the tenant bill settings can be deleted. Global setting cannot be deleted.
        /// </summary>
        /// <param name="id">Billing setting id.</param>
        /// <param name="tenantId">Tenant id.</param>
        public void DeleteBillingSetting(Guid id, Guid tenantId)
        {
            Guard.NullGuid("id", id);
            Guard.NullGuid("tenantId", tenantId);

            try
            {
                IBillingSettingDAL billingSettingDal = DALImplementationFactory.Resolve<IBillingSettingDAL>();

                //check for existing bill setting
                BillingSetting existingBillSetting = billingSettingDal.GetBillingSettingById(id, tenantId);
                // Global settings (no tenant id) are reported as not found, so this method never
                // deletes them.
                if (existingBillSetting == null || !existingBillSetting.TenantId.HasValue)
                {
                    throw new ArgumentException("Bill setting is not found!");
                }

                //delete billing settings
                billingSettingDal.DeleteBillingSetting(id, tenantId);

                //remove cache
                BillingCacheService.RemoveBillingSettingFromCache(existingBillSetting.BillFrequency, tenantId);
            }
            catch (DbException exp)
            {
                throw new BillingException("Error while deleting billing settings", exp);
            }
        }

        /// <summary>
        /// Get a billing setting for a given frequency.
        /// </summary>
        /// <param name="frequency">Bill frequency</param>
        /// <param name="tenantId">Tenant id</param>
        /// <returns>Bill setting object is returned.</returns>
        public BillingSetting GetBillingSetting(BillFrequency frequency, Guid tenantId)
        {
            Guard.NullGuid("tenantId", tenantId);

            try
            {
                //check in cache
                BillingSetting setting = BillingCacheService.GetBillingSettingFromCache(frequency, tenantId);
                // On a cache miss, the setting is loaded from the database and cached under the
                // requested tenant id.
                if (setting == null)
                {
                    setting = DALImplementationFactory.Resolve<IBillingSettingDAL>().GetBillingSetting(frequency, tenantId);

                    //add to cache
                    BillingCacheService.AddBillingSettingToCache(setting, tenantId);
                }

                return setting;
            }
            catch (DbException exp)
            {
                throw new BillingException("Error while fetching billing settings", exp);
            }
        }

        /// <summary>
        /// Get global bill settings.
        /// </summary>
        /// <returns>List of billing setting is returned.</returns>
        public List<BillingSetting> GetGlobalBillingSettings()
        {
            if (!UserIdentity.IsInRole("GR$Product_Admin"))
            {
                throw new System.UnauthorizedAccessException("You don't have permission to view global bill settings!");
            }

            try
            {
                return DALImplementationFactory.Resolve<IBillingSettingDAL>().GetGlobalBillingSettings();
            }
            catch (DbException exp)
            {
                throw new BillingException("Error while fetching billing settings", exp);
            }
        }

        /// <summary>
        /// Create a new empty invoice object for the given tenant id. The newly created invoice can be updated with line items and further...<para />
        /// Invoice No is unique across the billing system. System will automatically update the given invoice no to unique invoice no.
        /// </summary>
        /// <param name="entity">Invoice object</param>
        /// <returns>New invoice id is returned.</returns>
        public Guid CreateInvoice(Invoice entity)
        {
            Guard.Null("entity", entity);
            Guard.NullGuid("entity.TenantId", entity.TenantId);
            Guard.NullGuid("entity.PackageId", entity.PackageId);
            Guard.NullGuid("entity.PricePlanId", entity.PricePlanId);

            try
            {
                lock (lockObject)
                {
                    // The next number is read and the insert made under one static lock, so
                    // concurrent CreateInvoice calls sharing this lock cannot read the same
                    // maximum and store two invoices with one number.
                    entity.InvoiceNo = BillingService.GetUniqueInvoiceNo();
                    entity.CreatedBy = UserIdentity.UserId;

                    return DALImplementationFactory.Resolve<IInvoiceDAL>().Create(entity);
                }
            }
            catch (DbException exp)
            {
                throw new BillingException("Error while creating invoice", exp);
            }
        }

        /// <summary>
        /// Generate a unique invoice id
        /// </summary>
        /// <returns>Unique invoice number</returns>
        private static string GetUniqueInvoiceNo()
        {
            var DAL = DALImplementationFactory.Resolve<IInvoiceDAL>();
            // Starts one past the highest stored number and moves up until CheckInvoiceNoExists
            // reports a free one. For example, with a maximum of 1041, 1042 is tried first, then
            // 1043 if 1042 is taken.
            int maxInvoice = DAL.GetMaxInvoiceNo() + 1;

            while (DAL.CheckInvoiceNoExists(maxInvoice.ToString(CultureInfo.InvariantCulture)))
                ++maxInvoice;

            // Invariant culture keeps the number's text the same whatever culture the server runs
            // under.
            return maxInvoice.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Update an invoice details. Include line items, taxes, payment info, coupon etc. Status will be updated to Paid when the payment amount is greater or equal to the invoice amount.
        /// </summary>
        /// <param name="entity">Invoice object</param>
        public void UpdateInvoice(Invoice entity)
        {
            Guard.Null("entity", entity);
            Guard.NullGuid("entity.Id", entity.Id);
            Guard.NullOrEmpty("entity.InvoiceNo", entity.InvoiceNo);
            Guard.NullGuid("entity.TenantId", entity.TenantId);
            Guard.NullGuid("entity.PackageId", entity.PackageId);
            Guard.NullGuid("entity.PricePlanId", entity.PricePlanId);

            try
            {
                //If invoice status is not in Current or Other,
                if (entity.InvoiceStatus != InvoiceStatus.Current && entity.InvoiceStatus != InvoiceStatus.Other)
                {
                    // Both sides are rounded to BillingConstants.RoundDecimals before comparing,
                    // so floating-point residue does not keep a settled invoice UnPaid. For
                    // example, at two decimals a paid amount of 99.999 against 100.00 compares as
                    // 100.00 >= 100.00 and becomes Paid.
                    entity.InvoiceStatus = (Math.Round(entity.PaidAmount, BillingConstants.RoundDecimals) >= Math.Round(entity.Amount, BillingConstants.RoundDecimals) ? InvoiceStatus.Paid : InvoiceStatus.UnPaid);
                }

                entity.UpdatedBy = UserIdentity.UserId;
                DALImplementationFactory.Resolve<IInvoiceDAL>().Update(entity);
            }
            catch (DbException exp)
            {
                throw new BillingException("Error while updating invoice", exp);
            }
        }

        /// <summary>
        /// Delete the given invoice.
        /// </summary>
        /// <param name="invoiceId">Invoice id</param>
        /// <param name="tenantId">Tenant id</param>
        public void DeleteInvoice(Guid invoiceId, Guid tenantId)
        {
            Guard.NullGuid("invoiceId", invoiceId);
            Guard.NullGuid("tenantId", tenantId);

            try
            {
                DALImplementationFactory.Resolve<IInvoiceDAL>().Delete(invoiceId, tenantId);
            }
            catch (DbException exp)
            {
                throw new BillingException("Error while deleting invoice", exp);
            }
        }

        /// <summary>
        /// Get the invoice details by invoice id
        /// </summary>
        /// <param name="id">Invoice id</param>
        /// <param name="tenantId">Tenant id</param>
        /// <returns>Invoice details are returned</returns>
        public Invoice GetInvoiceById(Guid id, Guid tenantId)
        {
            Guard.NullGuid("id", id);
            Guard.NullGuid("tenantId", tenantId);

            try
            {
                return DALImplementationFactory.Resolve<IInvoiceDAL>().Fetch(id, tenantId);
            }
            catch (DbException exp)
            {
                throw new BillingException("Error while fetching invoice details", exp);
            }
        }

        /// <summary>
        /// Search invoices based on the given search conditions. All the search conditions are applied in "AND" condition except StartDate, EndDate. 
        /// StartDate, EndDate refer the DueDate range.
        /// </summary>
        /// <param name="condition">Search condition, refer <see cref="InvoiceSearchCondition"/></param>
        /// <returns>Matching invoices are returned</returns>
        public InvoiceSearchResult SearchInvoices(InvoiceSearchCondition condition)
        {
            Guard.Null("condition", condition);
            Guard.NullOrEmptyEnumerable("condition.TenantIds", condition.TenantIds, true);

            try
            {
                // The caller may search its own tenant and its immediate children only; deeper
                // descendants are rejected.
                List<string> allowedTenantIds = new List<string> { UserIdentity.TenantID };
                Dictionary<string, TenantDetails> childTenants = ServiceLocator.Resolve<ITenantRelationService>().GetAllImmediateChildTenants(UserIdentity.TenantID);
                if (childTenants != null)
                {
                    allowedTenantIds.AddRange(childTenants.Keys);
                }
                foreach (string tenantId in condition.TenantIds.Select(x => x.ToString()))
                {
                    if (!allowedTenantIds.Contains(tenantId))
                        throw new UnauthorizedAccessException(string.Format(CultureInfo.InvariantCulture, "TenantIds must be self or immediate childs. Parent: {0}, Given: {1}", UserIdentity.TenantID, string.Join(",", condition.TenantIds)));
                }

                return DALImplementationFactory.Resolve<IInvoiceDAL>().SearchInvoices(condition);
            }
            catch (DbException exp)
            {
                throw new BillingException("Error while searching invoices", exp);
            }
        }

        /// <summary>
        /// Gets the bill statistics. Only the BillStatistics properties are considered for search conditions other than TenantId.
        /// </summary>
        /// <param name="condition">Search condition</param>
        /// <returns>Matching statistics returned</returns>
        public Dictionary<Guid, BillStatistics> GetBillStatistics(BillStatisticsSearchCondition condition)
        {
            Guard.Null("condition", condition);

            try
            {
                List<string> allowedTenantIds = new List<string>();
                Dictionary<string, TenantDetails> childTenants = ServiceLocator.Resolve<ITenantRelationService>().GetAllImmediateChildTenants(UserIdentity.TenantID);
                if (childTenants != null)
                {
                    allowedTenantIds.AddRange(childTenants.Keys);
                }
                if (condition.TenantIds != null && condition.TenantIds.Length > 0)
                {
                    // The caller's own tenant is allowed only when ids are given explicitly. With
                    // no ids, the default is the immediate children alone, without the caller's
                    // own tenant.
                    allowedTenantIds.Add(UserIdentity.TenantID);
                    foreach (string tenantId in condition.TenantIds.Select(x => x.ToString()))
                    {
                        if (!allowedTenantIds.Contains(tenantId))
                            throw new UnauthorizedAccessException("TenantIds must be self or immediate childs");
                    }
                }
                else
                {
                    // Child tenant keys must be GUID strings here; Guid.Parse throws on any other
                    // text.
                    condition.TenantIds = allowedTenantIds.Select(x => Guid.Parse(x)).ToArray();
                }

                // With no ids given and no children found, this returns null rather than an empty
                // dictionary.
                if (condition.TenantIds == null || condition.TenantIds.Count() < 1)
                    return null;

                return DALImplementationFactory.Resolve<IInvoiceDAL>().GetBillStatistics(condition);
            }
            catch (DbException exp)
            {
                throw new BillingException("Error while searching bill statistics", exp);
            }
        }

        /// <summary>
        /// Get current invoice for the given tenant. For current month transactions, the invoice amount is calculated on the fly.
        /// </summary>
        /// <param name="tenantId">Tenant id</param>
        /// <returns>Invoice details with current month's calculations are returned</returns>
        public Invoice GetCurrentInvoice(Guid tenantId)
        {
            Guard.NullGuid("tenantId", tenantId);

            // This uses the same helper as GenerateInvoice; only the second argument differs.
            return BillingSchedulerHelper.ProcessInvoice(tenantId.ToString(), false);
        }

        /// <summary>
        /// Get the previous invoice for the given tenant. 
        /// </summary>
        /// <param name="tenantId">Tenant id</param>
        /// <returns>Last generated invoice details are returned. Null, if the tenant doesn't have previous invoice.</returns>
        public Invoice GetPreviousInvoice(Guid tenantId)
        {
            Guard.NullGuid("tenantId", tenantId);

            try
            {
                return DALImplementationFactory.Resolve<IInvoiceDAL>().GetPreviousInvoice(tenantId);
            }
            catch (DbException exp)
            {
                throw new BillingException("Error while fetching previous invoice details!", exp);
            }
        }

        /// <summary>
        /// Generate invoice for the given tenant. <para />
        /// This method forcibly generate the invoice for the given tenant id.
        /// </summary>
        /// <param name="tenantId">Tenant id</param>
        /// <returns>Invoice details are returned.</returns>
        public Invoice GenerateInvoice(Guid tenantId)
        {
            Guard.NullGuid("tenantId", tenantId);

            return BillingSchedulerHelper.ProcessInvoice(tenantId.ToString(), true);
        }

        /// <summary>
        /// Generate an adjustment invoice with the adjustment amount for the given usage code.
        /// </summary>
        /// <param name="tenantId">Tenant id</param>
        /// <param name="usageCode">Usage code</param>
        /// <param name="amount">Adjustment amount, can be positive or negative</param>
        /// <returns>Invoice details are returned</returns>
        public Invoice GenerateAdjustmentInvoice(string tenantId, string usageCode, double amount)
        {
            Guard.NullOrEmpty("tenantId", tenantId);
            Guard.NullOrEmpty("usageCode", usageCode);

            return BillingSchedulerHelper.ProcessAdjustmentInvoice(tenantId, usageCode, amount);
        }

        /// <summary>
        /// Update the payment info to the given invoice. System will automatically recalculate the invoice status based on the payment amount.
        /// </summary>
        /// <param name="payment">Payment details</param>
        public void AddInvoicePayment(InvoicePayment payment)
        {
            Guard.Null("payment", payment);
            Guard.NullGuid("payment.TenantId", payment.TenantId);
            Guard.NullGuid("payment.InvoiceId", payment.InvoiceId);

            Invoice invoice = this.GetInvoiceById(payment.InvoiceId, payment.TenantId);
            if (invoice == null)
            {
                throw new BillingException("Given invoice details not found!");
            }

            // A fully paid invoice accepts no further payments.
            if (invoice.PaidAmount >= invoice.Amount)
            {
                throw new BillingException("Payment can be added to the unpaid invoice only!");
            }

            // A payment may not exceed the outstanding balance. For example, with an amount of 100
            // and 60 already paid, 40 is accepted and 40.01 is rejected. These checks compare
            // unrounded values, unlike the status check in UpdateInvoice.
            if (payment.PaidAmount > invoice.Amount - invoice.PaidAmount)
            {
                // The "C" format with invariant culture prints the generic currency sign, not a
                // local one.
                throw new BillingException(string.Format(CultureInfo.InvariantCulture, "Payment cannot be exceed invoice amount ({0})!", invoice.Amount.ToString("C", CultureInfo.InvariantCulture)));
            }

            //For instance, invoice has Payments as readonly list of InvoicePayments
            if (invoice.Payments == null || invoice.Payments.Count == 0)
            {
                // An empty list is always replaced with a new one, so the Add below works even
                // when the loaded collection is null, empty or read-only.
                invoice.Payments = new List<InvoicePayment>();
            }
            else if (invoice.Payments.IsReadOnly)
            {
                // Read-only payment lists are copied so that Remove and Add below can change them.
                invoice.Payments = new List<InvoicePayment>(invoice.Payments);
            }

            payment.ParentTenantId = invoice.ParentTenantId;
            // DateTime.MinValue means no date was given; the server's local time is used in that
            // case.
            if (payment.PaymentDate == DateTime.MinValue)
            {
                payment.PaymentDate = DateTime.Now;
            }

            payment.CreatedBy = UserIdentity.UserId;
            // A payment whose id is already on the invoice replaces that entry instead of being
            // added twice. Single throws if the list holds that id more than once.
            if (payment.Id != Guid.Empty && invoice.Payments.Any(x => x.Id == payment.Id))
            {
                var p = invoice.Payments.Single(x => x.Id == payment.Id);
                invoice.Payments.Remove(p);
            }
            invoice.Payments.Add(payment);

            try
            {
                // The invoice update and the audit row are made inside one ReadCommitted scope so
                // they commit or roll back together.
                using (TransactionScope transactionScope = new TransactionScope(TransactionScopeOption.Required, new TransactionOptions() { IsolationLevel = IsolationLevel.ReadCommitted }))
                {
                    this.UpdateInvoice(invoice);

                    // An audit row is written only when the payment carries an id; a payment with
                    // an empty id updates the invoice without one.
                    if (payment.Id != Guid.Empty)
                    {
                        PaymentAudit paymentAudit = new PaymentAudit()
                        {
                            InvoiceId = invoice.Id,
                            InvoiceNo = invoice.InvoiceNo,
                            AccountType = PaymentAccountType.Other,
                            TenantId = invoice.TenantId,
                            Attempt = 0,
                            Amount = payment.PaidAmount,
                            TransactionDate = DateTime.Now,
                            Status = "COMPLETED",
                            Details = "Paid manually by " + payment.CreatedBy
                        };

                        //Create payment audit
                        DALImplementationFactory.Resolve<IPaymentDAL>().CreatePaymentAudit(paymentAudit);
                    }

                    // If this is not reached, for example because the audit insert throws,
                    // disposing the scope rolls back the invoice update too.
                    transactionScope.Complete();
                }
            }
            catch (DbException exp)
            {
                throw new BillingException("Error while adding payment details!", exp);
            }
        }

        /// <summary>
        /// Add line items to the given invoice. User added lineitems ("IsUserAdded" = 1) will be removed before and new item will be added.
        /// Usage based items will not be overridden.
        /// </summary>
        /// <param name="invoiceId">Invoice id</param>
        /// <param name="tenantId">Tenant id</param>
        /// <param name="lineItems">Line item details</param>
        public void AddInvoiceLineItem(Guid invoiceId, Guid tenantId, List<InvoiceLineItem> lineItems)
        {
            Guard.NullGuid("invoiceId", invoiceId);
            Guard.NullGuid("tenantId", tenantId);

            if (lineItems != null)
            {
                // Names are checked before the invoice is loaded, so a nameless item fails without
                // any database read.
                if (lineItems.Any(x => string.IsNullOrWhiteSpace(x.Name)))
                {
                    throw new ArgumentException("Line item name is required!");
                }
            }

            Invoice invoice = this.GetInvoiceById(invoiceId, tenantId);
            if (invoice == null)
            {
                throw new BillingException("Given invoice details not found!");
            }

            // Only the Current invoice accepts line items.
            if (invoice.InvoiceStatus != InvoiceStatus.Current)
            {
                throw new BillingException("Line items can be added to the current invoice only!");
            }

            // Read-only collections are copied so that items can be removed and added below.
            if (invoice.LineItems.IsReadOnly)
            {
                invoice.LineItems = new List<InvoiceLineItem>(invoice.LineItems);
            }

            //Remove user added line items
            foreach (InvoiceLineItem lineItem in invoice.LineItems.Where(x => x.IsUserAdded).ToList())
            {
                invoice.LineItems.Remove(lineItem);
            }

            // A null or empty list still clears the user-added items above, so it removes every
            // user-added line from the invoice.
            if (lineItems != null && lineItems.Count > 0)
            {
                //Add new line items
                foreach (InvoiceLineItem lineItem in lineItems)
                {
                    lineItem.InvoiceId = invoice.Id;
                    lineItem.TenantId = invoice.TenantId;
                    lineItem.ParentTenantId = invoice.ParentTenantId;
                    // Marked as user-added so that the next call replaces these items while
                    // usage-based items stay.
                    lineItem.IsUserAdded = true;
                    invoice.LineItems.Add(lineItem);
                }
            }

            this.UpdateInvoice(invoice);
        }

        /// <summary>
        /// Update the memo for the given invoice.
        /// </summary>
        /// <param name="invoiceId">Invoice id</param>
        /// <param name="tenantId">Tenant id</param>
        /// <param name="memo">Memo contents</param>
        public void UpdateInvoiceMemo(Guid invoiceId, Guid tenantId, string memo)
        {
            Guard.NullGuid("invoiceId", invoiceId);
            Guard.NullGuid("tenantId", tenantId);

            Invoice invoice = this.GetInvoiceById(invoiceId, tenantId);
            if (invoice == null)
            {
                throw new BillingException("Given invoice details not found!");
            }

            invoice.Memo = memo;

            this.UpdateInvoice(invoice);
        }

        /// <summary>
        /// Get revenue report. Without a child tenant, only ISV and Reseller tenants can access this report.
        /// </summary>
        /// <param name="fromDate">From date</param>
        /// <param name="toDate">To date</param>
        /// <param name="childTenantId">Child tenant id</param>
        /// <returns>Key contains the date, Tuple =>  Item1: Total tenants, Item2: MRR, Item3: Usage, Item4: Total</returns>
        public Dictionary<DateTime, Tuple<int, double, double, double>> GetRevenues(DateTime? fromDate, DateTime? toDate, string childTenantId)
        {
            try
            {
                string rootTenant = UserIdentity.TenantID;

                if (string.IsNullOrEmpty(childTenantId))
                {
                    //Get tenant details
                    List<TenantType> types = ServiceLocator.Resolve<ITenantService>().GetTenantDetailsByTenantId(rootTenant).Types;
                    // Without a child tenant, the caller's own tenant must have one of the two
                    // type ids.
                    if (!types.Any(x => x.ID == "634d5275-b5c5-49eb-b92c-726cde403e15" || x.ID == "af4d738c-6b7c-49b3-afa8-f7840568ba9d"))
                    {
                        throw new BillingException("This service is available only for ISV and Reseller tenants");
                    }
                }
                else
                {
                    // With a child tenant, the report is rooted at that child's billing parent
                    // rather than at the caller.
                    rootTenant = BillingService.GetParentTenantUnderBilling(childTenantId);
                }

                if (string.IsNullOrEmpty(rootTenant))
                {
                    throw new BillingException("Invalid childTenantId! No billing root parent tenant is found!");
                }

                //Get revenue report
                return DALImplementationFactory.Resolve<IInvoiceDAL>().GetRevenues(rootTenant, childTenantId, fromDate, toDate);
            }
            catch (DbException exp)
            {
                throw new BillingException("Error while fetching revenue data", exp);
            }
        }

        /// <summary>
        /// Get tax details by tenant.
        /// </summary>
        /// <param name="fromDate">From date</param>
        /// <param name="toDate">To date</param>
        /// <returns>Dictionary is returned where the key is the tenant id and value contains tax report details.</returns>
        public Dictionary<Guid, TaxReport> GetTaxReports(System.DateTime? fromDate, System.DateTime? toDate)
        {
            try
            {
                // The report is rooted at the caller's billing parent, not at the caller's own
                // tenant.
                string rootTenant = BillingService.GetParentTenantUnderBilling(UserIdentity.TenantID);
                if (string.IsNullOrEmpty(rootTenant))
                {
                    throw new BillingException("No billing root parent tenant is found!");
                }

                //Get tax report
                return DALImplementationFactory.Resolve<IInvoiceDAL>().GetTaxReports(rootTenant, fromDate, toDate);
            }
            catch (DbException exp)
            {
                throw new BillingException("Error while fetching tax report data", exp);
            }
        }

        /// <summary>
        /// Finds the root parent tenant under billing.
        /// </summary>
        /// <param name="childTenantId">The child tenant id.</param>
        /// <returns></returns>
        private static string GetParentTenantUnderBilling(string childTenantId)
        {
            ITenantRelationService tenantRelationService = ServiceLocator.Resolve<ITenantRelationService>();
            ITenantTypesService tenantTypeService = ServiceLocator.Resolve<ITenantTypesService>();
            // Walks up the ParentTenant chain from the tenant returned here and returns the first
            // tenant whose types include either of the two type ids. If none matches, the topmost
            // tenant reached is returned. For example, with the chain A -> B -> C and no match, C
            // is returned.
            TenantDetails tenant = tenantRelationService.GetParentTenantInHierarchy(childTenantId);
            if (tenant != null)
            {
                //find parent tenant type
                List<TenantType> types = tenantTypeService.GetTenantTypes(tenant.TenantCode);

                //check whether its reseller or isv
                if (types != null && types.Any(x => x.ID == "634d5275-b5c5-49eb-b92c-726cde403e15" || x.ID == "af4d738c-6b7c-49b3-afa8-f7840568ba9d"))
                {
                    return tenant.TenantCode;
                }

                List<string> parentTenantHierarchy = new List<string>();
                do
                {
                    parentTenantHierarchy.Add(tenant.TenantCode);
                    tenant = tenant.ParentTenant;
                    if (tenant != null)
                    {
                        types = tenantTypeService.GetTenantTypes(tenant.TenantCode);

                        //check whether its reseller or isv
                        if (types != null && types.Any(x => x.ID == "634d5275-b5c5-49eb-b92c-726cde403e15" || x.ID == "af4d738c-6b7c-49b3-afa8-f7840568ba9d"))
                        {
                            return tenant.TenantCode;
                        }
                    }
                }
                while (tenant != null);

                // The list always has at least one entry here, because the first tenant is added
                // before the loop moves upward.
                return parentTenantHierarchy.Last();
            }
            else
            {
                //get tenant type
                List<TenantType> tenantTypes = ServiceLocator.Resolve<ITenantService>().GetTenantDetailsByTenantId(childTenantId).Types;
                //check whether its reseller or isv
                if (tenantTypes.Any(x => x.ID == "634d5275-b5c5-49eb-b92c-726cde403e15" || x.ID == "af4d738c-6b7c-49b3-afa8-f7840568ba9d"))
                {
                    return childTenantId;
                }
            }

            return null;
        }

        /// <summary>
        /// Get's the tenant overdue and returns a dictionary where the key is the tenant id and value is the overdue amount.
        /// </summary>
        /// <param name="tenantIds">The tenant ids.</param>
        /// <returns></returns>
        public Dictionary<Guid, double> GetTenantOverdues(Guid[] tenantIds)
        {
            //check for permission
            List<string> allowedTenantIds = new List<string>();
            // This permission check sits outside the try, so failures from the tenant lookup reach
            // the caller without being wrapped in BillingException.
            Dictionary<string, TenantDetails> childTenants = ServiceLocator.Resolve<ITenantRelationService>().GetAllImmediateChildTenants(UserIdentity.TenantID);
            if (childTenants != null)
            {
                allowedTenantIds.AddRange(childTenants.Keys);
            }
            if (tenantIds != null && tenantIds.Length > 0)
            {
                // As in GetBillStatistics, the caller's own tenant counts only when ids are
                // passed; with none, only the immediate children are queried.
                allowedTenantIds.Add(UserIdentity.TenantID);
                foreach (string tenantId in tenantIds.Select(x => x.ToString()))
                {
                    if (!allowedTenantIds.Contains(tenantId))
                        throw new UnauthorizedAccessException("TenantIds must be self or immediate childs");
                }
            }
            else
            {
                tenantIds = allowedTenantIds.Select(x => Guid.Parse(x)).ToArray();
            }

            try
            {
                return DALImplementationFactory.Resolve<IInvoiceDAL>().GetTenantOverdues(tenantIds);
            }
            catch (DbException exp)
            {
                throw new BillingException("Error while searching tenant overdue amounts", exp);
            }
        }

        #endregion
    }
}
