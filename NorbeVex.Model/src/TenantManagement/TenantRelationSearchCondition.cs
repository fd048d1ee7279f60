#region Namespace

using System;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.TenantManagement
{
    /// <summary>
    /// Search condition of the tenant relation mappings.
    /// </summary>
    [Serializable]
    [DataContract]
    public class TenantRelationSearchCondition : SearchCondition
    {
        /// <summary>
        /// Gets or sets the parent tenant ID.
        /// </summary>
        [DataMember]
        public string ParentTenantID { get; set; }

        /// <summary>
        /// Gets or sets the child tenant ID.
        /// </summary>
        [DataMember]
        public string ChildTenantID { get; set; }
    }
}
