/*
 * Static facade over IBillingService. It covers billing settings, invoices with their payments,
 * line items and memos, and reports on statistics, revenues, overdues and taxes. Each method
 * resolves the service from ServiceLocator on that call and forwards its arguments unchanged, so
 * validation, persistence and errors all come from the resolved implementation.
 */
namespace NorbeVex.Billing.ServiceProxies
{
    using System;
    using System.Collections.Generic;
    using NorbeVex.Billing.Model;
    using NorbeVex.Billing.ServiceContracts;
    using NorbeVex.Library;

    public static partial class BillingProxy
    {
        /// <summary>
        /// Reads identify a setting by bill frequency and tenant, delete takes the setting id and
        /// tenant id, and GetGlobalBillingSettings takes no tenant at all.
        /// </summary>
        public static Guid AddBillingSetting(BillingSetting entity)
        {
            return ServiceLocator.Resolve<IBillingService>().AddBillingSetting(entity);
        }

        public static void UpdateBillingSetting(BillingSetting entity)
        {
            ServiceLocator.Resolve<IBillingService>().UpdateBillingSetting(entity);
        }

        public static void DeleteBillingSetting(Guid id, Guid tenantId)
        {
            ServiceLocator.Resolve<IBillingService>().DeleteBillingSetting(id, tenantId);
        }

        public static BillingSetting GetBillingSetting(BillFrequency frequency, Guid tenantId)
        {
            return ServiceLocator.Resolve<IBillingService>().GetBillingSetting(frequency, tenantId);
        }

        public static List<BillingSetting> GetGlobalBillingSettings()
        {
            return ServiceLocator.Resolve<IBillingService>().GetGlobalBillingSettings();
        }

        /// <summary>
        /// CreateInvoice returns the Guid produced by the service; DeleteInvoice and GetInvoiceById
        /// later identify the invoice by that id together with the tenant id.
        /// </summary>
        public static Guid CreateInvoice(Invoice entity)
        {
            return ServiceLocator.Resolve<IBillingService>().CreateInvoice(entity);
        }

        public static void UpdateInvoice(Invoice entity)
        {
            ServiceLocator.Resolve<IBillingService>().UpdateInvoice(entity);
        }

        public static void DeleteInvoice(Guid invoiceId, Guid tenantId)
        {
            ServiceLocator.Resolve<IBillingService>().DeleteInvoice(invoiceId, tenantId);
        }

        /// <summary>
        /// Statistics come back keyed by Guid, in whatever map the service builds from the search
        /// condition.
        /// </summary>
        public static Dictionary<Guid, BillStatistics> GetBillStatistics(BillStatisticsSearchCondition condition)
        {
            return ServiceLocator.Resolve<IBillingService>().GetBillStatistics(condition);
        }

        public static InvoiceSearchResult SearchInvoices(InvoiceSearchCondition condition)
        {
            return ServiceLocator.Resolve<IBillingService>().SearchInvoices(condition);
        }

        public static Invoice GetInvoiceById(Guid id, Guid tenantId)
        {
            return ServiceLocator.Resolve<IBillingService>().GetInvoiceById(id, tenantId);
        }

        public static Invoice GetCurrentInvoice(Guid tenantId)
        {
            return ServiceLocator.Resolve<IBillingService>().GetCurrentInvoice(tenantId);
        }

        public static void AddInvoicePayment(InvoicePayment payment)
        {
            ServiceLocator.Resolve<IBillingService>().AddInvoicePayment(payment);
        }

        /// <summary>
        /// The whole line item list goes to the service in one call, with the target invoice id and
        /// tenant id.
        /// </summary>
        public static void AddInvoiceLineItem(Guid invoiceId, Guid tenantId, List<InvoiceLineItem> lineItems)
        {
            ServiceLocator.Resolve<IBillingService>().AddInvoiceLineItem(invoiceId, tenantId, lineItems);
        }

        public static void UpdateInvoiceMemo(Guid invoiceId, Guid tenantId, string memo)
        {
            ServiceLocator.Resolve<IBillingService>().UpdateInvoiceMemo(invoiceId, tenantId, memo);
        }

        /// <summary>
        /// Null dates and the optional child tenant id are passed on as null; the proxy sets no
        /// default range and does not interpret the tuple values in the result.
        /// </summary>
        public static Dictionary<DateTime, Tuple<int, double, double, double>> GetRevenues(DateTime? fromDate, DateTime? toDate, string childTenantId = null)
        {
            return ServiceLocator.Resolve<IBillingService>().GetRevenues(fromDate, toDate, childTenantId);
        }

        /// <summary>
        /// Overdue amounts come back as a map from tenant id to a double value.
        /// </summary>
        public static Dictionary<Guid, double> GetTenantOverdues(Guid[] tenantIds)
        {
            return ServiceLocator.Resolve<IBillingService>().GetTenantOverdues(tenantIds);
        }

        /// <summary>
        /// GenerateInvoice, GetCurrentInvoice and GetPreviousInvoice take only a tenant id and
        /// leave the choice of invoice to the service.
        /// </summary>
        public static Invoice GenerateInvoice(Guid tenantId)
        {
            return ServiceLocator.Resolve<IBillingService>().GenerateInvoice(tenantId);
        }

        public static Invoice GetPreviousInvoice(Guid tenantId)
        {
            return ServiceLocator.Resolve<IBillingService>().GetPreviousInvoice(tenantId);
        }

        public static Dictionary<Guid, TaxReport> GetTaxReports(DateTime? fromDate, DateTime? toDate)
        {
            return ServiceLocator.Resolve<IBillingService>().GetTaxReports(fromDate, toDate);
        }
    }
}
