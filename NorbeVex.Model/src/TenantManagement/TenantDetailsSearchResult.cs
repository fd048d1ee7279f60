#region Namespace

using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.TenantManagement
{
    /// <summary>
    /// Result of a tenant details search.
    /// </summary>
    [Serializable]
    [DataContract]
    public class TenantDetailsSearchResult
    {
        /// <summary>
        /// Gets or sets the items.
        /// </summary>
        [DataMember]
        public Dictionary<string, Tenant> Items { get; set; }

        /// <summary>
        /// Gets or sets the total count.
        /// </summary>
        [DataMember]
        public int TotalCount { get; set; }
    }
}
