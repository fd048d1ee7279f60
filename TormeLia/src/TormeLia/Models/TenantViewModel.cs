using System;
using System.Collections.Generic;
using NorbeVex.Billing.Model;
using NorbeVex.Model.LicenseManagement;
using NorbeVex.Model.TenantManagement;

namespace TormeLia.Models
{
    /// <summary>
    /// A tenant as the home screen lists it for the user to choose, and a row of the tenant
    /// screen's list: its licence, plan, payment account, users, child tenants and overdue.
    /// </summary>
    public class TenantViewModel
    {
        public TenantDetails TenantDetails { get; set; }

        public Tenant Tenant { get; set; }

        public TenantLicense License { get; set; }

        public List<TenantType> Types { get; set; }

        public PricePlan Plan { get; set; }

        public PaymentAccountSetting PaymentAccount { get; set; }

        public Dictionary<string, double> UsageAmounts { get; set; }

        public Dictionary<string, double> ChildUsageAmounts { get; set; }

        /// <summary>Per usage: name, available, used, capacity, exhausts soon.</summary>
        public List<Tuple<string, double, double, double, bool>> UsageDetails { get; set; }

        public PackageDetails PackageDetails { get; set; }

        public int TotalUsers { get; set; }

        public int OnlineUsers { get; set; }

        public int TotalChildTenants { get; set; }

        public string Logo { get; set; }

        public BillStatistics BillStatistics { get; set; }

        public double OverallOverdue { get; set; }

        public string DataPartitionName { get; set; }
    }
}
