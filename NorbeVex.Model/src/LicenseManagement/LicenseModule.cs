#region Namespace

using System;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.LicenseManagement
{
    /// <summary>
    /// Represents a module granted by a tenant license.
    /// </summary>
    [Serializable]
    [DataContract]
    public class LicenseModule
    {
        /// <summary>
        /// Gets or sets the module license id.
        /// </summary>
        [DataMember]
        public string ModuleLicenseId { get; set; }

        /// <summary>
        /// Gets or sets the tenant license code.
        /// </summary>
        [DataMember]
        public string TenantLicenseCode { get; set; }

        /// <summary>
        /// Gets or sets the purchased module code.
        /// </summary>
        [DataMember]
        public string PurchasedModuleCode { get; set; }

        /// <summary>
        /// Gets or sets the number of users.
        /// </summary>
        [DataMember]
        public int? NumberOfUsers { get; set; }

        /// <summary>
        /// Gets or sets the validity start.
        /// </summary>
        [DataMember]
        public DateTime ValidityStart { get; set; }

        /// <summary>
        /// Gets or sets the validity end.
        /// </summary>
        [DataMember]
        public DateTime? ValidityEnd { get; set; }
    }
}
