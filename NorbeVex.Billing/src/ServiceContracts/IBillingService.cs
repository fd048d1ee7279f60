/*
 * Declares the main billing service contract over WCF, grouped into billing setting operations and
 * invoice operations. Most operations line up with IBillingSettingDAL and IInvoiceDAL, but several
 * differ in signature. Tenant ids are non-nullable here and sometimes passed as strings, report
 * methods take no parent tenant id, and others exist only at this layer, such as
 * GetCurrentInvoice, invoice generation, payments, memo updates and line items.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;

using NorbeVex.Library;
using NorbeVex.Library.Helpers;
using NorbeVex.ServiceContracts.UserManagement;
using NorbeVex.Model.UserManagement;

using NorbeVex.Billing.DAL;
using NorbeVex.Billing.Model;
using NorbeVex.Billing.Services;

namespace NorbeVex.Billing.ServiceContracts
{
    #region Service Contract

    [ServiceContract]
    public interface IBillingService
    {
        #region billing setting

        [OperationContract]
        Guid AddBillingSetting(BillingSetting entity);

        [OperationContract]
        void UpdateBillingSetting(BillingSetting entity);

        [OperationContract]
        void DeleteBillingSetting(Guid id, Guid tenantId);

        /// <summary>
        /// Requires a tenant id, while IBillingSettingDAL.GetBillingSetting accepts a nullable one.
        /// </summary>
        [OperationContract]
        BillingSetting GetBillingSetting(BillFrequency frequency, Guid tenantId);

        [OperationContract]
        List<BillingSetting> GetGlobalBillingSettings();

        #endregion

        #region invoice

        [OperationContract]
        Guid CreateInvoice(Invoice entity);

        [OperationContract]
        void UpdateInvoice(Invoice entity);

        [OperationContract]
        void DeleteInvoice(Guid invoiceId, Guid tenantId);

        [OperationContract]
        InvoiceSearchResult SearchInvoices(InvoiceSearchCondition condition);

        [OperationContract]
        Invoice GetInvoiceById(Guid id, Guid tenantId);

        /// <summary>
        /// Takes only a tenant id, while IInvoiceDAL.GetInvoice also needs a start date.
        /// </summary>
        [OperationContract]
        Invoice GetCurrentInvoice(Guid tenantId);

        [OperationContract]
        Dictionary<Guid, BillStatistics> GetBillStatistics(BillStatisticsSearchCondition condition);

        /// <summary>
        /// Payment, memo and line-item changes are separate operations rather than going through
        /// UpdateInvoice.
        /// </summary>
        [OperationContract]
        void AddInvoicePayment(InvoicePayment payment);

        [OperationContract]
        void UpdateInvoiceMemo(Guid invoiceId, Guid tenantId, string memo);

        [OperationContract]
        void AddInvoiceLineItem(Guid invoiceId, Guid tenantId, List<InvoiceLineItem> lineItems);

        /// <summary>
        /// Takes a child tenant id as a string, with no parent tenant id, although
        /// IInvoiceDAL.GetRevenues requires both.
        /// </summary>
        [OperationContract]
        Dictionary<DateTime, Tuple<int, double, double, double>> GetRevenues(DateTime? fromDate, DateTime? toDate, string childTenantId);

        /// <summary>
        /// Like GetRevenues, this has no parent tenant id parameter, while the DAL method takes
        /// one.
        /// </summary>
        [OperationContract]
        Dictionary<Guid, TaxReport> GetTaxReports(DateTime? fromDate, DateTime? toDate);

        [OperationContract]
        Dictionary<Guid, double> GetTenantOverdues(Guid[] tenantIds);

        [OperationContract]
        Invoice GenerateInvoice(Guid tenantId);

        /// <summary>
        /// Unlike the other invoice operations, the tenant id here is a string rather than a Guid.
        /// </summary>
        [OperationContract]
        Invoice GenerateAdjustmentInvoice(string tenantId, string usageCode, double amount);

        [OperationContract]
        Invoice GetPreviousInvoice(Guid tenantId);

        #endregion
    }

    #endregion
}
