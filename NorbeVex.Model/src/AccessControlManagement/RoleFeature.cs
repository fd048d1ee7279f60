#region Namespace

using System;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.AccessControlManagement
{
    /// <summary>
    /// A feature granted to a role
    /// </summary>
    [Serializable]
    [DataContract]
    public class RoleFeature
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
        /// Gets or sets the role id.
        /// </summary>
        [DataMember]
        public string RoleId { get; set; }

        /// <summary>
        /// Gets or sets the feature id.
        /// </summary>
        [DataMember]
        public string FeatureId { get; set; }

        /// <summary>
        /// Gets or sets the data scope id.
        /// </summary>
        [DataMember]
        public string DataScopeId { get; set; }

        /// <summary>
        /// Gets or sets the status; unset means active.
        /// </summary>
        [DataMember]
        public bool? Status { get; set; }
    }
}
