#region Namespace

using System;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.LicenseManagement
{
    /// <summary>
    /// Represents a feature granted by a tenant license.
    /// </summary>
    [Serializable]
    [DataContract]
    public class LicenseFeature
    {
        /// <summary>
        /// Gets or sets the license feature ID.
        /// </summary>
        [DataMember]
        public string LicenseFeatureID { get; set; }

        /// <summary>
        /// Gets or sets the tenant license code.
        /// </summary>
        [DataMember]
        public string TenantLicenseCode { get; set; }

        /// <summary>
        /// Gets or sets the feature code.
        /// </summary>
        [DataMember]
        public string FeatureCode { get; set; }

        /// <summary>
        /// Gets or sets the validity start date.
        /// </summary>
        [DataMember]
        public DateTime ValidityStartDate { get; set; }

        /// <summary>
        /// Gets or sets the validity end date.
        /// </summary>
        [DataMember]
        public DateTime? ValidityEndDate { get; set; }
    }
}
