#region Namespace

using System;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.LicenseManagement
{
    /// <summary>
    /// Represents a feature of a license package.
    /// </summary>
    [Serializable]
    [DataContract]
    public class PackageFeature
    {
        /// <summary>
        /// Gets or sets the package feature id.
        /// </summary>
        [DataMember]
        public string PackageFeatureId { get; set; }

        /// <summary>
        /// Gets or sets the package id.
        /// </summary>
        [DataMember]
        public string PackageId { get; set; }

        /// <summary>
        /// Gets or sets the feature id.
        /// </summary>
        [DataMember]
        public string FeatureId { get; set; }

        /// <summary>
        /// Gets or sets the feature name.
        /// </summary>
        [DataMember]
        public string FeatureName { get; set; }

        /// <summary>
        /// Gets or sets the module id.
        /// </summary>
        [DataMember]
        public string ModuleId { get; set; }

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
        /// Gets or sets the created by.
        /// </summary>
        [DataMember]
        public string CreatedBy { get; set; }

        /// <summary>
        /// Gets or sets the created on.
        /// </summary>
        [DataMember]
        public DateTime CreatedOn { get; set; }
    }
}
