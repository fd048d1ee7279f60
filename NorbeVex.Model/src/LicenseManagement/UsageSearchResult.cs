#region Namespace

using System;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.LicenseManagement
{
    /// <summary>
    /// Result of a usage amount search.
    /// </summary>
    [Serializable]
    [DataContract]
    public class UsageSearchResult
    {
        /// <summary>
        /// Gets or sets the result.
        /// </summary>
        [DataMember]
        public Collection<UsageDetail> Result { get; set; }

        /// <summary>
        /// Gets or sets the total count.
        /// </summary>
        [DataMember]
        public int TotalCount { get; set; }
    }
}
