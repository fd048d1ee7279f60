/*
 * Criteria of a notification audit search. Tenant, content type and destination type each come as
 * a single value and as an array, beside a date range, a sort, a page and a request for the total
 * count, which the result reports in its own TotalCount.
 */
namespace NorbeVex.Notification.Model
{
    using System;

    /// <summary>
    /// Filters, sort and page of a notification audit search.
    /// </summary>
    public class NotificationAuditSearchCondition
    {
        public string TenantId { get; set; }

        /// <summary>
        /// Lets one search span several tenants, besides the single TenantId.
        /// </summary>
        public string[] TenantIds { get; set; }

        public string NotificationId { get; set; }

        public string NotificationName { get; set; }

        public string NotificationDispatchId { get; set; }

        public string NotificationFailureId { get; set; }

        public string TrackId { get; set; }

        public string UserId { get; set; }

        public NotificationStatus? NotificationStatus { get; set; }

        public NotificationContentType? ContentType { get; set; }

        public NotificationContentType[] ContentTypes { get; set; }

        public NotificationDestinationType? DestinationType { get; set; }

        public NotificationDestinationType[] DestinationTypes { get; set; }

        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public string SortString { get; set; }

        public string SortExpression { get; set; }

        /// <summary>
        /// PageNumber and PageSize are plain ints, so both are zero unless set.
        /// </summary>
        public int PageNumber { get; set; }

        public int PageSize { get; set; }

        public bool SetTotalCount { get; set; }

        public int TotalCount { get; set; }
    }
}
