#region Namespace

using System;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.MasterDataManagement
{
    /// <summary>
    /// Search condition of master data records.
    /// </summary>
    [Serializable]
    [DataContract]
    public class MasterDataSearchCondition : SearchCondition
    {
        /// <summary>
        /// Gets or sets the tenant id.
        /// </summary>
        [DataMember]
        public string TenantId { get; set; }

        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        [DataMember]
        public bool Status { get; set; }
    }
}
