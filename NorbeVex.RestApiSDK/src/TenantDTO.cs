/*
 * Holds the data of the tenant calls: one tenant, the filters of a tenant search, and the page
 * that a search returns. The result type carries a TenantSearchConditionDTO beside its tenants, so
 * the filters and paging travel with the rows.
 */
using System;
using System.Collections.Generic;

namespace NorbeVex.RestApiSDK
{
    /// <summary>
    /// A tenant; friendly_code is the tenant's code string used at sign-in.
    /// </summary>
    public class TenantDTO
    {
        public Guid tenant_id { get; set; }
        public string tenant_name { get; set; }
        public string friendly_code { get; set; }
        public string description { get; set; }
        public string website { get; set; }
        public string login_url { get; set; }
        /// <summary>
        /// parent_id and data_partition_id are nullable, so a tenant can exist with no parent and
        /// no data partition set.
        /// </summary>
        public Nullable<Guid> parent_id { get; set; }
        public Nullable<Guid> data_partition_id { get; set; }
        public ApprovalStatus approval_status { get; set; }
        public bool enable_auto_debit { get; set; }
        public bool is_self_registered { get; set; }
        public bool is_product_admin { get; set; }
    }

    /// <summary>
    /// Body of SearchTenants. Unset parent_id means the caller's tenant; page_no and page_size
    /// below 1 become 1 and 100 on the server. Unset flags do not filter.
    /// </summary>
    public class TenantSearchConditionDTO
    {
        public Nullable<Guid> parent_id { get; set; }
        public Guid[] tenant_ids { get; set; }
        public string email { get; set; }
        public string first_name { get; set; }
        public string last_name { get; set; }
        public string phone { get; set; }
        public string website { get; set; }
        public string login_url { get; set; }
        public Nullable<Guid> data_partition_id { get; set; }
        /// <summary>
        /// Each flag is a nullable bool, unlike the plain bools of TenantDTO, so a search can ask
        /// for either value or for neither.
        /// </summary>
        public Nullable<bool> enable_auto_debit { get; set; }
        public Nullable<bool> has_child_tenants { get; set; }
        public Nullable<bool> has_online_users { get; set; }
        public Nullable<bool> is_self_registered { get; set; }
        public Nullable<bool> without_payment_account { get; set; }
        public int page_no { get; set; }
        public int page_size { get; set; }
    }

    public class TenantSearchResultDTO
    {
        public IEnumerable<TenantDTO> result { get; set; }
        /// <summary>
        /// total_count is set on its own, not counted from result, so it can differ from the number
        /// of tenants in one page.
        /// </summary>
        public int total_count { get; set; }
        public TenantSearchConditionDTO condition { get; set; }
    }
}
