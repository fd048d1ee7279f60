/*
 * Holds the criteria of a tenant list search: free text, an optional package id and tenant type,
 * nullable yes-or-no filters on state, payment and child tenants, and the page number and size to
 * fetch.
 */
using System;

namespace TormeLia.Models
{
    /// <summary>
    /// The tenant list's filters: a flag left null does not filter.
    /// </summary>
    public class TenantViewSearch
    {
        public string SearchText { get; set; }

        public Guid? PackageId { get; set; }

        public string TenantType { get; set; }

        public bool? OnlyActive { get; set; }

        public bool? OnlyDeactivated { get; set; }

        public bool? OnlyTrial { get; set; }

        public bool? OnlySelfRegistered { get; set; }

        public bool? IsNew { get; set; }

        public bool? HasOverdue { get; set; }

        public bool? HasChildTenants { get; set; }

        public bool? HasAutoDebit { get; set; }

        public bool? WithoutPaymentAccount { get; set; }

        public int PageNo { get; set; }

        public int PageSize { get; set; }
    }
}
