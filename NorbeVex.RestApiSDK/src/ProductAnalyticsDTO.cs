using System;

namespace NorbeVex.RestApiSDK
{
    /// <summary>
    /// One logged request of the product. On a post the server fills id and the user, and
    /// tenant_id when it is unset.
    /// </summary>
    public class ProductAnalyticsDTO
    {
        public Guid id { get; set; }
        public Nullable<Guid> tenant_id { get; set; }
        public string controller_name { get; set; }
        public string action_name { get; set; }
        public string url { get; set; }
        public string request_method { get; set; }
        public int response_status_code { get; set; }
        public long response_length { get; set; }
        public string exception_details { get; set; }
        public string ip_address { get; set; }
        public string browser_details { get; set; }
        public string session_id { get; set; }
        public DateTime time_stamp { get; set; }
    }

    /// <summary>
    /// Body of GetAllProductAnalytics; page_no starts at 1.
    /// </summary>
    public class ProductAnalyticsSearchConditionDTO
    {
        public Nullable<Guid> tenant_id { get; set; }
        public Nullable<Guid> user_id { get; set; }
        public Nullable<DateTime> from_date { get; set; }
        public Nullable<DateTime> to_date { get; set; }
        public bool has_error { get; set; }
        public int avg_response_time { get; set; }
        public int page_no { get; set; }
        public int page_size { get; set; }
    }
}
