#region Namespace

using System;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.AccessControlManagement
{
    /// <summary>
    /// The value a role privilege gives to a dynamic variable of its data scope
    /// </summary>
    [Serializable]
    [DataContract]
    public class DynamicDatascopeValue
    {
        /// <summary>
        /// Gets or sets the dynamic datascope value id.
        /// </summary>
        [DataMember]
        public string DynamicDatascopeValueId { get; set; }

        /// <summary>
        /// Gets or sets the role privilege id.
        /// </summary>
        [DataMember]
        public string RolePrivilegeId { get; set; }

        /// <summary>
        /// Gets or sets the dynamic variable id.
        /// </summary>
        [DataMember]
        public string DynamicVariableId { get; set; }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        [DataMember]
        public string Value { get; set; }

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

        /// <summary>
        /// Gets or sets the updated by.
        /// </summary>
        [DataMember]
        public string UpdatedBy { get; set; }

        /// <summary>
        /// Gets or sets the updated on.
        /// </summary>
        [DataMember]
        public DateTime? UpdatedOn { get; set; }

        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        [DataMember]
        public bool? Status { get; set; }
    }
}
