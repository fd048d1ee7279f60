/*
 * Declares the storage contract for invoices. It covers create, update, delete and fetch by
 * invoice and tenant, and searches that return a result object. It also has lookups by tenant and
 * start date, invoice-number checks, and aggregates keyed by date or tenant for revenue, tax,
 * overdue and statistics reports.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;

using NorbeVex.Library;
using NorbeVex.Billing.Model;

namespace NorbeVex.Billing.DAL
{
    public interface IInvoiceDAL
    {
        Guid Create(Invoice entity);

        void Update(Invoice entity);

        void Delete(Guid invoiceId, Guid tenantId);

        Invoice Fetch(Guid invoiceId, Guid tenantId);

        InvoiceSearchResult SearchInvoices(InvoiceSearchCondition condition);

        Invoice GetInvoice(Guid tenantId, DateTime startDate);
        
        Invoice GetPreviousInvoice(Guid tenantId);

        Dictionary<Guid, BillStatistics> GetBillStatistics(BillStatisticsSearchCondition condition);

        /// <summary>
        /// The highest invoice number comes back as an int, but CheckInvoiceNoExists takes the
        /// number as a string, so callers convert between the two forms.
        /// </summary>
        int GetMaxInvoiceNo();

        bool CheckInvoiceNoExists(string invoiceNo);

        /// <summary>
        /// Tenant ids arrive here as strings rather than Guids, and each date maps to an int
        /// followed by three doubles.
        /// </summary>
        Dictionary<DateTime, Tuple<int, double, double, double>> GetRevenues(string parentTenantId, string tenantId, DateTime? fromDate, DateTime? toDate);

        Dictionary<Guid, TaxReport> GetTaxReports(string parentTenantId, DateTime? fromDate, DateTime? toDate);

        Dictionary<Guid, double> GetTenantOverdues(Guid[] tenantIds);

        List<Invoice> GetAdjustmentInvoices(Guid tenantId, DateTime startDate, DateTime endDate);
    }
}
