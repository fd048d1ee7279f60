#region Namespace

using System;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.LicenseManagement
{
    /// <summary>
    /// Search condition of the usage amounts.
    /// </summary>
    [Serializable]
    [DataContract]
    public class UsageSearchCondition
    {
        /// <summary>
        /// Gets or sets the tenant id.
        /// </summary>
        [DataMember]
        public string TenantId { get; set; }

        /// <summary>
        /// Gets or sets the module codes.
        /// </summary>
        [DataMember]
        public string[] ModuleCodes { get; set; }

        /// <summary>
        /// Gets or sets the usage codes.
        /// </summary>
        [DataMember]
        public string[] UsageCodes { get; set; }
    }
}
