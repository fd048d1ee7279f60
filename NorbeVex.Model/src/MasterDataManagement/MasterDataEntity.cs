#region Namespace

using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.MasterDataManagement
{
    /// <summary>
    /// A record of a master data table; each kind of master data creates its own records.
    /// </summary>
    [Serializable]
    [DataContract]
    public abstract class MasterDataEntity : BaseEntity
    {
        /// <summary>
        /// Gets or sets the name of the master data.
        /// </summary>
        [DataMember]
        public string MasterDataName { get; set; }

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

        /// <summary>
        /// Gets or sets the column values of the record, keyed by column name.
        /// </summary>
        [DataMember]
        public Dictionary<string, object> Properties { get; set; }

        /// <summary>
        /// Creates a new record of the same kind for the given entity identifier.
        /// </summary>
        public abstract MasterDataEntity Create(string entityIdentifier);
    }
}
