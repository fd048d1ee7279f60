#region Namespace

using System;
using System.Data;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.Configuration
{
    /// <summary>
    /// A value of a pickup list.
    /// </summary>
    [Serializable]
    [DataContract]
    public class PickupListValue
    {
        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        [DataMember]
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the item id.
        /// </summary>
        [DataMember]
        public string ItemId { get; set; }

        /// <summary>
        /// Gets or sets the item name.
        /// </summary>
        [DataMember]
        public string ItemName { get; set; }

        /// <summary>
        /// Gets the text of the value, which is its item name.
        /// </summary>
        public string ValueText { get { return this.ItemName; } }

        /// <summary>
        /// Gets or sets the pickup list id.
        /// </summary>
        [DataMember]
        public string PickupListId { get; set; }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        [DataMember]
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the tenant code.
        /// </summary>
        [DataMember]
        public string TenantCode { get; set; }

        /// <summary>
        /// Gets or sets the details row: the item ids and names of the related values. It is not serialized.
        /// </summary>
        [field: NonSerialized]
        public DataRow Details { get; set; }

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

        /// <summary>
        /// Gets or sets the updated by.
        /// </summary>
        [DataMember]
        public string UpdatedBy { get; set; }

        /// <summary>
        /// Gets or sets the updated on.
        /// </summary>
        [DataMember]
        public DateTime UpdatedOn { get; set; }
    }
}
