using System;
using System.Collections.Generic;

namespace NorbeVex.RestApiSDK
{
    /// <summary>
    /// Body of MeteringClient.Search. Unset tenant_id means the caller's tenant; page and
    /// page_size below 1 become 1 and 100 on the server.
    /// </summary>
    public class MeteringSearchConditionDTO
    {
        public Nullable<Guid> tenant_id { get; set; }
        public string usage_code { get; set; }
        public Nullable<Guid> user_id { get; set; }
        public Nullable<DateTime> start_date { get; set; }
        public Nullable<DateTime> end_date { get; set; }
        public int page { get; set; }
        public int page_size { get; set; }
    }

    public class MeteringSearchResultDTO
    {
        public IEnumerable<MeteringLogDTO> result { get; set; }
        public int total_count { get; set; }
        public MeteringSearchConditionDTO condition { get; set; }
    }

    /// <summary>
    /// One metered amount, logged by a user at a time.
    /// </summary>
    public class MeteringLogDTO
    {
        public Guid id { get; set; }
        public string usage_code { get; set; }
        public Nullable<Guid> tenant_id { get; set; }
        public DateTime logged_date { get; set; }
        public string logged_by { get; set; }
        public double amount { get; set; }
    }

    /// <summary>
    /// Body of MeteringClient.SearchUsage. Without module codes every licensed module is searched;
    /// without usage codes every licensed usage of those modules.
    /// </summary>
    public class UsageSearchConditionDTO
    {
        public Nullable<Guid> tenant_id { get; set; }
        public string[] usage_codes { get; set; }
        public string[] module_codes { get; set; }
    }

    public class UsageSearchResultDTO
    {
        public IEnumerable<UsageDetailDTO> result { get; set; }
        public int total_count { get; set; }
        public UsageSearchConditionDTO condition { get; set; }
    }

    /// <summary>
    /// The total amount used of one usage, with the usage's licence details.
    /// </summary>
    public class UsageDetailDTO
    {
        public string usage_code { get; set; }
        public string usage_name { get; set; }
        public string usage_type { get; set; }
        public string module_code { get; set; }
        public double threshold { get; set; }
        public bool can_generate_invoice { get; set; }
        public double amount { get; set; }
    }
}
