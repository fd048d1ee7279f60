#region Namespace

using System;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.EntityExtnManagement
{
    /// <summary>
    /// The extension columns of an entity for one data type.
    /// </summary>
    [Serializable]
    [DataContract]
    public class EntityExtnColumnMetadata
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
        /// Gets or sets the data type.
        /// </summary>
        [DataMember]
        public string DataType { get; set; }

        /// <summary>
        /// Gets or sets the number of columns.
        /// </summary>
        [DataMember]
        public short NoOfColumn { get; set; }

        /// <summary>
        /// Gets or sets the dimension.
        /// </summary>
        [DataMember]
        public string Dimension { get; set; }
    }
}
