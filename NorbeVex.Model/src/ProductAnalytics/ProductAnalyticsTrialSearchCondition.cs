#region Namespace

using System;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.ProductAnalytics
{
    /// <summary>
    /// Search condition of the trial analytics.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ProductAnalyticsTrialSearchCondition
    {
        /// <summary>
        /// Gets or sets the trial from date.
        /// </summary>
        [DataMember]
        public DateTime? TrialFromDate { get; set; }

        /// <summary>
        /// Gets or sets the trial to date.
        /// </summary>
        [DataMember]
        public DateTime? TrialToDate { get; set; }

        /// <summary>
        /// Gets or sets the since last activity.
        /// </summary>
        [DataMember]
        public int SinceLastActivity { get; set; }

        /// <summary>
        /// Gets or sets the visit frequently.
        /// </summary>
        [DataMember]
        public string VisitFrequently { get; set; }

        /// <summary>
        /// Gets or sets the page no.
        /// </summary>
        [DataMember]
        public int PageNo { get; set; }

        /// <summary>
        /// Gets or sets the page size.
        /// </summary>
        [DataMember]
        public int PageSize { get; set; }
    }
}
