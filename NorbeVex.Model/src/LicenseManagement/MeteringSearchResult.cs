#region Namespace

using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.LicenseManagement
{
    /// <summary>
    /// Result of a metering log search.
    /// </summary>
    [Serializable]
    [DataContract]
    public class MeteringSearchResult
    {
        /// <summary>
        /// Gets or sets the result.
        /// </summary>
        [DataMember]
        public Dictionary<string, MeteringLog> Result { get; set; }

        /// <summary>
        /// Gets or sets the total count.
        /// </summary>
        [DataMember]
        public int TotalCount { get; set; }
    }
}
