#region Namespace

using System;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.Logger
{
    /// <summary>
    /// Search condition of the logged entries.
    /// </summary>
    [Serializable]
    [DataContract]
    public class CelloLogEntrySearchCondition
    {
        /// <summary>
        /// Gets or sets the tenant id.
        /// </summary>
        [DataMember]
        public string TenantId { get; set; }

        /// <summary>
        /// Gets or sets the user ids.
        /// </summary>
        [DataMember]
        public string[] userIds { get; set; }

        /// <summary>
        /// Gets or sets the severage.
        /// </summary>
        [DataMember]
        public string Severage { get; set; }

        /// <summary>
        /// Gets or sets the search type.
        /// </summary>
        [DataMember]
        public string SearchType { get; set; }

        /// <summary>
        /// Gets or sets the search value.
        /// </summary>
        [DataMember]
        public string SearchValue { get; set; }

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
    }
}
