#region Namespace

using System.Collections.Generic;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.VirtualEntityManagement
{
    /// <summary>
    /// Virtual entity search result class
    /// </summary>
    [System.Serializable]
    [DataContract]
    public class VirtualEntitySearchResult
    {
        /// <summary>
        /// Gets or sets the items.
        /// </summary>
        /// <value>The items.</value>
        [DataMember]
        public Dictionary<string, VirtualEntity> Items { get; set; }

        /// <summary>
        /// Gets or sets the total count.
        /// </summary>
        /// <value>The total count.</value>
        [DataMember]
        public int TotalCount { get; set; }
    }
}
