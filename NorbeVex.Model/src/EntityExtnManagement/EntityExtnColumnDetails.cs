#region Namespace

using System;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.EntityExtnManagement
{
    /// <summary>
    /// An extension column of an entity.
    /// </summary>
    [Serializable]
    [DataContract]
    public class EntityExtnColumnDetails
    {
        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        [DataMember]
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the entity id.
        /// </summary>
        [DataMember]
        public string EntityId { get; set; }

        /// <summary>
        /// Gets or sets the column metadata id.
        /// </summary>
        [DataMember]
        public string ColumnMetadataId { get; set; }

        /// <summary>
        /// Gets or sets the column name.
        /// </summary>
        [DataMember]
        public string ColumnName { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the column holds a field.
        /// </summary>
        [DataMember]
        public bool IsInUse { get; set; }
    }
}
