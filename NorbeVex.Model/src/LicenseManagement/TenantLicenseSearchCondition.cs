#region Namespace

using System;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.LicenseManagement
{
    /// <summary>
    /// Search condition of the tenant licenses.
    /// </summary>
    [Serializable]
    [DataContract]
    public class TenantLicenseSearchCondition
    {
        /// <summary>
        /// Gets or sets the tenant ids.
        /// </summary>
        [DataMember]
        public Guid[] TenantIds { get; set; }

        /// <summary>
        /// Gets or sets the package ids.
        /// </summary>
        [DataMember]
        public Guid[] PackageIds { get; set; }

        /// <summary>
        /// Gets or sets the price plan ids.
        /// </summary>
        [DataMember]
        public Guid[] PricePlanIds { get; set; }

        /// <summary>
        /// Gets or sets the license status.
        /// </summary>
        [DataMember]
        public TenantLicenseStatus? LicenseStatus { get; set; }
    }
}
