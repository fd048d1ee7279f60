#region Namespace

using System;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model
{
    /// <summary>
    /// An action on an entity, checked by the privilege it needs.
    /// </summary>
    [Serializable]
    [DataContract]
    public class EntityAction
    {
        /// <summary>
        /// Gets or sets the name of the privilege the action needs.
        /// </summary>
        [DataMember]
        public string PrivilegeContext { get; set; }
    }
}
