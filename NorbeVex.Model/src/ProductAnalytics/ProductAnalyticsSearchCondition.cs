#region Namespace

using System;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.ProductAnalytics
{
    /// <summary>
    /// Search condition of the product analytics, with the totals that the search fills in.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ProductAnalyticsSearchCondition
    {
        /// <summary>
        /// Gets or sets the tenant id.
        /// </summary>
        [DataMember]
        public string TenantId { get; set; }

        /// <summary>
        /// Gets or sets the user id.
        /// </summary>
        [DataMember]
        public string UserId { get; set; }

        /// <summary>
        /// Gets or sets the from date.
        /// </summary>
        [DataMember]
        public DateTime? FromDate { get; set; }

        /// <summary>
        /// Gets or sets the to date.
        /// </summary>
        [DataMember]
        public DateTime? ToDate { get; set; }

        /// <summary>
        /// Gets or sets the has error.
        /// </summary>
        [DataMember]
        public bool HasError { get; set; }

        /// <summary>
        /// Gets or sets the response time.
        /// </summary>
        [DataMember]
        public int ResponseTime { get; set; }

        /// <summary>
        /// Gets or sets the response length.
        /// </summary>
        [DataMember]
        public long ResponseLength { get; set; }

        /// <summary>
        /// Gets or sets the sort string.
        /// </summary>
        [DataMember]
        public string SortString { get; set; }

        /// <summary>
        /// Gets or sets the sort direction.
        /// </summary>
        [DataMember]
        public string SortDirection { get; set; }

        /// <summary>
        /// Gets or sets the offset.
        /// </summary>
        [DataMember]
        public int Offset { get; set; }

        /// <summary>
        /// Gets or sets the page size.
        /// </summary>
        [DataMember]
        public int PageSize { get; set; }

        /// <summary>
        /// Gets or sets the total count.
        /// </summary>
        [DataMember]
        public int TotalCount { get; set; }

        /// <summary>
        /// Gets or sets the avg response time.
        /// </summary>
        [DataMember]
        public decimal AvgResponseTime { get; set; }

        /// <summary>
        /// Gets or sets the avg page size.
        /// </summary>
        [DataMember]
        public decimal AvgPageSize { get; set; }
    }
}
