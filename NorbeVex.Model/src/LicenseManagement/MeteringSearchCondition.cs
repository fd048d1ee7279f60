#region Namespace

using System;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.LicenseManagement
{
    /// <summary>
    /// Search condition of the metering logs.
    /// </summary>
    [Serializable]
    [DataContract]
    public class MeteringSearchCondition : SearchCondition
    {
        /// <summary>
        /// Gets or sets the tenant id.
        /// </summary>
        [DataMember]
        public string TenantId { get; set; }

        /// <summary>
        /// Gets or sets the usage code.
        /// </summary>
        [DataMember]
        public string UsageCode { get; set; }

        /// <summary>
        /// Gets or sets the logged by.
        /// </summary>
        [DataMember]
        public string LoggedBy { get; set; }

        /// <summary>
        /// Gets or sets the start date.
        /// </summary>
        [DataMember]
        public DateTime StartDate { get; set; }

        /// <summary>
        /// Gets or sets the end date.
        /// </summary>
        [DataMember]
        public DateTime EndDate { get; set; }

        /// <summary>
        /// Gets or sets the page number.
        /// </summary>
        [DataMember]
        public int PageNumber { get; set; }

        /// <summary>
        /// Gets or sets the page size.
        /// </summary>
        [DataMember]
        public int PageSize { get; set; }
    }
}
