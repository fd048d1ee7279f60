/*
 * Groups a tenant, its license, package, price plan, previous invoice and billing setting with
 * start, end and charge dates, an adjustment flag and a usage code and amount, as one settable set
 * of bill inputs.
 */
using NorbeVex.Billing.Model;
using NorbeVex.Model.LicenseManagement;
using NorbeVex.Model.TenantManagement;
using System;

namespace NorbeVex.Billing.Services
{
    /// <summary>
    /// Nothing is set on creation, so references start null, dates start at DateTime.MinValue,
    /// IsAdjustmentInvoice is false and UsageAmount is zero until a caller assigns them.
    /// </summary>
    internal class BillModel
    {
        public Tenant TenantInfo { get; set; }
        public TenantLicense License { get; set; }
        public PackageDetails Package { get; set; }
        public PricePlan Plan { get; set; }
        public Invoice PreviousInvoice { get; set; }
        public BillingSetting BillSetting { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public DateTime ChargeDate { get; set; }
        public bool IsAdjustmentInvoice { get; set; }
        public string UsageCode { get; set; }
        public double UsageAmount { get; set; }
    }
}
