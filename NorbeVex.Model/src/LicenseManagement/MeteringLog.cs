#region Namespace

using System;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.LicenseManagement
{
    /// <summary>
    /// Represents one logged amount of a metered usage.
    /// </summary>
    [Serializable]
    [DataContract]
    public class MeteringLog
    {
        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        [DataMember]
        public string Id { get; set; }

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
        /// Gets or sets the amount.
        /// </summary>
        [DataMember]
        public double Amount { get; set; }

        /// <summary>
        /// Gets or sets the logged by.
        /// </summary>
        [DataMember]
        public string LoggedBy { get; set; }

        /// <summary>
        /// Gets or sets the logged date.
        /// </summary>
        [DataMember]
        public DateTime LoggedDate { get; set; }
    }
}
