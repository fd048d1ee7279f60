#region Namespace

using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.Logger
{
    /// <summary>
    /// Result of a logged entry search, with the counts by severity.
    /// </summary>
    [Serializable]
    [DataContract]
    public class CelloLogEntrySearchResult
    {
        /// <summary>
        /// Gets or sets the items.
        /// </summary>
        [DataMember]
        public List<CelloLogEntry> Items { get; set; }

        /// <summary>
        /// Gets or sets the total count.
        /// </summary>
        [DataMember]
        public int TotalCount { get; set; }

        /// <summary>
        /// Gets or sets the total critical.
        /// </summary>
        [DataMember]
        public int TotalCritical { get; set; }

        /// <summary>
        /// Gets or sets the total error.
        /// </summary>
        [DataMember]
        public int TotalError { get; set; }

        /// <summary>
        /// Gets or sets the total warning.
        /// </summary>
        [DataMember]
        public int TotalWarning { get; set; }
    }
}
