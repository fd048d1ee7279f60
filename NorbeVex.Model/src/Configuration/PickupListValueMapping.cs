#region Namespace

using System;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.Configuration
{
    /// <summary>
    /// Maps a source value to a target value under a relationship.
    /// </summary>
    [Serializable]
    [DataContract]
    public class PickupListValueMapping
    {
        /// <summary>
        /// Gets or sets the relationship metadata id.
        /// </summary>
        [DataMember]
        public string RelationshipMetaDataId { get; set; }

        /// <summary>
        /// Gets or sets the source value id.
        /// </summary>
        [DataMember]
        public string SourceValueId { get; set; }

        /// <summary>
        /// Gets or sets the target value id.
        /// </summary>
        [DataMember]
        public string TargetValueId { get; set; }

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
    }
}
