#region Namespace

using System;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.Configuration
{
    /// <summary>
    /// Filters a pickup list by a value of its parent list.
    /// </summary>
    [Serializable]
    [DataContract]
    public class PickupListFilter
    {
        /// <summary>
        /// Gets or sets the pickup list id.
        /// </summary>
        [DataMember]
        public string PickupListId { get; set; }

        /// <summary>
        /// Gets or sets the pickup list value id.
        /// </summary>
        [DataMember]
        public string PickupListValueId { get; set; }
    }
}
