#region NameSpace

using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

#endregion NameSpace

namespace NorbeVex.Model.DataManagement
{
    /// <summary>
    /// The extended field values of one record of an entity, keyed by entity field identifier
    /// </summary>
    [Serializable]
    [DataContract]
    public class ExtendedEntityRow
    {
        /// <summary>
        /// Gets or sets the id of the extended row.
        /// </summary>
        [DataMember]
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the entity identifier.
        /// </summary>
        [DataMember]
        public string EntityIdentifier { get; set; }

        /// <summary>
        /// Gets or sets the identifier of the record the row extends.
        /// </summary>
        [DataMember]
        public string ReferenceId { get; set; }

        /// <summary>
        /// Gets or sets the tenant id.
        /// </summary>
        [DataMember]
        public string TenantId { get; set; }

        /// <summary>
        /// Gets or sets the column values, keyed by entity field identifier.
        /// </summary>
        [DataMember]
        public Dictionary<string, ExtendedEntityColumn> ExtendedEntityColumnValues { get; set; }
    }
}
