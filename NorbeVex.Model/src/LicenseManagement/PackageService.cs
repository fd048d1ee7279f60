#region Namespace

using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.LicenseManagement
{
    /// <summary>
    /// Represents a service of a license package.
    /// </summary>
    [Serializable]
    [DataContract]
    public class PackageService
    {
        /// <summary>
        /// Gets or sets the package service id.
        /// </summary>
        [DataMember]
        public string PackageServiceId { get; set; }

        /// <summary>
        /// Gets or sets the package id.
        /// </summary>
        [DataMember]
        public string PackageId { get; set; }

        /// <summary>
        /// Gets or sets the service code.
        /// </summary>
        [DataMember]
        public string ServiceCode { get; set; }

        /// <summary>
        /// Gets or sets the service name.
        /// </summary>
        [DataMember]
        public string ServiceName { get; set; }

        /// <summary>
        /// Gets or sets the service description.
        /// </summary>
        [DataMember]
        public string ServiceDescription { get; set; }

        /// <summary>
        /// Gets or sets the is assignable.
        /// </summary>
        [DataMember]
        public bool IsAssignable { get; set; }

        /// <summary>
        /// Gets or sets the is possessed.
        /// </summary>
        [DataMember]
        public bool IsPossessed { get; set; }

        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        [DataMember]
        public bool? Status { get; set; }

        /// <summary>
        /// Gets or sets the module details.
        /// </summary>
        [DataMember]
        public Dictionary<string, PackageModule> ModuleDetails { get; set; }
    }
}
