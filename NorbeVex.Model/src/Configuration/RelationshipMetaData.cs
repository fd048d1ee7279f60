#region Namespace

using System;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.Configuration
{
    /// <summary>
    /// A relationship between a source and a target pickup list.
    /// </summary>
    [Serializable]
    [DataContract]
    public class RelationshipMetaData
    {
        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        [DataMember]
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the source id.
        /// </summary>
        [DataMember]
        public string SourceId { get; set; }

        /// <summary>
        /// Gets or sets the source name.
        /// </summary>
        [DataMember]
        public string SourceName { get; set; }

        /// <summary>
        /// Gets or sets the target id.
        /// </summary>
        [DataMember]
        public string TargetId { get; set; }

        /// <summary>
        /// Gets or sets the target name.
        /// </summary>
        [DataMember]
        public string TargetName { get; set; }

        /// <summary>
        /// Gets or sets the target key name.
        /// </summary>
        [DataMember]
        public string TargetKeyName { get; set; }

        /// <summary>
        /// Gets or sets the target display name.
        /// </summary>
        [DataMember]
        public string TargetDisplayName { get; set; }

        /// <summary>
        /// Gets or sets the target type.
        /// </summary>
        [DataMember]
        public string TargetType { get; set; }

        /// <summary>
        /// Gets or sets the relation type.
        /// </summary>
        [DataMember]
        public string RelationType { get; set; }

        /// <summary>
        /// Gets or sets the tenant id.
        /// </summary>
        [DataMember]
        public string TenantId { get; set; }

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
