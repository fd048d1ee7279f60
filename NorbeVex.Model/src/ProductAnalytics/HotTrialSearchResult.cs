#region Namespace

using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.ProductAnalytics
{
    /// <summary>
    /// Result of a trial analytics search.
    /// </summary>
    [Serializable]
    [DataContract]
    public class HotTrialSearchResult
    {
        /// <summary>
        /// Gets or sets the items.
        /// </summary>
        [DataMember]
        public List<ProductAnalyticsTrial> Items { get; set; }

        /// <summary>
        /// Gets or sets the total count.
        /// </summary>
        [DataMember]
        public int TotalCount { get; set; }
    }
}
