#region Namespace

using System;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.ProductAnalytics
{
    /// <summary>
    /// Represents the analytics of a tenant's trial.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ProductAnalyticsTrial
    {
        /// <summary>
        /// Gets or sets the tenant id.
        /// </summary>
        [DataMember]
        public string TenantId { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        [DataMember]
        public string Name { get; set; }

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
        /// Gets or sets the trial days.
        /// </summary>
        [DataMember]
        public int TrialDays { get; set; }

        /// <summary>
        /// Gets or sets the used days.
        /// </summary>
        [DataMember]
        public int UsedDays { get; set; }

        /// <summary>
        /// Gets or sets the used percentage.
        /// </summary>
        [DataMember]
        public decimal UsedPercentage { get; set; }

        /// <summary>
        /// Gets or sets the user counts.
        /// </summary>
        [DataMember]
        public int UserCounts { get; set; }

        /// <summary>
        /// Gets or sets the total hits.
        /// </summary>
        [DataMember]
        public int TotalHits { get; set; }

        /// <summary>
        /// Gets or sets the average hits.
        /// </summary>
        [DataMember]
        public decimal AverageHits { get; set; }

        /// <summary>
        /// Gets or sets the last activity.
        /// </summary>
        [DataMember]
        public DateTime? LastActivity { get; set; }

        /// <summary>
        /// Gets or sets the visit frequency.
        /// </summary>
        [DataMember]
        public string visitFrequency { get; set; }
    }
}
