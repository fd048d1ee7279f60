#region Namespace

using System;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.TenantManagement
{
    /// <summary>
    /// Search condition of the tenant types.
    /// </summary>
    [Serializable]
    [DataContract]
    public class TenantTypeSearchCondition : SearchCondition
    {
        /// <summary>
        /// Gets or sets the tenant id.
        /// </summary>
        [DataMember]
        public string TenantId { get; set; }
    }
}
